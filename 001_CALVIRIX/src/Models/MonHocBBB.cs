namespace CALVIRIX.Models
{
    /// <summary>
    /// A subject (môn học) of the student with an online class room: its term, whether the room is
    /// open ("true"/"false"), and the room's server, meeting id and secret that joining needs.
    /// </summary>
    public class MonHocBBB
    {
        public string CALVIRIX_TERM { get; set; }
        public string CALVIRIX_SUBJECT { get; set; }
        public string CALVIRIX_BBB_STATUS { get; set; }
        public string CALVIRIX_SERVERNAME { get; set; }
        public string CALVIRIX_MEETINGID { get; set; }
        public string CALVIRIX_SECRET { get; set; }
    }
}
