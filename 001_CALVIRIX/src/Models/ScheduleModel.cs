namespace CALVIRIX.Models
{
    /// <summary>
    /// One item of a schedule as the web services send it: its day, its times as "HH:mm" text and
    /// its colour as "#RRGGBB". The names are the JSON keys.
    /// </summary>
    public class ScheduleModel
    {
        public int year { get; set; }
        public int month { get; set; }
        public int dayOfMonth { get; set; }
        public string name { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string color { get; set; }
    }
}
