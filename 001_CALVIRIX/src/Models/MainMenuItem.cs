namespace CALVIRIX.Models
{
    /// <summary>
    /// A menu entry or home tile: its glyph, colour as a hex string, title, and the page or link it
    /// opens.
    /// </summary>
    public class MainMenuItem
    {
        public string Icon { get; set; }
        public string PageName { get; set; }
        public string Title { get; set; }
        public string IconColor { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }
    }
}
