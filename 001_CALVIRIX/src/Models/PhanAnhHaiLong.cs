namespace CALVIRIX.Models
{
    /// <summary>
    /// The author's rating of the answer to a reflection ticket.
    /// </summary>
    public class PhanAnhHaiLong
    {
        public string REQ_NBR { get; set; }
        public string OPRID { get; set; }
        public short CALVIRIX_HAILONG { get; set; }
    }
}
