namespace CALVIRIX.Models
{
    /// <summary>
    /// The number of lunches registered on one day at each campus.
    /// </summary>
    public class FoodReport
    {
        public string DateString { get; set; }
        public string NVT { get; set; }
        public string QT { get; set; }
        public string TT { get; set; }
        public string CZ { get; set; }
    }
}
