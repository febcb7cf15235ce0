namespace CALVIRIX.Models
{
    /// <summary>
    /// A reason of an absence type: "NP" annual leave, "NO" sick leave, "NKL" unpaid leave...
    /// </summary>
    public class AbsenseReason
    {
        public string ABSENCE_REASON { get; set; }
        public string DESCR { get; set; }
    }
}
