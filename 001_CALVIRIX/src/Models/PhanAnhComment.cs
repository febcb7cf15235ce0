namespace CALVIRIX.Models
{
    /// <summary>
    /// A comment on a reflection ticket: ANS_TYPE "0" for the discussion, "1" for the answer;
    /// PA_ISVISIBLE "1" shows it to the ticket's author.
    /// </summary>
    public class PhanAnhComment
    {
        public string REQ_NBR { get; set; }
        public string OPRID { get; set; }
        public string ANS_TYPE { get; set; }
        public string PA_ISVISIBLE { get; set; }
        public string DESCRLONG { get; set; }
    }
}
