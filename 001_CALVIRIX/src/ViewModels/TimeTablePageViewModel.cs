/*
 * Backs the timetable page: it loads the user's term list, then the schedule for the chosen term,
 * and shows it in one of two calendar forms chosen by platform. On iOS, LoadEvents groups the
 * entries by day into an EventCollection. Elsewhere, LoadDate groups them into the data Hashtable
 * and a list of coloured SpecialDates, and ShowValue writes the entries of SelectedDate into
 * Detail. GetScheduleByTerm serves the schedule from the Settings.StdTimeTable cache when it is
 * set and fetches it otherwise, which is why the term list is awaited first. Refresh clears that
 * cache and reruns the platform's load.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Xamarin.Plugin.Calendar.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using XamForms.Controls;

namespace CALVIRIX.ViewModels
{
    public class TimeTablePageViewModel : BaseViewModel
    {
        private DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get => _refreshCommand;
            private set
            {
                if (Equals(_refreshCommand, value))
                    return;

                _refreshCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Both are read from Settings on every access and spliced into the service URLs with a
        /// literal separator.
        /// </summary>
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;

        private bool _isIOS;
        public bool IsAndroid => !IsIOS;
        public bool IsIOS
        {
            get => _isIOS;
            set
            {
                if (value == _isIOS)
                {
                    return;
                }

                _isIOS = value;
                // IsAndroid is derived from IsIOS, so it is raised along with it.
                OnPropertyChanged("IsAndroid");
                OnPropertyChanged("IsIOS");
            }
        }

        private DelegateCommand _pageAppearingCommand;
        public DelegateCommand PageAppearingCommand
        {
            get => _pageAppearingCommand;
            private set
            {
                if (Equals(_pageAppearingCommand, value))
                    return;

                _pageAppearingCommand = value;
                OnPropertyChanged();
            }
        }

        private string _currentTerm;
        public string CurrentTerm
        {
            get => this._currentTerm;
            set
            {
                if (string.Equals(this._currentTerm, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._currentTerm = value;
                OnPropertyChanged();
            }
        }

        private List<string> _termList;
        public List<string> TermList
        {
            get => _termList;
            set
            {
                if (Equals(this.TermList, value))
                {
                    return;
                }
                _termList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shared by GetTermList and GetScheduleByTerm; GetSchedule creates its own client instead.
        /// </summary>
        private HttpClient client = new HttpClient();
        public TimeTablePageViewModel(INavigationService navigationService, IPageDialogService dialog)
        : base(navigationService, dialog)
        {
            Title = AppResources.TimeTable;
            RefreshCommand = new DelegateCommand(async () => await Submit(), CanSubmit);
            PageAppearingCommand = new DelegateCommand(async () => await OnPageAppearing());

            // The platform decides which calendar is loaded below and which load Submit reruns.
            IsIOS = Device.RuntimePlatform == "iOS";

            this.CalendarEvents = new EventCollection();

            // Started here so that both branches can await it before loading the schedule, which
            // depends on CurrentTerm.
            var termList = this.GetTermList();

            if (this.IsIOS)
            {
                Task.Run(async () =>
                {
                    // The term list comes first, failed or not, so the load knows the term.
                    await Task.WhenAny(termList);
                    await LoadEvents();
                });
                return;
            }
            else
            {
                Task.Run(async () =>
                {
                    // Set only on the non-iOS path, where tapping a date refreshes Detail.
                    this.SelectedDateCommand = new DelegateCommand(() => DateClick());
                    await Task.WhenAny(termList);
                    await LoadDate();
                    this.ShowValue();
                });
            }
        }

        private async Task GetTermList()
        {
            var url = new Uri($"{Helpers.Constant.Path.WS_SCHEDULING_TERMLIST}{UserName}$$$$$${Code}");
            var response = await this.client.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                this.TermList = JsonConvert.DeserializeObject<List<string>>(content);

                // A saved Settings.TermCalendar, which GetScheduleByTerm writes after a fetch,
                // wins over the first term in the list. On a failed request TermList and
                // CurrentTerm stay unset, and the schedule is then read from the cache alone.
                if (string.IsNullOrEmpty(Settings.TermCalendar))
                {
                    this.CurrentTerm = this.TermList.FirstOrDefault();
                }
                else
                {
                    this.CurrentTerm = Settings.TermCalendar;
                }
            }
        }

        #region PGStudent
        public System.Windows.Input.ICommand DayTappedCommand
        {
            get
            {
                // A new command object is built on every read of this property, as with the swipe
                // commands below.
                return new Command<DateTime>(async (date) => await this.DayTapped(date));
            }
        }

        public System.Windows.Input.ICommand SwipeLeftCommand
        {
            get
            {
                // Left and right swipes move the shown month by two in either direction; an up
                // swipe goes back to today.
                return new Command(() => this.MonthYear = this.MonthYear.AddMonths(2));
            }
        }

        public System.Windows.Input.ICommand SwipeRightCommand
        {
            get
            {
                return new Command(() => this.MonthYear = this.MonthYear.AddMonths(-2));
            }
        }

        public System.Windows.Input.ICommand SwipeUpCommand
        {
            get
            {
                return new Command(() => this.MonthYear = DateTime.Today);
            }
        }

        public System.Windows.Input.ICommand EventSelectedCommand
        {
            get
            {
                return new Command(async (item) => await this.ExecuteEventSelectedCommand(item));
            }
        }

        private EventCollection _events;
        public EventCollection Events
        {
            get => this._events;
            set
            {
                if (Equals(_events, value))
                    return;

                this._events = value;
                OnPropertyChanged();
            }
        }

        private EventCollection _calendarEvents;
        public EventCollection CalendarEvents
        {
            get => this._calendarEvents;
            set
            {
                if (Equals(_calendarEvents, value))
                    return;

                this._calendarEvents = value;
                OnPropertyChanged();
            }
        }

        private async Task LoadEvents()
        {
            IsBusy = true;
            try
            {
                // Replaced with an empty collection first, so the calendar is cleared while the
                // schedule loads.
                this.CalendarEvents = new EventCollection();
                this.Events = new EventCollection();
                var scheduleModels = await GetScheduleByTerm();
                foreach (var scheduleModel in scheduleModels)
                {

                    // Entries are keyed by calendar date at midnight, so all the classes on one
                    // day share a key.
                    var date = new DateTime(scheduleModel.year, scheduleModel.month, scheduleModel.dayOfMonth);

                    var cls = new AdvancedEventModel
                    {
                        Name = scheduleModel.name,
                        Starting = DateTime.Parse(scheduleModel.startTime),
                        Ending = DateTime.Parse(scheduleModel.endTime),
                        Description = ""
                    };

                    if (this.Events.ContainsKey(date))
                    {
                        (this.Events[date] as List<AdvancedEventModel>).Add(cls);
                    }
                    else
                    {
                        var lst = new List<AdvancedEventModel>
                        {
                            cls
                        };

                        // The first entry of a day supplies that day's indicator colour, and the
                        // first character of its colour string is dropped before parsing, so
                        // "#3366CC" becomes "3366CC".
                        this.Events.Add(date, new Generics.DayEventCollection<AdvancedEventModel>(lst)
                        {
                            EventIndicatorColor = Color.FromHex(scheduleModel.color.Substring(1)),
                            EventIndicatorSelectedColor = Color.IndianRed
                        });
                    }
                }
                // The filled collection is assigned only at the end, so the calendar sees a single
                // change.
                this.CalendarEvents = this.Events;
            }
            catch (Exception ex)
            {
                // After any failure, such as an unparsable time, CalendarEvents stays empty while
                // Events may hold a partial set; IsBusy is still reset below.
                LogDb.Instance.Error(this.ToString(), System.Reflection.MethodBase.GetCurrentMethod().Name + "::ex:" + ex.Message);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Maps each entry to an event with only its name and start time, without the end time or
        /// the per-day grouping that LoadEvents applies.
        /// </summary>
        private IEnumerable<AdvancedEventModel> GenerateEvents(IEnumerable<ScheduleModel> scheduleModels)
        {

            var events = new List<AdvancedEventModel>();

            foreach (var scheduleModel in scheduleModels)
            {
                events.Add(new AdvancedEventModel
                {
                    Name = scheduleModel.name,
                    Starting = Convert.ToDateTime(scheduleModel.startTime)
                });
            }

            return events;
        }

        private DateTime _monthYear = DateTime.Today;
        public DateTime MonthYear
        {
            get => _monthYear;
            set
            {
                if (DateTime.Equals(_monthYear, value))
                    return;

                // Raising the swipe commands makes bindings read them again, and each read returns
                // a new command.
                this.SetProperty(ref this._monthYear, value);

                OnPropertyChanged("SwipeLeftCommand");
                OnPropertyChanged("SwipeRightCommand");
            }
        }

        private DateTime _selectedDate = DateTime.Today;
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (DateTime.Equals(_selectedDate, value))
                    return;

                this.SetProperty(ref this._selectedDate, value);
            }
        }

        /// <summary>
        /// Both follow the device clock, not MonthYear or SelectedDate.
        /// </summary>
        public int Month => DateTime.Now.Month;

        public int Year => DateTime.Now.Year;

        private async Task DayTapped(DateTime date)
        {
        }

        private async Task ExecuteEventSelectedCommand(object item)
        {
            var selectedEvent = item as AdvancedEventModel;
            if (selectedEvent == null)
                return;
        }
        #endregion

        #region Dates

        private string _detail;
        public string Detail
        {
            get => this._detail;
            set
            {
                if (string.Equals(this._detail, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._detail = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<SpecialDate> _stdSpecialDates;
        public ObservableCollection<SpecialDate> StdSpecialDates
        {
            get => this._stdSpecialDates;
            set
            {
                if (Equals(_stdSpecialDates, value))
                    return;

                this._stdSpecialDates = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _selectedDateCommand;
        public DelegateCommand SelectedDateCommand
        {
            get => _selectedDateCommand;
            private set
            {
                if (Equals(_selectedDateCommand, value))
                    return;

                _selectedDateCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Maps each midnight date to the list of ScheduleModels on that day; LoadDate rebuilds it
        /// and ShowValue reads it.
        /// </summary>
        private Hashtable data = new Hashtable();
        private async Task LoadDate()
        {
            IsBusy = true;
            try
            {
                data = new Hashtable();
                var sdates = new ObservableCollection<SpecialDate>();
                var scheduleModels = await GetScheduleByTerm();
                foreach (var scheduleModel in scheduleModels)
                {
                    var date = new DateTime(scheduleModel.year, scheduleModel.month, scheduleModel.dayOfMonth);
                    // Hashtable keys are boxed DateTimes compared by value, so a later entry on
                    // the same day joins the existing list.
                    if (data.ContainsKey(date))
                    {
                        ((List<ScheduleModel>)data[date]).Add(scheduleModel);
                    }
                    else
                    {
                        var l = new List<ScheduleModel>
                        {
                            scheduleModel
                        };
                        data.Add(date, l);

                        // Only the first entry of a day creates a SpecialDate, so that entry's
                        // colour marks the day.
                        var newSdate = new SpecialDate(date);
                        newSdate.BackgroundColor = Color.FromHex(scheduleModel.color.Substring(1));
                        newSdate.TextColor = Color.White;
                        newSdate.BorderColor = Color.White;
                        newSdate.BorderWidth = 1;
                        newSdate.Selectable = true;
                        sdates.Add(newSdate);
                    }
                }

                this.StdSpecialDates = sdates;

                // Today at midnight, so that the lookup in ShowValue can match the keys built
                // above.
                this.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0, 0);

                this.ShowValue();
            }
            catch (Exception)
            {

            }
            // Errors inside the try are ignored, and IsBusy is reset either way.
            IsBusy = false;
        }

        private void DateClick()
        {
            ShowValue();
        }

        private void ShowValue()
        {
            try
            {
                // Only an exact key match works: a SelectedDate carrying a time of day finds no
                // entry and clears Detail.
                if (data.ContainsKey(this.SelectedDate))
                {
                    this.Detail = "";
                    var l = (List<ScheduleModel>)data[this.SelectedDate];
                    var b = new System.Text.StringBuilder();
                    foreach (var scheduleModel in l)
                    {
                        // Each entry is written as its start and end times on one line and its
                        // name on the next, followed by a blank line.
                        b.AppendFormat("{0}-{1} \n{2}\n\n"
                            , $"{scheduleModel.startTime:t}"
                            , $"{scheduleModel.endTime:t}"
                            , scheduleModel.name);
                    }
                    this.Detail = b.ToString();
                }
                else
                {
                    this.Detail = "";
                }
            }
            catch
            {

            }
        }
        #endregion

        /// <summary>
        /// Returns the cached timetable from Settings when one is present. Otherwise it fetches the
        /// whole schedule without a term, caches the raw body and parses it. A failed request
        /// returns an empty list and leaves the cache empty.
        /// </summary>
        private async Task<List<ScheduleModel>> GetSchedule()
        {
            var listEvents = new List<ScheduleModel>();
            if (string.IsNullOrEmpty(Settings.StdTimeTable))
            {
                var client = new HttpClient();
                var url = new Uri($"{Helpers.Constant.Path.WS_SCHEDULING}{UserName}$$$$$${Code}");
                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var r = await response.Content.ReadAsStringAsync();
                    Settings.StdTimeTable = r;

                    return JsonConvert.DeserializeObject<List<ScheduleModel>>(r);
                }
            }
            else
            {
                return JsonConvert.DeserializeObject<List<ScheduleModel>>(Settings.StdTimeTable);
            }
            return listEvents;
        }

        private async Task<List<ScheduleModel>> GetScheduleByTerm()
        {
            // Without a term nothing is fetched: the cached text is parsed, and a null result
            // becomes an empty list.
            if (string.IsNullOrEmpty(this.CurrentTerm))
            {
                return JsonConvert.DeserializeObject<List<ScheduleModel>>(Settings.StdTimeTable) ?? new List<ScheduleModel>();
            }
            else
            {
                // Only the part before the first "--" is sent, so a term "A--B" requests A.
                var terms = this.CurrentTerm.Split(new string[] { "--" }, StringSplitOptions.None);
                var listEvents = new List<ScheduleModel>();

                // A non-empty cache is returned as it is, whatever term it was fetched for; Submit
                // clears it to force a new request.
                if (string.IsNullOrEmpty(Settings.StdTimeTable))
                {
                    var url = new Uri($"{Helpers.Constant.Path.WS_SCHEDULINGBYTERM}{UserName}$$$$$${Code}$$$$$${terms.FirstOrDefault()}");
                    var response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        var r = await response.Content.ReadAsStringAsync();
                        // The body and the term it belongs to are saved together, so GetTermList
                        // restores this term the next time the page loads.
                        Settings.StdTimeTable = r;
                        Settings.TermCalendar = this.CurrentTerm;
                        return JsonConvert.DeserializeObject<List<ScheduleModel>>(r);
                    }
                }
                else
                {
                    return JsonConvert.DeserializeObject<List<ScheduleModel>>(Settings.StdTimeTable);
                }
                // A failed request gives an empty list and leaves both settings unchanged.
                return listEvents;
            }
        }

        private async Task OnPageAppearing()
        {
        }

        public bool CanSubmit()
        {
            // Refresh is blocked while a load is running.
            return IsNotBusy;
        }

        private async Task Submit()
        {
            if (await Confirm(AppResources.Confirm_Message + AppResources.RefreshTimeTable.ToLower() + "?"))
            {
                // Emptying the cache makes GetScheduleByTerm fetch again for CurrentTerm instead
                // of reusing the old timetable.
                Settings.StdTimeTable = "";
                if (this.IsIOS)
                {
                    await LoadEvents();
                }
                else
                {
                    await LoadDate();
                    this.ShowValue();
                }
            }
        }
    }
}
