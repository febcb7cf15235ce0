// Stand-in for Xam.Plugin.Media: the phone's camera and gallery.
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Media();

        /// <summary>The file the gallery gives on the next pick (the host's photo command).</summary>
        public static string NextPick { get; set; }
    }

    internal class Media : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);
    }
}
