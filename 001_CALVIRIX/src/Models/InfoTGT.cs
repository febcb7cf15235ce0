namespace CALVIRIX.Models
{
    /// <summary>
    /// A request of the student's for an internship introduction letter, with its dates as text.
    /// </summary>
    public class InfoTGT
    {
        public string REQ_NBR { get; set; }
        public string STRM { get; set; }
        public string TT_TYPE { get; set; }
        public string COMPANYNAME { get; set; }
        public string CAMPUS { get; set; }
        public string NGAYYEUCAU { get; set; }
        public string NGAYKIEMTRA { get; set; }
        public string STATUS { get; set; }
    }
}
