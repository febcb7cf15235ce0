/*
 * Backs the page for adding an absence request. The constructor reads a JSON payload from
 * Settings.ObjectParameter and fills the pickers for absence types, names, reasons and partial-day
 * options, and it shows the remaining sick and annual leave. Choosing a type through
 * FilterSelectedIndexChangedCommand refills the name and reason lists from that type's
 * dictionaries, and choosing a start date keeps the end date at or after it. SaveCommand runs
 * Validate, which collects failed rules into one newline-separated message. Only when that message
 * is empty does DoSave post the request as JSON and react to the response text. Holidays and
 * RemainingLeave from the payload feed both the date rules and the leave-balance rule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using CALVIRIX.Helpers;
using CALVIRIX.Models;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Each bindable property raises a change notification only when the new value differs from the
    /// stored one, so assigning an equal value does not refresh the view.
    /// </summary>
    public class EmpAddAbsReqPageViewModel : BaseViewModel
    {
        #region Public Properties

        private DelegateCommand _startDateSelectedCommand;

        public DelegateCommand StartDateSelectedCommand
        {
            get => _startDateSelectedCommand;
            private set
            {
                if (Equals(_startDateSelectedCommand, value)) return;
                _startDateSelectedCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _filterSelectedIndexChangedCommand;

        public DelegateCommand FilterSelectedIndexChangedCommand
        {
            get => _filterSelectedIndexChangedCommand;
            private set
            {
                if (Equals(_filterSelectedIndexChangedCommand, value)) return;
                _filterSelectedIndexChangedCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _saveCommand;

        public DelegateCommand SaveCommand
        {
            get => _saveCommand;
            private set
            {
                if (Equals(_saveCommand, value)) return;
                _saveCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read from Settings on every access, and sent with the request as OPRID and CODE.
        /// </summary>
        public string UserName => Settings.UserName;

        public string Code => Settings.Code;

        /// <summary>
        /// Payload set in the constructor. It supplies the type dictionary, the holidays and the
        /// RemainingLeave balances, which the code reads as days keyed by reason code.
        /// </summary>
        private AbsenseData _myAbsenseData;

        public AbsenseData MyAbsenseData
        {
            get => _myAbsenseData;
            set
            {
                if (Equals(_myAbsenseData, value)) return;
                _myAbsenseData = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Filled by LoadData from the payload, and its values become the AbsenseTypes picker list.
        /// </summary>
        public Dictionary<string, AbsenseType> AbsenseTypeDict;

        private ObservableCollection<AbsenseType> _absenseTypes;

        public ObservableCollection<AbsenseType> AbsenseTypes
        {
            get => _absenseTypes;
            set
            {
                if (Equals(AbsenseTypes, value)) return;
                _absenseTypes = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<PinTake> _pinTakes;

        public ObservableCollection<PinTake> PinTakes
        {
            get => _pinTakes;
            set
            {
                if (Equals(PinTakes, value)) return;
                _pinTakes = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<PartialDay> _partialDays;

        public ObservableCollection<PartialDay> PartialDays
        {
            get => _partialDays;
            set
            {
                if (Equals(PartialDays, value)) return;
                _partialDays = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holiday dates from the payload. Validate and CalculateDuration test them with exact
        /// DateTime equality, so a time-of-day part on either side prevents a match.
        /// </summary>
        public List<DateTime> Holidays;

        private ObservableCollection<AbsenseReason> _absenseReasons;

        public ObservableCollection<AbsenseReason> AbsenseReasons
        {
            get => _absenseReasons;
            set
            {
                if (Equals(AbsenseReasons, value)) return;
                _absenseReasons = value;
                OnPropertyChanged();
            }
        }

        private AbsenseType _selectedAbsenseType;

        public AbsenseType SelectedAbsenseType
        {
            get => _selectedAbsenseType;
            set
            {
                if (Equals(_selectedAbsenseType, value)) return;
                _selectedAbsenseType = value;
                OnPropertyChanged();
            }
        }

        private PinTake _selectedAbsenseName;

        public PinTake SelectedAbsenseName
        {
            get => _selectedAbsenseName;
            set
            {
                if (Equals(_selectedAbsenseName, value)) return;
                _selectedAbsenseName = value;
                OnPropertyChanged();
            }
        }

        private AbsenseReason _selectedAbsenseReason;

        public AbsenseReason SelectedAbsenseReason
        {
            get => _selectedAbsenseReason;
            set
            {
                if (Equals(_selectedAbsenseReason, value)) return;
                _selectedAbsenseReason = value;
                OnPropertyChanged();
            }
        }

        private PartialDay _selectedPartialDay;

        public PartialDay SelectedPartialDay
        {
            get => _selectedPartialDay;
            set
            {
                if (Equals(_selectedPartialDay, value)) return;
                _selectedPartialDay = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Display strings for the remaining balances, set only when the payload's RemainingLeave
        /// has exactly two entries.
        /// </summary>
        private string _sickLeaveDays;

        public string SickLeaveDays
        {
            get => _sickLeaveDays;
            set
            {
                if (string.Equals(_sickLeaveDays, value, StringComparison.Ordinal)) return;
                _sickLeaveDays = value;
                OnPropertyChanged();
            }
        }

        private string _annualLeaveDays;

        public string AnnualLeaveDays
        {
            get => _annualLeaveDays;
            set
            {
                if (string.Equals(_annualLeaveDays, value, StringComparison.Ordinal)) return;
                _annualLeaveDays = value;
                OnPropertyChanged();
            }
        }

        private string _sickLeaveHours;

        public string SickLeaveHours
        {
            get => _sickLeaveHours;
            set
            {
                if (string.Equals(_sickLeaveHours, value, StringComparison.Ordinal)) return;
                _sickLeaveHours = value;
                OnPropertyChanged();
            }
        }

        private string _annualLeaveHours;

        public string AnnualLeaveHours
        {
            get => _annualLeaveHours;
            set
            {
                if (string.Equals(_annualLeaveHours, value, StringComparison.Ordinal)) return;
                _annualLeaveHours = value;
                OnPropertyChanged();
            }
        }

        private DateTime _endDate;

        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                if (DateTime.Equals(_endDate, value)) return;
                _endDate = value;
                OnPropertyChanged();
            }
        }

        private DateTime _startDate;

        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                if (DateTime.Equals(_startDate, value)) return;
                _startDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Lowest end date the picker offers, and StartDateSelected keeps it equal to StartDate.
        /// </summary>
        private DateTime _minimumEndDate;

        public DateTime MinimumEndDate
        {
            get => _minimumEndDate;
            set
            {
                if (DateTime.Equals(_minimumEndDate, value)) return;
                _minimumEndDate = value;
                OnPropertyChanged();
            }
        }

        private int? _indexAbsenceName;

        public int? IndexAbsenceName
        {
            get => _indexAbsenceName;
            set
            {
                if (Nullable.Equals(IndexAbsenceName, value)) return;
                _indexAbsenceName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Cleared by FilterSelectedIndexChanged when the first reason is not NP, NO or NKL, and at
        /// the same time the partial day is reset to the default entry.
        /// </summary>
        private bool _enablePartialDay;

        public bool EnablePartialDay
        {
            get => _enablePartialDay;
            set
            {
                if (_enablePartialDay == value) return;
                _enablePartialDay = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set false after a successful save, and true again after a duplicate or failed response.
        /// </summary>
        private bool _enableSave;

        public bool EnableSave
        {
            get => _enableSave;
            set
            {
                if (_enableSave == value) return;
                _enableSave = value;
                OnPropertyChanged();
            }
        }

        private string _comments;

        public string Comments
        {
            get => _comments;
            set
            {
                if (string.Equals(_comments, value, StringComparison.Ordinal)) return;
                _comments = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Can-execute check for SaveCommand: it allows saving only while IsNotBusy is true.
        /// </summary>
        public bool CanSubmit()
        {
            return IsNotBusy;
        }

        #endregion

        #region Constructor
        public EmpAddAbsReqPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            Title = AppResources.Request_AddNew;

            StartDateSelectedCommand = new DelegateCommand(() =>
            {
                StartDateSelected();
            });

            SaveCommand = new DelegateCommand(async () =>
            {
                await Submit();
            }, CanSubmit);

            FilterSelectedIndexChangedCommand = new DelegateCommand(() =>
            {
                FilterSelectedIndexChanged();
            });

            // Both dates start at today's date, with no time of day, so EndDate is never before
            // StartDate when the page opens and both compare equal to a holiday of today.
            StartDate = DateTime.Today;
            EndDate = DateTime.Today;
            Comments = AppResources.AbsenseRequest_RequestorComments;

            // Without a payload nothing is loaded, and the picker collections and Holidays stay
            // null.
            if (!string.IsNullOrEmpty(Settings.ObjectParameter))
            {
                MyAbsenseData = JsonConvert.DeserializeObject<AbsenseData>(Settings.ObjectParameter);
                LoadData();
            }
        }
        #endregion

        #region Helper

        private void LoadData()
        {
            // Copies the type dictionary and holidays out of the payload before ProcessUI builds
            // the lists from them.
            AbsenseTypeDict = MyAbsenseData.AbsenseTypes;
            Holidays = MyAbsenseData.Holidays;
            ProcessUI();
        }

        private void ProcessUI()
        {
            // Any exception here is swallowed, so a failed step leaves the later steps undone and
            // the lists partly built.
            try
            {
                AbsenseTypes = new ObservableCollection<AbsenseType>(AbsenseTypeDict.Values);
                PinTakes = new ObservableCollection<PinTake>();
                AbsenseReasons = new ObservableCollection<AbsenseReason>();
                PartialDays = new ObservableCollection<PartialDay>();

                // The resource string holds entries separated by "$", each as code#description.
                // For example, "N#Full$A#Half" gives two entries, and an entry without "#" throws
                // on parts[1].
                foreach (var item in AppResources.AbsenseRequest_PartialDayValues.Split(new[] { "$" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = item.Split(new[] { "#" }, StringSplitOptions.None);
                    PartialDays.Add(new PartialDay { PARTIAL_DAY_CODE = parts[0], DESCR = parts[1] });
                }

                // The third parsed entry is the default partial day, and
                // FilterSelectedIndexChanged resets to this same entry. With fewer than three
                // entries First throws and the catch ends ProcessUI here.
                SelectedPartialDay = PartialDays.Skip(2).First();

                // The balances are read by the keys "NO" and "NP". If the count is two but either
                // key is missing, the lookup throws and the catch swallows it.
                if (MyAbsenseData != null && MyAbsenseData.RemainingLeave != null && MyAbsenseData.RemainingLeave.Count == 2)
                {
                    SickLeaveDays = string.Format("{0}", Math.Round(MyAbsenseData.RemainingLeave["NO"], 1));
                    AnnualLeaveDays = string.Format("{0}", Math.Round(MyAbsenseData.RemainingLeave["NP"], 1));
                    // Days are rounded to one decimal, but hours are the raw days times 8. For
                    // example, 2.53 days shows as 2.5 days and 20.24 hours.
                    SickLeaveHours = string.Format("{0}", MyAbsenseData.RemainingLeave["NO"] * 8d);
                    AnnualLeaveHours = string.Format("{0}", MyAbsenseData.RemainingLeave["NP"] * 8d);
                }
            }
            catch
            {
            }
        }

        private void StartDateSelected()
        {
            // Example: with StartDate the 10th and EndDate the 8th, MinimumEndDate becomes the
            // 10th and EndDate moves to the 10th. An EndDate of the 12th is left unchanged.
            MinimumEndDate = StartDate;
            if (EndDate < StartDate)
            {
                EndDate = StartDate;
            }
        }

        private void FilterSelectedIndexChanged()
        {
            try
            {
                // A null type empties both lists. Otherwise the lists are rebuilt from the chosen
                // type's PinTakes and AbsenseReasons dictionary values.
                var absenseType = SelectedAbsenseType;
                if (absenseType != null)
                {
                    PinTakes = new ObservableCollection<PinTake>(absenseType.PinTakes.Values);
                    AbsenseReasons = new ObservableCollection<AbsenseReason>(absenseType.AbsenseReasons.Values);
                }
                else
                {
                    PinTakes = new ObservableCollection<PinTake>();
                    AbsenseReasons = new ObservableCollection<AbsenseReason>();
                }

                // A single option is selected automatically. With several options the earlier
                // selection is left in place, even if it came from another type.
                if (PinTakes.Count == 1)
                {
                    SelectedAbsenseName = PinTakes.First();
                }

                if (AbsenseReasons.Count == 1)
                {
                    SelectedAbsenseReason = AbsenseReasons.First();
                }

                // Only the first reason decides whether partial days are allowed. When the reason
                // list is empty, indexing throws and the empty catch leaves EnablePartialDay and
                // SelectedPartialDay as they were.
                if (AbsenseReasons[0].ABSENCE_REASON != "NP" && AbsenseReasons[0].ABSENCE_REASON != "NO" && AbsenseReasons[0].ABSENCE_REASON != "NKL")
                {
                    SelectedPartialDay = PartialDays.Skip(2).First();
                    EnablePartialDay = false;
                }
                else
                {
                    EnablePartialDay = true;
                }
            }
            catch
            {
            }
        }

        private async Task Submit()
        {
            // Message is cleared first, so a stale result is not shown while validation or saving
            // runs.
            Message = "";
            var error = Validate();
            // An empty string from Validate means every rule passed.
            if (string.IsNullOrEmpty(error))
            {
                await DoSave();
            }
            else
            {
                MessageError(error);
            }
        }

        private string Validate()
        {
            var sb = new StringBuilder();
            try
            {
                // One matching holiday is enough, and the break stops it from adding the same
                // message twice.
                foreach (var holiday in Holidays)
                {
                    if (DateTime.Compare(StartDate, holiday) == 0 || DateTime.Compare(EndDate, holiday) == 0)
                    {
                        sb.Append(AppResources.AbsenseRequest_StartEndWeekendHoliday + "\n");
                        break;
                    }
                }

                // Days counts the gap between the dates, not the days covered. The 10th to the
                // 12th gives 2.
                var days = (EndDate - StartDate).TotalDays;
                var option = SelectedAbsenseType.ABS_TYPE_OPTN;

                // An option containing "1" allows only one day with partial code "N". An option
                // containing "3" allows a gap of up to 2 days, so the 10th to the 12th passes and
                // the 10th to the 13th fails. Because of the else, an option containing both
                // digits is checked only by the first rule.
                if (option.IndexOf("1", StringComparison.Ordinal) >= 0 && (days != 0d || SelectedPartialDay.PARTIAL_DAY_CODE != "N"))
                {
                    sb.Append(AppResources.AbsenseRequest_DateRangeInvalid + "\n");
                }
                else if (option.IndexOf("3", StringComparison.Ordinal) >= 0 && (days > 2d || SelectedPartialDay.PARTIAL_DAY_CODE != "N"))
                {
                    sb.Append(AppResources.AbsenseRequest_DateRangeInvalid + "\n");
                }

                // On a one-day request the partial codes "E" and "B" are rejected.
                if (StartDate.Date == EndDate.Date)
                {
                    if (SelectedPartialDay.PARTIAL_DAY_CODE == "E" || SelectedPartialDay.PARTIAL_DAY_CODE == "B")
                    {
                        sb.Append(AppResources.AbsenseRequest_PartialInvalid + "\n");
                    }
                }

                // Missing selections or empty comments add the generic message. A null
                // SelectedAbsenseType or SelectedPartialDay already threw earlier and reached the
                // catch instead.
                if (AbsenseTypes == null || SelectedAbsenseName == null || SelectedAbsenseReason == null || string.IsNullOrEmpty(Comments))
                {
                    sb.Append(AppResources.AbsenseRequest_ValidateMessage + "\n");
                }

                var reason = SelectedAbsenseReason?.ABSENCE_REASON;
                if (SelectedAbsenseReason != null && reason == "NP")
                {
                    // For reason NP, requests of up to 3 calendar days must start at least
                    // tomorrow. Longer requests need at least as many days ahead as they cover.
                    // Example: a 5-day request starting 4 days from now fails, and one starting 5
                    // days ahead passes.
                    var requestedDays = (EndDate - StartDate).TotalDays + 1d;
                    var daysAhead = (StartDate - DateTime.Now.Date).TotalDays;
                    if (requestedDays <= 3d)
                    {
                        if (daysAhead < 1d)
                        {
                            sb.Append(AppResources.AbsenseRequest_SubmitBefore + "\n");
                        }
                    }
                    else if (daysAhead < requestedDays)
                    {
                        sb.Append(AppResources.AbsenseRequest_SubmitBefore + "\n");
                    }
                }

                // The balance check applies only to NP and NO, and only when the payload has a
                // balance for that key. Duration and remaining are both in days, so 3.5 requested
                // against 3 remaining fails.
                if (reason == "NP" || reason == "NO")
                {
                    if (MyAbsenseData.RemainingLeave != null && MyAbsenseData.RemainingLeave.ContainsKey(reason))
                    {
                        var duration = CalculateDuration(StartDate, EndDate, SelectedPartialDay.PARTIAL_DAY_CODE);
                        var remaining = MyAbsenseData.RemainingLeave[reason];
                        if (duration > remaining)
                        {
                            sb.Append(AppResources.AbsenseRequest_Remaining + "\n");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and its text is replaced by the generic message. Rules
                // already collected in sb are dropped.
                LogDb.Instance.Error(ToString(), MethodBase.GetCurrentMethod().Name + "::ex:" + ex.Message);
                return AppResources.AbsenseRequest_ValidateMessage + "\n";
            }
            return sb.ToString();
        }

        private double CalculateDuration(DateTime startDate, DateTime endDate, string partialDays)
        {
            double duration = 0d;
            // Counts every weekday from start to end inclusive that is not in Holidays. Example:
            // Monday to Friday with no holidays gives 5.
            for (var day = startDate; endDate.CompareTo(day) >= 0; day = day.AddDays(1d))
            {
                if (!Holidays.Contains(day)
                    && day.Date.DayOfWeek != DayOfWeek.Saturday
                    && day.Date.DayOfWeek != DayOfWeek.Sunday)
                {
                    duration++;
                }
            }

            // The partial-day code then adjusts the count. With 5 weekdays, "E" and "S" give 4.5
            // and "A" gives 2.5. "B" gives 4, or 0.5 when start and end are equal. Any other code,
            // such as "N", keeps 5.
            switch (partialDays)
            {
                case "E":
                    duration -= 0.5;
                    break;
                case "A":
                    duration /= 2d;
                    break;
                case "S":
                    duration -= 0.5;
                    break;
                case "B":
                    if (startDate == endDate)
                    {
                        duration -= 0.5;
                    }
                    else
                    {
                        duration--;
                    }
                    break;
            }
            return duration;
        }

        public async Task DoSave()
        {
            try
            {
                IsBusy = true;
                // The request is built from the current selections. A null selection throws here
                // and lands in the catch below with the retry message.
                var saveObject = new Absense
                {
                    StartDate = StartDate,
                    EndDate = EndDate,
                    ABS_TYPE_OPTN = SelectedAbsenseType.ABS_TYPE_OPTN,
                    PIN_NUM = SelectedAbsenseName.PIN_NUM,
                    ABSENCE_REASON = SelectedAbsenseReason.ABSENCE_REASON,
                    PartialDays = SelectedPartialDay.PARTIAL_DAY_CODE,
                    RequesterComments = Comments,
                    OPRID = UserName,
                    CODE = Code
                };
                var json = JsonConvert.SerializeObject(saveObject);

                // The body is UTF-8 JSON posted to the configured absence-request address, with
                // only JSON accepted back.
                var client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var url = Constant.Path.WS_ABSENSE_REQUEST;

                var response = await client.PostAsync(url, content);
                // A non-success status sets no message and shows no alert. Only IsBusy is reset
                // after the try.
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    LogDb.Instance.Information(ToString(), string.Format("{0}::StartDate->{1}::Content->{2}", MethodBase.GetCurrentMethod().Name, saveObject.StartDate, result));

                    // The body is matched by substring, and "true" is checked first. So a body
                    // that contains both "true" and "duplicate" counts as success, after which the
                    // page navigates back.
                    if (result.Contains("true"))
                    {
                        Message = AppResources.AbsenseRequest_Success;
                        EnableSave = false;
                        IsBusy = false;
                        MessageSuccess(Message);
                        GoBack();
                    }
                    else if (result.Contains("duplicate"))
                    {
                        Message = AppResources.AbsenseRequest_Duplicated;
                        EnableSave = true;
                        MessageError(Message);
                        await Alert(AppResources.Notification, Message);
                    }
                    else
                    {
                        Message = AppResources.AbsenseRequest_Failure;
                        EnableSave = true;
                        MessageError(Message);
                        await Alert(AppResources.Notification, Message);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageError(AppResources.TryAgain);
                LogDb.Instance.Error(ToString(), MethodBase.GetCurrentMethod().Name + "::ex:" + ex.Message);
            }
            // Reached on every path, including after an exception, so the busy flag never stays
            // set.
            IsBusy = false;
        }

        #endregion
    }
}
