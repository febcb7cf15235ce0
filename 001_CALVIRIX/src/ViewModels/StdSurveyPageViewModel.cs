/*
 * View model that only stores the navigation service it is given in the public nav field.
 */
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class StdSurveyPageViewModel : BaseViewModel
    {
        public INavigationService nav;
        public StdSurveyPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            nav = navigationService;
        }
    }
}
