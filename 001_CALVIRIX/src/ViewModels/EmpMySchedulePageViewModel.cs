/*
 * Backs a month calendar of the signed-in user's teaching schedule. The constructor starts
 * LoadEvents without awaiting it, so the page first binds to an empty CalendarEvents and sees the
 * filled collection once the web request finishes. LoadEvents fetches schedule records for
 * Settings.UserName and Settings.Code, groups them by calendar day into DayEventCollection
 * entries, and publishes the result through CalendarEvents. The swipe commands change MonthYear,
 * and the MonthYear setter re-raises change notices for the two horizontal swipe commands.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Plugin.Calendar.Models;
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Navigation;
using System.Collections.ObjectModel;
using CALVIRIX.Generics;

namespace CALVIRIX.ViewModels
{
    public class EmpMySchedulePageViewModel : BaseViewModel
    {
        #region Constructor
        public EmpMySchedulePageViewModel(INavigationService navigationService)
           : base(navigationService)
        {
            Title = AppResources.MySchedule;
            // Gives the calendar an empty collection to bind to before LoadEvents has any data.
            CalendarEvents = new EventCollection();

            LoadEvents().GetAwaiter();
        }
        #endregion
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;
        /// <summary>
        /// Each command property builds a new Command on every read; DayTappedCommand passes the
        /// tapped date to DayTapped.
        /// </summary>
        public ICommand DayTappedCommand => new Command<DateTime>(async (date) => await DayTapped(date));
        /// <summary>
        /// Each swipe moves the shown month by one month, and notifies the swipe commands so
        /// bindings fetch a fresh instance.
        /// </summary>
        public ICommand SwipeLeftCommand => new Command(() => { MonthYear = MonthYear.AddMonths(1); });
        /// <summary>
        /// AddMonths keeps the day where it can and clamps it otherwise, so going back from the
        /// 31st into a 30-day month lands on the 30th.
        /// </summary>
        public ICommand SwipeRightCommand => new Command(() => { MonthYear = MonthYear.AddMonths(-1); });
        /// <summary>
        /// Jumps back to today's date at midnight instead of moving by a month.
        /// </summary>
        public ICommand SwipeUpCommand => new Command(() => { MonthYear = DateTime.Today; });
        public ICommand EventSelectedCommand => new Command(async (item) => await ExecuteEventSelectedCommand(item));


        #region Properties

        private EventCollection _events;
        public EventCollection Events
        {
            get { return _events; }
            set
            {
                if (object.Equals(_events, value))
                    return;

                _events = value;
                OnPropertyChanged();
            }
        }

        private EventCollection _calendarEvents;
        public EventCollection CalendarEvents
        {
            get { return _calendarEvents; }
            set
            {
                if (object.Equals(_calendarEvents, value))
                    return;

                _calendarEvents = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Methods
        async Task LoadEvents()
        {
            try
            {
                // Events is replaced with a new collection on each load, so days from an earlier
                // load do not carry over.
                Events = new EventCollection();
                List<ScheduleModel> listEvents = new List<ScheduleModel>();
                // The URL appends the user name, six literal dollar signs and the code to the
                // teaching endpoint path.
                var _WSURI = new Uri($"{Constant.Path.WS_TEACHING}{UserName}$$$$$${Code}");
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(_WSURI);

                // On a failed status the list stays empty, so the loop adds nothing and
                // CalendarEvents ends up as an empty collection.
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    listEvents = JsonConvert.DeserializeObject<List<ScheduleModel>>(result);
                }

                foreach (var item in listEvents)
                {
                    // Day key with midnight time; an out-of-range year, month or day throws and
                    // the catch ends the whole load.
                    DateTime time = new DateTime(item.year, item.month, item.dayOfMonth);
                    AdvancedEventModel itemdt = new AdvancedEventModel()
                    {
                        Name = item.name,
                        Starting = DateTime.Parse(item.startTime),
                        Ending = DateTime.Parse(item.endTime),
                        Description = "",
                    };
                    // Records that share a day go into one collection, so that day's indicator
                    // colour comes from the first record seen for it.
                    if (Events.ContainsKey(time))
                        (Events[time] as IList<AdvancedEventModel>).Add(itemdt);

                    else
                    {
                        var advancedEventModels = new ObservableCollection<AdvancedEventModel>()
                        {
                            itemdt,
                        };
                        // Substring(1) drops the first character of the colour text, so a value
                        // like "#3366CC" reaches FromHex as "3366CC"; an empty colour throws and
                        // stops the load.
                        Events.Add(time,
                            new DayEventCollection<AdvancedEventModel>(advancedEventModels)
                            {
                                EventIndicatorColor = Color.FromHex(item.color.Substring(1)),
                                EventIndicatorSelectedColor = Color.IndianRed,
                            });
                    }

                }

                // Publishing the finished collection in one step lets the calendar refresh once;
                // if anything above throws, CalendarEvents keeps its previous value.
                CalendarEvents = Events;
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region Actions

        private async Task ExecuteEventSelectedCommand(object item)
        {
            if (item is AdvancedEventModel selectedItem)
            {
            }
        }
        private static async Task DayTapped(DateTime date)
        {

        }
        #endregion

        #region Matrix

        private DateTime _monthYear = DateTime.Today;
        public DateTime MonthYear
        {
            get { return _monthYear; }
            set
            {
                if (DateTime.Equals(_monthYear, value))
                    return;

                SetProperty(ref _monthYear, value);
                OnPropertyChanged(nameof(SwipeLeftCommand));
                OnPropertyChanged(nameof(SwipeRightCommand));
            }
        }
        private DateTime _selectedDate = DateTime.Today;
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                if (DateTime.Equals(_selectedDate, value))
                    return;

                SetProperty(ref _selectedDate, value);
            }
        }
        /// <summary>
        /// Month and Year follow the device clock, not MonthYear, so swiping does not change them.
        /// </summary>
        public int Month => DateTime.Now.Month;
        public int Year => DateTime.Now.Year;
        #endregion
    }
}
