/*
 * Loads the user's notification list from a web service each time the page appears and shows it,
 * or a no-announcement message when the list is empty. Opening the page also clears the stored FCM
 * setting. Errors are logged and the list keeps its previous items. IsBusy is reset after either
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class NotificationPageViewModel : BaseViewModel
    {
        // Properties
        private ObservableCollection<NotificationModel> _notificationItems;
        private NotificationModel _selectedItem;
        private DelegateCommand _pageAppearingCommand;

        public ObservableCollection<NotificationModel> NotificationItems
        {
            get => _notificationItems;
            set
            {
                if (Equals(NotificationItems, value))
                {
                    return;
                }
                _notificationItems = value;
                OnPropertyChanged();
            }
        }

        public NotificationModel SelectedItem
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
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;
        //Commands
        public DelegateCommand PageAppearingCommand
        {
            get => _pageAppearingCommand;
            private set
            {
                if (Equals(_pageAppearingCommand, value))
                {
                    return;
                }
                _pageAppearingCommand = value;
                OnPropertyChanged();
            }
        }
        public NotificationPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            PageAppearingCommand = new DelegateCommand(async () => await OnPageAppearing());
            Title = AppResources.Notification;
        }

        private async Task OnPageAppearing()
        {
            // Cleared before loading, so the value is empty even if the request then fails.
            Settings.FCM = "";
            await LoadData();
        }

        private async Task LoadData()
        {
            try
            {
                IsBusy = true;
                // Init ws client
                using HttpClient client = new HttpClient();
                // The request path is the list endpoint followed by the user name and the code,
                // joined with a fixed separator and with no explicit escaping.
                var uri = new Uri(string.Format("{0}{1}$$$$$${2}", Path.WS_NOTIFICATION_LIST, UserName, Code));
                using var response = await client.GetAsync(uri);
                // A non-success status code leaves the list and Message unchanged and logs
                // nothing.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<NotificationModel>>(content);
                    // Items replace the list only when there is at least one. An empty array keeps
                    // the old items and sets Message instead.
                    if (result.Count > 0)
                    {
                        NotificationItems = new ObservableCollection<NotificationModel>(result);
                    }
                    else
                    {
                        Message = AppResources.Notification_NoAnnouncement;
                    }
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("NotificationPageViewModel", $"{MethodBase.GetCurrentMethod()?.Name}::{ex.Message}");
            }
            // Placed outside the try so the busy indicator is cleared after success, after a
            // failure status and after an exception.
            IsBusy = false;
        }
    }
}
