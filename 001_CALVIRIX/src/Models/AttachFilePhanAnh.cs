namespace CALVIRIX.Models
{
    /// <summary>
    /// A picture of a reflection ticket: the name the upload stored it under, and the user's name
    /// for it.
    /// </summary>
    public class AttachFilePhanAnh
    {
        public AttachFilePhanAnh(string sysFileName, string userFileName)
        {
            ATTACHSYSFILENAME = sysFileName;
            ATTACHUSERFILE = userFileName;
        }

        public string ATTACHSYSFILENAME { get; set; }
        public string ATTACHUSERFILE { get; set; }
    }
}
