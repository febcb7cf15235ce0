using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// A leave request waiting for the approver (OPRID, with the session code CODE), found again by
    /// TRANSACTION_NBR; ACTION "A" approves it, anything else denies it, with the approver's COMMENTS.
    /// </summary>
    public class AbsenseNeededApproval : AbsenseHistory
    {
        public int TRANSACTION_NBR { get; set; }
        public string OPRID { get; set; }
        public string CODE { get; set; }
        public string ACTION { get; set; }
        public DateTime ACTION_DT { get; set; }
    }
}
