/*
 * Drives a room booking form. It fetches the selectable time slots and building locations over
 * HTTP, fills in form defaults, and on submit validates the input and posts one JSON booking. The
 * constructor starts LoadData without awaiting it, so TimeRange, Location and the default
 * selections arrive through property-change notifications once both GET calls finish. Submit reads
 * the bound form properties and runs IsValidData. It then builds a BookRoom whose array of extra
 * entries depends on the event flags, and posts it. On success it clears the text fields and the
 * event flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class StdHB_CSVCPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Both read through to Settings on every access. They are sent as OPRID and CODE in the
        /// booking and are embedded in the query string of both lookups.
        /// </summary>
        public String UserName { get => Settings.UserName; }
        public String Code { get => Settings.Code; }

        DelegateCommand submitCommand;
        public DelegateCommand SubmitCommand
        {
            get => submitCommand;
            private set
            {
                // Returning on an identical value means PropertyChanged is raised only for a real
                // change; every setter in this class follows the same pattern.
                if (object.Equals(submitCommand, value))
                    return;
                submitCommand = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// This is SubmitCommand's can-execute predicate, and it reports the base view model's
        /// IsNotBusy flag at the moment the command asks.
        /// </summary>
        public bool CanSubmit()
        {
            return IsNotBusy;
        }

        public StdHB_CSVCPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            this.Title = AppResources.BookRoom;
            PageAppearingCommand = new DelegateCommand(
                                    () => OnPageAppearing());
            // DelegateCommand takes a synchronous action, so Submit is wrapped in an async lambda;
            // CanSubmit is supplied as the can-execute predicate.
            SubmitCommand = new DelegateCommand(async () => await Submit(), CanSubmit);


            // Constructors cannot await, so LoadData runs in the background. Until it finishes,
            // the collections, the selections and the text fields keep their initial values, which
            // are null.
            var t = LoadData();
            t.GetAwaiter();
        }

        /// <summary>
        /// Validation failures show their own message inside IsValidData, so on that path nothing
        /// is posted and no second message is added. Success and failure of the request are
        /// reported through MessageSuccess and MessageError.
        /// </summary>
        public async Task Submit()
        {
            IsBusy = true;
            this.Message = String.Empty;
            try
            {
                if (IsValidData())
                {
                    // Dates are formatted as yyyy-MM-dd, and the time slots are sent as their Id
                    // strings, so a start slot with Id 07:30 goes out as MEETING_TIME_START 07:30.
                    // The event name and content start empty and are filled only on the event
                    // path.
                    BookRoom bookRoom = new BookRoom
                    {
                        BLDG_CD = this.LocationSelected.BLDG_CD,
                        CODE = this.Code,
                        DATE_FROM = this.DateStart.ToString("yyyy-MM-dd"),
                        DESCR100 = this.UsingPurpose,
                        CALVIRIX_DIENTHOAIDD = this.Phone,
                        CALVIRIX_ND_HOINGHI = "",
                        CALVIRIX_TEN_HOINGHI = "",
                        MEETING_TIME_START = this.TimeStartSelected.Id,
                        MEETING_TIME_END = this.TimeEndSelected.Id,
                        OPRID = this.UserName,
                        TOTAL = this.Total
                    };


                    // extras collects one List_Dacdiemphong for each checked event option. For a
                    // booking that is not an event it stays empty, and an empty array is sent.
                    List<List_Dacdiemphong> extras = new List<List_Dacdiemphong>();
                    List_Dacdiemphong extra = new List_Dacdiemphong();

                    // CALVIRIX_OPT_XULY is "2" for an event booking and "1" otherwise.
                    if (this.IsEvent)
                    {
                        bookRoom.CALVIRIX_OPT_XULY = "2";
                        bookRoom.CALVIRIX_ND_HOINGHI = this.EventContent;
                        bookRoom.CALVIRIX_TEN_HOINGHI = this.EventName;
                        // The poster entry carries code SK_01 and the poster date range.
                        // IsValidData has already rejected a start date later than the end date.
                        if (this.IsEventPoster)
                        {
                            extra = new List_Dacdiemphong();
                            extra.ROOM_CHRSTC_1 = "SK_01";
                            extra.DATE_FROM_0 = DateStartPoster.ToString("yyyy-MM-dd");
                            extra.DATE_TO = DateEndPoster.ToString("yyyy-MM-dd");
                            extra.DESCR100_0 = AppResources.UsingPoster;
                            extra.DESCR50 = AppResources.UsingPoster;
                            extras.Add(extra);
                        }

                        if (this.IsEventTable)
                        {
                            extra = new List_Dacdiemphong();
                            extra.ROOM_CHRSTC_1 = "SK_02";
                            extra.DATE_FROM_0 = DateStartTable.ToString("yyyy-MM-dd");
                            extra.DATE_TO = DateEndTable.ToString("yyyy-MM-dd");
                            extra.DESCR100_0 = AppResources.UsingTable;
                            extra.DESCR50 = AppResources.UsingTable;
                            extras.Add(extra);
                        }

                        // This entry has no range of its own: both of its dates are the booking
                        // date and its descriptions are empty. Unlike the poster and table
                        // options, it has no check in IsValidData.
                        if (IsEventKhac)
                        {
                            extra = new List_Dacdiemphong();
                            extra.ROOM_CHRSTC_1 = "SK_03";
                            extra.DATE_FROM_0 = DateStart.ToString("yyyy-MM-dd");
                            extra.DATE_TO = DateStart.ToString("yyyy-MM-dd");
                            extra.DESCR100_0 = "";
                            extra.DESCR50 = "";
                            extras.Add(extra);
                        }
                    }
                    else
                    {
                        bookRoom.CALVIRIX_OPT_XULY = "1";
                    }

                    // An event with poster and table checked sends a two-element array, SK_01 then
                    // SK_02, in the order the checks above run.
                    bookRoom.List_DacDiemPhong = extras.ToArray();

                    // Accept goes on the client, but Content-Type has to be set on the
                    // StringContent below, because HttpClient does not accept content headers in
                    // DefaultRequestHeaders.
                    HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Add("Accept", "application/json");

                    var path = Constant.Path.BookRoom;
                    var content = new StringContent(JsonConvert.SerializeObject(bookRoom));
                    content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    // Only the status code decides success; the response body is not read.
                    var response = await client.PostAsync(path, content);
                    if (response.IsSuccessStatusCode)
                    {
                        MessageSuccess(AppResources.SubmitSuccess);
                        // After success, the text inputs and IsEvent are reset. The location,
                        // date, time slots, Total, and the poster, table and IsEventKhac flags and
                        // dates keep their values for the next booking.
                        Phone = "";
                        UsingPurpose = "";
                        EventName = "";
                        EventContent = "";
                        IsEvent = false;
                    }
                    else
                    {
                        MessageError(AppResources.Failed);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from validation or from building and sending the request end up here
                // with the generic failure message. One example is a null selection; another is
                // Phone still being null because LoadData has not finished.
                MessageError(AppResources.Failed);
            }
            // This line follows the try/catch, so IsBusy is cleared on every path, including
            // validation failure and exceptions.
            IsBusy = false;
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, and each one shows the same
        /// Data_Invalid message. A start of 09:00 with an end of 09:00 fails because equal times
        /// are rejected, and a 7-character phone fails. Total "abc" passes, because only its length
        /// is checked.
        /// </summary>
        private bool IsValidData()
        {
            // A null selection throws before parsing, and TimeSpan.Parse throws on an Id it cannot
            // read. Both exceptions reach the catch in Submit.
            TimeSpan start = TimeSpan.Parse(TimeStartSelected.Id);
            TimeSpan end = TimeSpan.Parse(TimeEndSelected.Id);

            if (start >= end)
            {
                MessageError(AppResources.Data_Invalid);
                return false;
            }
            if (this.Phone.Length < 8)
            {
                MessageError(AppResources.Data_Invalid);
                return false;
            }

            if (this.UsingPurpose.Length < 3)
            {
                MessageError(AppResources.Data_Invalid);
                return false;
            }

            if (this.Total.Length <= 0)
            {
                MessageError(AppResources.Data_Invalid);
                return false;
            }

            if (IsEvent)
            {
                // Event name and content each need at least three characters, because a length of
                // 2 or less is rejected.
                if (EventName.Length <= 2 || EventContent.Length <= 2)
                {
                    MessageError(AppResources.Data_Invalid);
                    return false;
                }

                // A range may cover a single day; only a start later than the end fails.
                if (IsEventPoster && DateStartPoster > DateEndPoster)
                {
                    MessageError(AppResources.Data_Invalid);
                    return false;
                }

                if (IsEventTable && DateStartTable > DateEndTable)
                {
                    MessageError(AppResources.Data_Invalid);
                    return false;
                }
            }
           
            return true;
        }

        DelegateCommand pageAppearingCommand;
        public DelegateCommand PageAppearingCommand
        {
            get => pageAppearingCommand;
            private set
            {
                if (object.Equals(pageAppearingCommand, value))
                    return;
                pageAppearingCommand = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The handler has no body, so showing the page again reloads neither the slots nor the
        /// locations.
        /// </summary>
        void OnPageAppearing()
        {
        }

        /// <summary>
        /// TimeRange must be assigned before FirstOrDefault() and LastOrDefault() below. With an
        /// empty slot list no slot is selected, and the defaults after it are still set.
        /// </summary>
        async Task LoadData()
        {
            // The two lookups run one after the other, not in parallel. A null result from a
            // failed request becomes an empty collection, so the bindings never see null.
            var timeRange = await LoadTimeRange();
            if(timeRange != null)
            {
                TimeRange = new ObservableCollection<TimeItem>(timeRange);
            }
            else
            {
                TimeRange = new ObservableCollection<TimeItem>();
            }

            var locations = await LoadLocation();
            if(locations != null)
            {
                Location = new ObservableCollection<RoomLocation>(locations);
                // This preselects the location whose BLDG_CD is "NVT". If none matches,
                // LocationSelected stays null, and reading its BLDG_CD in Submit throws into
                // Submit's catch.
                LocationSelected = Location.Where(p => p.BLDG_CD == "NVT").FirstOrDefault();
            }
            else
            {
                Location = new ObservableCollection<RoomLocation>();
            }

            // The booking date and the picker's lower bound both start at the current moment, and
            // the upper bound is two calendar months later.
            DateStart = System.DateTime.Now;
            // DateStartString is a dd-MM-yyyy copy taken only here; the DateStart setter does not
            // refresh it.
            DateStartString = DateStart.ToString("dd-MM-yyyy");
            MaxDate = System.DateTime.Now.AddMonths(2);
            MinDate = System.DateTime.Now;

            // By default the selection spans the whole list, first slot as start and last as end.
            // That passes the start-before-end check when the slots arrive in ascending order.
            TimeStartSelected = TimeRange.FirstOrDefault();
            TimeEndSelected = TimeRange.LastOrDefault();

            Phone = "";
            // Total starts as "3", so the non-empty check passes unless the user clears the field.
            Total = "3";
            UsingPurpose = "";
            EventContent = "";
            EventName = "";

            // The poster and table ranges default to a single day equal to the booking date, which
            // satisfies their start-not-after-end checks.
            DateStartPoster = DateStart;
            DateEndPoster = DateStartPoster;
            DateStartTable = DateStart;
            DateEndTable = DateStartTable;
        }

        /// <summary>
        /// Returns the deserialized location list, or null on a non-success status or any
        /// exception. For user u with code c, the text u$$$$$$c is appended to
        /// Constant.Path.RoomLocation.
        /// </summary>
        async Task<List<RoomLocation>> LoadLocation()
        {
            try
            {
                var param = $"{UserName}$$$$$${Code}";
                HttpClient client = new HttpClient();
                var uri = new Uri($"{Constant.Path.RoomLocation}{param}");

                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<RoomLocation>>(content);
                }
            }
            catch (Exception e)
            {

            }
            return null;
        }

        /// <summary>
        /// The body is expected to be a JSON array of strings and is parsed by hand rather than
        /// with JsonConvert. Returns null on a non-success status or any exception.
        /// </summary>
        async Task<List<TimeItem>> LoadTimeRange()
        {
            try
            {
                var param = $"{UserName}$$$$$${Code}";
                HttpClient client = new HttpClient();
                var uri = new Uri($"{Constant.Path.TimeRange}{param}");

                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // Brackets and double quotes are stripped first, so ["07:00","07:30"] becomes
                    // 07:00,07:30.
                    content = content.Replace("[", "").Replace("]", "").Replace("\"", "");
                    // Splitting on commas gives one TimeItem per piece, here Ids 07:00 and 07:30.
                    // Any space after a comma stays in the Id, and an empty array yields one
                    // TimeItem with an empty Id.
                    return content.Split(",").Select(item => new TimeItem { Id = item}).ToList();
                }
            }
            catch (Exception e)
            {

            }
            return null;
        }

        string phone;
        /// <summary>
        /// Sent as CALVIRIX_DIENTHOAIDD; IsValidData requires at least 8 characters.
        /// </summary>
        public string Phone
        {
            get => phone;
            set
            {
                if (string.Equals(phone, value, System.StringComparison.Ordinal))
                    return;
                phone = value;
                OnPropertyChanged();
            }
        }

        string dateStartString;
        public string DateStartString
        {
            get => dateStartString;
            set
            {
                if (string.Equals(dateStartString, value, System.StringComparison.Ordinal))
                    return;
                dateStartString = value;
                OnPropertyChanged();
            }
        }

        DateTime dateStart;
        /// <summary>
        /// Sent as DATE_FROM, and also used for both dates of the IsEventKhac entry.
        /// </summary>
        public DateTime DateStart
        {
            get => dateStart;
            set
            {
                if (DateTime.Equals(dateStart, value))
                    return;
                dateStart = value;
                OnPropertyChanged();
            }
        }


        DateTime maxDate;
        /// <summary>
        /// MaxDate and MinDate are set only in LoadData and exposed for binding; Submit does not
        /// compare DateStart against them.
        /// </summary>
        public DateTime MaxDate
        {
            get => maxDate;
            set
            {
                if (DateTime.Equals(maxDate, value))
                    return;
                maxDate = value;
                OnPropertyChanged();
            }
        }

        DateTime minDate;
        public DateTime MinDate
        {
            get => minDate;
            set
            {
                if (DateTime.Equals(minDate, value))
                    return;
                minDate = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<TimeItem> timeRange;
        /// <summary>
        /// Filled from LoadTimeRange; its items are the choices for TimeStartSelected and
        /// TimeEndSelected.
        /// </summary>
        public ObservableCollection<TimeItem> TimeRange
        {
            get => timeRange;
            set
            {
                if (object.Equals(TimeRange, value))
                    return;
                timeRange = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<RoomLocation> location;
        public ObservableCollection<RoomLocation> Location
        {
            get => location;
            set
            {
                if (object.Equals(Location, value))
                    return;
                location = value;
                OnPropertyChanged();
            }
        }

        RoomLocation locationSelected;
        /// <summary>
        /// Only its BLDG_CD is sent with the booking.
        /// </summary>
        public RoomLocation LocationSelected
        {
            get => locationSelected;
            set
            {
                if (object.Equals(locationSelected, value))
                    return;
                locationSelected = value;
                OnPropertyChanged();
            }
        }

        // Time start TimeItem
        TimeItem timeStartSelected;
        /// <summary>
        /// Its Id must parse as a TimeSpan earlier than the end slot's Id.
        /// </summary>
        public TimeItem TimeStartSelected
        {
            get => timeStartSelected;
            set
            {
                if (object.Equals(timeStartSelected, value))
                    return;
                timeStartSelected = value;
                OnPropertyChanged();
            }
        }


        // Time End TimeItem
        TimeItem timeEndSelected;
        public TimeItem TimeEndSelected
        {
            get => timeEndSelected;
            set
            {
                if (object.Equals(timeEndSelected, value))
                    return;
                timeEndSelected = value;
                OnPropertyChanged();
            }
        }


        string total;
        /// <summary>
        /// Kept as text and sent unchanged; validation only requires it to be non-empty.
        /// </summary>
        public string Total
        {
            get => total;
            set
            {
                if (string.Equals(total, value, System.StringComparison.Ordinal))
                    return;
                total = value;
                OnPropertyChanged();
            }
        }

        string usingPurpose;
        /// <summary>
        /// Sent as DESCR100; it must have at least 3 characters.
        /// </summary>
        public string UsingPurpose
        {
            get => usingPurpose;
            set
            {
                if (string.Equals(usingPurpose, value, System.StringComparison.Ordinal))
                    return;
                usingPurpose = value;
                OnPropertyChanged();
            }
        }

        bool isEvent;
        /// <summary>
        /// Chooses the event path in both Submit and IsValidData.
        /// </summary>
        public bool IsEvent
        {
            get => isEvent;
            set
            {
                if (isEvent == value)
                    return;
                isEvent = value;
                OnPropertyChanged();
            }
        }

        string eventName;
        /// <summary>
        /// Sent only when IsEvent is true, as CALVIRIX_TEN_HOINGHI.
        /// </summary>
        public string EventName
        {
            get => eventName;
            set
            {
                if (string.Equals(eventName, value, System.StringComparison.Ordinal))
                    return;
                eventName = value;
                OnPropertyChanged();
            }
        }

        string eventContent;
        public string EventContent
        {
            get => eventContent;
            set
            {
                if (string.Equals(eventContent, value, System.StringComparison.Ordinal))
                    return;
                eventContent = value;
                OnPropertyChanged();
            }
        }

        bool isEventPoster;
        /// <summary>
        /// Adds the SK_01 entry and turns on the poster date check. The poster dates are read only
        /// when this flag and IsEvent are both true.
        /// </summary>
        public bool IsEventPoster
        {
            get => isEventPoster;
            set
            {
                if (isEventPoster == value)
                    return;
                isEventPoster = value;
                OnPropertyChanged();
            }
        }

        DateTime dateStartPoster;
        public DateTime DateStartPoster
        {
            get => dateStartPoster;
            set
            {
                if (DateTime.Equals(dateStartPoster, value))
                    return;
                dateStartPoster = value;
                OnPropertyChanged();
            }
        }

        DateTime dateEndPoster;
        public DateTime DateEndPoster
        {
            get => dateEndPoster;
            set
            {
                if (DateTime.Equals(dateEndPoster, value))
                    return;
                dateEndPoster = value;
                OnPropertyChanged();
            }
        }

        bool isEventTable;
        /// <summary>
        /// Adds the SK_02 entry and turns on the table date check, again only when IsEvent is also
        /// true.
        /// </summary>
        public bool IsEventTable
        {
            get => isEventTable;
            set
            {
                if (isEventTable == value)
                    return;
                isEventTable = value;
                OnPropertyChanged();
            }
        }

        DateTime dateStartTable;
        public DateTime DateStartTable
        {
            get => dateStartTable;
            set
            {
                if (DateTime.Equals(dateStartTable, value))
                    return;
                dateStartTable = value;
                OnPropertyChanged();
            }
        }

        DateTime dateEndTable;
        public DateTime DateEndTable
        {
            get => dateEndTable;
            set
            {
                if (DateTime.Equals(dateEndTable, value))
                    return;
                dateEndTable = value;
                OnPropertyChanged();
            }
        }

        bool isEventKhac;
        /// <summary>
        /// Adds the SK_03 entry, but only when IsEvent is also true.
        /// </summary>
        public bool IsEventKhac
        {
            get => isEventKhac;
            set
            {
                if (isEventKhac == value)
                    return;
                isEventKhac = value;
                OnPropertyChanged();
            }
        }

    }
}
