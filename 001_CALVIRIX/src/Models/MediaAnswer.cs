using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace CALVIRIX.Models
{
    /// <summary>
    /// The picture picked for the answer to one ticket: the file, its name ("" while none is
    /// picked), the image that previews it and the button that picks it.
    /// </summary>
    public class MediaAnswer
    {
        public MediaFile CrossMediaFile { get; set; }
        public string AttachFileName { get; set; } = "";
        public Image ImageControl { get; set; }
        public Button AttachButton { get; set; }
    }
}
