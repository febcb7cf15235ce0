/*
 * Holds DateString, DateTimeString and TypeInOut as plain strings, with no parsing and no
 * defaults.
 */
namespace CALVIRIX.Models
{
    public class TimeKeepingHistoryModel
    {
        public string DateString { get; set; }
        public string DateTimeString { get; set; }
        public string TypeInOut {
           get;set;}
    }
}
