/*
 * Supplies the approved-absence screen with its localized title and adds nothing else to
 * BaseViewModel.
 */
using Prism.Navigation;
using CALVIRIX.Helpers;

namespace CALVIRIX.ViewModels
{
    public class EmpAbsApprovedPageViewModel : BaseViewModel
    {
        public EmpAbsApprovedPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.AbsenseApproval_Title;
        }
    }
}
