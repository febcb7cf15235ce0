/*
 * Sets the title from the Internship_Title resource and keeps the injected navigation service in
 * the public nav field as well.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class StdIntershipPageViewModel : BaseViewModel
    {
        public INavigationService nav;
        public StdIntershipPageViewModel(INavigationService navigationService): base(navigationService)
        {
            Title = AppResources.Internship_Title;
            nav = navigationService;
        }
    }
}
