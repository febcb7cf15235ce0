// Stand-in for Xam.Plugin.Media: the phone's camera and gallery. The gallery gives the file that
// the host's photo command queued (NextPick); with none queued the pick is cancelled (null).
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();

        bool IsPickPhotoSupported { get; }

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }

    public class PickMediaOptions
    {
    }

    /// <summary>A picked picture: its path on the phone and its bytes.</summary>
    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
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

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var path = CrossMedia.NextPick;
            CrossMedia.NextPick = null;
            return Task.FromResult(path == null ? null : new MediaFile(path));
        }
    }
}
