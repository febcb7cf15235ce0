using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// One filed leave request: WF_STATUS is "A" approved, "D" denied or "S" submitted; DURATION_ABS
    /// is in hours; COMMENTS are the approver's.
    /// </summary>
    public class AbsenseHistory
    {
        public DateTime BGN_DT { get; set; }
        public DateTime END_DT { get; set; }
        public string PIN_TAKE_NUM_DESCR { get; set; }
        public string ABSENCE_REASON_DESCR { get; set; }
        public string WF_STATUS { get; set; }
        public string EMP_NAME { get; set; }
        public double DURATION_ABS { get; set; }
        public string EMP_COMMENTS { get; set; }
        public string COMMENTS { get; set; }
    }
}
