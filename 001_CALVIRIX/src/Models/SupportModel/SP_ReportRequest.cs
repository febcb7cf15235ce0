using System;

namespace CALVIRIX.Models.SupportModel
{
    /// <summary>
    /// The tickets asked for: logged between the two dates, filtered by campus, department and
    /// creator where these are not empty; UserName is the one who asks.
    /// </summary>
    public class SP_ReportRequest
    {
        public string OnCampus { get; set; }
        public string OnDeptId { get; set; }
        public string OnUser { get; set; }
        public string UserName { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
