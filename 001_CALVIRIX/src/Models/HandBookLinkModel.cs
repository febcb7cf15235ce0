namespace CALVIRIX.Models
{
    /// <summary>
    /// A handbook link: its key (which screen or section shows it), its name and its address.
    /// </summary>
    public class HandBookLinkModel
    {
        public string CALVIRIX_KEY { get; set; }
        public string CALVIRIX_NAME { get; set; }
        public string CALVIRIX_LINK { get; set; }
    }
}
