namespace CALVIRIX.Models
{
    /// <summary>
    /// One class that a lecturer teaches this term, as the teaching check-in lists it.
    /// </summary>
    public class FacultyAttendanceInfo
    {
        public string STRM { get; set; }
        public string STRM_DESCR { get; set; }
        public string NAME { get; set; }
        public string CALVIRIX_SUBJECT_NAME { get; set; }
        public string HINH_THUC_DAY { get; set; }
        public string CLASS_NBR { get; set; }
        public string CLASS_SECTION { get; set; }
    }
}
