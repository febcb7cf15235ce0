/*
 * Page ViewModel that forwards the navigation service to BaseViewModel and also stores it in the
 * public nav field. It holds no other state.
 */
using Prism.Navigation;
using CALVIRIX.Helpers;

namespace CALVIRIX.ViewModels
{
    public class StdCVHTPageViewModel : BaseViewModel
    {
        #region --- Variables ---
        public INavigationService nav;
        #endregion

        #region --- Contructor ---
        public StdCVHTPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            nav = navigationService;
        }
        #endregion
    }
}
