namespace CALVIRIX.Models
{
    /// <summary>
    /// One question of a feedback form, in both languages. CALVIRIX_FB_ANS_LEVEL is the number of
    /// answer levels; "0" marks a question answered with a comment.
    /// </summary>
    public class FeedbackQuestion
    {
        public string CALVIRIX_Q_GRP_ID { get; set; }
        public string CALVIRIX_Q_ID { get; set; }
        public string CALVIRIX_Q_VN_NAME { get; set; }
        public string CALVIRIX_Q_EN_NAME { get; set; }
        public string CALVIRIX_FB_ANS_LEVEL { get; set; }
        public string CALVIRIX_YKSV { get; set; }
    }
}
