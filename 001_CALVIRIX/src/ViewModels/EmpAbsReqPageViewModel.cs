/*
 * Sets the absence-request screen's localized title and keeps the navigation service in the public
 * field nav for other code to use.
 */
using CALVIRIX.Helpers;
using Prism.Commands;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class EmpAbsReqPageViewModel : BaseViewModel
    {
        public INavigationService nav;
        public EmpAbsReqPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.AbsenseRequest;
            nav = navigationService;
        }
    }
}
