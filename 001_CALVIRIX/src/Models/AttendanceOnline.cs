namespace CALVIRIX.Models
{
    /// <summary>
    /// A class in session now in the building of the campus network the phone is on: the one a
    /// student can check in to.
    /// </summary>
    public class AttendanceOnline
    {
        public string STRM { get; set; }
        public string CLASS_NBR { get; set; }
        public string MEETING_DT { get; set; }
        public string MEETING_TIME_START { get; set; }
        public string MEETING_TIME_END { get; set; }
    }
}
