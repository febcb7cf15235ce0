namespace CALVIRIX.Models
{
    /// <summary>
    /// A planner item and the term it goes to (" " for none).
    /// </summary>
    public class SSS_CRSPLN_ITEM
    {
        public string CRSE_ID { get; set; }
        public string STRM { get; set; }
        public string SAA_PLNR_SEQ { get; set; }
        public string SAA_PLNR_CRSE_SEQ { get; set; }
        public string LASTUPDOPRID { get; set; }
    }
}
