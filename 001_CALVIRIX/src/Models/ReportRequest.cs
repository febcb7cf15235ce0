using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// The lunch registrations of every user between the two days, asked for by a canteen
    /// manager; with no FromDate, from today on.
    /// </summary>
    public class ReportRequest
    {
        public string UserName { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }
}
