using System;
using System.Collections.Generic;

namespace CALVIRIX.Models
{
    /// <summary>
    /// A staff member's leave: the remaining days by reason ("NO" sick, "NP" annual), the requests
    /// filed, the absence types that can be requested and the holidays.
    /// </summary>
    public class AbsenseData
    {
        public Dictionary<string, double> RemainingLeave { get; set; }
        public List<AbsenseHistory> AbsenseRequestHistory { get; set; }
        public Dictionary<string, AbsenseType> AbsenseTypes { get; set; }
        public List<DateTime> Holidays { get; set; }
    }
}
