/*
 * Builds the internship handbook menu from links returned by a web request plus one fixed entry
 * for submitting an internship. When the page appears, PageAppearingCommand starts LoadMenu.
 * LoadMenu awaits LoadData, maps three recognised server keys to link entries with their own
 * icons, appends the submission entry, and publishes MenuItems in build order and MenuIcons sorted
 * by title. LinkCommand opens a URL parameter with the system launcher, or on null navigates to
 * the page named by SelectedMenuItem.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using CALVIRIX.Helpers;
using System.Net.Http;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Plugin.Settings;
using System.Collections.Generic;
using static CALVIRIX.Helpers.Constant;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class StdHB_ThucTapPageViewModel : BaseViewModel
    {
        #region ===== Property =====
        private ObservableCollection<MainMenuItem> _MenuItems;
        private ObservableCollection<MainMenuItem> _MenuIcons;
        private MainMenuItem _SelectedMenuItem;
        private DelegateCommand _PageAppearingCommand;
        /// <summary>
        /// Read from Settings on every access; LoadData uses it to build the request URL.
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
        public StdHB_ThucTapPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.StdHB_ThucTap;
            PageAppearingCommand = new DelegateCommand(() =>
            {
                OnPageAppearing();
            });

        }
        #endregion

        #region ===== Command =====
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
        #endregion

        #region ===== Function =====
        private void OnPageAppearing()
        {
            // Returns as soon as the load has started; the collections are replaced when the
            // request completes.
            LoadMenu().GetAwaiter();
        }
        private async Task LoadMenu()
        {
            var listserver = await LoadData();
            // Starts empty, so if LoadData returns null the menu holds only the submission entry
            // added below.
            MenuItems = new ObservableCollection<MainMenuItem>();
            if (listserver != null)
            {
                foreach (var item in listserver)
                {
                    // Keys other than these three are ignored, and a key sent twice produces two
                    // entries. Example: keys "bieumau", "quychethuctap" and "khac" give MenuItems
                    // Form, InterReg, then Internship_Submit.
                    switch (item.CALVIRIX_KEY)
                    {
                        case "quychethuctap":
                            MenuItems.Add(new MainMenuItem { Url = item.CALVIRIX_LINK, Icon = "\uF216", Title = AppResources.StdHB_InterReg });
                            break;
                        case "tintuyendung":
                            MenuItems.Add(new MainMenuItem { Icon = "\uDB80\uDE02", Url = item.CALVIRIX_LINK, Title = AppResources.Recruitment });
                            break;
                        case "bieumau":
                            MenuItems.Add(new MainMenuItem { Icon = "\uF219", Title = AppResources.Form, Url = item.CALVIRIX_LINK });
                            break;
                    }
                }
            }
            // Added after the loop, so it is always present and always last in MenuItems. It has a
            // PageName and no Url, which matches the null branch of LinkCommand.
            MenuItems.Add(new MainMenuItem { Icon = "\u98EF", PageName = "StdIntershipPage", Title = AppResources.Internship_Submit });
            // Sorted by localized Title, so the submission entry's place in MenuIcons depends on
            // the language, not on its being added last.
            MenuIcons = new ObservableCollection<MainMenuItem>(MenuItems.OrderBy(x => x.Title));
        }
        #endregion

        #region ===== METHOD =====
        /// <summary>
        /// The null branch reads SelectedMenuItem.PageName, so the selection must be set before the
        /// command runs without a URL.
        /// </summary>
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

        private async Task<List<HandBookLinkModel>> LoadData()
        {
            try
            {
                var httpClient = new HttpClient();
                // The URL is Path.HandBookLink, then the user name, then a fixed literal run of
                // characters, then the code. This is the same format as the other handbook request
                // in these files.
                var uri = new Uri(string.Format("{0}{1}$$$$$${2}", Path.HandBookLink, UserName, Code));
                var response = await httpClient.GetAsync(uri);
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
        #endregion
    }
}
