namespace CALVIRIX.Models
{
    /// <summary>
    /// The answer to a reflection ticket with the picture the upload stored ("" for none).
    /// </summary>
    public class PhanAnhCommentImage : PhanAnhComment
    {
        public string ATTACHSYSFILENAME { get; set; }
        public string ATTACHUSERFILE { get; set; }
    }
}
