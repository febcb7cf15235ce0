/*
 * Groups four strings, Code, EventId, UserName and Descr, with no behaviour.
 */
namespace CALVIRIX.Models
{
    public class EventQrModel
    {
        public string Code { get; set; }
        public string EventId { get; set; }
        public string UserName { get; set; }
        public string Descr { get; set; }
    }
}
