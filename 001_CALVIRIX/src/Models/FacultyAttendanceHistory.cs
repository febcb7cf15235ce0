namespace CALVIRIX.Models
{
    /// <summary>
    /// One teaching session of a class: its date (dd/MM/yyyy), the lecturer's check-in and
    /// check-out times, the hours taught and the hours the training office counted.
    /// </summary>
    public class FacultyAttendanceHistory
    {
        public string CLASS_ATTEND_DT { get; set; }
        public string CALVIRIX_GIOBD_GVDD { get; set; }
        public string CALVIRIX_GIOKT_GVDD { get; set; }
        public string CALVIRIX_SOTIET_GVDD { get; set; }
        public string CALVIRIX_SOTIET_PDT_DC { get; set; }
    }
}
