namespace CALVIRIX.Models
{
    /// <summary>
    /// One class of a lecturer in one term; the teaching history lists a row per class per term.
    /// </summary>
    public class FacultyTermInfo
    {
        public string STRM { get; set; }
        public string STRM_DESCR { get; set; }
        public string CLASS_NBR { get; set; }
        public string CLASS_SECTION { get; set; }
        public string CALVIRIX_SUBJECT_NAME { get; set; }
        public string CALVIRIX_FACULTY_NAME { get; set; }
    }
}
