namespace CALVIRIX.Models
{
    /// <summary>
    /// A class section of the student's that is open for course feedback: its subject, lecturer and
    /// term, and the ids that the answers are sent with.
    /// </summary>
    public class LopMonHoc1
    {
        public string CALVIRIX_FB_TERM { get; set; }
        public string CALVIRIX_CLASS_NUMBER { get; set; }
        public string CALVIRIX_STUDENT_ID { get; set; }
        public string CALVIRIX_SUBJECT_ID { get; set; }
        public string CALVIRIX_SUBJECT { get; set; }
        public string CALVIRIX_FACULTY_ID { get; set; }
        public string CALVIRIX_FACULTY_NAME { get; set; }
    }
}
