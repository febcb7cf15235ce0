/*
 * Lets the signed-in user find someone's food registration for today and check them in. The
 * constructor starts loading today's report for the signed-in user into RegisterToday and does not
 * wait for it. SearchCommand picks one entry from that list by OprId and sets UserReg,
 * AllowCheckIn and HasValueToday from it. CheckInCommand asks for confirmation, then sends a
 * check-in for UserReg. The search only reads the loaded list, so it does nothing until the load
 * has finished with a non-null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace CALVIRIX.ViewModels
{
    public class FoodMCheckInPageViewModel : BaseViewModel
    {
        private DelegateCommand checkInCommand;
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;
        private DelegateCommand searchCommand;

        public DelegateCommand CheckInCommand
        {
            get => checkInCommand;
            private set
            {
                if (Equals(checkInCommand, value)) return;
                checkInCommand = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand SearchCommand
        {
            get => searchCommand;
            private set
            {
                if (Equals(searchCommand, value)) return;
                searchCommand = value;
                OnPropertyChanged();
            }
        }

        private string oprId;
        public string OprId
        {
            get => oprId;
            set
            {
                if (string.Equals(oprId, value, StringComparison.Ordinal)) return;
                oprId = value;
                OnPropertyChanged();
            }
        }

        private bool hasValueToday;
        public bool HasValueToday
        {
            get => hasValueToday;
            set
            {
                if (hasValueToday == value) return;
                hasValueToday = value;
                OnPropertyChanged();
            }
        }

        private bool allowCheckIn;
        public bool AllowCheckIn
        {
            get => allowCheckIn;
            set
            {
                if (allowCheckIn == value) return;
                allowCheckIn = value;
                OnPropertyChanged();
            }
        }

        private FoodRegisterResponseModel _UserReg;
        public FoodRegisterResponseModel UserReg
        {
            get => _UserReg;
            set
            {
                if (Equals(_UserReg, value)) return;
                _UserReg = value;
                OnPropertyChanged();
            }
        }

        private IEnumerable<FoodRegisterResponseModel> registerToday;
        public IEnumerable<FoodRegisterResponseModel> RegisterToday
        {
            get => registerToday;
            set
            {
                if (Equals(RegisterToday, value)) return;
                registerToday = value;
                OnPropertyChanged();
            }
        }

        public FoodMCheckInPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            AllowCheckIn = false;
            HasValueToday = false;

            CheckInCommand = new DelegateCommand(async () =>
           {
               await ChecInOnBehalf();
           });

            SearchCommand = new DelegateCommand(async () =>
           {
               await SearchUser();
           });

            // UserReg starts as an empty model rather than null, so reading its fields before the
            // first search does not throw.
            UserReg = new FoodRegisterResponseModel();
            Title = AppResources.Customize;

            // GetAwaiter only fetches the awaiter, so the load keeps running and the constructor
            // returns before RegisterToday is set. InitData catches its own errors, so a failure
            // is logged and does not surface here.
            InitData().GetAwaiter();
        }

        private async Task InitData()
        {
            try
            {
                RegisterToday = await LoadUserToday();
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("FoodMCheckInPageViewModel", "InitData::" + ex.Message);
            }
        }

        private async Task<IEnumerable<FoodRegisterResponseModel>> LoadUserToday()
        {
            try
            {
                // DateTimeOffset.Now.Date is today's local date at midnight. Using it as both
                // FromDate and ToDate asks for a single day of the signed-in user's report.
                return await HsService.Instance.GetFoodReport(new ReportRequest { UserName = UserName, FromDate = DateTimeOffset.Now.Date, ToDate = DateTimeOffset.Now.Date });
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("FoodMCheckInPageViewModel", "LoadUserToday::" + ex.Message);
            }
            // Reached only after a logged failure. RegisterToday then becomes null, and SearchUser
            // does nothing while it stays null.
            return null;
        }

        private async Task SearchUser()
        {
            // An empty OprId, or a list that is still loading or failed to load, skips the search
            // with no dialog.
            if (!string.IsNullOrEmpty(OprId) && RegisterToday != null)
            {
                // The typed id is upper-cased and then compared exactly, so input "abc" matches
                // only an entry whose UserName is "ABC". If names repeat, the first match wins.
                UserReg = RegisterToday.FirstOrDefault(p => p.UserName == OprId.ToUpper());
                if (UserReg != null)
                {
                    // An entry that is already checked in still sets HasValueToday, but it leaves
                    // AllowCheckIn false.
                    AllowCheckIn = !UserReg.IsCheckIn;
                    HasValueToday = true;
                }
                else
                {
                    // After a miss both flags are false, and UserReg stays null until the next
                    // successful search.
                    AllowCheckIn = false;
                    HasValueToday = false;
                    await Dialog.DisplayAlertAsync(AppResources.Notification, AppResources.NotFound, AppResources.Close);
                }
            }
        }

        private async Task ChecInOnBehalf()
        {
            try
            {
                // The confirmation text reads UserName and Campus from UserReg. If UserReg is null
                // after a failed search, this throws and the catch below only logs it, with no
                // dialog.
                if (await Dialog.DisplayAlertAsync(AppResources.Confirmation, AppResources.Confirm_Message + " " + AppResources.CheckIn + " " + UserReg.UserName + ": " + UserReg.Campus, AppResources.Agree, AppResources.DisAgree))
                {
                    // The request names the signed-in user as CheckInBy, and the found
                    // registration's user and campus as the person and place checked in. Hash is
                    // built from the found user's name through UserHash, with the key stored in
                    // Settings.
                    FoodCheckInModel model = new FoodCheckInModel()
                    {
                        CampusCheckIn = UserReg.Campus,
                        CheckInBy = UserName,
                        UserName = UserReg.UserName,
                        Hash = Util.GenerateHashKey(new UserHash(UserReg.UserName).Email, Settings.SerectKey)
                    };

                    var dataResponse = await HsService.Instance.CheckInFood(model);
                    // Any non-empty response string counts as success, and null or empty is shown
                    // as a failure. An exception from the call is only logged.
                    if (!string.IsNullOrEmpty(dataResponse))
                    {
                        await Dialog.DisplayAlertAsync(AppResources.Notification, AppResources.Food_CheckIn + " " + AppResources.Success, AppResources.Close);
                        // Disables the button after success, and marks the cached registration
                        // checked in, so the same person is not submitted twice.
                        AllowCheckIn = false;
                        UserReg.IsCheckIn = true;
                    }
                    else
                    {
                        await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Food_CheckIn + " " + AppResources.Fail, AppResources.Close);
                    }
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("FoodMCheckInPageViewModel", "ChecInOnBehalf::" + ex.Message);
            }
        }
    }
}
