namespace CALVIRIX.Models
{
    /// <summary>
    /// A comment question of the advisor survey.
    /// </summary>
    public class AdvisorFBDetailOpen
    {
        public string QUESTION_CODE { get; set; }
        public string DESCRIPTION { get; set; }
        public string DESCRIPTIONENG { get; set; }
    }
}
