/*
 * Runs the login screen. When the page appears, CheckLogin looks at the stored Settings and, if a
 * Role and Code are already saved, jumps straight to the student or employee main page. SetDevMode
 * then asks a remote list whether this user may see the developer toggle. Submit checks the
 * credentials, sets the API mode from DevMode and calls the login service. On success it saves the
 * name, role and code to Settings, subscribes to push topics and records them in
 * Settings.FirebaseTopics so logout can remove them. GetEmpRole then saves role data and the
 * serialized profile, and CheckLogin, now finding Role and Code set, navigates into the app.
 */
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using CALVIRIX.Models.SupportModel;
using static ZXing.QrCode.Internal.Mode;

namespace CALVIRIX.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        private DelegateCommand loginCommand;
        private DelegateCommand pageAppearingCommand;
        public DelegateCommand LoginCommand
        {
            get => loginCommand;
            private set => SetProperty(ref loginCommand, value);
        }

        public DelegateCommand PageAppearingCommand
        {
            get => pageAppearingCommand;
            private set => SetProperty(ref pageAppearingCommand, value);
        }
        private DelegateCommand faceIdCommand;
        public DelegateCommand FaceIdCommand
        {
            get => faceIdCommand;
            private set => SetProperty(ref faceIdCommand, value);
        }

        /// <summary>
        /// GetLogLevel is started and discarded, so the constructor returns before the log level
        /// arrives, and any exception stays inside the unobserved task.
        /// </summary>
        public LoginPageViewModel(INavigationService navigationService, IPageDialogService dialog)
            : base(navigationService, dialog)
        {
            Message = string.Empty;
            LoginCommand = new DelegateCommand(
                async () => { await Submit(); }
                , CanSubmit
            );

            PageAppearingCommand = new DelegateCommand(async () =>
            {
                await OnPageAppearing();
            });
            Title = AppResources.Login_Heading_Message;
            _ = GetLogLevel();
        }

        /// <summary>
        /// Can-execute check for LoginCommand; it reports IsNotBusy, which Submit sets to false
        /// while it runs.
        /// </summary>
        public bool CanSubmit()
        {
            return IsNotBusy;
        }
        private string userName;
        public string UserName
        {
            get => userName;
            set
            {
                // The ordinal comparison skips the change notification when the text is identical,
                // so bindings are not refreshed for a no-op assignment.
                if (string.Equals(userName, value, StringComparison.Ordinal))
                    return;

                userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        public string Icon => "\uF237";

        private string password;
        public string Password
        {
            get => password;
            set
            {
                if (string.Equals(password, value, StringComparison.Ordinal))
                    return;

                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }
        /// <summary>
        /// Read by Submit to choose whether the paths are rebuilt for the test API; SetDevMode sets
        /// DevVisible for this toggle.
        /// </summary>
        private bool _devMode;
        public bool DevMode
        {
            get => _devMode;
            set
            {
                if (_devMode != value)
                {
                    _devMode = value;
                    OnPropertyChanged(nameof(DevMode));
                }
            }
        }

        private bool _devVisible;
        public bool DevVisible
        {
            get => _devVisible;
            set
            {
                if (_devVisible != value)
                {
                    _devVisible = value;
                    OnPropertyChanged(nameof(DevVisible));
                }
            }
        }
        /// <summary>
        /// CheckLogin runs first and may navigate away when stored credentials exist; SetDevMode
        /// still runs afterwards.
        /// </summary>
        private async Task OnPageAppearing()
        {
            await CheckLogin();
            await SetDevMode();
        }

        /// <summary>
        /// DevVisible starts false and becomes true only when a stored user name exists, the
        /// request succeeds and an entry in the returned JSON string list matches that name
        /// case-insensitively. For example, entry "abc" matches stored "ABC". A non-success status
        /// or any exception leaves it false.
        /// </summary>
        private async Task SetDevMode()
        {
            try
            {
                DevVisible = false;

                if (!string.IsNullOrEmpty(Settings.UserName))
                {
                    var httpClient = new HttpClient();
                    // The URI is built from the dev-accounts base address, the stored user name
                    // and a fixed code.
                    var uri = new Uri(string.Format("{0}{1}$$$$$${2}", Constant.WS_DEV_ACCOUNTS, Settings.UserName, "YOUR_WS_CODE"));
                    HttpResponseMessage response = await httpClient.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        var result = JsonConvert.DeserializeObject<System.Collections.Generic.List<string>>(await response.Content.ReadAsStringAsync());
                        if (result.Any(p => p.ToUpper() == Settings.UserName.ToUpper()))
                        {
                            DevVisible = true;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {

            }
        }

        /// <summary>
        /// IsBusy is set at the start and cleared on every normal exit, including the early return
        /// when test mode is declined.
        /// </summary>
        private async Task Submit()
        {
            IsBusy = true;
            Message = string.Empty;
            if (IsAllSet())
            {
                // Declining the confirmation cancels the whole login. Confirming stores "true" so
                // CheckLogin can restore test mode on the next launch.
                if (DevMode)
                {
                    bool confirmed = await Confirm("Do you want to access API TEST");
                    if (confirmed)
                    {
                        Settings.DevMode = "true";
                        Constant.Path.ReBuildMode(DevMode);
                    }
                    else
                    {
                        IsBusy = false;
                        return;
                    }
                }
                else
                {
                    Settings.DevMode = "false";
                    Constant.Path.ReBuildMode(DevMode);
                }
                var login = await ApiServices.Instance.LoginAsync(UserName, Password);
                // Success means a non-null result with a non-empty UserName. Any other result
                // shows the failure message.
                if (login != null && !string.IsNullOrEmpty(login.UserName))
                {
                    // The name is stored upper-cased but used lower-cased as a topic. For example,
                    // "jdoe" becomes Settings.UserName "JDOE" and topic "jdoe".
                    Settings.UserName = UserName.ToUpper();
                    Settings.Role = login.Role;
                    Settings.Code = login.Code;
                    MyProfile = new MyProfile();
                    MyProfile.UserName = UserName.ToUpper();
                    CrossFirebasePushNotification.Current.RegisterForPushNotifications();
                    CrossFirebasePushNotification.Current.Subscribe("all");
                    // This resets FirebaseTopics to "all,", dropping topics from an earlier
                    // session. Each later subscription appends "name,", giving for example
                    // "all,jdoe,abcb7,staff,", which LogoutPageViewModel splits on commas.
                    Settings.FirebaseTopics = "all,";
                    CrossFirebasePushNotification.Current
                                               .Subscribe(Settings.UserName.ToLower());
                    Settings.FirebaseTopics = Settings.FirebaseTopics + Settings.UserName.ToLower() + ",";

                    // The topic comes from the first supporter whose CALVIRIX_OPRID matches the
                    // user name case-insensitively. It is the first three characters of DeptID
                    // plus CALVIRIX_BLDG_CD, lower-cased. For example, "ABC123" and "B7" give
                    // "abcb7".
                    var supporters = await HsService.Instance.GetSupporters("","");
                    if(supporters != null)
                    {
                        var supporter = supporters.Where(p => p.CALVIRIX_OPRID.ToUpper() == UserName.ToUpper());
                        if(supporter.Any())
                        {
                            var deptTopic = supporter.FirstOrDefault().DeptID.Substring(0, 3) + supporter.FirstOrDefault().CALVIRIX_BLDG_CD;
                            CrossFirebasePushNotification.Current.Subscribe(deptTopic.ToLower());
                            Settings.FirebaseTopics += (deptTopic.ToLower() + ",");
                        }
                    }    

                    // A role containing "STD" in any case marks a student. CheckLogin uses the
                    // same test to choose StdMainPage, so the two checks must stay in step.
                    if (Settings.Role.ToUpper().Contains("STD"))
                    {
                        CrossFirebasePushNotification.Current.Subscribe("students");
                        Settings.FirebaseTopics += "students,";
                        MyProfile.IsStudent = true;
                    }    
                    else
                    {
                        CrossFirebasePushNotification.Current.Subscribe("staff");
                        Settings.FirebaseTopics += "staff,";
                        MyProfile.IsStudent = false;
                    }    

                    // GetEmpRole must finish first, because it writes Settings.Profile, which
                    // CheckLogin deserializes. CheckLogin then finds Role and Code set and
                    // navigates.
                    await GetEmpRole();
                    CheckLogin().GetAwaiter();
                }
                else
                {
                    Message = AppResources.Login_Failure_Message + AppResources.TryAgain;
                    MessageError(Message);
                }
            }
            else
            {
                Message = AppResources.Login_Failure_Message + AppResources.TryAgain;
                MessageError(Message);
            }
            IsBusy = false;
        }

        private async Task SubmitFaceId()
        {
   
        }

        /// <summary>
        /// Only emptiness is checked, so whitespace-only values pass and are sent to LoginAsync.
        /// </summary>
        private bool IsAllSet()
        {

                if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
                        return false;

            return true;
        }

        /// <summary>
        /// Fills in UserName from Settings. It navigates only when both Role and Code are stored,
        /// using an absolute "/" path that replaces the navigation stack. For example, a
        /// non-student role gives "/MenuPage/NavigationPage/EmpMainPage".
        /// </summary>
        private async Task CheckLogin()
        {
            try
            {
                if (!string.IsNullOrEmpty(Settings.UserName))
                {
                    UserName = Settings.UserName;
                }
                if (!string.IsNullOrEmpty(Settings.Role) && !string.IsNullOrEmpty(Settings.Code))
                {
                    // Only a stored "true" rebuilds the paths for test mode. Any other value
                    // leaves the current mode untouched.
                    if (!string.IsNullOrEmpty(Settings.DevMode) && Settings.DevMode == "true")
                    {
                        Constant.Path.ReBuildMode(true);
                    }
                    if(!string.IsNullOrEmpty(Settings.Profile))
                    {
                        MyProfile = JsonConvert.DeserializeObject<MyProfile>(Settings.Profile);
                    }    

                    LogDb.Instance.Information("LoginPageViewModel", "CheckLogin");
                    string page = "MenuPage/NavigationPage";

                    if (Settings.Role.ToUpper().Contains("STD"))
                        page += "/StdMainPage";
                    else
                        page += "/EmpMainPage";
                    await NavigationService.NavigateAsync("/" + page);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, such as an unreadable Settings.Profile, shows an error and logs it,
                // and the user stays on the login page.
                MessageError(AppResources.Login_Error_Message);
                LogDb.Instance.Error("LoginPageViewModel", "CheckLogin::" + ex.Message);
            }
        }

        /// <summary>
        /// Failures are only logged, so login continues without role data and Settings.Profile
        /// holds the new user's profile without a role.
        /// </summary>
        private async Task GetEmpRole()
        {
            try
            {
                // This depends on Submit having already stored Settings.UserName and Settings.Code
                // for the new user.
                EmpRoleModel empRole = await ApiServices.Instance.GetRoleAsync(Settings.UserName, Settings.Code);
                if (empRole != null)
                {
                    Settings.EmpRoleModel = JsonConvert.SerializeObject(empRole);
                    // Double quotes in the name are replaced with spaces before it is stored.
                    Settings.Name = empRole.Name.Replace('"', ' ');
                    MyProfile.Role = empRole;
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("LoginPageViewModel", "GetEmpRole::" + ex.Message);
            }
            Settings.Profile = JsonConvert.SerializeObject(MyProfile);
        }

        public ICommand HelpCommand
        {
            get
            {
                // Each read of HelpCommand builds a new Command instance.
                return new Command(async () =>
                {
                    await NavigationService.NavigateAsync("ContactUsPage");
                });
            }
        }

        /// <summary>
        /// The result is stored directly in Settings.LogLevel. The constructor calls this without
        /// awaiting it.
        /// </summary>
        protected async Task GetLogLevel()
        {
            Settings.LogLevel = await ApiServices.Instance.GetLogLevel();
        }
    }
}
