namespace CALVIRIX.Models
{
    /// <summary>
    /// Student counts of one faculty (ACAD_GROUP) and intake year (NAM): studying (DANG_HOC),
    /// graduated (TOT_NGHIEP) and dropped out (NGHI_HOC), as whole numbers in text.
    /// </summary>
    public class StdStatModel
    {
        public string ACAD_GROUP { get; set; }
        public string NAM { get; set; }
        public string DANG_HOC { get; set; }
        public string TOT_NGHIEP { get; set; }
        public string NGHI_HOC { get; set; }
    }
}
