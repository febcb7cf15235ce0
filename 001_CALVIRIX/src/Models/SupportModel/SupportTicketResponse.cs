using System;
using System.Collections.Generic;

namespace CALVIRIX.Models.SupportModel
{
    /// <summary>
    /// A support ticket as the service reports it: where and when, its incidents, the supporters
    /// who took it and whether every incident is done.
    /// </summary>
    public class SupportTicketResponse
    {
        public int TicketId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime DateLog { get; set; }
        public string DateRegString { get; set; }
        public string TimeLogString { get; set; }
        public string Campus { get; set; }
        public string RoomNo { get; set; }
        public string Note { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsDone { get; set; }
        public IEnumerable<SP_IncidentModel> Issues { get; set; }
        public IEnumerable<SP_UpdateContentModel> UpdatedContent { get; set; }

        /// <summary>The row's background in the ticket list: green once done.</summary>
        public string BgColor => IsDone ? "#E8F5E9" : "#FFFFFF";
    }
}
