/*
 * Examination page ViewModel. Its constructor only sets Title from the Examination resource
 * string.
 */
using Prism.Navigation;
using CALVIRIX.Helpers;

namespace CALVIRIX.ViewModels
{
	public class StdExaminationPageViewModel:BaseViewModel
	{
		public StdExaminationPageViewModel(INavigationService navigationService):base(navigationService)
		{
			Title = AppResources.Examination;
		}
	}
}
