using System.Collections.Generic;
using Xamarin.Forms;

namespace CALVIRIX.Generics
{
    /// <summary>
    /// The events of one calendar day, with the colours of the day's indicator.
    /// </summary>
    public class DayEventCollection<T> : List<T>
    {
        public DayEventCollection(IEnumerable<T> events) : base(events)
        {
        }

        public Color EventIndicatorColor { get; set; }
        public Color EventIndicatorSelectedColor { get; set; }
    }
}
