/*
 * Builds the side menu from the stored login state and navigates to the page an item names. A user
 * with no stored user name or role gets only a login entry. A signed-in user gets home, contact,
 * QR and logout entries, plus a video entry when the role contains STD; the same test sends the
 * home entry to the student or employee main page. Navigation wraps the target in a
 * NavigationPage, and the call command dials a fixed hotline number through the platform launcher.
 * Setup failures are logged and reported with a restart alert.
 */
using System;
using System.Collections.ObjectModel;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using CALVIRIX.Views;

namespace CALVIRIX.ViewModels
{
    public class MenuPageViewModel : BaseViewModel
    {
        // property backing variables
        private ObservableCollection<MainMenuItem> _menuItems;
        private MainMenuItem _selectedMenuItem;
        private DelegateCommand _navigateCommand;
        private DelegateCommand _callCommand;

        public ObservableCollection<MainMenuItem> MenuItems
        {
            get => _menuItems;
            set
            {
                if (Equals(MenuItems, value))
                {
                    return;
                }
                _menuItems = value;
                OnPropertyChanged();
            }
        }

        public MainMenuItem SelectedMenuItem
        {
            get => _selectedMenuItem;
            set
            {
                if (Equals(_selectedMenuItem, value))
                {
                    return;
                }
                _selectedMenuItem = value;
                OnPropertyChanged();
            }
        }

        public string Version => AppInfo.VersionString;
        public string Name => Settings.Name;
        /// <summary>
        /// Upper-cases the stored role, so the STD checks match it in any letter case. Init reads
        /// this only after checking that Settings.Role is non-empty, since ToUpper needs a non-null
        /// value.
        /// </summary>
        public string Role => Settings.Role.ToUpper();

        // Commands
        public DelegateCommand NavigateCommand
        {
            get => _navigateCommand;
            private set
            {
                if (Equals(_navigateCommand, value))
                {
                    return;
                }
                _navigateCommand = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand CallCommand
        {
            get => _callCommand;
            private set
            {
                if (Equals(_callCommand, value))
                {
                    return;
                }
                _callCommand = value;
                OnPropertyChanged();
            }
        }

        public MenuPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            try
            {
                Init();
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("MenuPageViewModel", "MenuPageViewModel::Err - " + ex.Message);
                // The alert task is not awaited, so the constructor finishes before the alert is
                // closed.
                Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Fatal_Restart, AppResources.Close);
            }
        }

        private void Init()
        {
            // A missing user name or a missing role counts as signed out. Settings.Name is
            // overwritten, so the menu header shows a fixed name instead of a user's.
            if (string.IsNullOrEmpty(Settings.UserName) || string.IsNullOrEmpty(Settings.Role))
            {
                Settings.Name = "Green Valley College";
                MenuItems = new ObservableCollection<MainMenuItem>()
                {
                    new MainMenuItem {Icon  ="\uF342" ,PageName = "LoginPage",Title = AppResources.Login_cmdLogin_Text},
                };
            }
            else
            {
                string pageName = "LogoutPage";
                if (!string.IsNullOrEmpty(Role))
                {
                    // Example: a role of std_user is read here as STD_USER and maps to
                    // StdMainPage. Any role without STD maps to EmpMainPage.
                    pageName = Role.Contains("STD") ? "StdMainPage" : "EmpMainPage";
                }
                MenuItems = new ObservableCollection<MainMenuItem>()
                {
                    new MainMenuItem {Icon  ="\uDB80\uDC6F" ,PageName = pageName,Title = AppResources.Home},
                    new MainMenuItem {Icon  ="\uFEB7" ,PageName = "ContactUsPage",Title = AppResources.ContactUs},
                    new MainMenuItem {Icon  ="\uF433" ,PageName = "MyQRPage",Title = AppResources.MyQRCode},
                };
                // Show video option for students
                if (Role.Contains("STD"))
                {
                    MenuItems.Add(new MainMenuItem { Icon = "\uFEEC", PageName = "MediaPage", Title = "Video" });
                }
                // Added last so the logout entry closes the list, after the optional video entry.
                MenuItems.Add(new MainMenuItem { Icon = "\uF343", PageName = "LogoutPage", Title = AppResources.Logout });
            }
            // Created only after the menu list is built, so an exception earlier in Init leaves
            // both commands unset.
            NavigateCommand = new DelegateCommand(Navigate);
            CallCommand = new DelegateCommand(CallHotLine);
        }

        private async void Navigate()
        {
            // Uses whatever item is selected when the command runs, so the view must set
            // SelectedMenuItem first.
            await NavigationService.NavigateAsync($"NavigationPage/{SelectedMenuItem.PageName}");
        }

        private void CallHotLine()
        {
            try
            {
                // OpenAsync is not awaited, so the catch sees only exceptions raised before its
                // task is returned, such as those from building the Uri.
                Launcher.OpenAsync(new Uri("tel:0123456789"));
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("MenuPageViewModel", "CallHotLine::Err - " + ex.Message);
            }
        }
    }
}
