/*
 * Backs the class-management page, and only sets the localized page title.
 */
using Prism.Navigation;
using CALVIRIX.Helpers;

namespace CALVIRIX.ViewModels {
    public class EmpClassMngPageViewModel : BaseViewModel {

        public EmpClassMngPageViewModel(INavigationService navigationService):base(navigationService)
        {
            Title = AppResources.ClassManagement;
        }
    }
}
