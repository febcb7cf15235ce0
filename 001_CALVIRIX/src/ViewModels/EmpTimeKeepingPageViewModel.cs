/*
 * Holds the timekeeping page's title and a command that opens the history page.
 */
using System;
using System.Windows.Input;

using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

using CALVIRIX.Helpers;
using CALVIRIX.Views;

namespace CALVIRIX.ViewModels
{
    public class EmpTimeKeepingPageViewModel : BaseViewModel
    {
        #region Constructor
		/// <summary>
		/// Public copy of the injected navigation service; NavigateCommand uses the base class's
		/// NavigationService instead.
		/// </summary>
		public INavigationService _nav;
        public EmpTimeKeepingPageViewModel(INavigationService navigationService)
           : base(navigationService)
        {
            Title = AppResources.TimeKeeping;
            _nav = navigationService;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each read builds a new Command that navigates to the history page by its type name.
        /// </summary>
        public ICommand NavigateCommand => new Command(async () =>
        {
            await NavigationService.NavigateAsync(nameof(EmpTimeKeepingHistoryPage));
        });
        #endregion
    }
}
