/*
 * Lets a user look up another user by name, build a list of upcoming weekdays that user has not
 * yet registered, and submit the chosen days to HsService. Construction starts LoadConfig, which
 * sets the four Enable flags from the food config. SearchCommand runs FindUser, which loads
 * History and then has InitData fill ItemsSource with the dates missing from History.
 * SubmitCommand then sends every row whose CampusReg is set. IsBusy guards both flows, and
 * IsAllowReg is set to true only once InitData has produced at least one row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Search, result and permission state lives in bindable properties, and HsService is reached
    /// through its static Instance.
    /// </summary>
    public class FoodMRegisterPageViewModel : BaseViewModel
    {
        ObservableCollection<FoodModelBinding> _itemsSource;
        public ObservableCollection<FoodModelBinding> ItemsSource
        {
            get => _itemsSource;
            set => SetProperty(ref _itemsSource, value);
        }

        public string UserName => Settings.UserName;
        public string Code => Settings.Code;

        DelegateCommand _submitCommand;
        public DelegateCommand SubmitCommand
        {
            get => _submitCommand;
            private set => SetProperty(ref _submitCommand, value);
        }

        DelegateCommand _searchCommand;
        public DelegateCommand SearchCommand
        {
            get => _searchCommand;
            private set => SetProperty(ref _searchCommand, value);
        }

        /// <summary>
        /// Also serves as SubmitCommand's can-execute check, so submission is offered only while no
        /// load or submit is running.
        /// </summary>
        public bool CanSubmit()
        {
            return IsNotBusy;
        }

        bool _resultDisplay;
        public bool ResultDisplay
        {
            get => _resultDisplay;
            set => SetProperty(ref _resultDisplay, value);
        }

        string _resultText;
        public string ResultText
        {
            get => _resultText;
            set => SetProperty(ref _resultText, value);
        }

        string _resultColor;
        public string ResultColor
        {
            get => _resultColor;
            set => SetProperty(ref _resultColor, value);
        }

        /// <summary>
        /// Set to true only by InitData when it yields rows; a failed lookup, an empty day list or
        /// a completed submit sets it back to false.
        /// </summary>
        bool _isAllowReg;
        public bool IsAllowReg
        {
            get => _isAllowReg;
            set => SetProperty(ref _isAllowReg, value);
        }

        private bool _enableNVT;
        public bool EnableNVT
        {
            get => _enableNVT;
            set => SetProperty(ref _enableNVT, value);
        }

        private bool _enableQT;
        public bool EnableQT
        {
            get => _enableQT;
            set => SetProperty(ref _enableQT, value);
        }


        private bool _enableCZ;
        public bool EnableCZ
        {
            get => _enableCZ;
            set => SetProperty(ref _enableCZ, value);
        }


        private bool _enableTT;
        public bool EnableTT
        {
            get => _enableTT;
            set => SetProperty(ref _enableTT, value);
        }

        #region Search
        private string _searchUser;
        public string SearchUser
        {
            get => _searchUser;
            set => SetProperty(ref _searchUser, value);
        }

        IEnumerable<FoodRegisterResponseModel> _history;
        public IEnumerable<FoodRegisterResponseModel> History
        {
            get => _history;
            set => SetProperty(ref _history, value);
        }

        private DelegateCommand _pageAppearingCommand;
        public DelegateCommand PageAppearingCommand
        {
            get => _pageAppearingCommand;
            private set => SetProperty(ref _pageAppearingCommand, value);
        }
        #endregion

        public FoodMRegisterPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            Title = AppResources.Register;
            SubmitCommand = new DelegateCommand(async () => await Submit(), CanSubmit);
            SearchCommand = new DelegateCommand(async () => await FindUser());
            PageAppearingCommand = new DelegateCommand(() => OnPageAppearing());
            ItemsSource = new ObservableCollection<FoodModelBinding>();
            // The load is started but not awaited, so the constructor returns before the Enable
            // flags hold their config values.
            LoadConfig().GetAwaiter();



        }

        private async Task LoadConfig()
        {
            // All four flags start false, so if the config call returns null every building stays
            // disabled.
            EnableCZ = false;
            EnableNVT = false;
            EnableTT = false;
            EnableQT = false;

            // Each flag becomes true when at least one config entry has that exact Building code.
            var config = await HsService.Instance.GetFoodConfig(UserName, Code);
            if (config != null)
            {
                var items = config.ToList();
                EnableCZ = config.Any(p => p.Building == "CZ");
                EnableNVT = items.Any(p => p.Building == "NVT");
                EnableTT = items.Any(p => p.Building == "TT");
                EnableQT = items.Any(p => p.Building == "QT");
            }
        }

        private void OnPageAppearing()
        {
        }

        private async Task FindUser()
        {
            // An empty or null search name does nothing: History, ItemsSource and IsAllowReg keep
            // their current values.
            if (!string.IsNullOrEmpty(SearchUser))
            {
                History = await LoadHistoryData();
                // A null History means the lookup failed, because LoadHistoryData returns null on
                // any exception, so no day list is built.
                if (History != null)
                {
                    await InitData();
                }
                else
                {
                    IsAllowReg = false;
                    await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.TryAgain, AppResources.Close);
                }
            }
        }
        private async Task Submit()
        {
            IsBusy = true;
            try
            {
                // Declining the confirmation clears IsBusy and returns before anything is sent.
                if (!await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Confirm_Message + AppResources.Register.ToLower() + " " + SearchUser.ToUpper(), AppResources.Yes, AppResources.No))
                {
                    IsBusy = false;
                    return;
                }

                // One hash is computed per submit from the upper-cased search name and shared by
                // every row in the batch.
                var hash = Util.GenerateHashKey(new UserHash(SearchUser.ToUpper()).Email, Settings.SerectKey);
                var listToReg = new List<FoodRegisterModel>();
                foreach (var item in ItemsSource)
                {
                    // Rows without a CampusReg are treated as not chosen and are skipped; if none
                    // are chosen, nothing is sent and IsAllowReg is left as it was.
                    if (!string.IsNullOrEmpty(item.CampusReg))
                    {
                        var f = new FoodRegisterModel() { DateReg = item.DateReg, UserName = SearchUser.ToUpper(), Hash = hash, Campus = item.CampusReg };
                        listToReg.Add(f);
                    }
                }
                if (listToReg.Count > 0)
                {
                    var result = await HsService.Instance.FoodRegister(listToReg);
                    ResultDisplay = true;
                    // A null result is reported as an error. A non-empty result lists failures,
                    // and an empty one means success.
                    if (result != null)
                    {
                        if (result.Count() > 0)
                        {
                            var dayFail = "";
                            // Each returned element is followed by "; ", so two elements A and B
                            // give "A; B; ".
                            result.ForEach(d =>
                            {
                                dayFail += d + "; ";
                            });
                            ResultText = AppResources.Fail + ": " + dayFail;
                            await Dialog.DisplayAlertAsync(AppResources.Alert, ResultText, AppResources.Close);
                        }
                        else
                        {
                            ResultText = AppResources.Register + " " + AppResources.Success;
                            await Dialog.DisplayAlertAsync(AppResources.Notification, ResultText, AppResources.Close);
                        }
                    }
                    else
                    {
                        ResultText = AppResources.Register_Error_Message ?? "";
                        await Dialog.DisplayAlertAsync(AppResources.Alert, ResultText, AppResources.Close);
                    }
                    // Registration is closed after any completed request, so a new search is
                    // needed before submitting again.
                    IsAllowReg = false;
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(GetType().Name, MethodBase.GetCurrentMethod().Name + "::" + ex.Message);
            }
            // This runs after both success and a caught exception, so the busy state is always
            // cleared except on the early return above.
            IsBusy = false;
        }

        /// <summary>
        /// Every generated row starts with None set to true and no CampusReg, so Submit skips it
        /// until a campus is chosen.
        /// </summary>
        private void AddItemToList(DateTime date)
        {
            var item = new FoodModelBinding()
            {
                DateReg = date,
                UserName = SearchUser.ToUpper(),
                None = true
            };

            ItemsSource.Add(item);
        }

        private async Task InitData()
        {
            IsBusy = true;
            try
            {
                // ItemsSource is replaced rather than cleared, so rows from a previous search are
                // dropped.
                ItemsSource = new ObservableCollection<FoodModelBinding>();
                var week = Util.GetNextMonday(); //tuan sau
                var dayofWeek = DateTimeOffset.Now.Date.DayOfWeek;
                var hourOfday = DateTime.Now.Hour;
                // Saturday, Sunday and Friday from 13:00 (hour greater than 12) switch to offering
                // next week instead of the rest of this week.
                var isSaturday = false;
                switch (dayofWeek)
                {
                    case DayOfWeek.Sunday:
                    case DayOfWeek.Saturday:
                        isSaturday = true;
                        break;
                    case DayOfWeek.Friday:
                        if (hourOfday > 12)
                        {
                            isSaturday = true;
                        }
                        else
                        {
                            isSaturday = false;
                        }
                        break;
                    default:
                        isSaturday = false;
                        break;
                }
                
                if (isSaturday)
                {
                    // Five consecutive days are offered, starting at the date Util.GetNextMonday
                    // returns, minus any day already in History.
                    var range = 5;
                    for (int i = 0; i < range; i++)
                    {
                        var date = week.AddDays(i);
                        if (History != null)
                        {
                            var any = History.Any(p => p.DateReg.Date == date);
                            if (!any)
                            {
                                AddItemToList(date);
                            }
                        }
                        else
                        {
                            AddItemToList(date);
                        }
                           
                    }
                }
                else
                {
                    var pre = 0;
                    // DayOfWeek counts Monday as 1 through Friday as 5, so the loop offers days
                    // from today up to Friday. For example, Wednesday at 10:00 gives next 3 and
                    // pre 0, which yields Wednesday, Thursday and Friday. Wednesday at 14:00 gives
                    // next 4 and pre 1, which yields Thursday and Friday.
                    var next = (int)dayofWeek;
                    if (hourOfday > 12)
                    {
                        next = next + 1;
                        pre = pre + 1;
                    }
                    for (int i = next; i <= 5; i++)
                    {
                        // The date is derived from the pre offset, and i serves only as the
                        // counter that stops at Friday.
                        var date = DateTime.Now.Date.AddDays(pre);
                        if (History != null)
                        {
                            // A day is skipped when any History entry falls on the same calendar
                            // date.
                            var any = History.Any(p => p.DateReg.Date == date);
                            if (!any)
                            {
                                AddItemToList(date);
                            }
                        }
                        else
                        {
                            AddItemToList(date);
                        }
                        pre += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(GetType().Name, MethodBase.GetCurrentMethod().Name + "::" + ex.Message);
            }
            
            // This check also runs after a caught exception, so a partly built list still enables
            // registration. An empty list is reported as already registered.
            if (ItemsSource != null && ItemsSource.Count > 0)
            {
                IsAllowReg = true;
            }
            else
            {
                await Dialog.DisplayAlertAsync(AppResources.Notification, AppResources.Food_Already_Reg, AppResources.Close);
                IsAllowReg = false;
            }
            IsBusy = false;
        }

        // check history reg
        private async Task<IEnumerable<FoodRegisterResponseModel>> LoadHistoryData()
        {
            try
            {
                // The name is upper-cased to match how Submit sends it; the false argument is
                // passed through unchanged to GetFoodHistory.
                var hs = await HsService.Instance.GetFoodHistory(new UserHash { UserName = SearchUser.ToUpper() }, false);
                return hs;
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(GetType().Name, MethodBase.GetCurrentMethod().Name + "::" + ex.Message);
            }
            return null;
        }
    }
}
