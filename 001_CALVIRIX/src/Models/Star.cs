namespace CALVIRIX.Models
{
    /// <summary>
    /// One star of a rating: Index is its point (1 to 5), Icon its glyph, filled or not.
    /// </summary>
    public class Star
    {
        public string Icon { get; set; }
        public int Index { get; set; }
    }
}
