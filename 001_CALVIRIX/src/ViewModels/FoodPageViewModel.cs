/*
 * Backs a lunch page for the signed-in user. Each time the page appears it fetches today's food
 * registration, turns the raw campus code into a display name from the food config, and sets the
 * flags that decide between check-in and rating. The registration fetched there is kept in Reg,
 * and RateRecord reads its DateReg and UserName, so a rating can only be sent after a successful
 * load. Star selection asks for confirmation, updates the star icons and then submits. A policy
 * toggle switches the QR code color, and three commands navigate to other pages by name.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Every bindable property below raises change notification only when its value really changes,
    /// so assigning the current value is a no-op for bindings.
    /// </summary>
    public class FoodPageViewModel : BaseViewModel
    {
        private string _empName;
        private string _campus;
        private string _dateReg;
        private string _status;
        private bool _isCheckIn;
        private bool _hasValueToday;
        private bool _allowCheckIn;
        private bool _agreePolicy;
        private string _qrCodeColor;
        private bool _allowRate;
        private bool _showRate;
        private IEnumerable<FoodConfig> _foodConfig;
        private DelegateCommand _pageAppearingCommand;
        private DelegateCommand _checkPolicyCommand;
        private ObservableCollection<Star> _starsSource;
        private Star _selectedStar;
        private DelegateCommand _selectedStarCommand;
        /// <summary>
        /// Holds the registration returned by GetFoodToday. It stays null until LoadData finds a
        /// registration, and RateRecord dereferences it.
        /// </summary>
        private FoodRegisterResponseModel _reg;
        /// <summary>
        /// Computed once in the constructor from the current settings and sent with every rating
        /// request.
        /// </summary>
        private string _hash;

        /// <summary>
        /// These read Settings on every get and raise no notifications, so bindings see a settings
        /// change only when something else refreshes them.
        /// </summary>
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;
        public string Name => Settings.Name;
        public string EmpName
        {
            get { return _empName; }
            set
            {
                // Ordinal comparison, so a value that differs only in case still counts as a
                // change and is stored.
                if (string.Equals(_empName, value, StringComparison.Ordinal))
                    return;
                _empName = value;
                OnPropertyChanged(nameof(EmpName));
            }
        }
        public string Campus
        {
            get { return _campus; }
            set
            {
                if (string.Equals(_campus, value, StringComparison.Ordinal))
                    return;
                _campus = value;
                OnPropertyChanged(nameof(Campus));
            }
        }
        public string DateRegString
        {
            get { return _dateReg; }
            set
            {
                if (string.Equals(_dateReg, value, StringComparison.Ordinal))
                    return;
                _dateReg = value;
                OnPropertyChanged(nameof(DateRegString));
            }
        }
        public string Status
        {
            get { return _status; }
            set
            {
                if (string.Equals(_status, value, StringComparison.Ordinal))
                    return;
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }
        /// <summary>
        /// Each returns a one-character string built from a fixed code point on every get.
        /// </summary>
        public string Ticket => ((char)0xF518).ToString();
        public string CheckIn => ((char)0xF134).ToString();
        public bool IsCheckIn
        {
            get { return _isCheckIn; }
            set
            {
                if (_isCheckIn == value)
                    return;
                _isCheckIn = value;
                OnPropertyChanged(nameof(IsCheckIn));
            }
        }
        public bool HasValueToday
        {
            get { return _hasValueToday; }
            set
            {
                if (_hasValueToday == value)
                    return;
                _hasValueToday = value;
                OnPropertyChanged(nameof(HasValueToday));
            }
        }
        public bool AllowCheckIn
        {
            get { return _allowCheckIn; }
            set
            {
                if (_allowCheckIn == value)
                    return;
                _allowCheckIn = value;
                // NotAllowCheckIn is computed and has no setter, so this setter must announce it
                // as well, or bindings to it would keep the old value.
                OnPropertyChanged(nameof(NotAllowCheckIn));
                OnPropertyChanged(nameof(AllowCheckIn));
            }
        }
        public bool NotAllowCheckIn => !AllowCheckIn;
        public bool AgreePolicy
        {
            get { return _agreePolicy; }
            set
            {
                if (_agreePolicy == value)
                    return;
                _agreePolicy = value;
                OnPropertyChanged(nameof(AgreePolicy));
            }
        }
        public string QrCodeColor
        {
            get { return _qrCodeColor; }
            set
            {
                if (string.Equals(_qrCodeColor, value, StringComparison.Ordinal))
                    return;
                _qrCodeColor = value;
                OnPropertyChanged(nameof(QrCodeColor));
            }
        }
        public bool AllowRate
        {
            get { return _allowRate; }
            set
            {
                if (_allowRate == value)
                    return;
                _allowRate = value;
                OnPropertyChanged(nameof(AllowRate));
            }
        }
        public bool ShowRate
        {
            get { return _showRate; }
            set
            {
                if (_showRate == value)
                    return;
                _showRate = value;
                OnPropertyChanged(nameof(ShowRate));
            }
        }
        public IEnumerable<FoodConfig> FoodConfig
        {
            get => _foodConfig;
            set
            {
                // object.Equals on the collection uses reference equality unless the runtime type
                // overrides Equals, so a new instance with the same items still counts as a
                // change.
                if (object.Equals(FoodConfig, value))
                    return;
                _foodConfig = value;
                OnPropertyChanged(nameof(FoodConfig));
            }
        }
        public DelegateCommand PageAppearingCommand
        {
            get => _pageAppearingCommand;
            // The setter is private, so the constructor is the only place the command is assigned.
            private set
            {
                if (object.Equals(_pageAppearingCommand, value))
                    return;
                _pageAppearingCommand = value;
                OnPropertyChanged(nameof(PageAppearingCommand));
            }
        }

        public DelegateCommand CheckPolicyCommand
        {
            get => _checkPolicyCommand;
            private set
            {
                if (object.Equals(_checkPolicyCommand, value))
                    return;
                _checkPolicyCommand = value;
                OnPropertyChanged(nameof(CheckPolicyCommand));
            }
        }

        public ObservableCollection<Star> StarsSource
        {
            get => _starsSource;
            set
            {
                if (object.Equals(StarsSource, value))
                    return;
                _starsSource = value;
                OnPropertyChanged(nameof(StarsSource));
            }
        }

        public Star SelectedStar
        {
            get => _selectedStar;
            set
            {
                if (object.Equals(_selectedStar, value))
                    return;
                _selectedStar = value;
                OnPropertyChanged(nameof(SelectedStar));
            }
        }

        public DelegateCommand SelectedStarCommand
        {
            get => _selectedStarCommand;
            set
            {
                if (object.Equals(_selectedStarCommand, value))
                    return;
                _selectedStarCommand = value;
                OnPropertyChanged(nameof(SelectedStarCommand));
            }
        }
        public FoodRegisterResponseModel Reg
        {
            get => _reg;
            set
            {
                if (object.Equals(_reg, value))
                    return;
                _reg = value;
                OnPropertyChanged(nameof(Reg));
            }
        }

        public string Hash
        {
            get => _hash;
            set
            {
                if (string.Equals(_hash, value, StringComparison.Ordinal))
                    return;
                _hash = value;
                OnPropertyChanged(nameof(Hash));
            }
        }

        /// <summary>
        /// Sets the starting state. The QR color matches the value CheckPolicy uses when the policy
        /// is not agreed, so the color is consistent with AgreePolicy being false.
        /// </summary>
        public FoodPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            // These fields already default to false, so the short-circuiting setters raise no
            // notifications here.
            HasValueToday = false;
            AllowCheckIn = false;
            IsCheckIn = false;
            ShowRate = false;
            AllowRate = false;
            QrCodeColor = "#99253748";
            // Hash is fixed at construction, so later changes to Settings.Email or
            // Settings.SerectKey are not reflected until a new view model is created.
            Hash = Util.GenerateHashKey(Settings.Email, Settings.SerectKey);
            Title = AppResources.Lunch;
            PageAppearingCommand = new DelegateCommand(async () => await OnPageAppearing());
            CheckPolicyCommand = new DelegateCommand(() => CheckPolicy());
            EmpName = Name;
            Campus = "";
            Status = "";
            DateRegString = "";
            // Stays empty until SetStar runs, so no stars are shown before a load.
            StarsSource = new ObservableCollection<Star>();
        }

        /// <summary>
        /// Builds a fresh star list from RateBindingModel and gives the first p entries one icon
        /// and the rest another. For example, p = 3 marks indices 0 to 2 and leaves 3 and 4
        /// unmarked, p = 0 leaves all five unmarked, and any p of 5 or more marks all five. The
        /// loop indexes up to 4, so Stars must hold at least five items. StarsSource is replaced
        /// rather than mutated, so bindings receive a new collection.
        /// </summary>
        public void SetStar(int p)
        {
            var data = new List<Star>(new RateBindingModel().Stars);
            for (var i = 0; i < 5; i++)
            {
                if (i + 1 <= p)
                {
                    data[i].Icon = ((char)0xF4CE).ToString();
                }
                else
                {
                    data[i].Icon = ((char)0xF4D2).ToString();
                }
            }
            StarsSource = new ObservableCollection<Star>(data);
        }

        /// <summary>
        /// The getter builds a new Command on every access. The parameter is the number of stars
        /// chosen, and nothing happens while AllowRate is false.
        /// </summary>
        public ICommand RateBindingCommand
        {
            get
            {
                return new Command<int>(async (x) =>
                {
                    if (AllowRate)
                    {
                        var yes = await Dialog.DisplayAlertAsync(AppResources.QualityRating, $"{AppResources.Confirm_Message}{AppResources.Submit.ToLower()} {x} {AppResources.Star.ToLower()} ?", AppResources.Yes, AppResources.No);
                        if (yes)
                        {
                            // The stars are updated before the request completes. RateRecord
                            // resets them to zero if the server reports failure.
                            SetStar(x);
                            await RateRecord(x.ToString());
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Reg must already be set by LoadData, since its DateReg and UserName go into the request.
        /// A null or empty response counts as failure: the user is alerted, the stars are cleared
        /// and AllowRate stays true so they can retry. Any non-empty response locks rating.
        /// </summary>
        async Task RateRecord(string point, string note = "")
        {
            IsBusy = true;
            var info = new FoodRateModel()
            {
                DateReg = Reg.DateReg,
                UserName = Reg.UserName,
                Hash = Hash,
                RatePoint = point,
                RateNote = note
            };
            var res = await HsService.Instance.RateFoodRecord(info);
            if (string.IsNullOrEmpty(res))
            {
                await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Update_Fail, AppResources.Close);
                SetStar(0);
                AllowRate = true;
            }
            else
            {
                AllowRate = false;
            }
            IsBusy = false;
        }

        /// <summary>
        /// Maps AgreePolicy to one of two color strings each time the command runs.
        /// </summary>
        void CheckPolicy()
        {
            if (AgreePolicy)
            {
                QrCodeColor = "#1c76d2";
            }
            else
            {
                QrCodeColor = "#99253748";
            }
        }

        private async Task OnPageAppearing()
        {
            await LoadData();
        }

        /// <summary>
        /// Resets every flag at the start so nothing from a previous appearance survives. AllowRate
        /// starts true and is cleared only when a stored rating is found.
        /// </summary>
        private async Task LoadData()
        {
            IsBusy = true;
            Message = "";
            try
            {
                AllowCheckIn = false;
                HasValueToday = false;
                IsCheckIn = false;
                AllowRate = true;
                ShowRate = false;
                var request = new UserHash
                {
                    UserName = UserName
                };
                var res = await HsService.Instance.GetFoodToday(request);
                // A response counts as a registration only when it is non-null and carries a
                // non-empty UserName. Anything else shows the not-registered message.
                if (res != null && !string.IsNullOrEmpty(res.UserName))
                {
                    Reg = res;
                    var campus = res.Campus;
                    await LoadConfig();
                    if (FoodConfig != null)
                    {
                        // Matches the config's Building against the upper-cased campus and shows
                        // its Descr. For example, a campus of "hq" finds a Building of "HQ". If
                        // the config is null, nothing matches or Descr is null, the raw campus
                        // from the response is shown instead.
                        campus = FoodConfig.FirstOrDefault(p => p.Building == res.Campus?.ToUpper())?.Descr ?? campus;
                    }
                    EmpName = Name;
                    Campus = campus;
                    Status = res.Status;
                    HasValueToday = true;
                    DateRegString = res.DateRegString;
                    // Case-sensitive exact match: "checkin" enables the rating area, and any other
                    // status enables check-in instead.
                    if (Status == "checkin")
                    {
                        IsCheckIn = true;
                        ShowRate = true;
                    }
                    else
                    {
                        AllowCheckIn = true;
                    }
                    if (!string.IsNullOrEmpty(res.RatePoint))
                    {
                        // Only a parseable value from 1 to 5 shows the stored rating and locks
                        // rating. A non-empty value outside that range, such as "7", leaves
                        // AllowRate true and leaves StarsSource as it was.
                        if (int.TryParse(res.RatePoint, out int p) && p > 0 && p <= 5)
                        {
                            SetStar(p);
                            AllowRate = false;
                        }
                    }
                    else
                    {
                        SetStar(0);
                    }
                }
                else
                {
                    Message = AppResources.Food_NotReg;
                }
            }
            catch (Exception e)
            {
                LogDb.Instance.Error("FoodPageViewModel", "LoadData::" + e.Message);
            }
            // Whenever the rating area is hidden (not checked in, not registered, or failed before
            // ShowRate was set), the stars are cleared. The SetStar calls above therefore only
            // remain visible when the user is checked in.
            if (!ShowRate)
            {
                StarsSource = new ObservableCollection<Star>();
            }
            IsBusy = false;
        }

        private async Task LoadConfig()
        {
            try
            {
                // On failure FoodConfig keeps its previous value, possibly null, and LoadData then
                // falls back to the raw campus.
                FoodConfig = await HsService.Instance.GetFoodConfig(UserName, Code);
            }
            catch (Exception e)
            {
                LogDb.Instance.Error("FoodPageViewModel", "LoadConfig::" + e.Message);
            }
        }

        /// <summary>
        /// This getter and the two below each return a new Command that navigates through the Prism
        /// navigation service to a page given by name.
        /// </summary>
        public ICommand NavigateCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await NavigationService.NavigateAsync("FoodHistoryPage");
                });
            }
        }

        public ICommand RegisterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await NavigationService.NavigateAsync("FoodRegisterPage");
                });
            }
        }

        public ICommand ScanQRCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await NavigationService.NavigateAsync("ScanQrCodePage");
                });
            }
        }
    }
}
