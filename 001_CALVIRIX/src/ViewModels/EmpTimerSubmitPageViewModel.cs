/*
 * Today's record decides which way the lecturer may clock. LoadData reads the class history to
 * find today's record, then asks the server whether the device is on the workplace network. Submit
 * sends the check-in or check-out and then calls LoadData again. The CheckIn and CheckOut flags,
 * set from today's record, choose the one direction Submit accepts, and ValidIP gates both
 * directions. Submit also reads IsBusy, so a tap while a load or submit runs is ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Clocks the lecturer in and out of today's session of the class chosen on EmpTimerClassPage,
    /// which hands it on as JSON in Settings.ObjectParameter. Only the workplace network may do so.
    /// </summary>
    public class EmpTimerSubmitPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Sent unchanged, next to the device's own address from Util.LocalIpAddress, in both the
        /// network check and the submit request.
        /// </summary>
        const string CALVIRIX_IP = "203.0.113.10";
        /// <summary>
        /// Shown for a missing time and also read back: CheckOut is set only while TimeEnd still
        /// equals this text.
        /// </summary>
        const string NoTime = "--:--";
        /// <summary>
        /// When the parameter deserializes to null an empty object is used instead, so the
        /// read-only properties below return null fields rather than throwing.
        /// </summary>
        private readonly FacultyAttendanceInfo _info;
        private string _timeBegin = NoTime;
        private string _timeEnd = NoTime;
        private string _wifiAlert;
        private bool _validIP;
        private bool _checkIn;
        private bool _checkOut;

        /// <summary>
        /// Each command wraps an async method; SubjectSelectedCommand copies the class's term,
        /// section and names into a FacultyTermInfo passed under the key "model".
        /// </summary>
        public EmpTimerSubmitPageViewModel(INavigationService navigationService, IPageDialogService dialog)
            : base(navigationService, dialog)
        {
            Title = AppResources.TeachingTimer;
            _info = JsonConvert.DeserializeObject<FacultyAttendanceInfo>(Settings.ObjectParameter) ?? new FacultyAttendanceInfo();
            PageAppearingCommand = new DelegateCommand(async () => await LoadData());
            CheckInCommand = new DelegateCommand(async () => await Submit("I"));
            CheckOutCommand = new DelegateCommand(async () => await Submit("O"));
            SubjectSelectedCommand = new DelegateCommand(async () => await NavigationService.NavigateAsync("EmpTimerHistoryDetailPage", new NavigationParameters
            {
                { "model", new FacultyTermInfo { STRM = Term, STRM_DESCR = TermDesc, CLASS_NBR = CLASS_NBR, CLASS_SECTION = CLASS_SECTION, CALVIRIX_SUBJECT_NAME = SubjectName, CALVIRIX_FACULTY_NAME = EmpName } }
            }));
        }

        public string EmpName => _info.NAME;
        public string Term => _info.STRM;
        public string TermDesc => _info.STRM_DESCR;
        public string SubjectName => _info.CALVIRIX_SUBJECT_NAME;
        public string HinhThucDay => _info.HINH_THUC_DAY;
        public string CLASS_NBR => _info.CLASS_NBR;
        public string CLASS_SECTION => _info.CLASS_SECTION;

        public string TimeBegin { get => _timeBegin; set => SetProperty(ref _timeBegin, value); }
        public string TimeEnd { get => _timeEnd; set => SetProperty(ref _timeEnd, value); }
        public string WifiAlert { get => _wifiAlert; set => SetProperty(ref _wifiAlert, value); }
        /// <summary>
        /// NotValidIP is computed, so its change is raised here; Prism runs this callback only when
        /// ValidIP actually changes, which is exactly when NotValidIP changes too.
        /// </summary>
        public bool ValidIP { get => _validIP; set => SetProperty(ref _validIP, value, () => RaisePropertyChanged(nameof(NotValidIP))); }
        public bool NotValidIP => !ValidIP;

        /// <summary>No session today yet.</summary>
        public bool CheckIn { get => _checkIn; set => SetProperty(ref _checkIn, value); }

        /// <summary>Today's session is open: checked in, not yet out.</summary>
        public bool CheckOut { get => _checkOut; set => SetProperty(ref _checkOut, value); }

        public DelegateCommand PageAppearingCommand { get; }
        public DelegateCommand CheckInCommand { get; }
        public DelegateCommand CheckOutCommand { get; }
        public DelegateCommand SubjectSelectedCommand { get; }

        /// <summary>
        /// Today's session of the class, from its history, then the network check that
        /// EmpTimeKeepingPage makes: a building code from the server means the workplace network.
        /// </summary>
        private async Task LoadData()
        {
            IsBusy = true;
            try
            {
                using (var client = new HttpClient())
                {
                    // The parts after the history path are joined by "$$$$$$": for example user
                    // u1, code c1, term 2310 and class 1234 give "u1$$$$$$c1$$$$$$2310$$$$$$1234".
                    var response = await client.GetAsync(new Uri(string.Format("{0}{1}$$$$$${2}$$$$$${3}$$$$$${4}", Path.WS_FACULTYTIMER_HISTORY, Settings.UserName, Settings.Code, Term, CLASS_NBR)));
                    if (response.IsSuccessStatusCode)
                    {
                        // Today's record is matched by string equality with today's date as
                        // dd/MM/yyyy in the invariant culture, so the server must use the same
                        // format with leading zeros; with no match, today is null.
                        var today = JsonConvert.DeserializeObject<List<FacultyAttendanceHistory>>(await response.Content.ReadAsStringAsync())
                            .FirstOrDefault(p => p.CLASS_ATTEND_DT == DateTime.Today.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                        // Each time comes from today's record, or "--:--" when there is no record
                        // or the field is empty.
                        TimeBegin = string.IsNullOrEmpty(today?.CALVIRIX_GIOBD_GVDD) ? NoTime : today.CALVIRIX_GIOBD_GVDD;
                        TimeEnd = string.IsNullOrEmpty(today?.CALVIRIX_GIOKT_GVDD) ? NoTime : today.CALVIRIX_GIOKT_GVDD;
                        // Three states follow. No record gives CheckIn true and CheckOut false. A
                        // record without an end time gives CheckIn false and CheckOut true. A
                        // record with both times sets both to false, so Submit then does nothing.
                        // A failed status leaves the previous values.
                        CheckIn = today == null;
                        CheckOut = today != null && TimeEnd == NoTime;
                    }

                    // This check runs even after a failed history status, but an exception in
                    // either call skips the rest and goes to the catch.
                    var check = await client.GetAsync(new Uri(Path.WS_CHECKVALID_CHAMCONG + Settings.UserName + "$$$$$$" + Settings.Code + "$$$$$$" + CALVIRIX_IP + "$$$$$$" + Util.LocalIpAddress()));
                    // A non-empty body, once quotes and spaces are removed, means the workplace
                    // network; a JSON empty string "" shrinks to length 0 and gives false.
                    ValidIP = check.IsSuccessStatusCode && (await check.Content.ReadAsStringAsync()).Replace("\"", "").Trim().Length > 0;
                }
            }
            catch (Exception ex)
            {
                // Any exception counts as off the network, so Submit refuses until a later load
                // succeeds.
                ValidIP = false;
                LogDb.Instance.Error("EmpTimerSubmitPageViewModel", "LoadData::" + ex.Message);
            }
            // The warning is cleared when the network is valid, so the label does not keep an
            // earlier warning.
            WifiAlert = ValidIP ? "" : AppResources.Wifi_Internal;
            IsBusy = false;
        }

        /// <summary>
        /// Checks in ("I") or out ("O") of today's session from this device, then shows the times
        /// again. The time frames are tappable too, so a direction that does not apply does nothing.
        /// </summary>
        private async Task Submit(string inOut)
        {
            // Ignored while a load or submit runs, off the workplace network, or when the
            // direction does not match the state: "I" needs CheckIn and "O" needs CheckOut.
            if (IsBusy || !ValidIP || !(inOut == "I" ? CheckIn : CheckOut))
                return;
            IsBusy = true;
            var done = false;
            try
            {
                using (var client = new HttpClient())
                {
                    // Seven parts follow the submit path: user, code, term, class number,
                    // direction, the constant address and the device's address.
                    var response = await client.GetAsync(new Uri(string.Format("{0}{1}$$$$$${2}$$$$$${3}$$$$$${4}$$$$$${5}$$$$$${6}$$$$$${7}",
                        Path.WS_FACULTYTIMER_SUBMIT, Settings.UserName, Settings.Code, Term, CLASS_NBR, inOut, CALVIRIX_IP, Util.LocalIpAddress())));
                    // Success is a substring test: any body containing "true" counts, whatever
                    // JSON shape it has.
                    done = response.IsSuccessStatusCode && (await response.Content.ReadAsStringAsync()).Contains("true");
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("EmpTimerSubmitPageViewModel", "Submit::" + ex.Message);
            }
            // IsBusy is cleared before the alert and before LoadData, which sets it again itself.
            IsBusy = false;
            if (!done)
                await Alert(AppResources.Failed);
            // Reloads after success and failure alike, so the times, the CheckIn and CheckOut
            // state and the network check follow the server.
            await LoadData();
        }
    }
}
