namespace CALVIRIX.Models
{
    /// <summary>
    /// One exam of the student: the term, the course, and when and where it is sat.
    /// </summary>
    public class ExamInfo
    {
        public string STRM { get; set; }
        public string DESCR_TERM { get; set; }
        public string CALVIRIX_CRSE_CODE { get; set; }
        public string COURSE_TITLE_LONG { get; set; }
        public string EXAM_DT { get; set; }
        public string CALVIRIX_START_TIME { get; set; }
        public int CONTACT_MINUTES { get; set; }
        public string CLASS_SECTION { get; set; }
        public string DESCR_ROOM { get; set; }
    }
}
