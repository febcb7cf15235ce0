namespace CALVIRIX.Models
{
    /// <summary>
    /// An internship type offered in a term.
    /// </summary>
    public class InfoHTTT
    {
        public string HTTT_TYPE { get; set; }
    }
}
