/*
 * Backs the feedback report page. It holds no state or commands of its own and only sets the
 * localized page title.
 */
using Prism.Navigation;
using CALVIRIX.Helpers;

namespace CALVIRIX.ViewModels
{
    public class EmpFeedbackRptPageViewModel : BaseViewModel
    {
        #region -- Public properties --
        #endregion

        #region -- Constructor --

        public EmpFeedbackRptPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.FeedbackReport;
        }
        #endregion

        #region -- Private helpers--
        #endregion
    }
}
