/*
 * Builds a menu of external links. Each time the page appears it fetches link records for the
 * current user and maps each recognized key to an entry with a fixed icon and localized title.
 * LinkCommand opens a chosen entry's address through the platform launcher. The fetch and build
 * run without being awaited, and every run replaces MenuItems and MenuIcons with new collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Views;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class StdHB_DoanTNPageViewModel : BaseViewModel
    {
        public String UserName { get => Settings.UserName; }
        public String Code { get => Settings.Code; }

        ObservableCollection<MainMenuItem> menuItems;
        public ObservableCollection<MainMenuItem> MenuItems
        {
            get => menuItems;
            set
            {
                if (object.Equals(MenuItems, value))
                    return;
                menuItems = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<MainMenuItem> menuIcons;
        public ObservableCollection<MainMenuItem> MenuIcons
        {
            get => menuIcons;
            set
            {
                if (object.Equals(MenuIcons, value))
                    return;
                menuIcons = value;
                OnPropertyChanged();
            }
        }

        MainMenuItem selectedMenuItem;
        public MainMenuItem SelectedMenuItem
        {
            get => selectedMenuItem;
            set
            {
                if (object.Equals(selectedMenuItem, value))
                    return;
                selectedMenuItem = value;
                OnPropertyChanged();
            }
        }

        DelegateCommand pageAppearingCommand;
        public DelegateCommand PageAppearingCommand
        {
            get => pageAppearingCommand;
            private set
            {
                if (object.Equals(pageAppearingCommand, value))
                    return;
                pageAppearingCommand = value;
                OnPropertyChanged();
            }
        }


        public StdHB_DoanTNPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Title = AppResources.StdHB_DoanHoi;
            PageAppearingCommand = new DelegateCommand(
                                    () => OnPageAppearing());
        }


        /// <summary>
        /// Runs on every appearance, so the menu is fetched again each time. Until LoadMenu assigns
        /// the new collections, the previous menu stays visible.
        /// </summary>
        void OnPageAppearing()
        {
            var t = LoadMenu();
            t.GetAwaiter();
        }

        async Task LoadMenu()
        {
            var links = await LoadData();
            // The new empty collection is assigned before any entries are added. A failed fetch
            // therefore leaves an empty menu rather than the old one.
            MenuItems = new ObservableCollection<MainMenuItem>();
            if (links != null)
            {
                foreach (var item in links)
                {
                    // Keys other than these four are skipped. Entries keep the order the server
                    // returned, and a repeated key gives two entries.
                    switch (item.CALVIRIX_KEY)
                    {
                        case "hd_phongtrao":
                            MenuItems.Add(new MainMenuItem { Icon = "\uF238", Url = item.CALVIRIX_LINK, Title = AppResources.StdHB_HDPT });
                            break;
                        case "hd_tinhnguyen":
                            MenuItems.Add(new MainMenuItem { Url = item.CALVIRIX_LINK, Icon = "\uF898", Title = AppResources.StdHB_HDTN });
                            break;
                        case "hd_hocthuat":
                            MenuItems.Add(new MainMenuItem { Url = item.CALVIRIX_LINK, Icon = "\uFE6D", Title = AppResources.StdHB_HDHT });
                            break;
                        case "sv5t":
                            MenuItems.Add(new MainMenuItem { Url = item.CALVIRIX_LINK, Icon = "5", Title = AppResources.StdHB_5T });
                            break;
                    }
                }
            }
            // Copied only after the loop, so MenuIcons holds the same MainMenuItem objects in a
            // separate collection; later adds to one are not seen in the other.
            MenuIcons = new ObservableCollection<MainMenuItem>(MenuItems);
        }

        /// <summary>
        /// Each read of this property creates a new Command. The parameter must be an absolute URI
        /// string, otherwise the Uri constructor throws, and the task from OpenAsync is not
        /// awaited.
        /// </summary>
        public ICommand LinkCommand
            => new Command<string>((x) =>
            {
                Xamarin.Essentials.Launcher.OpenAsync(new Uri(x));
            });

        /// <summary>
        /// The query appends the user name and code, joined by six dollar signs, to
        /// Constant.Path.HandBookLink. A non-success status or any exception gives null, which
        /// LoadMenu treats as no links.
        /// </summary>
        private async Task<List<HandBookLinkModel>> LoadData()
        {
            try
            {
                var param = $"{UserName}$$$$$${Code}";
                using HttpClient client = new HttpClient();
                var uri = new Uri($"{Constant.Path.HandBookLink}{param}");

                using var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<List<HandBookLinkModel>>(content);
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
