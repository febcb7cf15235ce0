namespace CALVIRIX.Models
{
    /// <summary>
    /// The texts of a greeting card, with the placeholders {NAME}, {DYNAMIC}, {OPRID}, {EMPID} and
    /// {PRENAME}; Note names its animation.
    /// </summary>
    public class NotifyTemplate
    {
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Dynamic { get; set; }
        public string Content { get; set; }
        public string SubContent { get; set; }
        public string Bottom { get; set; }
        public string SubBottom { get; set; }
        public string Note { get; set; }
    }
}
