using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Study planner screen; the page itself loads the plan and uses the navigation service to
    /// open the course catalogue.
    /// </summary>
    public class StdPlannerPageViewModel : BaseViewModel
    {
        public INavigationService _nav;
        public StdPlannerPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _nav = navigationService;
        }
    }
}
