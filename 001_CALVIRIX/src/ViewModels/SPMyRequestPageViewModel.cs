/*
 * Loads and shows support tickets for the signed-in user and opens the new-request and
 * ticket-detail pages. Page appearing, pull-to-refresh and show-all all go through LoadData, which
 * chooses the query scope. A user found among the supporters gets their office's tickets, filtered
 * by department prefix and building. Anyone else gets only their own tickets, and a role flag
 * widens the query for report viewers. DayDisplay holds the look-back window between loads and is
 * rewritten during them, and each successful load replaces Tickets as a whole, newest first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using CALVIRIX.Models.SupportModel;
using CALVIRIX.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Plugin.Calendar.Models;

namespace CALVIRIX.ViewModels
{
    public class SPMyRequestPageViewModel : BaseViewModel
    {
        /// <summary>
        /// These read through to Settings on every get and raise no change notification of their
        /// own.
        /// </summary>
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;
        public string Name => Settings.Name;
        private ObservableCollection<SupportTicketResponse> _tickets;

        /// <summary>
        /// LoadData assigns a new collection rather than editing this one, so this setter's
        /// notification is what makes the list rebind.
        /// </summary>
        public ObservableCollection<SupportTicketResponse> Tickets
        {
            get => _tickets;
            set
            {
                if (Equals(Tickets, value))
                    return;
                _tickets = value;
                OnPropertyChanged(nameof(Tickets));
            }
        }
        private SupportTicketResponse _selectedItem;

        /// <summary>
        /// TicketDetail passes whatever value is current here when the selected command runs.
        /// </summary>
        public SupportTicketResponse SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                _selectedItem = value;

                OnPropertyChanged(nameof(SelectedItem));
            }
        }
        private DelegateCommand pageAppearingCommand;

        public DelegateCommand PageAppearingCommand
        {
            get => pageAppearingCommand;
            private set
            {
                if (Equals(pageAppearingCommand, value))
                    return;
                pageAppearingCommand = value;
                OnPropertyChanged(nameof(PageAppearingCommand));
            }
        }
        private DelegateCommand selectedCommand;

        public DelegateCommand SelectedCommand
        {
            get => selectedCommand;
            private set
            {
                if (Equals(selectedCommand, value))
                    return;
                selectedCommand = value;
                OnPropertyChanged(nameof(SelectedCommand));
            }
        }
        private DelegateCommand _submitCommand;

        public DelegateCommand SubmitCommand
        {
            get => _submitCommand;
            private set
            {
                if (Equals(_submitCommand, value))
                    return;
                _submitCommand = value;
                OnPropertyChanged(nameof(SubmitCommand));
            }
        }
        private DelegateCommand _showAllCommand;

        public DelegateCommand ShowAllCommand
        {
            get => _showAllCommand;
            private set
            {
                if (Equals(_showAllCommand, value))
                    return;
                _showAllCommand = value;
                OnPropertyChanged(nameof(ShowAllCommand));
            }
        }

        private bool _isAllowSubmit;

        public bool IsAllowSubmit
        {
            get => _isAllowSubmit;
            set
            {
                if (_isAllowSubmit == value)
                    return;
                _isAllowSubmit = value;
                OnPropertyChanged(nameof(IsAllowSubmit));
            }
        }

        private bool _isAllowShowAll;

        public bool IsAllowShowAll
        {
            get => _isAllowShowAll;
            set
            {
                if (_isAllowShowAll == value)
                    return;
                _isAllowShowAll = value;
                OnPropertyChanged(nameof(IsAllowShowAll));
            }
        }
        /// <summary>
        /// Only the supporter branch of LoadData reads this: false looks back one day, true looks
        /// back seven.
        /// </summary>
        private bool _isShowAll;

        public bool IsShowAll
        {
            get => _isShowAll;
            set
            {
                if (_isShowAll == value)
                    return;
                _isShowAll = value;
                OnPropertyChanged(nameof(IsShowAll));
            }
        }
        /// <summary>
        /// A negative day offset added to the current time to form FromDate. It starts at -7, the
        /// supporter branch sets -1 or -7, and report viewers set -14. The value is kept across
        /// loads.
        /// </summary>
        private double _dayDisplay;

        public double DayDisplay
        {
            get => _dayDisplay;
            set
            {
                if (_dayDisplay == value)
                    return;
                _dayDisplay = value;
                OnPropertyChanged(nameof(DayDisplay));
            }
        }

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;
                _isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public SPMyRequestPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(
            navigationService, dialog)
        {
            Title = AppResources.Support_Request;
            Tickets = new ObservableCollection<SupportTicketResponse>();
            // Every appearance of the page reloads the list.
            PageAppearingCommand = new DelegateCommand(async () => { await OnPageAppearing(); });
            SelectedCommand = new DelegateCommand(async () => { await TicketDetail(); });
            SubmitCommand = new DelegateCommand(async () => { await AddNewRequest(); });
            ShowAllCommand = new DelegateCommand(async () => { await ShowAllRequest(); });
            IsAllowSubmit = false;
            DayDisplay = -7;
            IsRefreshing = false;
        }

        /// <summary>
        /// A new Command is built on each get. Because LoadData catches its own exceptions,
        /// IsRefreshing returns to false after a failed load too, so the refresh spinner stops.
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async () =>
                {
                    IsRefreshing = true;
                    await LoadData();
                    IsRefreshing = false;
                });
            }
        }

        /// <summary>
        /// Only reloads using the current IsShowAll value, and this path changes no filter itself.
        /// </summary>
        private async Task ShowAllRequest()
        {
            await LoadData();
        }

        private async Task AddNewRequest()
        {
            await NavigationService.NavigateAsync($"SPRequestPage");
        }

        private async Task TicketDetail()
        {
            // The selected ticket is handed to the detail page under the key "model".
            NavigationParameters dic = new NavigationParameters {{"model", SelectedItem}};
            await NavigationService.NavigateAsync($"SPDetailPage", dic);
        }

        private async Task OnPageAppearing()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            // IsBusy is set before the try block and cleared after the catch, so it is reset
            // whether the load succeeds or throws.
            IsBusy = true; 
            Message = "";
            try
            {               
                // Submit is enabled for every user, and show-all stays off unless the supporter
                // branch turns it back on.
                IsAllowSubmit = true;
                IsAllowShowAll = false;
                SP_ReportRequest r = new SP_ReportRequest();
                // Fetches every supporter and matches on CALVIRIX_OPRID; a user with no match takes
                // the own-tickets branch.
                var staff = (await HsService.Instance.GetSupporters("", "")).FirstOrDefault(p => p.CALVIRIX_OPRID == UserName);
                if (staff != null)
                {
                    //for supporters view all ticket in office
                    if (!IsShowAll)
                    {
                        DayDisplay = -1;
                    }
                    else
                    {
                        DayDisplay = -7;
                    }
                    // Only the first three characters of DeptID are sent, for example "ABC123"
                    // becomes "ABC". A DeptID shorter than three characters throws here and ends
                    // in the catch, which leaves Tickets unchanged.
                    r = new SP_ReportRequest
                    {
                        OnCampus = "",
                        OnDeptId = staff.DeptID.Substring(0, 3),
                        ToDate = DateTime.Now,
                        FromDate = DateTime.Now.AddDays(DayDisplay)
                    };
                    // A null or empty building code leaves OnCampus as the empty string set just
                    // above.
                    if (!string.IsNullOrEmpty(staff.CALVIRIX_BLDG_CD))
                    {
                        r.OnCampus = staff.CALVIRIX_BLDG_CD.Trim();
                    }
                    IsAllowShowAll = true;
                }
                else
                {
                    //for staff view only his ticket
                    r = new SP_ReportRequest {OnUser = UserName, ToDate = DateTime.Now, FromDate = DateTime.Now.AddDays(DayDisplay)};
                }

                

                // Report viewers drop the campus and user filters, but a supporter's department
                // filter stays. Through the own-tickets branch they see fourteen days; the
                // supporter branch keeps its own one or seven days.
                if (Profile.Role.ViewReportSupport)
                {
                    r.OnCampus = "";
                    r.OnUser = "";
                    // Because this is stored in DayDisplay, it also becomes the window for any
                    // later own-tickets load.
                    DayDisplay = -14;
                    if (staff == null)
                        r.FromDate = DateTime.Now.AddDays(DayDisplay);
                }
                // UserName is sent with every request, even when the OnUser filter was cleared.
                r.UserName = UserName;

                var lst = await HsService.Instance.SP_Report(r);                                
                // A null result keeps the previous Tickets, while an empty list clears the
                // display.
                if (lst != null)
                {
                    // Sorted by DateLog with the newest first.
                    Tickets = new ObservableCollection<SupportTicketResponse>(lst.OrderByDescending(p => p.DateLog));
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with the method name and not rethrown, so Tickets keeps
                // its previous contents.
                LogDb.Instance.Error("SPRequestPageViewModel",
                    $"{System.Reflection.MethodBase.GetCurrentMethod()?.Name}::{ex.Message}");
            }
            IsBusy = false;
        }
    }
}
