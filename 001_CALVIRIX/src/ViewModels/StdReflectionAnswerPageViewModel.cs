using Prism.Navigation;


namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Holds only the injected navigation service that the page navigates with.
    /// </summary>
    public class StdReflectionAnswerPageViewModel : BaseViewModel
    {
        public INavigationService _nav;
        public StdReflectionAnswerPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _nav = navigationService;
        }
    }
}
