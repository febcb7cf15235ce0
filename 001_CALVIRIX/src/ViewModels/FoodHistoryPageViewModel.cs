/*
 * View model for a list of the user's food registrations. When the page appears, its command loads
 * the history for the stored user name through HsService and replaces ItemsSource with the records
 * ordered newest first. IsBusy is set for the duration of the load. Selecting a record opens
 * FoodRecordPage with that record passed under the "model" key, while NavigateCommand opens the
 * same page with no parameters.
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
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class FoodHistoryPageViewModel : BaseViewModel
    {
        public FoodHistoryPageViewModel(INavigationService navigationService, IPageDialogService dialog)
            : base(navigationService, dialog)
        {
            PageAppearingCommand = new DelegateCommand(async () => await OnPageAppearing());
            Title = AppResources.History;
            ItemsSource = new ObservableCollection<FoodRegisterResponseModel>();
            SelectedCommand = new DelegateCommand(async () => await SelectedRegister());
        }
        private ObservableCollection<FoodRegisterResponseModel> _itemsSource;
        public ObservableCollection<FoodRegisterResponseModel> ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                // Replacing the whole collection raises a single change notification, so the bound
                // list refreshes at once.
                if (Equals(ItemsSource, value))
                    return;

                _itemsSource = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// These are read from Settings on every access and raise no change notification of their
        /// own.
        /// </summary>
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;

        private FoodRegisterResponseModel _selectedItem;
        public FoodRegisterResponseModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(_selectedItem, value))
                    return;

                _selectedItem = value;

                OnPropertyChanged();
            }
        }
        private DelegateCommand _pageAppearingCommand;
        public DelegateCommand PageAppearingCommand
        {
            get { return _pageAppearingCommand; }
            private set
            {
                if (Equals(_pageAppearingCommand, value))
                    return;

                _pageAppearingCommand = value;

                OnPropertyChanged();
            }
        }

        private DelegateCommand _selectedCommand;
        public DelegateCommand SelectedCommand
        {
            get { return _selectedCommand; }
            private set
            {
                if (Equals(_selectedCommand, value))
                    return;

                _selectedCommand = value;

                OnPropertyChanged();
            }
        }

        #region -- Public helpers --
        private async Task OnPageAppearing()
        {
            await LoadData();
        }
        #endregion -- Public helpers --
        #region -- Private helpers --

        private async Task LoadData()
        {
            // Because the catch below handles exceptions from the load, execution reaches the
            // reset after this block on failure too.
            this.IsBusy = true;
            try
            {
                UserHash model = new UserHash() { UserName = UserName };
                var data = await HsService.Instance.GetFoodHistory(model, true);

                if (data != null)
                {
                    // Sorting by DateReg descending means records from days 1, 3 and 2 are listed
                    // as 3, 2, 1.
                    ItemsSource = new ObservableCollection<FoodRegisterResponseModel>(data.OrderByDescending(p => p.DateReg));
                }
                else
                {
                    // A null result leaves the previous list in place. An empty, non-null result
                    // gives an empty list and sets no message.
                    Message = AppResources.NoData;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the list keeps its previous contents.
                LogDb.Instance.Error("FoodPageViewModel", "LoadData::" + ex.Message);
            }

            this.IsBusy = false;

        }
        public ICommand NavigateCommand
        {
            get
            {
                // A new Command is created each time the property is read.
                return new Command(async () => await NavigationService.NavigateAsync("FoodRecordPage"));
            }
        }
        private async Task SelectedRegister()
        {
            // If nothing is selected yet, the "model" entry carries null.
            var parameter = new NavigationParameters
            {
                { "model", SelectedItem }
            };

            await NavigationService.NavigateAsync("FoodRecordPage", parameter);
        }
        #endregion -- Private helpers --

    }
}
