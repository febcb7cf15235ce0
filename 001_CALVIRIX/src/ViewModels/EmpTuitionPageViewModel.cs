using Prism.Navigation;
using CALVIRIX.Helpers;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Sets only the page title; the page itself loads the faculty's tuition totals.
    /// </summary>
    public class EmpTuitionPageViewModel : BaseViewModel
    {
        public EmpTuitionPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.Tuition;
        }
    }
}
