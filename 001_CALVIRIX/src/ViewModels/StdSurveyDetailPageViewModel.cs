/*
 * View model whose only work is setting the page title from the feedback-instruction resource when
 * it is constructed.
 */
using CALVIRIX.Helpers;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class StdSurveyDetailPageViewModel : BaseViewModel
    {
        public INavigationService nav;
        public StdSurveyDetailPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Title = AppResources.Feedback_Instruction;
         
        }

    }
}
