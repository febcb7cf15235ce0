using Prism.Navigation;


namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Holds only the injected navigation service that the page navigates with.
    /// </summary>
    public class StdReflectionPageViewModel : BaseViewModel
    {
        public INavigationService _nav;
        public StdReflectionPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _nav = navigationService;
        }
    }
}
