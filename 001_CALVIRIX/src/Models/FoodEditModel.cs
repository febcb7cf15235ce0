using System;

namespace CALVIRIX.Models
{
    /// <summary>
    /// Cancels the registration of that day (IsCancel) or moves it to Campus.
    /// </summary>
    public class FoodEditModel
    {
        public DateTime DateReg { get; set; }
        public string UserName { get; set; }
        public bool IsCancel { get; set; }
        public string ResonCancel { get; set; }
        public string Hash { get; set; }
        public string Campus { get; set; }
    }
}
