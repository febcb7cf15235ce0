/*
 * Passes the navigation service to the base class and sets the title from the OnlineBBB_Title
 * resource; the class defines no commands or state.
 */
using CALVIRIX.Helpers;
using Prism.Commands;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class StdLearningPageViewModel : BaseViewModel
    {

        #region  ==== Constructor ====
        public StdLearningPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.OnlineBBB_Title;
        }
        #endregion

    }
}
