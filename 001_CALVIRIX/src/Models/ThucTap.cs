namespace CALVIRIX.Models
{
    /// <summary>
    /// A new request for an internship introduction letter as it is posted: ID is
    /// "user$$$$$$code"; DESCR254 names a company that is not listed.
    /// </summary>
    public class ThucTap
    {
        public string ID { get; set; }
        public string REQ_NBR { get; set; }
        public string ACAD_PLAN { get; set; }
        public string STRM { get; set; }
        public string CALVIRIX_HTTT { get; set; }
        public string COMPANYID { get; set; }
        public string DESCR254 { get; set; }
        public string BLDG_CD { get; set; }
        public string SCC_ROW_ADD_OPRID { get; set; }
        public string SCC_ROW_UPD_OPRID { get; set; }
    }
}
