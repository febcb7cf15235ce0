/*
 * Holds the URL for a media detail page, read once in the constructor from
 * Settings.ObjectParameter. A null or empty setting leaves Url null, and later changes to the
 * setting are not picked up.
 */
using CALVIRIX.Helpers;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class MediaDetailPageViewModel : BaseViewModel
    {
        private string url;
        public string Url
        {
            get => url;
            set
            {
                if (string.Equals(url, value, System.StringComparison.Ordinal))
                    return;
                url = value;
                OnPropertyChanged(nameof(Url));
            }
        }
        public MediaDetailPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            if (!string.IsNullOrEmpty(Settings.ObjectParameter))
            {
                Url = Settings.ObjectParameter;
            }
        }
    }
}
