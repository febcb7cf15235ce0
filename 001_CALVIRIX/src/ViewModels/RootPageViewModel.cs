/*
 * Sends the app straight to the login page inside a menu and navigation page as soon as the root
 * view model is built, without awaiting the navigation.
 */
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Prism.Navigation;
using Xamarin.Essentials;

namespace CALVIRIX.ViewModels
{
    public class RootPageViewModel : BaseViewModel
    {
        public RootPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            CheckLogin().GetAwaiter();
        }

        public async Task CheckLogin()
        {
            await NavigationService.NavigateAsync("MenuPage/NavigationPage/LoginPage");
        }
    }
}
