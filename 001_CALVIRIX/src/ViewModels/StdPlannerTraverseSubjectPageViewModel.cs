using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Course catalogue screen of the planner; the page itself does the work.
    /// </summary>
    public class StdPlannerTraverseSubjectPageViewModel : BaseViewModel
    {
        public StdPlannerTraverseSubjectPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }
}
