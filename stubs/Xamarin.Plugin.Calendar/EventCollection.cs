// Stand-in for Xamarin.Plugin.Calendar: the events of the calendar, a collection of them a day.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xamarin.Plugin.Calendar.Models
{
    public class EventCollection : Dictionary<DateTime, ICollection>
    {
    }
}
