/*
 * Page ViewModel that only forwards the navigation service to BaseViewModel and adds no state or
 * behavior of its own.
 */
using CALVIRIX.Helpers;
using Prism;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class StdCVHTDetailPageViewModel : BaseViewModel
    {
        public StdCVHTDetailPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }
    }
}
