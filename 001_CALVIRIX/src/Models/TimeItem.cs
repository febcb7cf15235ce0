namespace CALVIRIX.Models
{
    /// <summary>
    /// A time slot of the booking form, e.g. "07:30".
    /// </summary>
    public class TimeItem
    {
        public string Id { get; set; }
    }
}
