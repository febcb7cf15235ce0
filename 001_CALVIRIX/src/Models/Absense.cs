using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// A new leave request as it is posted, signed with the user's name and session code.
    /// </summary>
    public class Absense
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string ABS_TYPE_OPTN { get; set; }
        public string PIN_NUM { get; set; }
        public string ABSENCE_REASON { get; set; }
        public string PartialDays { get; set; }
        public string RequesterComments { get; set; }
        public string OPRID { get; set; }
        public string CODE { get; set; }
    }
}
