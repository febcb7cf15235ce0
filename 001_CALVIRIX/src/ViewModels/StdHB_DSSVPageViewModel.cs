/*
 * Builds the handbook menu for this page from one fixed booking entry plus links returned by a web
 * request. When the page appears, PageAppearingCommand starts LoadMenu. LoadMenu awaits LoadData,
 * turns recognised server keys into link entries, and publishes two collections: MenuItems in
 * build order and MenuIcons sorted by title. LinkCommand either opens a URL outside the app or,
 * when its parameter is null, navigates to the page named by SelectedMenuItem, so the view must
 * set SelectedMenuItem before running it with null.
 */
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using CALVIRIX.Views;
using Newtonsoft.Json;
using Plugin.Settings;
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
    public class StdHB_DSSVPageViewModel : BaseViewModel
    {
        #region ===== Property =====
        private DelegateCommand _PageAppearingCommand;
        private ObservableCollection<MainMenuItem> _MenuItems;
        private ObservableCollection<MainMenuItem> _MenuIcons;
        private MainMenuItem _SelectedMenuItem;
        /// <summary>
        /// Read from Settings on every access, so LoadData uses whatever user name and code are
        /// stored when the request is made.
        /// </summary>
        public string UserName
        {
            get => Settings.UserName;
        }
        public string Code
        {
            get => Settings.Code;
        }
        #endregion

        #region ===== Constructor =====
        public StdHB_DSSVPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Title = AppResources.StdHB_DSSV;
            PageAppearingCommand = new DelegateCommand(() =>
            {
                OnPageAppearing();
            });
        }
        #endregion

        #region ===== Command =====
        public DelegateCommand PageAppearingCommand
        {
            get => _PageAppearingCommand;
            private set
            {
                if (Equals(_PageAppearingCommand, value))
                    return;
                _PageAppearingCommand = value;
                RaisePropertyChanged(nameof(PageAppearingCommand));
            }
        }
        public ObservableCollection<MainMenuItem> MenuItems
        {
            get => _MenuItems;
            set
            {
                if (Equals(MenuItems, value))
                    return;
                _MenuItems = value;
                RaisePropertyChanged(nameof(MenuItems));
            }
        }
        public ObservableCollection<MainMenuItem> MenuIcons
        {
            get => _MenuIcons;
            set
            {
                if (Equals(MenuIcons, value))
                    return;
                _MenuIcons = value;
                RaisePropertyChanged(nameof(MenuIcons));
            }
        }
        public MainMenuItem SelectedMenuItem
        {
            get => _SelectedMenuItem;
            set
            {
                if (Equals(_SelectedMenuItem, value))
                    return;
                _SelectedMenuItem = value;
                RaisePropertyChanged(nameof(SelectedMenuItem));
            }
        }
        #endregion

        #region ===== Function =====
        private void OnPageAppearing()
        {
            // Returns as soon as the load has started; the menu collections are replaced later,
            // when the request completes.
            LoadMenu().GetAwaiter();
        }

        private async Task LoadMenu()
        {
            var listserver = await LoadData();
            // The booking entry has a PageName and no Url, so it is present even when the request
            // fails, and it matches the null branch of LinkCommand.
            MenuItems = new ObservableCollection<MainMenuItem>
            {
                new MainMenuItem { PageName = "StdHB_CSVCPage", Title = AppResources.BookRoom },
            };
            if (listserver != null)
            {
                foreach (var item in listserver)
                {
                    // Unknown keys are skipped. Example: a reply with keys "vanban" and "khac"
                    // gives two items, the booking entry and one entry whose Url is the "vanban"
                    // link.
                    switch (item.CALVIRIX_KEY)
                    {
                        case "nhatro":
                            MenuItems.Add(new MainMenuItem { Url = item.CALVIRIX_LINK, Title = AppResources.StdHB_NhaTro });
                            break;
                        case "vanban":
                            MenuItems.Add(new MainMenuItem { Url = item.CALVIRIX_LINK, Title = AppResources.StdHB_VanBan });
                            break;
                    }
                }
            }
            // Built after all entries are added and sorted by Title, so the display order follows
            // the localized titles rather than the server order.
            MenuIcons = new ObservableCollection<MainMenuItem>(MenuItems.OrderBy(x => x.Title));
        }

        private async Task<List<HandBookLinkModel>> LoadData()
        {
            try
            {
                using var httpClient = new HttpClient();
                // The URL is Path.HandBookLink, then the user name, then a fixed literal run of
                // characters, then the code.
                var uri = new Uri(string.Format("{0}{1}$$$$$${2}", Path.HandBookLink, UserName, Code));
                using var response = await httpClient.GetAsync(uri);
                // A non-success status, or any exception in the request or parsing, ends in null,
                // which LoadMenu treats as no server entries.
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<HandBookLinkModel>>(json);
                }
            }
            catch { }
            return null;
        }
        public ICommand LinkCommand => (new Command<string>(async (x) =>
        {
            if (x != null)
            {
                Launcher.OpenAsync(new Uri(x));
            }
            else
            {
                await NavigationService.NavigateAsync(SelectedMenuItem.PageName);
            }
        }));
        #endregion
    }
}
