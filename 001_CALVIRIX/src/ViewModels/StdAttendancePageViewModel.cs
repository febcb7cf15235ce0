/*
 * Attendance page ViewModel. Its constructor only sets Title from the Attendance resource string.
 */
using Prism.Navigation;
using CALVIRIX.Helpers;

namespace CALVIRIX.ViewModels
{
	public class StdAttendancePageViewModel:BaseViewModel
	{
		public StdAttendancePageViewModel(INavigationService navigationService):base(navigationService)
		{
			Title = AppResources.Attendance;
		}
	}
}
