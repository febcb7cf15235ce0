/*
 * Holds the bindable state shared by menu screens: two MainMenuItem collections, a navigation
 * command and the selected item. Each setter returns early when the new value equals the current
 * one; otherwise it stores the value and raises OnPropertyChanged from BaseViewModel so bound
 * views refresh. Nothing here fills the collections or builds the command.
 */
using CALVIRIX.Models;
using CALVIRIX.Views;
using Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    internal class BaseMenuViewModel : BaseViewModel
    {
        ObservableCollection<MainMenuItem> menuItems;
        ObservableCollection<MainMenuItem> menuIcons;
        DelegateCommand navigateCommand;
        MainMenuItem selectedMenuItem;

        public BaseMenuViewModel(INavigationService navigationService)
           : base(navigationService)
        {
        }
        public ObservableCollection<MainMenuItem> MenuItems
        {
            get => menuItems;
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check:
                // assigning the same instance again raises no notification, while a new collection
                // with identical items does.
                if (object.Equals(MenuItems, value))
                    return;

                menuItems = value;
                OnPropertyChanged();
            }
        }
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
        public DelegateCommand NavigateCommand
        {
            get => navigateCommand;
            // Only this class and the menu screens built on it can replace the command.
            protected set
            {
                if (object.Equals(navigateCommand, value))
                    return;

                navigateCommand = value;
                OnPropertyChanged();
            }
        }
        public MainMenuItem SelectedMenuItem
        {
            get => selectedMenuItem;
            set
            {
                // Selecting the item that is already selected raises no change notification.
                if (object.Equals(selectedMenuItem, value))
                    return;

                selectedMenuItem = value;
                OnPropertyChanged();
            }
        }
    }
}
