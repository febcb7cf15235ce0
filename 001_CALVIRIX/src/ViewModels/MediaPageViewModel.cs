/*
 * Shows a list of videos fetched from the API and opens the chosen one on a detail page. The
 * constructor starts GetVideos without awaiting it. The page therefore binds first to an empty
 * collection, which is replaced when the call returns, and Url is then set to the first video's
 * link. PlayVideoCommand passes the selected item's link to the detail page through the shared
 * Settings.ObjectParameter, not through a navigation parameter.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Services;
using CALVIRIX.Views;
using Prism.Commands;
using Prism.Navigation;

namespace CALVIRIX.ViewModels
{
    public class MediaPageViewModel : BaseViewModel
    {
        // Commands
        private DelegateCommand _playVideoCommand;

        public DelegateCommand PlayVideoCommand
        {
            get => _playVideoCommand;
            private set
            {
                if (Equals(_playVideoCommand, value))
                {
                    return;
                }
                _playVideoCommand = value;
                OnPropertyChanged();
            }
        }
        // property backing variables
        private string _url;
        private VideoModel _selectedItem;
        private ObservableCollection<VideoModel> _videoItems;

        public string Url
        {
            get => _url;
            set
            {
                if (string.Equals(_url, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _url = value;
                OnPropertyChanged();
            }
        }

        public VideoModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                {
                    return;
                }
                _selectedItem = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<VideoModel> VideoItems
        {
            get => _videoItems;
            set
            {
                if (Equals(VideoItems, value))
                {
                    return;
                }
                _videoItems = value;
                OnPropertyChanged();
            }
        }

        public MediaPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Title = "Video";
            PlayVideoCommand = new DelegateCommand(async () => await PlayVideo());
            VideoItems = new ObservableCollection<VideoModel>();
            // GetAwaiter does not wait, so the constructor returns while the videos are still
            // loading.
            GetVideos().GetAwaiter();
        }

        private async Task PlayVideo()
        {
            // Stored before navigating so the value is already set when MediaDetailPage is
            // created.
            Settings.ObjectParameter = SelectedItem.Url;
            await NavigationService.NavigateAsync(nameof(MediaDetailPage));
        }

        private async Task GetVideos()
        {
            IsBusy = true;
            // get items from api
            var items = await ApiServices.Instance.GetVideos();
            // A null result leaves the earlier collection and Url unchanged, and IsBusy is still
            // cleared below.
            if (items != null)
            {
                // A new collection replaces the old one instead of being filled, so the view
                // rebinds through the VideoItems change notification. With an empty list,
                // FirstOrDefault gives null and Url becomes null.
                VideoItems = new ObservableCollection<VideoModel>(items);
                Url = VideoItems.FirstOrDefault()?.Url;
            }
            IsBusy = false;

        }
    }
}
