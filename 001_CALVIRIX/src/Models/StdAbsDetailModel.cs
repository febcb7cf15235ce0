namespace CALVIRIX.Models
{
    /// <summary>
    /// One absence of a class, as the text the service gives.
    /// </summary>
    public class StdAbsDetailModel
    {
        public string Time { get; set; }
    }
}
