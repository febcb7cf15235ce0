/*
 * Backs the weekly schedule page with two platform-specific views of the same web data. The
 * constructor sets IsIOS from the runtime platform; on iOS it starts LoadEvents, which groups
 * records by day into an EventCollection published through CalendarEvents, and on Android it wires
 * SelectedDateCommand and starts LoadDate, which fills the Hashtable data with per-day record
 * lists and builds StdSpecialDates to colour those days. On the Android path ShowValue turns the
 * records for SelectedDate into the Detail text, and it runs again whenever SelectedDateCommand
 * executes. Neither load is awaited, so results appear when the request completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Models;
using XamForms.Controls;

using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Generics;

namespace CALVIRIX.ViewModels
{
    public class EmpSchedulePageViewModel : BaseViewModel
    {
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;
        #region IOS 
        /// <summary>
        /// IsAndroid is derived from IsIOS, which is why the IsIOS setter raises change notices for
        /// both.
        /// </summary>
        public bool IsAndroid => !IsIOS;
        private bool _isIOS;
        public bool IsIOS
        {
            get { return _isIOS; }
            set
            {
                if (_isIOS == value)
                    return;

                _isIOS = value;
                OnPropertyChanged(nameof(IsAndroid));
                OnPropertyChanged(nameof(IsIOS));
            }
        }
        /// <summary>
        /// Both dates start at today's date with midnight time; ShowValue depends on SelectedDate
        /// having no time part, because the keys in data are midnight dates.
        /// </summary>
        private DateTime _monthYear = DateTime.Today;
        private DateTime _selectedDate = DateTime.Today;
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
                Events = new EventCollection();
                List<ScheduleModel> listEvents = new List<ScheduleModel>();
                // Same endpoint and URL shape as LoadDate: the user name, six literal dollar
                // signs, then the code.
                var _WSURI = new Uri($"{Constant.Path.WS_WEEKLY_SCHEDULE}{UserName}$$$$$${Code}");
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(_WSURI);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    listEvents = JsonConvert.DeserializeObject<List<ScheduleModel>>(result);
                }
                // Blank times get defaults before parsing, so a record with empty startTime and
                // endTime shows as 08:00 to 17:00; a null time makes Length throw and the catch
                // ends the load.
                foreach (var item in listEvents)
                {
                    if (item.startTime.Length <= 0)
                        item.startTime = "08:00";
                    if (item.endTime.Length <= 0)
                        item.endTime = "17:00";
                }
                // DateTime.Parse on time-only text such as "08:00" yields that time on the current
                // date, so Starting and Ending carry today's date rather than the record's day.
                foreach (var item in listEvents)
                {
                    DateTime time = new DateTime(item.year, item.month, item.dayOfMonth);
                    AdvancedEventModel itemdt = new AdvancedEventModel()
                    {
                        Name = item.name,
                        Starting = DateTime.Parse(item.startTime),
                        Ending = DateTime.Parse(item.endTime),
                        Description = "",
                    };
                    // The existing day value is a DayEventCollection, a List, so the item joins it.
                    if (Events.ContainsKey(time))
                        (Events[time] as List<AdvancedEventModel>).Add(itemdt);
                    else
                    {
                        var advancedEventModels = new ObservableCollection<AdvancedEventModel>()
                        {
                            itemdt,
                        };
                        // The first record of a day creates its entry and sets its indicator
                        // colour; Substring(1) drops the first character, so "#3366CC" is parsed
                        // as "3366CC".
                        Events.Add(time,
                            new DayEventCollection<AdvancedEventModel>(advancedEventModels)
                            {
                                EventIndicatorColor = Color.FromHex(item.color.Substring(1)),
                                EventIndicatorSelectedColor = Color.IndianRed,
                            });
                    }
                }
                // CalendarEvents is set only after every record is placed; an exception above
                // leaves it at the empty collection from the constructor.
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
        }
        private static async Task DayTapped(DateTime date)
        {

        }
        #endregion
        #endregion
        /// <summary>
        /// Both command properties return a fresh Command on each read.
        /// </summary>
        public ICommand DayTappedCommand => new Command<DateTime>(async (date) => await DayTapped(date));
        public ICommand EventSelectedCommand => new Command(async (item) => await ExecuteEventSelectedCommand(item));
        #region Matrix

        public DateTime MonthYear
        {
            get { return _monthYear; }
            set
            {
                if (DateTime.Equals(_monthYear, value))
                    return;

                SetProperty(ref _monthYear, value);
            }
        }
   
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
        public int Month => DateTime.Now.Month;
        public int Year => DateTime.Now.Year;
        #endregion

        #region Constructor
        public EmpSchedulePageViewModel(INavigationService navigationService, IPageDialogService dialog)
           : base(navigationService, dialog)
        {
            Title = AppResources.WeeklySchedule;
            CalendarEvents = new EventCollection();
            // Only one of the two loads runs per platform, so on Android CalendarEvents stays
            // empty, and on iOS data stays an empty table while StdSpecialDates and
            // SelectedDateCommand stay unset.
            if (Device.RuntimePlatform == Device.iOS)
            {
                IsIOS = true;
                LoadEvents().GetAwaiter();
            }
            else
            {
                IsIOS = false;
                SelectedDateCommand = new DelegateCommand(new Action(() =>
                {
                    DateClick();
                }));
                // LoadDate is not awaited, so ShowValue here runs against the still-empty table;
                // LoadDate shows the selected day again once the table is filled.
                LoadDate().GetAwaiter();
                ShowValue();
            }
        }
        #endregion
        #region Calendar
        #region Properties
        private string _detail;
        /// <summary>
        /// Maps each midnight DateTime to the List&lt;ScheduleModel&gt; for that day; LoadDate
        /// fills it and ShowValue reads it.
        /// </summary>
        private Hashtable data = new Hashtable();
        public string Detail
        {
            get => _detail;
            set
            {
                if (string.Equals(_detail, value, StringComparison.Ordinal))
                    return;

                _detail = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<SpecialDate> _stdSpecialDates;
        public ObservableCollection<SpecialDate> StdSpecialDates
        {
            get { return _stdSpecialDates; }
            set
            {
                // Compares with the current value through the getter, so assigning the same
                // collection again raises no notice.
                if (Equals(StdSpecialDates, value))
                    return;
                _stdSpecialDates = value;
                OnPropertyChanged();
            }
        }
        private DelegateCommand _selectedDateCommand;
        public DelegateCommand SelectedDateCommand
        {
            get
            {
                return _selectedDateCommand;
            }
            private set
            {
                if (Equals(_selectedDateCommand, value)) return;
                _selectedDateCommand = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Methods
        async Task LoadDate()
        {
            // IsBusy is cleared after the try block, and the empty catch means that line runs
            // whether the load succeeds or throws.
            this.IsBusy = true;
            try
            {
                // The table is replaced before the request, so an earlier table is dropped even if
                // this load fails.
                data = new Hashtable();
                List<ScheduleModel> listEvents = new List<ScheduleModel>();
                ObservableCollection<SpecialDate> specialDates = new ObservableCollection<SpecialDate>();
                var _WSURI = new Uri($"{Constant.Path.WS_WEEKLY_SCHEDULE}{UserName}$$$$$${Code}");
                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.GetAsync(_WSURI);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    listEvents = JsonConvert.DeserializeObject<List<ScheduleModel>>(result);
                }
                // Only the first record of each day creates a SpecialDate, so a day's background
                // colour comes from its first record; later records for that day are just appended
                // to the day's list.
                foreach (var item in listEvents)
                {
                    DateTime time = new DateTime(item.year, item.month, item.dayOfMonth);
                    {
                        if (data.ContainsKey(time))
                        {
                            (data[time] as List<ScheduleModel>).Add(item);
                        }
                        else
                        {
                            var newlist = new List<ScheduleModel>();
                            newlist.Add(item);
                            data.Add(time, newlist);

                            SpecialDate sp = new SpecialDate(time);
                            // Substring(1) removes the first character of the colour text before
                            // FromHex parses it; an empty colour throws and ends the load before
                            // StdSpecialDates is set.
                            sp.BackgroundColor = Color.FromHex(item.color.Substring(1));
                            sp.TextColor = Color.White;
                            sp.BorderColor = Color.White;
                            sp.BorderWidth = 1;
                            sp.Selectable = true;
                            specialDates.Add(sp);
                        }
                    }
                }
                StdSpecialDates = specialDates;
                // Equals today's date at midnight, matching the key format in data, so ShowValue
                // finds today's records.
                SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                ShowValue();
            }
            catch { }
            this.IsBusy = false;
        }
        private void DateClick()
        {
            ShowValue();
        }
        private void ShowValue()
        {
            try
            {
                // Hashtable lookup compares DateTime values by ticks, so a SelectedDate carrying a
                // time of day finds no entry and clears Detail.
                if (data.ContainsKey(SelectedDate))
                {
                    Detail = "";
                    StringBuilder value = new StringBuilder();
                    IEnumerable enumData = data[SelectedDate] as IEnumerable;
                    {
                        List<ScheduleModel> items = enumData as List<ScheduleModel>;
                        // startTime and endTime are strings, so the "{0:t}" format is ignored and
                        // the text is used as stored; a record from 07:30 to 09:00 named Math adds
                        // "07:30-09:00 ", a line with Math, then a blank line.
                        foreach (var i in items)
                            value.AppendFormat("{0}-{1} \n{2}\n\n",
                                String.Format("{0:t}", i.startTime),
                                String.Format("{0:t}", i.endTime),
                                i.name);
                    }
                    // If the cast or loop throws, the catch leaves Detail as it was, which may be
                    // the empty string set just above.
                    Detail = value.ToString();
                }
                else
                {
                    Detail = "";
                }
            }
            catch { }
        }
        #endregion
        #endregion
    }
}
