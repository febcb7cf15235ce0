using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// When a dynamic notification was last shown.
    /// </summary>
    public class NotifySettings
    {
        public int Id { get; set; }
        public DateTime DateShow { get; set; }
    }
}
