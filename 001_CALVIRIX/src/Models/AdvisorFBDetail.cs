namespace CALVIRIX.Models
{
    /// <summary>
    /// A choice question of the advisor survey, with its number of answer levels.
    /// </summary>
    public class AdvisorFBDetail
    {
        public string QUESTION_CODE { get; set; }
        public string DESCRIPTION { get; set; }
        public string DESCRIPTIONENG { get; set; }
        public string CALVIRIX_FB_ANS_LEVEL { get; set; }
    }
}
