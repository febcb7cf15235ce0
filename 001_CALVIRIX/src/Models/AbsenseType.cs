using System.Collections.Generic;

namespace CALVIRIX.Models
{
    /// <summary>
    /// A kind of absence, its absence names and reasons; ABS_TYPE_OPTN holding "1" allows one full
    /// day, holding "3" up to three days.
    /// </summary>
    public class AbsenseType
    {
        public string DESCR { get; set; }
        public string ABS_TYPE_OPTN { get; set; }
        public Dictionary<string, PinTake> PinTakes { get; set; }
        public Dictionary<string, AbsenseReason> AbsenseReasons { get; set; }
    }
}
