/*
 * Loads the user's clubs, shows them in three grouped lists, and opens a club's detail page on
 * request. Each time the page-appearing command runs, the three selections are cleared and
 * LoadMenu starts. LoadMenu fetches the club list over HTTP through LoadData and splits it by
 * EXTRA_ACTVTY_TYPE into MenuHocThuat, MenuNgheThuat and MenuTheThao, with a height string for
 * each. ClubList is the shared state: LoadMenu fills it, and LinkCommand searches it by
 * EXTRA_ACTIVITY and stores the matching club as JSON in Settings.ObjectParameter before
 * navigating.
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
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;

namespace CALVIRIX.ViewModels
{
    public class StdHB_CLBPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Used by LoadMenu as a scratch list while each group is built, so after a load it holds
        /// the last group built, the "TT" items.
        /// </summary>
        private ObservableCollection<MainMenuItem> _MenuItems;
        private ObservableCollection<MainMenuItem> _MenuHocThuat;
        private ObservableCollection<MainMenuItem> _MenuNgheThuat;
        private ObservableCollection<MainMenuItem> _MenuTheThao;
        private MainMenuItem _SelectedMenuItemTheThao;
        private MainMenuItem _SelectedMenuItemHocThuat;
        private MainMenuItem _SelectedMenuItemNgheThuat;
        private DelegateCommand _PageAppearingCommand;
        private string _TitleHocThuat;
        private string _TitleNgheThuat;
        private string _TitleTheThao;
        private string _HTHeight;
        private string _NTHeight;
        private string _TTHeight;
        private List<ClubModel> _ClubList;

        public string UserName => Settings.UserName;
        public string Code => Settings.Code;
        /// <summary>
        /// Height given to each list item: a group's height string is its item count times this, so
        /// 3 clubs give "90".
        /// </summary>
        int customHeight = 30;

        public StdHB_CLBPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            // Titles are set once here from resources, and LoadMenu does not change them.
            Title = AppResources.Club;
            TitleHocThuat = AppResources.StdHB_ClbHT;
            TitleNgheThuat = AppResources.StdHB_ClbNT;
            TitleTheThao = AppResources.StdHB_ClbTT;
            // The command only forwards to OnPageAppearing, so every execution clears the
            // selections and reloads the clubs.
            PageAppearingCommand = new DelegateCommand(() =>
            {
                OnPageAppearing();
            });
        }

        #region Getters/Setters

        public ObservableCollection<MainMenuItem> MenuItems
        {
            get => _MenuItems;
            set
            {
                // ObservableCollection does not override Equals, so this compares references. A
                // new collection with the same items still raises PropertyChanged, and each
                // LoadMenu run assigns new ones.
                if (Equals(MenuItems, value))
                {
                    return;
                }

                _MenuItems = value;
                OnPropertyChanged(nameof(MenuItems));
            }
        }
        public ObservableCollection<MainMenuItem> MenuHocThuat
        {
            get => _MenuHocThuat;
            set
            {
                if (Equals(MenuHocThuat, value))
                {
                    return;
                }

                _MenuHocThuat = value;
                OnPropertyChanged(nameof(MenuHocThuat));
            }
        }
        public ObservableCollection<MainMenuItem> MenuNgheThuat
        {
            get => _MenuNgheThuat;
            set
            {
                if (Equals(MenuNgheThuat, value))
                {
                    return;
                }

                _MenuNgheThuat = value;
                OnPropertyChanged(nameof(MenuNgheThuat));
            }
        }
        public ObservableCollection<MainMenuItem> MenuTheThao
        {
            get => _MenuTheThao;
            set
            {
                if (Equals(MenuTheThao, value))
                {
                    return;
                }

                _MenuTheThao = value;
                OnPropertyChanged(nameof(MenuTheThao));
            }
        }
        public MainMenuItem SelectedMenuItemTheThao
        {
            get => _SelectedMenuItemTheThao;
            set
            {
                // When OnPageAppearing assigns null, PropertyChanged is raised only if an item was
                // selected.
                if (Equals(_SelectedMenuItemTheThao, value))
                {
                    return;
                }
                _SelectedMenuItemTheThao = value;
                OnPropertyChanged(nameof(SelectedMenuItemTheThao));
            }
        }
        public MainMenuItem SelectedMenuItemHocThuat
        {
            get => _SelectedMenuItemHocThuat;
            set
            {
                if (Equals(_SelectedMenuItemHocThuat, value))
                {
                    return;
                }
                _SelectedMenuItemHocThuat = value;
                OnPropertyChanged(nameof(SelectedMenuItemHocThuat));
            }
        }
        public MainMenuItem SelectedMenuItemNgheThuat
        {
            get => _SelectedMenuItemNgheThuat;
            set
            {
                if (Equals(_SelectedMenuItemNgheThuat, value))
                {
                    return;
                }

                _SelectedMenuItemNgheThuat = value;
                OnPropertyChanged(nameof(SelectedMenuItemNgheThuat));
            }
        }
        public DelegateCommand PageAppearingCommand
        {
            get => _PageAppearingCommand;
            private set
            {
                if (Equals(_PageAppearingCommand, value))
                {
                    return;
                }

                _PageAppearingCommand = value;
                OnPropertyChanged(nameof(PageAppearingCommand));
            }
        }
        public string TitleHocThuat
        {
            get => _TitleHocThuat;
            set
            {
                // Ordinal comparison, so assigning an identical string raises no notification.
                if (string.Equals(_TitleHocThuat, value, StringComparison.Ordinal))
                {
                    return;
                }

                _TitleHocThuat = value;
                OnPropertyChanged(nameof(TitleHocThuat));
            }
        }
        public string TitleNgheThuat
        {
            get => _TitleNgheThuat;
            set
            {
                if (string.Equals(_TitleNgheThuat, value, StringComparison.Ordinal))
                {
                    return;
                }

                _TitleNgheThuat = value;
                OnPropertyChanged(nameof(TitleNgheThuat));
            }
        }
        public string TitleTheThao
        {
            get => _TitleTheThao;
            set
            {
                if (string.Equals(_TitleTheThao, value, StringComparison.Ordinal))
                {
                    return;
                }

                _TitleTheThao = value;
                OnPropertyChanged(nameof(TitleTheThao));
            }
        }
        /// <summary>
        /// Holds a number as text, the count of "HT" items times customHeight, set by LoadMenu.
        /// </summary>
        public string HTHeight
        {
            get => _HTHeight;
            set
            {
                if (string.Equals(_HTHeight, value, StringComparison.Ordinal))
                {
                    return;
                }

                _HTHeight = value;
                OnPropertyChanged(nameof(HTHeight));
            }
        }
        public string NTHeight
        {
            get => _NTHeight;
            set
            {
                if (string.Equals(_NTHeight, value, StringComparison.Ordinal))
                {
                    return;
                }

                _NTHeight = value;
                OnPropertyChanged(nameof(NTHeight));
            }
        }
        public string TTHeight
        {
            get => _TTHeight;
            set
            {
                if (string.Equals(_TTHeight, value, StringComparison.Ordinal))
                {
                    return;
                }

                _TTHeight = value;
                OnPropertyChanged(nameof(TTHeight));
            }
        }
        /// <summary>
        /// A plain List, so changing its contents raises nothing: only assigning a different list
        /// notifies.
        /// </summary>
        public List<ClubModel> ClubList
        {
            get => _ClubList;
            set
            {
                if (Equals(ClubList, value))
                {
                    return;
                }

                _ClubList = value;
                OnPropertyChanged(nameof(ClubList));
            }
        }
        #endregion

        #region Method

        private void OnPageAppearing()
        {
            // Selections are cleared before the reload, so no item from the previous lists stays
            // selected.
            SelectedMenuItemTheThao = null;
            SelectedMenuItemHocThuat = null;
            SelectedMenuItemNgheThuat = null;
            // GetAwaiter does not wait. OnPageAppearing returns at LoadMenu's first await, and the
            // lists change later, when the request completes.
            LoadMenu().GetAwaiter();
        }

        private async Task<List<ClubModel>> LoadData()
        {
            try
            {
                var client = new HttpClient();

                // UserName and Code come from Settings and are inserted as they are, with the
                // literal separator between them.
                var uri = new Uri($"{Constant.Path.ClubList}{UserName}$$$$$${Code}");
                var response = await client.GetAsync(uri);

                // A non-success status falls through to the null return, as does any exception
                // caught below, such as a network error or unreadable JSON.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    // A response body of JSON null also yields null here, which LoadMenu treats
                    // the same as a failed request.
                    var clubs = JsonConvert.DeserializeObject<List<ClubModel>>(content);

                    return clubs;
                }
            }
            catch
            {

            }
            return null;
        }
        #endregion

        /// <summary>
        /// When LoadData gives null, ClubList, the three lists, their heights and the titles keep
        /// their previous values, so a club still shown can be opened.
        /// </summary>
        async Task LoadMenu()
        {
            // On the first load ClubList starts out null, so a failed request leaves it null and
            // no lists are built.
            ClubList = await LoadData() ?? ClubList;
            if (ClubList != null)
            {
                MenuItems = new ObservableCollection<MainMenuItem>();
                // The match is exact and case-sensitive. A club whose type is none of "HT", "NT"
                // or "TT" appears in no group but stays in ClubList.
                foreach (var item in ClubList.Where(p => p.EXTRA_ACTVTY_TYPE == "HT"))
                {
                    // Id carries EXTRA_ACTIVITY, the same key LinkCommand uses to find the club
                    // again.
                    MenuItems.Add(new MainMenuItem()
                    {
                        Id = item.EXTRA_ACTIVITY,
                        Title = item.DESCR,
                        PageName = nameof(Views.StdHB_CLBPage)
                    });
                }
                // For example, 4 clubs give 4 * 30 = "120", and an empty group gives "0".
                HTHeight = (MenuItems.Count() * customHeight).ToString();
                // The items are copied into a new collection, so replacing MenuItems for the next
                // group leaves this list intact.
                MenuHocThuat = new ObservableCollection<MainMenuItem>(MenuItems);

                MenuItems = new ObservableCollection<MainMenuItem>();
                foreach (var item in ClubList.Where(p => p.EXTRA_ACTVTY_TYPE == "NT"))
                {
                    MenuItems.Add(new MainMenuItem()
                    {
                        Id = item.EXTRA_ACTIVITY,
                        Title = item.DESCR,
                        PageName = nameof(Views.StdHB_CLBPage)
                    });
                }
                // Same as for "HT": for example, 2 "NT" clubs give "60".
                NTHeight = (MenuItems.Count() * customHeight).ToString();
                MenuNgheThuat = new ObservableCollection<MainMenuItem>(MenuItems);

                MenuItems = new ObservableCollection<MainMenuItem>();
                foreach (var item in ClubList.Where(p => p.EXTRA_ACTVTY_TYPE == "TT"))
                {
                    MenuItems.Add(new MainMenuItem()
                    {
                        Id = item.EXTRA_ACTIVITY,
                        Title = item.DESCR,
                        PageName = nameof(Views.StdHB_CLBPage)
                    });
                }
                TTHeight = (MenuItems.Count() * customHeight).ToString();
                // Each group is a new collection, so PropertyChanged fires for all three on every
                // successful load.
                MenuTheThao = new ObservableCollection<MainMenuItem>(MenuItems);

            }

        }
        /// <summary>
        /// The getter creates a new Command each time it is read. A null parameter, or an id that
        /// matches no club, does nothing.
        /// </summary>
        public ICommand LinkCommand => new Command<string>(async (x) =>
        {
            if (x != null)
            {
                // If several clubs share the id, only the first one in ClubList is used.
                var item = ClubList.Where(p => p.EXTRA_ACTIVITY == x).FirstOrDefault();

                if (item != null)
                {
                    // The club goes to the next page only through Settings, as JSON. NavigateAsync
                    // receives no navigation parameters.
                    Settings.ObjectParameter = JsonConvert.SerializeObject(item);
                    await NavigationService.NavigateAsync(nameof(Views.StdHB_CLBDetailPage));
                }
            }
        });
    }
}
