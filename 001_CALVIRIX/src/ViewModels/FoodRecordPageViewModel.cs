/*
 * Shows one food registration received through navigation and lets the user change its campus or
 * cancel it. On arrival, OnNavigatedTo stores the record in Reg, and ProcessData loads the food
 * configuration. ProcessData then fills Campus and uses IsAllowUpdate to decide whether editing is
 * still open, filling ItemsSource with campus choices only in that case. UpdateRecord and
 * CancelRecord each send a FoodEditModel built from Reg plus the Hash computed once in the
 * constructor, and navigate back when the service returns a non-empty string. Reg must be set
 * before either command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;


namespace CALVIRIX.ViewModels
{
    public class FoodRecordPageViewModel : BaseViewModel
    {
        private string _DateReg;
        private string _Campus;
        private FoodRegisterResponseModel _Reg;
        private DelegateCommand _UpdateCommand;
        private DelegateCommand _CancelCommand;
        private IEnumerable<FoodConfig> _FoodConfig;
        private ObservableCollection<FoodConfig> _ItemsSource;
        private FoodConfig _SelectedItem;
        private bool _AgreePolicy;
        /// <summary>
        /// Key sent with every edit or cancel request, derived once from the stored email and
        /// secret key, so later changes to those settings only take effect in a new view model.
        /// </summary>
        private string _Hash;
        /// <summary>
        /// ProcessData resets this to false before every evaluation and sets it to true only while
        /// the registration date lies inside the configured edit window.
        /// </summary>
        private bool _IsAllowUpdate;

        public string DateReg
        {
            get => _DateReg;
            set
            {
                if (string.Equals(_DateReg, value, StringComparison.Ordinal))
                {
                    return;
                }

                _DateReg = value;
                OnPropertyChanged(nameof(DateReg));
            }
        }

        public string Campus
        {
            get => _Campus;
            set
            {
                if (string.Equals(_Campus, value, StringComparison.Ordinal))
                {
                    return;
                }

                _Campus = value;
                OnPropertyChanged(nameof(Campus));
            }
        }
        /// <summary>
        /// These are read straight from Settings on each access and raise no change notifications;
        /// UserName and Code are also the query keys for GetFoodConfig.
        /// </summary>
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;
        public string EmpName => Settings.Name;

        public FoodRegisterResponseModel Reg
        {
            get => _Reg;
            set
            {
                if (Equals(_Reg, value))
                {
                    return;
                }

                _Reg = value;
                OnPropertyChanged(nameof(Reg));
            }
        }

        public DelegateCommand UpdateCommand
        {
            get => _UpdateCommand;
            private set
            {
                if (Equals(_UpdateCommand, value))
                {
                    return;
                }

                _UpdateCommand = value;
                OnPropertyChanged(nameof(UpdateCommand));
            }
        }
        public DelegateCommand CancelCommand
        {
            get => _CancelCommand;
            private set
            {
                if (Equals(_CancelCommand, value))
                {
                    return;
                }

                _CancelCommand = value;
                OnPropertyChanged(nameof(CancelCommand));
            }
        }

        /// <summary>
        /// The first entry of this list supplies the edit window, and the entry whose Building
        /// matches Reg.Campus supplies the displayed Campus text.
        /// </summary>
        public IEnumerable<FoodConfig> FoodConfig
        {
            get => _FoodConfig;
            set
            {
                if (Equals(FoodConfig, value))
                {
                    return;
                }

                _FoodConfig = value;
                OnPropertyChanged(nameof(FoodConfig));

            }
        }
        /// <summary>
        /// Campus picker source, empty from the constructor and replaced by a copy of FoodConfig
        /// only when editing is allowed.
        /// </summary>
        public ObservableCollection<FoodConfig> ItemsSource
        {
            get => _ItemsSource;
            set
            {
                if (Equals(ItemsSource, value))
                {
                    return;
                }

                _ItemsSource = value;
                OnPropertyChanged(nameof(ItemsSource));
            }
        }
        public FoodConfig SelectedItem
        {
            get => _SelectedItem;
            set
            {
                if (Equals(_SelectedItem, value))
                {
                    return;
                }

                _SelectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public bool AgreePolicy
        {
            get => _AgreePolicy;
            set
            {
                if (_AgreePolicy == value)
                {
                    return;
                }

                _AgreePolicy = value;
                OnPropertyChanged(nameof(AgreePolicy));
            }
        }

        public string Hash
        {
            get => _Hash;
            set
            {
                if (string.Equals(_Hash, value, StringComparison.Ordinal))
                {
                    return;
                }
                _Hash = value;
                OnPropertyChanged(nameof(Hash));
            }
        }

        public bool IsAllowUpdate
        {
            get => _IsAllowUpdate;
            set
            {
                if (_IsAllowUpdate == value)
                {
                    return;
                }
                _IsAllowUpdate = value;
                OnPropertyChanged(nameof(IsAllowUpdate));
            }
        }

        public FoodRecordPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            Title = AppResources.Food_Registration_Detail;

            // Neither command has a CanExecute condition, so UpdateRecord checks its own
            // preconditions each time it runs.
            UpdateCommand = new DelegateCommand(async () => await UpdateRecord());
            CancelCommand = new DelegateCommand(async () => await CancelRecord());

            ItemsSource = new ObservableCollection<FoodConfig>();
            Hash = Util.GenerateHashKey(Settings.Email, Settings.SerectKey);           
        }

        async Task CancelRecord()
        {
            // Nothing is sent unless the user picks the Agree button, and cancellations made here
            // always carry the reason "APP".
            var confirmed = await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Food_Cancel_Confirm, AppResources.Agree, AppResources.DisAgree);
            if (confirmed)
            {
                IsBusy = true;

                var model = new FoodEditModel()
                {
                    DateReg = Reg.DateReg,
                    UserName = Reg.UserName,
                    IsCancel = true,
                    ResonCancel = "APP",
                    Hash = Hash
                };

                var r = await HsService.Instance.CancelFoodRecord(model);

                // A null or empty reply counts as failure and keeps the user on the page with an
                // alert, while any other string counts as success.
                if (!string.IsNullOrEmpty(r))
                {
                    IsBusy = false;
                    GoBackAsync();
                }
                else
                {
                    await Dialog.DisplayAlertAsync(AppResources.Alert, $"{AppResources.Cancel} {AppResources.Failed}", AppResources.Close);
                }

                IsBusy = false;
            }
        }

        async Task UpdateRecord()
        {
            // Does nothing unless a campus is picked, the policy is accepted and the chosen
            // building differs from the one already registered, so re-selecting the current campus
            // sends no request.
            if (SelectedItem != null && AgreePolicy && SelectedItem.Building != Reg.Campus)
            {
                IsBusy = true;
                var model = new FoodEditModel()
                {
                    Campus = SelectedItem.Building,
                    DateReg = Reg.DateReg,
                    UserName = Reg.UserName,
                    IsCancel = false,
                    ResonCancel = "",
                    Hash = Hash
                };

                var r = await HsService.Instance.UpdateFoodRecord(model);

                if (!string.IsNullOrEmpty(r))
                {
                    IsBusy = false;
                    GoBackAsync();
                }
                else
                {
                    await Dialog.DisplayAlertAsync(AppResources.Alert, AppResources.Update_Fail, AppResources.Close);
                }

                IsBusy = false;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                // The caller must pass the record under the key "model", and without it the page
                // closes at once.
                Reg = parameters.GetValue<FoodRegisterResponseModel>("model");

                if (Reg == null)
                {
                    GoBackAsync();
                    return;
                }

                // ProcessData is not awaited, so the page shows before the configuration arrives,
                // and ProcessData logs its own errors in its own catch.
                ProcessData();
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(nameof(FoodRecordPageViewModel), $"OnNavigatedTo::{ex.Message}");
            }
        }

        private async Task ProcessData()
        {
            try
            {
                IsAllowUpdate = false;
                // A record whose IsCancel is "1" loads no configuration, so IsAllowUpdate stays
                // false and the picker stays empty.
                if (Reg.IsCancel != "1")
                {
                    FoodConfig = await HsService.Instance.GetFoodConfig(UserName, Code);
                    if (FoodConfig != null)
                    {
                        Campus = FoodConfig.FirstOrDefault(p => p.Building == Reg.Campus).Descr;

                        // For example, with EditDay 1 and EditHour 15, dd is 2, so if today is the
                        // 10th, a registration for the 13th or later is editable. One for the 12th
                        // is editable only during hours 0 to 14, and one for the 11th or earlier
                        // never is.
                        var dd = FoodConfig.First().EditDay + 1;
                        var hr = FoodConfig.First().EditHour;

                        if (Reg.DateReg.Date > DateTimeOffset.Now.Date.AddDays(dd))
                        {
                            IsAllowUpdate = true;
                        }
                        else
                        {
                            if (Reg.DateReg.Date == DateTimeOffset.Now.Date.AddDays(dd))
                            {
                                if (DateTimeOffset.Now.TimeOfDay.Hours < hr)
                                {
                                    IsAllowUpdate = true;
                                }
                            }
                        }
                    }
                }

                if (IsAllowUpdate)
                {
                    // A new collection instance is assigned, so bindings refresh through the
                    // ItemsSource property change instead of collection events.
                    ItemsSource = new ObservableCollection<FoodConfig>(FoodConfig);
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(nameof(FoodRecordPageViewModel), $"ProcessData::{ex.Message}");
            }
        }
    }
}
