namespace CALVIRIX.Models
{
    /// <summary>
    /// A class of the student in one term with its number of absences (chuyên cần: attendance).
    /// STRM and CLASS_NBR let the detail page ask for the absence times.
    /// </summary>
    public class ChuyenCan
    {
        public string SUBJECT { get; set; }
        public string DESCR { get; set; }
        public string CLASS_SECTION { get; set; }
        public string NOABS { get; set; }
        public string STRM { get; set; }
        public string CLASS_NBR { get; set; }
    }
}
