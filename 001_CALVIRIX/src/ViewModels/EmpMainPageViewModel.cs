/*
 * Drives an employee home screen: it builds the role-dependent menu grid, shows an optional image
 * or text popup fetched from a web endpoint, and on each page appearance checks for a blocked app
 * version and for server-driven notifications. The constructor wires the commands, subscribes to
 * the "FCM" message, starts the popup load without awaiting it and clears the stored notification
 * history. PageAppearingCommand then runs OnPageAppearing, which rebuilds the menu, reloads the
 * notification history from Settings, and, when online, starts CheckVersion and
 * LoadMyNotifyDynamic side by side. Settings is the shared store: ShowDynamicNotify holds
 * shown-notification timestamps as JSON, FCM flags a pending jump to NotificationPage, and
 * ShowAllIcon and DevMode change what the menu shows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class EmpMainPageViewModel : BaseViewModel
    {
        public Prism.Navigation.INavigationService _nav;
        /// <summary>
        /// Role flags parsed by LoadMenu from the JSON in Settings.EmpRoleModel; when that setting
        /// is empty the field keeps its earlier value, and null means only the fixed and
        /// ShowAllIcon-gated entries appear.
        /// </summary>
        public EmpRoleModel empRole;
        private bool _hasPopup;
        private bool _isImagePopup;
        private bool _isImageHeader;
        private bool _isTextPopup;
        private string _textPopup;
        private string _imageUrl;
        private string _imageLink;
        /// <summary>
        /// Pixel height for the menu grid; the constructor starts it at 300 and LoadMenu recomputes
        /// it from the icon count.
        /// </summary>
        private int _heightView;
        /// <summary>
        /// Ids of dynamic notifications already shown, with the time each was shown, mirrored as
        /// JSON in Settings.ShowDynamicNotify; LoadMyNotifyDynamic reads it to suppress repeats.
        /// </summary>
        private List<NotifySettings> _notifySettingsList;
        /// <summary>
        /// CheckVersion compares this by exact string equality against the server's
        /// forbidden-version list.
        /// </summary>
        public string Version
        {
            get => AppInfo.VersionString;
        }

        public string UserName
        {
            get => Settings.UserName;
        }

        public string Code
        {
            get => Settings.Code;
        }

        public bool HasPopup
        {
            // Like every setter in this class, it returns early when the value is unchanged, so
            // bindings are notified only of real changes.
            get => _hasPopup;
            set
            {
                if (_hasPopup == value)
                    return;

                _hasPopup = value;
                OnPropertyChanged(nameof(HasPopup));
            }
        }

        public bool IsImagePopup
        {
            get => _isImagePopup;
            set
            {
                if (_isImagePopup == value)
                    return;

                _isImagePopup = value;
                OnPropertyChanged(nameof(IsImagePopup));
            }
        }

        public bool IsImageHeader
        {
            get => _isImageHeader;
            set
            {
                if (_isImageHeader == value)
                    return;

                _isImageHeader = value;
                OnPropertyChanged(nameof(IsImageHeader));
            }
        }

        public bool IsTextPopup
        {
            get => _isTextPopup;
            set
            {
                if (_isTextPopup == value)
                    return;

                _isTextPopup = value;
                OnPropertyChanged(nameof(IsTextPopup));
            }
        }

        public string TextPopup
        {
            get => _textPopup;
            set
            {
                // Ordinal comparison, so text that differs only in case still counts as a change.
                if (string.Equals(_textPopup, value, StringComparison.Ordinal))
                    return;

                _textPopup = value;
                OnPropertyChanged(nameof(TextPopup));
            }
        }

        public string ImageUrl
        {
            get => _imageUrl;
            set
            {
                if (string.Equals(_imageUrl, value, StringComparison.Ordinal))
                    return;

                _imageUrl = value;
                OnPropertyChanged(nameof(ImageUrl));
            }
        }

        public string ImageLink
        {
            get => _imageLink;
            set
            {
                if (string.Equals(_imageLink, value, StringComparison.Ordinal))
                    return;

                _imageLink = value;
                // PopupCommand is built anew on every read, so raising its change makes bound
                // views fetch a command that sees the new link.
                OnPropertyChanged(nameof(PopupCommand));
                OnPropertyChanged(nameof(ImageLink));
            }
        }

        public int HeightView
        {
            get => _heightView;
            set
            {
                if (_heightView == value)
                    return;

                _heightView = value;
                OnPropertyChanged(nameof(HeightView));
            }
        }
        public List<NotifySettings> NotifySettingsList
        {
            get => _notifySettingsList;
            set
            {
                // List does not override Equals, so this is a reference check: assigning a new
                // list always notifies, while in-place Add and Remove from InsertOrUpdateSettings
                // do not.
                if (object.Equals(_notifySettingsList, value))
                    return;

                _notifySettingsList = value;
                OnPropertyChanged(nameof(NotifySettingsList));
            }
        }
        /// <summary>
        /// Creates the commands first so bindings have them, then stores the navigation service,
        /// listens for FCM messages and starts ShowPopup without awaiting it, so the popup
        /// properties fill in later. ShowAllIcon is forced to "0", which hides the orange extra
        /// icons in LoadMenu, and ShowDynamicNotify is emptied, so every notification becomes
        /// eligible again.
        /// </summary>
        public EmpMainPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(
            navigationService, dialog)
        {
            try
            {
                NavigateCommand = new DelegateCommand(Navigate);
                NotificationCommand = new DelegateCommand(NavigateToNotification);

                PageAppearingCommand = new DelegateCommand(async () => { await OnPageAppearing(); });
                _nav = navigationService;
                SubscribeFCM();
                Settings.ShowAllIcon = "0";
                ShowPopup().GetAwaiter();
                HeightView = 300;
                Settings.ShowDynamicNotify = string.Empty;
            }
            catch (Exception ex)
            {
                // Failures are logged and a restart alert is shown; the alert is not awaited
                // because a constructor cannot await.
                LogDb.Instance.Error("EmpMainPageViewModel", "EmpMainPageViewModel::Err - " + ex.Message);

                Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Fatal_Restart, AppResources.Close);
            }
        }

        /// <summary>
        /// Executed through PageAppearingCommand each time the page appears.
        /// </summary>
        private async Task OnPageAppearing()
        {
            try
            {
                // Settings.FCM becomes "true" through the FCM subscription; the navigation is
                // started without awaiting, and the menu is still built below.
                if (Settings.FCM == "true")
                    GotoNotiPage().GetAwaiter();
                // ReadNotifySettings has to run before LoadMyNotifyDynamic, which reads
                // NotifySettingsList.Count.
                LoadMenu();
                ReadNotifySettings();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // Both tasks start without being awaited, so they run side by side and this
                    // method returns first; LoadMenu has already set IconItems, so CheckVersion
                    // can empty it without being overwritten in this call.
                    CheckVersion().GetAwaiter();
                    LoadMyNotifyDynamic().GetAwaiter();
                }
                else
                {
                    await Dialog.DisplayAlertAsync("", "Internet connection issue.", AppResources.Close);
                }

            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("EmpMainPageViewModel", "OnPageAppearing::Err - " + ex.Message);
                await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Fatal_Restart, AppResources.Close);
            }
        }

        /// <summary>
        /// Restores the shown-notification history from Settings.ShowDynamicNotify; an empty
        /// setting or JSON that fails to parse yields an empty list, so LoadMyNotifyDynamic treats
        /// every notification as new.
        /// </summary>
        private void ReadNotifySettings()
        {
            try
            {
                if (!string.IsNullOrEmpty(Settings.ShowDynamicNotify))
                {
                    NotifySettingsList = JsonConvert.DeserializeObject<List<NotifySettings>>(Settings.ShowDynamicNotify);
                }
                else
                {
                    NotifySettingsList = new List<NotifySettings>();
                }
            }
            catch (Exception e)
            {
                LogDb.Instance.Error("EmpMainPageViewModel",
                    $"ReadNotifySettings::" + UserName + "-" + e.Message);
                NotifySettingsList = new List<NotifySettings>();
            }
        }

        /// <summary>
        /// Upsert by Id: a match is removed and the new entry appended, so each Id keeps one entry,
        /// and then the whole list is written back as JSON. Example: the list [{Id 3, 09:00}] with
        /// s = {Id 3, 11:30} becomes [{Id 3, 11:30}].
        /// </summary>
        private void InsertOrUpdateSettings(NotifySettings s)
        {
            if (NotifySettingsList != null & NotifySettingsList.Count > 0)
            {
                var found = NotifySettingsList.FirstOrDefault(p => p.Id == s.Id);

                if (found != null)
                {
                    NotifySettingsList.Remove(found);
                    NotifySettingsList.Add(s);
                }
                else
                {
                    NotifySettingsList.Add(s);
                }
            }
            else
            {
                // The list was empty, so it is replaced by a fresh one-item list, and this
                // assignment does raise the NotifySettingsList change.
                NotifySettingsList = new List<NotifySettings>() { s }; 
            }
            
            Settings.ShowDynamicNotify = JsonConvert.SerializeObject(NotifySettingsList);
        }
        /// <summary>
        /// Fetches the user's notifications with the "GV" argument, then downloads dynamic content
        /// for each one not shown in the last 120 minutes. The first non-empty content is recorded,
        /// logged and shown in NotifyPopupPage, and the method returns, so at most one popup opens
        /// per call.
        /// </summary>
        private async Task LoadMyNotifyDynamic()
        {
            IsBusy = true;
            try
            {
                var data = await HsService.Instance.GetMyNotify(new UserHash()
                {
                    UserName = UserName
                }, "GV");

                if (data != null)
                {
                    foreach (var item in data)
                    {
                        if (NotifySettingsList.Count > 0)
                        {
                            var found = NotifySettingsList.FirstOrDefault(p => p.Id == item.Id);
                            if (found != null)
                            {
                                // Minutes since the entry was last shown: 90 minutes ago gives 90
                                // < 120 and the item is skipped, while 150 minutes ago lets it be
                                // fetched again.
                                var distanceTimeMin = DateTime.Now.Subtract(found.DateShow).TotalMinutes;
                                if (distanceTimeMin < 120)
                                    continue;
                            }
                        }
                        // "{OPRID}" in the template URL is replaced with the user name; an empty
                        // result moves on to the next item without recording it.
                        var dynamic = await HsService.Instance.GetData(item.DynamicUrl.Replace("{OPRID}", UserName));
                        if (!string.IsNullOrEmpty(dynamic))
                        {
                            // Recorded before navigating, so another appearance within 120 minutes
                            // skips this Id.
                            InsertOrUpdateSettings(new NotifySettings() { DateShow = DateTime.Now, Id = item.Id });
                            LogDb.Instance.Information("EmpMainPageViewModel",
                                $"[Dynamic Notification] for {UserName}::Dynamic:{dynamic}::IdTemplate: {item.IdTemplate}");
                            // Cleared here because the method returns right after navigating and
                            // never reaches the final IsBusy = false.
                            IsBusy = false;
                            var para = new NavigationParameters()
                            {
                                { "model", new NotifyPara()
                                    {
                                        Dynamic = dynamic,
                                        IdTemplate = item.IdTemplate.ToString()
                                    }
                                }
                            };
                            await NavigationService.NavigateAsync("NotifyPopupPage", para);
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; the loop stops at the first exception, and IsBusy is
                // still reset below.
                LogDb.Instance.Error("EmpMainPageViewModel",
                    $"{MethodInfo.GetCurrentMethod()?.Name}" + "::" + e.Message);
            }

            IsBusy = false;
        }

        /// <summary>
        /// When the running version is in the forbidden list, the user is alerted and IconItems is
        /// replaced with an empty collection, which empties the menu grid while MenuItems stays as
        /// built.
        /// </summary>
        private async Task CheckVersion()
        {
            var versions = await GetVersionFobidden();
            foreach (var ver in versions)
            {
                if (Version == ver)
                {
                    await Dialog.DisplayAlertAsync(AppResources.Notification, AppResources.UpdateVersion,
                        AppResources.Close);
                    IconItems = new ObservableCollection<MainMenuItem>();
                }
            }
        }


        public async Task GotoNotiPage()
        {
            await NavigationService.NavigateAsync("NotificationPage");
        }

        /// <summary>
        /// Registers with MessagingCenter for message "FCM" from senders of type string; the
        /// handler only sets the flag, and the navigation waits until OnPageAppearing next runs.
        /// </summary>
        protected void SubscribeFCM()
        {
            MessagingCenter.Subscribe<string>("", "FCM",
                (value) => { Settings.FCM = "true"; });
        }

        /// <summary>
        /// Downloads a JSON string array from Path.Version_fobidden with "GV" appended; a
        /// non-success status or an exception yields an empty list, so CheckVersion then does
        /// nothing.
        /// </summary>
        private async Task<IEnumerable<string>> GetVersionFobidden()
        {
            try
            {
                var httpClient = new HttpClient();
                Uri uri = new Uri(string.Format("{0}{1}", Path.Version_fobidden, "GV"));
                var response = await httpClient.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<IEnumerable<string>>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                LogDb.Instance.Error("EmpMainPageViewModel", $"GetVersionFobidden::" + e.Message);
            }
            return new List<string>();

        }

        /// <summary>
        /// Builds the menu in stages: eight fixed entries, then entries gated by role flags or by
        /// Settings.ShowAllIcon equal to "1", then recoloring, and finally a copy sorted by title
        /// into IconItems with the grid height derived from its count.
        /// </summary>
        private void LoadMenu()
        {
            if (!string.IsNullOrEmpty(Settings.EmpRoleModel))
            {
                empRole = JsonConvert.DeserializeObject<EmpRoleModel>(Settings.EmpRoleModel);
                LogDb.Instance.Information("EmpMainPageViewModel", $"LoadMenu::Role->" + Settings.EmpRoleModel);
            }
            else {
                LogDb.Instance.Information("EmpMainPageViewModel", $"LoadMenu::Role->NULL");
            }

            string orangeColor = HexColor("CalvirixOrange");
            string primaryColor = HexColor("Primary");
            MenuItems = new ObservableCollection<MainMenuItem>()
            {
                new MainMenuItem()
                {
                    Icon = "\uF0F5", PageName = "EmpSchedulePage", Title = AppResources.WeeklySchedule
                },

                new MainMenuItem()
                {
                    Icon = "\uF46E", PageName = "EmpAbsReqPage", Title = AppResources.AbsenseRequest
                },
                new MainMenuItem()
                {
                    Icon = "ﾱ", PageName = "MasterPage", Title = AppResources.Event_Calendar
                },

                new MainMenuItem() { Icon = "\uF520", PageName = "EmpTimeKeepingPage", Title = AppResources.TimeKeeping },
                new MainMenuItem() { Icon = "\uDB80\uDC58", PageName = "StdReflectionPage", Title = AppResources.Reflection_Title },
                new MainMenuItem() { Icon = "\uDB80\uDDA2", PageName = "PageLetPage", Title = AppResources.Info_Policy },
                new MainMenuItem() { Icon = "\uFAFF", PageName = "SPMyRequestPage", Title = AppResources.Support_Request },
                new MainMenuItem() { Icon = "\uF493", PageName = "EmpConfigPage", Title = AppResources.Settings }
            };
            // Food entries depend only on the role flags and have no ShowAllIcon fallback.
            if (empRole != null)
            {
                if (empRole.IsConsumeFood)
                {
                    MenuItems.Add(new MainMenuItem()
                    {
                        Icon = "\uF5F2", PageName = "FoodPage", Title = AppResources.Lunch
                    });
                }

                if (empRole.IsManageFood)
                {
                    MenuItems.Add(new MainMenuItem()
                    {
                        Icon = "\uF5F2", PageName = "FoodManagePage", Title = AppResources.Food_Manage
                    });
                }
            }


            // The dean role adds the tuition and statistics pages; without it, ShowAllIcon "1"
            // adds the same two pages with the orange color.
            if (empRole != null && empRole.IsDean)
            {
                MenuItems.Add(new MainMenuItem()
                    {
                        Icon = "\uDB80\uDD96", PageName = "EmpTuitionPage", Title = AppResources.Tuition,
                        IconColor = primaryColor
                    });
                MenuItems.Add(new MainMenuItem()
                {
                    Icon = "\uF12A", PageName = "EmpStdStatPage", Title = AppResources.StudentStatistics,
                    IconColor = primaryColor
                });
            }
            else if (Settings.ShowAllIcon.Equals("1"))
            {
                MenuItems.Add(new MainMenuItem()
                    {
                        Icon = "\uDB80\uDD96", PageName = "EmpTuitionPage", Title = AppResources.Tuition, IconColor = orangeColor
                    }
                );
                MenuItems.Add(new MainMenuItem()
                {
                    Icon = "\uF12A", PageName = "EmpStdStatPage", Title = AppResources.StudentStatistics,
                    IconColor = orangeColor
                });
            }

            // The faculty role adds four pages; the ShowAllIcon fallback adds only the first two.
            if (empRole != null && empRole.IsFaculty)
            {
                MenuItems.Add(new MainMenuItem()
                {
                    Icon = "\uDB80\uDDF0", PageName = "EmpFeedbackRptPage", Title = AppResources.FeedbackReport,
                    IconColor = primaryColor
                });
                MenuItems.Add(new MainMenuItem()
                {
                    Icon = "\uF199", PageName = "EmpClassMngPage", Title = AppResources.ClassManagement,
                    IconColor = primaryColor
                });
                MenuItems.Add(new MainMenuItem()
                {
                    Icon = "\uF06B", PageName = "EmpTimerClassPage", Title = AppResources.TeachingTimer,
                    IconColor = primaryColor
                });
                MenuItems.Add(new MainMenuItem()
                {
                    Icon = "\uF0F6", PageName = "EmpMySchedulePage", Title = AppResources.MySchedule,
                    IconColor = primaryColor
                });
            }
            else if (Settings.ShowAllIcon.Equals("1"))
            {
                MenuItems.Add(new MainMenuItem()
                {
                    Icon = "\uDB80\uDDF0", PageName = "EmpFeedbackRptPage", Title = AppResources.FeedbackReport,
                    IconColor = orangeColor
                });
                MenuItems.Add(new MainMenuItem()
                {
                    Icon = "\uF199", PageName = "EmpClassMngPage", Title = AppResources.ClassManagement,
                    IconColor = orangeColor
                });
            }

            if (empRole != null && empRole.IsApproved)
            {
                MenuItems.Add(new MainMenuItem()
                { Icon = "ﴕ", PageName = "EmpAbsApprovedPage", Title = AppResources.Approval, IconColor = primaryColor });
            }
            else if (Settings.ShowAllIcon.Equals("1"))
            {
                MenuItems.Add(new MainMenuItem()
                { Icon = "ﴕ", PageName = "EmpAbsApprovedPage", Title = AppResources.Approval, IconColor = orangeColor });
            }

            MenuItems.ForEach(x =>
            {
                x.IconColor = primaryColor;
            });
            // When DevMode is "true", every entry is recolored orange and DevMessage is set to
            // "DEV MODE".
            if (!string.IsNullOrEmpty(Settings.DevMode) && Settings.DevMode == "true")
            {
                MenuItems.ForEach(x =>
                {
                    x.IconColor = orangeColor;
                });
                DevMessage = "DEV MODE";
            }

            // From January through May the support-request entry is recolored orange by removing
            // the same instance and adding it back.
            if (DateTime.Now.Month <= 5)
            {
                var found = MenuItems.Where(p => p.PageName == "SPMyRequestPage");
                if (found.Any())
                {
                    var supportItem = found.First();
                    MenuItems.Remove(found.First());
                    supportItem.IconColor = orangeColor;
                    MenuItems.Add(supportItem);

                }
            }

            // IconItems is a new collection sorted by Title, so the order in which entries were
            // added to MenuItems does not carry over.
            IconItems = new ObservableCollection<MainMenuItem>(MenuItems.OrderBy(x => x.Title));
            // Allows 150 per row of five, using integer division: 8 items give (8/5 + 1) * 150 =
            // 300, and 12 items give (2 + 1) * 150 = 450.
            HeightView = (IconItems.Count / 5 + 1) * 150;
        }

        /// <summary>
        /// HasPopup is cleared first. A non-null model sets the image and text flags and then sets
        /// HasPopup to true, while a null model or an exception leaves it false.
        /// </summary>
        private async Task ShowPopup()
        {
            try
            {
                HasPopup = false;
                var popupModel = await LoadPopup();

                if (popupModel != null)
                {
                    // The popup counts as an image only when Type is "image" and an image URL is
                    // present, and as text only when Type is "text" and the text is non-empty; any
                    // other type leaves both flags false while HasPopup is still true.
                    IsImagePopup = !string.IsNullOrEmpty(popupModel.ImageUrl) && popupModel.Type == "image";
                    ImageUrl = popupModel.ImageUrl;
                    ImageLink = popupModel.ImageLink;
                    IsTextPopup = !string.IsNullOrEmpty(popupModel.Text) && popupModel.Type == "text";
                    TextPopup = popupModel.Text;
                    HasPopup = true;
                }
            }
            catch (Exception)
            {
                HasPopup = false;
            }
            // Set after the try, so the header image shows whenever no image popup is shown,
            // including after a failure.
            IsImageHeader = !IsImagePopup;

        }

        /// <summary>
        /// Requests Path.WS_POPUP_NV followed by the user name and the code, joined by a fixed
        /// separator; any exception or non-success status returns null, which ShowPopup treats as
        /// no popup.
        /// </summary>
        private async Task<PopupModel> LoadPopup()
        {
            try
            {
                var httpClient = new HttpClient();
                Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}", Path.WS_POPUP_NV, UserName, Code));
                var response = await httpClient.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<PopupModel>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception)
            {

            }

            return null;
        }

        /// <summary>
        /// Opens ImageLink, lowercased, with the system launcher; the launch is not awaited, and an
        /// exception thrown before it returns is swallowed.
        /// </summary>
        public ICommand PopupCommand => new Command(() =>
        {
            try
            {
                if (!string.IsNullOrEmpty(ImageLink))
                    Launcher.OpenAsync(new Uri(ImageLink.ToLower()));
            }
            catch (Exception)
            {
                
            }
        });

        /// <summary>
        /// Reads SelectedMenuItem.PageName, so a selection has to exist before NavigateCommand
        /// executes; the method is async void, so callers cannot await it.
        /// </summary>
        private async void Navigate()
        {
            await NavigationService.NavigateAsync(SelectedMenuItem.PageName);
        }

        private async void NavigateToNotification()
        {
            await NavigationService.NavigateAsync("NotificationPage");
        }

        /// <summary>
        /// The full menu as LoadMenu builds it; the grid shows IconItems, which is the sorted copy.
        /// </summary>
        private ObservableCollection<MainMenuItem> _menuItems;

        public ObservableCollection<MainMenuItem> MenuItems
        {
            get => _menuItems;
            set
            {
                if (object.Equals(_menuItems, value))
                    return;

                _menuItems = value;
                OnPropertyChanged(nameof(MenuItems));
            }
        }

        /// <summary>
        /// The sorted copy of MenuItems shown as icons; CheckVersion may replace it with an empty
        /// collection.
        /// </summary>
        private ObservableCollection<MainMenuItem> _iconItems;

        public ObservableCollection<MainMenuItem> IconItems
        {
            get => _iconItems;
            set
            {
                if (object.Equals(_iconItems, value))
                    return;

                _iconItems = value;
                OnPropertyChanged(nameof(IconItems));
            }
        }

        private DelegateCommand _navigateCommand;
        private MainMenuItem _selectedMenuItem;

        public DelegateCommand NavigateCommand
        {
            get => _navigateCommand;
            private set
            {
                if (object.Equals(_navigateCommand, value))
                    return;

                _navigateCommand = value;
                OnPropertyChanged(nameof(NavigateCommand));
            }
        }

        private DelegateCommand _notificationCommand;

        public DelegateCommand NotificationCommand
        {
            get => _notificationCommand;
            private set
            {
                if (object.Equals(_notificationCommand, value))
                    return;

                _notificationCommand = value;
                OnPropertyChanged(nameof(NotificationCommand));
            }
        }

        /// <summary>
        /// Holds the page that NavigateCommand opens.
        /// </summary>
        public MainMenuItem SelectedMenuItem
        {
            get => _selectedMenuItem;
            set
            {
                if (object.Equals(_selectedMenuItem, value))
                    return;

                _selectedMenuItem = value;
                OnPropertyChanged(nameof(SelectedMenuItem));
            }
        }


        /// <summary>
        /// Executes OnPageAppearing and awaits it inside the delegate, so its errors reach that
        /// method's own catch.
        /// </summary>
        private DelegateCommand _pageAppearingCommand;

        public DelegateCommand PageAppearingCommand
        {
            get => _pageAppearingCommand;
            private set
            {
                if (object.Equals(_pageAppearingCommand, value))
                    return;

                _pageAppearingCommand = value;
                OnPropertyChanged(nameof(PageAppearingCommand));
            }
        }
    }
}
