/*
 * ViewModel for the absence report page. It sets Title from resources and keeps the navigation
 * service in the public _nav field.
 */
using Prism.Navigation;
using CALVIRIX.Helpers;

namespace CALVIRIX.ViewModels
{
	public class StdAbsReportPageViewModel:BaseViewModel
	{
        public INavigationService _nav;
        public StdAbsReportPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.AbsReport;
            _nav = navigationService;
        }
	}
}
