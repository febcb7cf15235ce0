/*
 * Shows a per-day count of food registrations split by campus, and offers navigation to the
 * check-in, registration and rating pages. The constructor raises IsBusy and starts loading the
 * report, then clears IsBusy when that load completes. RefreshCommand reloads the same report
 * while IsRefreshing is true. Each load replaces ItemsSource with one FoodReport per distinct
 * date, counting records for the campus codes NVT, QT, TT and CZ.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace CALVIRIX.ViewModels
{
    public class FoodManagePageViewModel : BaseViewModel
    {
        private ObservableCollection<FoodReport> itemsSource;
        public ObservableCollection<FoodReport> ItemsSource
        {
            get => itemsSource;
            set
            {
                if (Equals(ItemsSource, value)) return;
                itemsSource = value;
                OnPropertyChanged();
            }
        }

        public string UserName => Settings.UserName;
        public string Code => Settings.Code;

        private DelegateCommand resetCommand;
        public DelegateCommand ResetCommand
        {
            get => resetCommand;
            private set
            {
                if (Equals(resetCommand, value)) return;
                resetCommand = value;
                OnPropertyChanged();
            }
        }

        private bool isRefreshing;
        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                if (isRefreshing == value)
                    return;

                isRefreshing = value;
                OnPropertyChanged();
            }
        }

        public FoodManagePageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            IsRefreshing = false;

            Title = AppResources.Food_Manage;
            ItemsSource = new ObservableCollection<FoodReport>();

            ResetCommand = new DelegateCommand(() =>
           {
               ResetRadioButton();
           });

            // InitData is not awaited; IsBusy returns to false once it has completed, when the
            // report has arrived.
            IsBusy = true;
            // OnCompleted runs its callback once the task has finished, whether or not it failed.
            // InitData catches its own exceptions, so the busy flag is cleared either way.
            InitData().GetAwaiter().OnCompleted(() => IsBusy = false);
        }

        private async Task InitData()
        {
            try
            {
                // A fresh collection is assigned before the request, so a refresh drops the old
                // rows before the new report arrives.
                ItemsSource = new ObservableCollection<FoodReport>();
                var data = await LoadReportData();
                if (data != null)
                {
                    var records = from d in data select d.DateRegString;
                    foreach (var day in records.Distinct())
                    {
                        // Each count becomes a string for display, and a record whose Campus is
                        // none of the four codes counts in no column. For a day with three NVT
                        // records and one CZ record, the row reads NVT "3", QT "0", TT "0", CZ
                        // "1".
                        var nvt = data.Where(p => p.DateRegString == day && p.Campus == "NVT").Count().ToString();
                        var qt = data.Where(p => p.DateRegString == day && p.Campus == "QT").Count().ToString();
                        var tt = data.Where(p => p.DateRegString == day && p.Campus == "TT").Count().ToString();
                        var cz = data.Where(p => p.DateRegString == day && p.Campus == "CZ").Count().ToString();
                        FoodReport foodReport = new FoodReport()
                        {
                            DateString = day,
                            NVT = nvt,
                            QT = qt,
                            CZ = cz,
                            TT = tt
                        };
                        ItemsSource.Add(foodReport);
                    }
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("FoodManagePageViewModel", "InitData::" + ex.Message);
            }
        }

        private void ResetRadioButton()
        {
        }

        private async Task<IEnumerable<FoodRegisterResponseModel>> LoadReportData()
        {
            try
            {
                // Only the user name is sent and no date range is set, unlike the single-day
                // request on the check-in page.
                return await HsService.Instance.GetFoodReport(new ReportRequest() { UserName = UserName });
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("FoodManagePageViewModel", "LoadReportData::" + ex.Message);
            }
            // Null after a logged failure leaves ItemsSource as the empty collection that InitData
            // just assigned.
            return null;
        }

        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                // Each read of this property builds a new command object. IsRefreshing is set
                // before the reload and cleared after it. Because InitData catches its own errors,
                // the flag is reset even when loading fails.
                return new Xamarin.Forms.Command(async () =>
                {
                    IsRefreshing = true;
                    await InitData();

                    IsRefreshing = false;
                });
            }
        }

        /// <summary>
        /// This and the next two commands each navigate to a page by its registered name. Like
        /// RefreshCommand, a new command is created on every read.
        /// </summary>
        public System.Windows.Input.ICommand NavigateCheckInCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    await NavigationService.NavigateAsync("FoodMCheckInPage");
                });
            }
        }

        public System.Windows.Input.ICommand RegisterCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    await NavigationService.NavigateAsync("FoodMRegisterPage");
                });
            }
        }

        public System.Windows.Input.ICommand RatingCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    await NavigationService.NavigateAsync("FoodMRatingPage");
                });
            }
        }
    }
}
