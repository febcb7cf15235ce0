/*
 * Only sets the page title, using the Request_AddNew resource; the class defines no commands or
 * state.
 */
using CALVIRIX.Helpers;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class StdIntershipRequestPageViewModel : BaseViewModel
    {
        public StdIntershipRequestPageViewModel(INavigationService navigationService) : base(navigationService) {
            Title = AppResources.Request_AddNew;
        }
    }
}
