using CALVIRIX.Helpers;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class StdRequestPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Same instance as the service passed to the base class; the page navigates with it.
        /// </summary>
        public INavigationService _nav;
        public StdRequestPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.Request_AddNew;
            _nav = navigationService;
        }
    }
}
