/*
 * Backs the event calendar. The constructor starts LoadData, which fetches events from
 * ErpApiService and publishes them in Events sorted by StartDate. Commands open a link passed as a
 * string and navigate to the QR scanner page. When the service returns null, Events keeps its
 * previous value, which is null on first load.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class MasterPageViewModel : BaseViewModel
    {
        public string Icon => "\uF433";

        private ObservableCollection<Models.Event> events;
        public ObservableCollection<Models.Event> Events
        {
            get => events;
            set => SetProperty(ref events, value);
        }

        private DelegateCommand navigateCommand;
        public DelegateCommand NavigateCommand
        {
            get => navigateCommand;
            private set => SetProperty(ref navigateCommand, value);
        }

        private Models.Event selectedEvent;
        public Models.Event SelectedEvent
        {
            get => selectedEvent;
            set => SetProperty(ref selectedEvent, value);
        }

        public MasterPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Title = AppResources.Event_Calendar;
            LoadData();
        }

        public ICommand LinkCommand
        {
            get
            {
                // The command parameter must be an absolute URI string, or the Uri constructor
                // throws. The task returned by Launcher.OpenAsync is not awaited.
                return new Command<string>((x) =>
                    Launcher.OpenAsync(new Uri(x)));
            }
        }
        public ICommand ScanQRCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await NavigationService.NavigateAsync("ScanQrCodePage");
                });
            }
        }
        /// <summary>
        /// Because this is async void, started from the constructor, failures cannot reach a
        /// caller. The catch block sets Message and clears IsBusy so the page does not stay busy.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                IsBusy = true;
                var response = await ErpApiService.Instance.GetEvents();
                if (response != null)
                {
                    // OrderBy is stable, so events with the same StartDate keep the order the
                    // service returned them in.
                    Events = new ObservableCollection<Models.Event>(
                                response.OrderBy(p => p.StartDate));
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Message = AppResources.Fail;
                IsBusy = false;
                LogDb.Instance.Error("LoginPageViewModel", "MasterPageViewModel::LoadData::" + ex.Message);
            }
        }
    }
}
