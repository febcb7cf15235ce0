namespace CALVIRIX.Models
{
    /// <summary>
    /// One line of a lecturer's feedback report: what was asked and the students' result.
    /// </summary>
    public class FeedbackModel
    {
        public string DescrStr { get; set; }
        public string Result { get; set; }
    }
}
