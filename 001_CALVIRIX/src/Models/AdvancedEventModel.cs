using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// One event of a calendar day, as the event template shows it.
    /// </summary>
    public class AdvancedEventModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Starting { get; set; }
        public DateTime Ending { get; set; }
    }
}
