namespace CALVIRIX.Models
{
    /// <summary>
    /// An attendance record; the absence report only keeps an empty list of them.
    /// </summary>
    public class Attendance
    {
    }
}
