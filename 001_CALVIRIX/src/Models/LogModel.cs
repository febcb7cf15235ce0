using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// One log line sent to the server.
    /// </summary>
    public class LogModel
    {
        public string UserName { get; set; }
        public string Level { get; set; }
        public string Tag { get; set; }
        public string Message { get; set; }
        public DateTime Time { get; set; }
    }
}
