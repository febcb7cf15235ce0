/*
 * Runs a page where the user picks a campus for each weekday of next week and registers those
 * choices. The constructor wires up the commands and starts InitData without waiting for it.
 * InitData fills ItemsSource with one row for each Monday-to-Friday day that has no entry in the
 * history, then reads the food config to set the four Enable flags. Submit sends every row that
 * has a campus chosen to HsService, with one shared hash, and turns the reply into ResultText and
 * ResultColor. Both async methods set IsBusy while they run, and CanSubmit reads IsNotBusy.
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

namespace CALVIRIX.ViewModels
{
    public class FoodRegisterPageViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Holds one row per weekday still open for registration; InitData replaces the whole
        /// collection, which is why the setter raises a change.
        /// </summary>
        private ObservableCollection<FoodModelBinding> itemsSource;

        public ObservableCollection<FoodModelBinding> ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (Equals(itemsSource, value)) return;

                itemsSource = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read from Settings on every get, with no change notification; Submit and InitData both
        /// use it.
        /// </summary>
        public string UserName
        {
            get { return Settings.UserName; }
        }

        public string Code
        {
            get { return Settings.Code; }
        }

        /// <summary>
        /// Gates Submit: nothing is sent while this is false, and Submit clears it after each
        /// attempt that does not throw.
        /// </summary>
        private bool _agreePolicy;
        public bool AgreePolicy
        {
            get { return _agreePolicy; }
            set
            {
                if (_agreePolicy == value) return;
                _agreePolicy = value;
                OnPropertyChanged(nameof(AgreePolicy));
            }
        }

        private DelegateCommand _resetCommand;
        public DelegateCommand ResetCommand
        {
            get => _resetCommand;
            private set
            {
                if (Equals(_resetCommand, value)) return;
                _resetCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _checkPolicyCommand;
        public DelegateCommand CheckPolicyCommand
        {
            get => _checkPolicyCommand;
            private set
            {
                if (Equals(_checkPolicyCommand, value)) return;
                _checkPolicyCommand = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _submitCommand;
        public DelegateCommand SubmitCommand
        {
            get => _submitCommand;
            private set
            {
                if (Equals(_submitCommand, value)) return;
                _submitCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Used as the SubmitCommand can-execute check.
        /// </summary>
        public bool CanSubmit()
        {
            return IsNotBusy;
        }

        private bool _resultDisplay;
        public bool ResultDisplay
        {
            get => _resultDisplay;
            set
            {
                if (_resultDisplay == value) return;
                _resultDisplay = value;
                OnPropertyChanged();
            }
        }

        private string _resultText;
        public string ResultText
        {
            get => _resultText;
            set
            {
                if (string.Equals(_resultText, value, StringComparison.Ordinal)) return;
                _resultText = value;
                OnPropertyChanged();
            }
        }

        private string _resultColor;
        public string ResultColor
        {
            get => _resultColor;
            set
            {
                if (string.Equals(_resultColor, value, StringComparison.Ordinal)) return;
                _resultColor = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// InitData sets this true when at least one day is open, and Submit sets it false once a
        /// request has been sent.
        /// </summary>
        private bool _isAllowReg;
        public bool IsAllowReg
        {
            get { return _isAllowReg; }
            set
            {
                if (_isAllowReg == value) return;
                _isAllowReg = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Each Enable flag is true only when the food config lists a matching building code; NVT
        /// maps to "NVT".
        /// </summary>
        private bool _enableNVT;
        public bool EnableNVT
        {
            get => _enableNVT;
            set
            {
                if (_enableNVT == value) return;
                _enableNVT = value;
                OnPropertyChanged();
            }
        }

        private bool _enableQT;
        public bool EnableQT
        {
            get => _enableQT;
            set
            {
                if (_enableQT == value) return;
                _enableQT = value;
                OnPropertyChanged();
            }
        }

        private bool _enableCZ;
        public bool EnableCZ
        {
            get => _enableCZ;
            set
            {
                if (_enableCZ == value) return;
                _enableCZ = value;
                OnPropertyChanged();
            }
        }

        private bool _enableTT;
        public bool EnableTT
        {
            get => _enableTT;
            set
            {
                if (_enableTT == value) return;
                _enableTT = value;
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Every Enable flag starts false, so no campus option is offered until the config has
        /// loaded.
        /// </summary>
        public FoodRegisterPageViewModel(INavigationService navigationService, IPageDialogService dialog)
            : base(navigationService, dialog)
        {
            Title = AppResources.Register;
            ItemsSource = new ObservableCollection<FoodModelBinding>();
            ResetCommand = new DelegateCommand(() => { ResetRadioButton(); });
            SubmitCommand = new DelegateCommand(async () => await Submit(), CanSubmit);
            CheckPolicyCommand = new DelegateCommand(() => { CheckPolicy(); });
            EnableCZ = false;
            EnableNVT = false;
            EnableTT = false;
            EnableQT = false;
            // GetAwaiter() does not block, so InitData runs up to its first await and finishes
            // after the constructor returns; its own catch logs any failure.
            InitData().GetAwaiter();
        }

        #region Private Methods
        private async Task Submit()
        {
            IsBusy = true;
            try
            {
                // When the policy is not agreed, nothing is sent, but AgreePolicy is still reset
                // below.
                if (AgreePolicy)
                {
                    // One hash is built from the stored email and key and copied into every
                    // request row.
                    var hash = Util.GenerateHashKey(Settings.Email, Settings.SerectKey);
                    var request = new List<FoodRegisterModel>();
                    foreach (var item in ItemsSource)
                    {
                        // Rows with a null or empty CampusReg are skipped. For example, five rows
                        // with campuses chosen on two of them produce a request of two models.
                        if (!string.IsNullOrEmpty(item.CampusReg))
                        {
                            var dataSend = new FoodRegisterModel
                            {
                                DateReg = item.DateReg,
                                UserName = UserName,
                                Hash = hash,
                                Campus = item.CampusReg
                            };
                            request.Add(dataSend);
                        }
                    }
                    // An empty request makes no service call and leaves ResultDisplay and
                    // IsAllowReg as they were.
                    if (request.Count > 0)
                    {
                        var resp = await HsService.Instance.FoodRegister(request);
                        ResultDisplay = true;
                        if (resp != null)
                        {
                            // A non-empty reply is treated as the list of failed days. Each item
                            // gets "; " appended, so items A and B give the Fail text followed by
                            // ": A; B; ".
                            if (resp.Count() > 0)
                            {
                                ResultColor = "#721c24";
                                var dayFail = "";
                                resp.ForEach(d =>
                                {
                                    dayFail += d + "; ";
                                });
                                ResultText = AppResources.Fail + ": " + dayFail;
                            }
                            else
                            {
                                ResultText = AppResources.Register + " " + AppResources.Success;
                                ResultColor = "#155724";
                            }
                        }
                        else
                        {
                            // A null reply is shown as the generic registration error, and the ??
                            // turns a missing resource into an empty string.
                            ResultColor = "#721c24";
                            ResultText = AppResources.Register_Error_Message??"";
                        }
                        // Registration is closed after any sent request, whether or not it
                        // succeeded.
                        IsAllowReg = false;
                    }
                }
                AgreePolicy = false;
            }
            catch (Exception ex)
            {
                // After an exception, AgreePolicy keeps its value, but IsBusy is still cleared
                // because that line is outside the try.
                LogDb.Instance.Error("FoodRegisterPageViewModel", "Submit::" + ex.Message);
            }
            IsBusy = false;
        }

        private void CheckPolicy()
        {
        }

        private void ResetRadioButton()
        {
        }

        /// <summary>
        /// Each new row starts with None selected and no campus, so Submit skips it until the user
        /// picks a campus.
        /// </summary>
        private void AddItemToList(DateTime date)
        {
            var item = new FoodModelBinding()
            {
                DateReg = date,
                UserName = UserName,
                None = true
            };
            ItemsSource.Add(item);
        }

        private async Task InitData()
        {
            IsBusy = true;
            try
            {
                // A new collection is created on each run, so rows from an earlier run are not
                // kept.
                ItemsSource = new ObservableCollection<FoodModelBinding>();
                var respDataHistory = await LoadHistoryData();
                // The loop adds offsets 0 to 4 to this date, which gives Monday through Friday.
                var today = Util.GetNextMonday();
                for (var i = 0; i < 5; i++)
                {
                    var date = today.AddDays(i);
                    if (respDataHistory != null)
                    {
                        // A day is skipped when any history entry has the same calendar date in
                        // DateReg. A null history counts as no history, so all five days are
                        // added.
                        if (!respDataHistory.Any(p => p.DateReg.Date == date))
                        {
                            AddItemToList(date);
                        }
                    }
                    else
                    {
                        AddItemToList(date);
                    }
                }
                // The config is loaded after the rows are built, so a failure here still leaves
                // the day rows in place.
                var configData = await HsService.Instance.GetFoodConfig(UserName, Code);
                if (configData != null)
                {
                    var listConfig = configData.ToList();
                    // Building codes are compared with exact, case-sensitive string equality.
                    EnableCZ = configData.Any(p => p.Building == "CZ");
                    EnableNVT = listConfig.Any(p => p.Building == "NVT");
                    EnableTT = listConfig.Any(p => p.Building == "TT");
                    EnableQT = listConfig.Any(p => p.Building == "QT");
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("FoodRegisterPageViewModel", "InitData::" + ex.Message);
            }

            // This runs after the catch as well, so an empty list, whether every day is already
            // registered or loading failed early, shows the already-registered message and closes
            // registration.
            if (ItemsSource != null && ItemsSource.Count > 0)
            {
                IsAllowReg = true;
            }
            else
            {
                Message = AppResources.Food_Already_Reg;
                IsAllowReg = false;
            }
            IsBusy = false;
        }

        /// <summary>
        /// Returns null when the history call throws; InitData then offers all five days.
        /// </summary>
        private async Task<IEnumerable<FoodRegisterResponseModel>> LoadHistoryData()
        {
            try
            {
                var hash = new UserHash { UserName = UserName };
                return await HsService.Instance.GetFoodHistory(hash, false);
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("FoodPageViewModel", "LoadHistoryData::" + ex.Message);
            }

            return null;
        }

        #endregion
    }

}
