/*
 * Shows a fixed four-entry menu of activity links, each opened with the system launcher rather
 * than inside the app. Each time the page appears, PageAppearingCommand rebuilds MenuItems and a
 * copy, MenuIcons. Unlike the other handbook menus in these files, MenuIcons keeps the declared
 * order instead of sorting by title. LinkCommand receives the URL string itself as its parameter
 * and has no navigation branch.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class StdHB_QTHDPageViewModel : BaseViewModel
    {
        #region ===== Property =====
        private ObservableCollection<MainMenuItem> _MenuItems;
        private ObservableCollection<MainMenuItem> _MenuIcons;
        private MainMenuItem _SelectedMenuItem;
        private DelegateCommand _PageAppearingCommand;
        #endregion

        #region ===== Constructor =====
        public StdHB_QTHDPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = CALVIRIX.Helpers.AppResources.StdHB_QTHD;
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
                // Compares by reference through the getter, so the freshly built collection on
                // every appearance always notifies the view.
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
        private void OnPageAppearing() { LoadMenu(); }
        private void LoadMenu()
        {
            // Every entry has a Url and no PageName, so each is handled only through LinkCommand.
            // The last entry uses the plain text "5" as its icon instead of a glyph code.
            MenuItems = new ObservableCollection<MainMenuItem>
            {
               new MainMenuItem {  Icon = "\uF238", Url = "https://www.university.example/dvhsv/hoat-dong-sinh-vien/hoat-dong-phong-trao/", Title = AppResources.StdHB_HDPT },
               new MainMenuItem {  Icon = "\uFE6D", Url = "https://www.university.example/dvhsv/hoat-dong-sinh-vien/hoat-dong-phong-trao/", Title = AppResources.StdHB_HDHT },
               new MainMenuItem {  Icon = "\uF898", Url = "https://www.university.example/dvhsv/hoat-dong-sinh-vien/hoat-dong-phong-trao/", Title = AppResources.StdHB_HDTN },
               new MainMenuItem {  Icon = "5", Url = "https://www.university.example/dvhsv/hoat-dong-sinh-vien/hoat-dong-phong-trao/", Title = AppResources.StdHB_5T }
            };
            // Copied in declared order, not sorted, so the view shows the entries exactly as
            // listed above.
            MenuIcons = new ObservableCollection<MainMenuItem>(MenuItems);
        }
        /// <summary>
        /// The parameter is parsed with the Uri constructor, so it must be a non-null absolute URL
        /// string. A new Command is built each time the property is read.
        /// </summary>
        public ICommand LinkCommand => (new Command<string>(x =>
        {
            Launcher.OpenAsync(new System.Uri(x));
        }));
        #endregion
    }
}
