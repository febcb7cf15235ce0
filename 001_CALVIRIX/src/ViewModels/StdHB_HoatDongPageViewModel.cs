/*
 * Shows a fixed two-entry menu whose entries each lead to another page by name. Each time the page
 * appears, PageAppearingCommand rebuilds MenuItems and a title-sorted copy, MenuIcons, without any
 * network access. NavigateCommand then navigates to the PageName of SelectedMenuItem, so the view
 * must set the selection before invoking it.
 */
using Prism.Commands;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Linq;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
namespace CALVIRIX.ViewModels
{
    public class StdHB_HoatDongPageViewModel : BaseViewModel
    {
        #region ===== Property =====
        private DelegateCommand _PageAppearingCommand;
        private ObservableCollection<MainMenuItem> _MenuItems;
        private ObservableCollection<MainMenuItem> _MenuIcons;
        private DelegateCommand _NavigateCommand;
        private MainMenuItem _SelectedMenuItem;
        #endregion
        #region ===== Constructor =====
        public StdHB_HoatDongPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Title = AppResources.StdHB_HoatDong;
            PageAppearingCommand = new DelegateCommand(() =>
            {
                OnPageAppearing();
            });
            // Navigate takes no parameter; its target comes only from SelectedMenuItem.
            NavigateCommand = new DelegateCommand(Navigate);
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
        #endregion
        #region ===== Function =====
        private void OnPageAppearing()
        {
            // Runs synchronously, so both collections are ready when OnPageAppearing returns.
            LoadMenu();
        }

        private void LoadMenu()
        {
            // Icon holds a glyph string for the view to render. The second entry's icon is a
            // two-character surrogate pair, so it must stay a string rather than a single char.
            MenuItems = new ObservableCollection<MainMenuItem>
            {
                new MainMenuItem { Icon = "\uF848", PageName = "StdHB_CLBPage", Title = AppResources.Club },
                new MainMenuItem { Icon = "\uDB80\uDC6B", PageName = "StdHB_DoanTNPage", Title = AppResources.StdHB_DoanHoi },
            };
            // A separate collection sorted by Title, so reordering it does not change MenuItems.
            MenuIcons = new ObservableCollection<MainMenuItem>(MenuItems.OrderBy(x => x.Title));
        }

        /// <summary>
        /// Declared async void to match the parameterless action that DelegateCommand takes; the
        /// navigation is awaited inside it.
        /// </summary>
        private async void Navigate()
        {
            await NavigationService.NavigateAsync(SelectedMenuItem.PageName);
        }
        public ObservableCollection<MainMenuItem> MenuItems
        {
            get => _MenuItems;
            set
            {
                // Compares by reference through the getter: a newly built collection always raises
                // PropertyChanged, while re-assigning the same instance does not.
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
        public DelegateCommand NavigateCommand
        {
            get => _NavigateCommand;
            private set
            {
                if (Equals(_NavigateCommand, value))
                    return;
                _NavigateCommand = value;
                RaisePropertyChanged(nameof(NavigateCommand));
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

    }
}
