/*
 * Supplies only the localized student-statistics title to its page; it loads no data and exposes
 * no commands.
 */
using Prism.Navigation;

using CALVIRIX.Helpers;

namespace CALVIRIX.ViewModels
{
    public class EmpStdStatPageViewModel : BaseViewModel
    {
        #region Constructor
        public EmpStdStatPageViewModel(INavigationService navigationService)
           : base(navigationService)
        {
            Title = AppResources.StudentStatistics;
        }
        #endregion
    }
}
