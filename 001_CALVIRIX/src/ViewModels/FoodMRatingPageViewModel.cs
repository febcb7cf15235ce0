/*
 * Builds a per-day summary of food quality ratings for one campus and lets the user switch campus.
 * The constructor sets Campus to "NVT" and starts two loads without waiting for either: the
 * ratings for that campus and the campus list for ItemsSourceCampus. ChangeCampusCommand copies
 * the chosen item's Building into Campus and reloads. Each load replaces ItemsSource with one
 * FoodRatingBinding per distinct date, holding the count of each score from 1 to 5 and their
 * average.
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
    public class FoodMRatingPageViewModel : BaseViewModel
    {
        private ObservableCollection<FoodRatingBinding> itemsSource;
        public ObservableCollection<FoodRatingBinding> ItemsSource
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

        private string campus;
        public string Campus
        {
            get => campus;
            set
            {
                if (string.Equals(campus, value, StringComparison.Ordinal)) return;
                campus = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand changeCampusCommand;
        public DelegateCommand ChangeCampusCommand
        {
            get => changeCampusCommand;
            private set
            {
                if (Equals(changeCampusCommand, value)) return;
                changeCampusCommand = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<FoodConfig> itemsSourceCampus;
        public ObservableCollection<FoodConfig> ItemsSourceCampus
        {
            get => itemsSourceCampus;
            set
            {
                if (Equals(ItemsSourceCampus, value)) return;
                itemsSourceCampus = value;
                OnPropertyChanged();
            }
        }

        private FoodConfig selectedItem;
        public FoodConfig SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value)) return;
                selectedItem = value;
                OnPropertyChanged();
            }
        }

        public FoodMRatingPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            Title = AppResources.QualityRating;
            ChangeCampusCommand = new DelegateCommand(async () =>
           {
               await ChangeCampus();
           });

            ItemsSource = new ObservableCollection<FoodRatingBinding>();
            ItemsSourceCampus = new ObservableCollection<FoodConfig>();
            Campus = "NVT";
            // Both loads start here and run side by side. Neither is awaited, so the constructor
            // returns with empty collections that fill in later.
            InitData(Campus).GetAwaiter();
            LoadCampus().GetAwaiter();
        }

        private async Task ChangeCampus()
        {
            try
            {
                // A null SelectedItem throws here, and the catch leaves the current campus and
                // data unchanged and asks for a campus.
                Campus = SelectedItem.Building;
                await InitData(Campus);
            }
            catch (Exception)
            {
                await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Request_Error_Campus, AppResources.Close);
            }
        }

        private async Task LoadCampus()
        {
            var data = await HsService.Instance.GetFoodConfig(UserName, Code);

            // A null result leaves the empty campus list in place and SelectedItem unset.
            if (data != null)
            {
                ItemsSourceCampus = new ObservableCollection<FoodConfig>(data);
                // Preselects the entry whose Building is "NVT", the campus the constructor loads
                // first. If no entry matches, SelectedItem becomes null.
                SelectedItem = data.FirstOrDefault(p => p.Building == "NVT");
            }
        }

        private async Task InitData(string campus)
        {
            // IsBusy is set back to false after the try/catch, so it is cleared even when the
            // request or the counting throws.
            IsBusy = true;
            try
            {
                // A fresh collection replaces the old one before the request, so rows from the
                // previous campus are not mixed with the new ones.
                ItemsSource = new ObservableCollection<FoodRatingBinding>();
                var data = await LoadReportRating(Campus);
                if (data != null)
                {
                    var records = from d in data select d.DateRegString;
                    // Distinct keeps the date strings in the order they first appear, so rows
                    // follow the order the service returns.
                    foreach (var day in records.Distinct())
                    {
                        // RatePoint is matched as the text "1" to "5". A record holding any other
                        // value counts toward no score.
                        var s1 = data.Where(p => p.DateRegString == day && p.RatePoint == "1").Count();
                        var s2 = data.Where(p => p.DateRegString == day && p.RatePoint == "2").Count();
                        var s3 = data.Where(p => p.DateRegString == day && p.RatePoint == "3").Count();
                        var s4 = data.Where(p => p.DateRegString == day && p.RatePoint == "4").Count();
                        var s5 = data.Where(p => p.DateRegString == day && p.RatePoint == "5").Count();

                        // The average weights each score by its count. For s1=1, s2=0, s3=2, s4=0,
                        // s5=1 it is (1 + 0 + 6 + 0 + 5) / 4 = 3.0. The division is done in
                        // double, and Math.Round keeps one decimal.
                        double avg = (double)(s1 + s2 * 2 + s3 * 3 + s4 * 4 + s5 * 5) / (double)(s1 + s2 + s3 + s4 + s5);
                        avg = Math.Round(avg, 1);

                        FoodRatingBinding rating = new FoodRatingBinding()
                        {
                            DateString = day,
                            S1 = s1.ToString(),
                            S2 = s2.ToString(),
                            S3 = s3.ToString(),
                            S4 = s4.ToString(),
                            S5 = s5.ToString(),
                            Avg = avg.ToString()
                        };
                        ItemsSource.Add(rating);
                    }
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("FoodManagePageViewModel", "InitData::" + ex.Message);
            }

            IsBusy = false;
        }

        private async Task<IEnumerable<FoodRegisterResponseModel>> LoadReportRating(string campus)
        {
            try
            {
                // The request carries only the signed-in user and the campus code. After a logged
                // failure null is returned, and InitData treats that as no data.
                return await HsService.Instance.GetFoodReportRate(new ReportRateRequest() { UserName = UserName, OnCampus = campus });
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("FoodMRatingPageViewModel", "LoadReportRating::" + ex.Message);
            }
            return null;
        }
    }
}
