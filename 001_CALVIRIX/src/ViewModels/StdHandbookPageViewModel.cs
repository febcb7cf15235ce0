/*
 * Builds the student handbook screen as five menu sections filled from a per-user web request plus
 * one fixed in-app entry. The constructor starts LoadMenu without waiting for it. LoadMenu calls
 * LoadPageLinks, turns each returned link into a MainMenuItem, and splits the items into Menu1 to
 * Menu5 by the leading digit of their Id. It sizes each section from its item count. The setters
 * raise change notifications, so the sections appear once the request finishes. Taps go through
 * LinkCommand1 to LinkCommand5: an item with a Url opens outside the app, and an item without one
 * navigates to the PageName of the matching SelectedMenuItem.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Student handbook page view model.
    /// </summary>
    public class StdHandbookPageViewModel : BaseViewModel
    {
        private List<int> _heightMenu { get; set; }
        private DelegateCommand _pageAppearingCommand;
        private ObservableCollection<ObservableCollection<MainMenuItem>> _menuList;
        private ObservableCollection<MainMenuItem> _menu1;
        private ObservableCollection<MainMenuItem> _menu2;
        private ObservableCollection<MainMenuItem> _menu3;
        private ObservableCollection<MainMenuItem> _menu4;
        private ObservableCollection<MainMenuItem> _menu5;
        private ObservableCollection<MainMenuItem> _menuItems;
        private MainMenuItem _selectedMenuItem;

        /// <summary>
        /// Current selection in each section; LinkCommandN reads SelectedMenuItemN to find the page
        /// for an item that has no Url.
        /// </summary>
        MainMenuItem _selectedMenuItem1;
        MainMenuItem _selectedMenuItem2;
        MainMenuItem _selectedMenuItem3;
        MainMenuItem _selectedMenuItem4;
        MainMenuItem _selectedMenuItem5;

        /// <summary>
        /// Read from Settings on every access and sent as part of the handbook request URL, as is
        /// Code below.
        /// </summary>
        public string UserName
        {
            get
            {
                return Settings.UserName;
            }
        }

        public string Code
        {
            get
            {
                return Settings.Code;
            }
        }

        /// <summary>
        /// Section heights computed by LoadMenu as the item count times HeightDefault.
        /// </summary>
        int _heightMenu1;
        int _heightMenu2;
        int _heightMenu3;
        int _heightMenu4;
        int _heightMenu5;

        /// <summary>
        /// Height given to each menu row; every section height is a multiple of it.
        /// </summary>
        int _heightDefault = 65;
        public int HeightDefault
        {
            get
            {
                return _heightDefault;
            }
           
        }

        public List<int> HeightMenu
        {
            get
            {
                return _heightMenu;
            }
            set
            {
                // List does not override Equals, so this compares references: assigning a new list
                // always notifies, even when its contents are equal.
                if (object.Equals(HeightMenu, value))
                    return;

                _heightMenu = value;
                OnPropertyChanged(nameof(HeightMenu));
            }
        }

        public DelegateCommand PageAppearingCommand
        {
            get
            {
                return _pageAppearingCommand;
            }
            private set
            {
                if (object.Equals(_pageAppearingCommand, value))
                    return;

                _pageAppearingCommand = value;
                OnPropertyChanged(nameof(PageAppearingCommand));
            }
        }

        public StdHandbookPageViewModel(INavigationService navigationService)
           : base(navigationService)
        {
            Title = AppResources.StdHandBook;
            PageAppearingCommand = new DelegateCommand(() => OnPageAppearing());

            HeightMenu = new List<int>();
            // GetAwaiter only obtains the awaiter and does not block. The constructor therefore
            // returns at once, and Menu1 to Menu5 stay null until LoadMenu finishes and raises
            // their notifications.
            LoadMenu().GetAwaiter();
        }

        /// <summary>
        /// Handles page appearing.
        /// </summary>
        private void OnPageAppearing()
        {

        }

        /// <summary>
        /// Server items go in first and the fixed entry last, but the order inside each section
        /// comes only from the Id sort.
        /// </summary>
        async Task LoadMenu()
        {
            List<MainMenuItem> listMenu = new List<MainMenuItem>();

            var listLink = await LoadPageLinks();

            // A null result from a failed request leaves only the fixed entry. Section 3 then
            // still shows it, and the other four sections are empty with height 0.
            if (listLink != null)
            {
                foreach (var item in listLink)
                {
                    // Server entries get no PageName, so their Url decides the tap action in the
                    // LinkCommand handlers. Id comes from CALVIRIX_KEY, and its prefix picks the
                    // section.
                    listMenu.Add(new MainMenuItem() { Title = item.CALVIRIX_NAME, Url = item.CALVIRIX_LINK, Id = item.CALVIRIX_KEY, Icon = "\uDB80\uDC9A" });
                }
            }            

            // Added whatever the server returns. It has no Url, so a tap navigates to PageName,
            // and its Id places it in section 3.
            listMenu.Add(new MainMenuItem() { Title = "Nộp đơn thực tập", PageName = "StdIntershipRequestPage", Id = "3.2.submit", Icon = "\uDB80\uDC9A" });

            // Ids are compared as strings. '3.10' sorts before '3.2' because '1' comes before '2',
            // and '3.2.submit' sorts right after a server Id of '3.2'. An item whose Id does not
            // start with a digit from 1 to 5 followed by a dot lands in no section. For example,
            // three matching items give HeightMenu1 = 3 * 65 = 195.
            Menu1 = new ObservableCollection<MainMenuItem>(listMenu.Where(p => p.Id.StartsWith("1.")).OrderBy(p=>p.Id));
            HeightMenu1 = this.Menu1.Count * HeightDefault;
            Menu2 = new ObservableCollection<MainMenuItem>(listMenu.Where(p => p.Id.StartsWith("2.")).OrderBy(p=>p.Id));
            HeightMenu2 = this.Menu2.Count * HeightDefault;
            Menu3 = new ObservableCollection<MainMenuItem>(listMenu.Where(p => p.Id.StartsWith("3.")).OrderBy(p => p.Id));
            HeightMenu3 = this.Menu3.Count * HeightDefault;
            Menu4 = new ObservableCollection<MainMenuItem>(listMenu.Where(p => p.Id.StartsWith("4.")).OrderBy(p => p.Id));
            HeightMenu4 = this.Menu4.Count * HeightDefault;
            Menu5 = new ObservableCollection<MainMenuItem>(listMenu.Where(p => p.Id.StartsWith("5.")).OrderBy(p => p.Id));
            HeightMenu5 = this.Menu5.Count * HeightDefault;
        }

        /// <summary>
        /// Returns the deserialized link list when the status is a success. A non-success status or
        /// any exception, including network errors, a malformed URL or invalid JSON, ends in null.
        /// </summary>
        private async Task<List<HandBookLinkModel>> LoadPageLinks()
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                // UserName and Code are appended to the base path with a fixed literal separator
                // between them; a null value becomes empty text in the interpolation.
                string url = $"{Constant.Path.HandBookLink}{UserName}$$$$$${Code}";
                Uri requestUri = new Uri(url);
                var httpResponseMessage = await httpClient.GetAsync(requestUri);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    string content = await httpResponseMessage.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<HandBookLinkModel>>(content);
                }
            }
            catch
            {

            }
            return null;
        }

        public ICommand LinkCommand1
        {
            get
            {
                // Every read of the property builds a new Command instance.
                return new Command<string>(async (x) =>
                {
                    // A non-null x is opened as a URI through the system launcher, and the call is
                    // not awaited. A null x navigates to SelectedMenuItem1's PageName, so that
                    // selection must already hold the tapped item.
                    if (x != null)
                        Launcher.OpenAsync(new System.Uri(x));
                    else
                        await this.NavigationService.NavigateAsync(SelectedMenuItem1.PageName);
                });
            }
        }

        public ICommand LinkCommand2
        {
            get
            {
                // Works like LinkCommand1 but takes the page name from SelectedMenuItem2 when x is
                // null.
                return new Command<string>(async (x) =>
                {
                    if (x != null)
                        Launcher.OpenAsync(new System.Uri(x));
                    else
                        await this.NavigationService.NavigateAsync(SelectedMenuItem2.PageName);
                });
            }
        }

        public ICommand LinkCommand3
        {
            get
            {
                // Works like LinkCommand1 but uses SelectedMenuItem3. This is the path the fixed
                // internship entry takes, because it has no Url.
                return new Command<string>(async (x) =>
                {
                    if (x != null)
                        Launcher.OpenAsync(new System.Uri(x));
                    else
                        await this.NavigationService.NavigateAsync(SelectedMenuItem3.PageName);
                });
            }
        }

        public ICommand LinkCommand4
        {
            get
            {
                // Works like LinkCommand1 but uses SelectedMenuItem4 when x is null.
                return new Command<string>(async (x) =>
                {
                    if (x != null)
                        Launcher.OpenAsync(new System.Uri(x));
                    else
                        await this.NavigationService.NavigateAsync(SelectedMenuItem4.PageName);
                });
            }
        }

        public ICommand LinkCommand5
        {
            get
            {
                // Works like LinkCommand1 but uses SelectedMenuItem5 when x is null.
                return new Command<string>(async (x) =>
                {
                    if (x != null)
                        Launcher.OpenAsync(new System.Uri(x));
                    else
                        await this.NavigationService.NavigateAsync(SelectedMenuItem5.PageName);
                });
            }
        }

        #region prop

        public ObservableCollection<ObservableCollection<MainMenuItem>> MenuList
        {
            get
            {
                return _menuList;
            }
            set
            {
                if (object.Equals(MenuList, value))
                    return;

                _menuList = value;
                OnPropertyChanged(nameof(MenuList));
            }
        }

        /// <summary>
        /// LoadMenu replaces Menu1 to Menu5 wholesale rather than editing them. Because the
        /// comparison is by reference, each replacement notifies the view.
        /// </summary>
        public ObservableCollection<MainMenuItem> Menu1
        {
            get
            {
                return _menu1;
            }
            set
            {
                if (object.Equals(Menu1, value))
                    return;

                _menu1 = value;
                OnPropertyChanged(nameof(Menu1));
            }
        }

        public ObservableCollection<MainMenuItem> Menu2
        {
            get
            {
                return _menu2;
            }
            set
            {
                if (object.Equals(Menu2, value))
                    return;

                _menu2 = value;
                OnPropertyChanged(nameof(Menu2));
            }
        }

        public ObservableCollection<MainMenuItem> Menu3
        {
            get
            {
                return _menu3;
            }
            set
            {
                if (object.Equals(Menu3, value))
                    return;

                _menu3 = value;
                OnPropertyChanged(nameof(Menu3));
            }
        }

        public ObservableCollection<MainMenuItem> Menu4
        {
            get
            {
                return _menu4;
            }
            set
            {
                if (object.Equals(Menu4, value))
                    return;

                _menu4 = value;
                OnPropertyChanged(nameof(Menu4));
            }
        }

        public ObservableCollection<MainMenuItem> Menu5
        {
            get
            {
                return _menu5;
            }
            set
            {
                if (object.Equals(Menu5, value))
                    return;

                _menu5 = value;
                OnPropertyChanged(nameof(Menu5));
            }
        }

        public ObservableCollection<MainMenuItem> MenuItems
        {
            get
            {
                return _menuItems;
            }
            set
            {
                if (object.Equals(MenuItems, value))
                    return;

                _menuItems = value;
                OnPropertyChanged(nameof(MenuItems));
            }
        }



        public MainMenuItem SelectedMenuItem
        {
            get
            {
                return _selectedMenuItem;
            }
            set
            {
                if (object.Equals(_selectedMenuItem, value))
                    return;

                _selectedMenuItem = value;
                OnPropertyChanged(nameof(SelectedMenuItem));
            }
        }

        /// <summary>
        /// The view sets this before LinkCommand1 runs for an item without a Url; the same pairing
        /// holds for sections 2 to 5.
        /// </summary>
        public MainMenuItem SelectedMenuItem1
        {
            get
            {
                return _selectedMenuItem1;
            }
            set
            {
                if (object.Equals(_selectedMenuItem1, value))
                    return;

                _selectedMenuItem1 = value;
                OnPropertyChanged(nameof(SelectedMenuItem1));
            }
        }

        public MainMenuItem SelectedMenuItem2
        {
            get
            {
                return _selectedMenuItem2;
            }
            set
            {
                if (object.Equals(_selectedMenuItem2, value))
                    return;

                _selectedMenuItem2 = value;
                OnPropertyChanged(nameof(SelectedMenuItem2));
            }
        }

        public MainMenuItem SelectedMenuItem3
        {
            get
            {
                return _selectedMenuItem3;
            }
            set
            {
                if (object.Equals(_selectedMenuItem3, value))
                    return;

                _selectedMenuItem3 = value;
                OnPropertyChanged(nameof(SelectedMenuItem3));
            }
        }

        public MainMenuItem SelectedMenuItem4
        {
            get
            {
                return _selectedMenuItem4;
            }
            set
            {
                if (object.Equals(_selectedMenuItem4, value))
                    return;

                _selectedMenuItem4 = value;
                OnPropertyChanged(nameof(SelectedMenuItem4));
            }
        }

        public MainMenuItem SelectedMenuItem5
        {
            get
            {
                return _selectedMenuItem5;
            }
            set
            {
                if (object.Equals(_selectedMenuItem5, value))
                    return;

                _selectedMenuItem5 = value;
                OnPropertyChanged(nameof(SelectedMenuItem5));
            }
        }

        public int HeightMenu1
        {
            get
            {
                return _heightMenu1;
            }
            set
            {
                // Heights compare by value, so recomputing a section with an unchanged item count
                // raises no notification.
                if (_heightMenu1 == value)
                    return;

                _heightMenu1 = value;
                OnPropertyChanged(nameof(HeightMenu1));
            }
        }

        public int HeightMenu2
        {
            get
            {
                return _heightMenu2;
            }
            set
            {
                if (_heightMenu2 == value)
                    return;

                _heightMenu2 = value;
                OnPropertyChanged(nameof(HeightMenu2));
            }
        }

        public int HeightMenu3
        {
            get
            {
                return _heightMenu3;
            }
            set
            {
                if (_heightMenu3 == value)
                    return;

                _heightMenu3 = value;
                OnPropertyChanged(nameof(HeightMenu3));
            }
        }

        public int HeightMenu4
        {
            get
            {
                return _heightMenu4;
            }
            set
            {
                if (_heightMenu4 == value)
                    return;

                _heightMenu4 = value;
                OnPropertyChanged(nameof(HeightMenu4));
            }
        }

        public int HeightMenu5
        {
            get
            {
                return _heightMenu5;
            }
            set
            {
                if (_heightMenu5 == value)
                    return;

                _heightMenu5 = value;
                OnPropertyChanged(nameof(HeightMenu5));
            }
        }
        #endregion
    }
}
