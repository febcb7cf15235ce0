/*
 * Holds a date and its CheckIn and CheckOut values, all as plain strings.
 */
namespace CALVIRIX.Models
{
    public class TimeKeepingHistoryItem
    {
        public string Date { get; set; }
        public string CheckIn { get; set; }
        public string CheckOut { get; set; }
    }
}
