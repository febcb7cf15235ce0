/*
 * View model that only keeps the navigation service it receives in the public _nav field.
 */
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    class StdViewMediaReflectionPageViewModel : BaseViewModel
    {
        public INavigationService _nav;
        public StdViewMediaReflectionPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _nav = navigationService;
        }
    }
}
