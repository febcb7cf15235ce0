namespace CALVIRIX.Models
{
    /// <summary>
    /// A partial-day choice of AppResources.AbsenseRequest_PartialDayValues ("N" full days).
    /// </summary>
    public class PartialDay
    {
        public string PARTIAL_DAY_CODE { get; set; }
        public string DESCR { get; set; }
    }
}
