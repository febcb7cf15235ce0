namespace CALVIRIX.Models
{
    /// <summary>
    /// The rated lunches of one campus, asked for by a canteen manager.
    /// </summary>
    public class ReportRateRequest
    {
        public string UserName { get; set; }
        public string OnCampus { get; set; }
    }
}
