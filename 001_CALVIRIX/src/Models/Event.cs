using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// An event of the college's calendar. StartTimeString holds the start too: the calendar shows
    /// its time and StartDate's date.
    /// </summary>
    public class Event
    {
        public string Title { get; set; }
        public string Image { get; set; }
        public DateTime StartTimeString { get; set; }
        public DateTime StartDate { get; set; }
        public string Location { get; set; }
        public string Link { get; set; }
    }
}
