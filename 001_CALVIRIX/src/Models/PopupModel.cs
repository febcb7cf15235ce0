namespace CALVIRIX.Models
{
    /// <summary>
    /// The announcement on the home page: an image with a link, or a text.
    /// </summary>
    public class PopupModel
    {
        public string Type { get; set; }
        public string ImageUrl { get; set; }
        public string ImageLink { get; set; }
        public string Text { get; set; }
    }
}
