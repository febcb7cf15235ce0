/*
 * Loads the signed-in employee's classes for the teaching timer from a web service and lets the
 * user pick one to continue to the submit page. Each time the page appears, PageAppearingCommand
 * runs LoadData. LoadData builds a URL from the stored user name and code, fetches a JSON list,
 * and fills ItemsSource and the term and name header fields from the first entry. Choosing an item
 * runs Submit, which passes the selected record on by serializing it into Settings.ObjectParameter
 * rather than through navigation parameters, so SelectedItem must be set before
 * ItemSelectedCommand fires. NavigateCommand opens the history page.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Prism.Commands;
using CALVIRIX.Models;
using static CALVIRIX.Helpers.Constant;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using CALVIRIX.Views;
using CALVIRIX.Helpers;
using Prism.Services;
using Prism.Navigation;
using System.Windows.Input;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class EmpTimerClassPageViewModel:BaseViewModel
    {
        #region -- Public properties --
        /// <summary>
        /// Each successful load swaps in a whole new collection instead of editing the existing
        /// one, so the bound list gets a single change notification.
        /// </summary>
        private ObservableCollection<FacultyAttendanceInfo> _itemsSource;
        public ObservableCollection<FacultyAttendanceInfo> ItemsSource
        {
            get => _itemsSource;
            set
            {
                // ObservableCollection keeps reference equality, so only assigning the same
                // instance again is skipped.
                if (Equals(ItemsSource, value))
                {
                    return;
                }

                _itemsSource = value;
                OnPropertyChanged();
            }
        }

        private FacultyAttendanceInfo _selectedItem;
        public FacultyAttendanceInfo SelectedItem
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

        private DelegateCommand _itemSelectedCommand;
        public DelegateCommand ItemSelectedCommand
        {
            get => _itemSelectedCommand;
            set
            {
                if (Equals(_itemSelectedCommand, value))
                {
                    return;
                }

                _itemSelectedCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// UserName and Code are read from Settings on every access and raise no change
        /// notification; their main use here is building the request URL.
        /// </summary>
        public string UserName { get => Settings.UserName; }
        public string Code { get => Settings.Code; }

        private string _term;
        public string Term
        {
            get => _term;
            set
            {
                if (string.Equals(_term, value, StringComparison.Ordinal))
                {
                    return;
                }
                _term = value;
                OnPropertyChanged();
            }
        }

        private string _termDesc;
        public string TermDesc
        {
            get => _termDesc;
            set
            {
                if (string.Equals(_termDesc, value, StringComparison.Ordinal))
                {
                    return;
                }
                _termDesc = value;
                OnPropertyChanged();
            }
        }

        private string _empName;
        public string EmpName
        {
            get => _empName;
            set
            {
                if (string.Equals(_empName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _empName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set to true only after a load that returns at least one class, and never set back to
        /// false in this class.
        /// </summary>
        private bool _isDisplay;
        public bool IsDisplay
        {
            get => _isDisplay;
            set
            {
                if (_isDisplay == value)
                {
                    return;
                }

                _isDisplay = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _pageAppearingCommand;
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

        #endregion

        #region -- Constructor --
        public EmpTimerClassPageViewModel(INavigationService navigationService, IPageDialogService dialog) 
            : base(navigationService, dialog)
        {
            Title = AppResources.TeachingTimer;

            #region DelegateCommand
            // The async lambda runs as a fire-and-forget action, so the command returns before
            // navigation finishes.
            ItemSelectedCommand = new DelegateCommand(async () =>
            {
                await Submit();
            });

            PageAppearingCommand = new DelegateCommand(async () => 
                { 
                    await OnPageAppearing(); 
            });
            #endregion
        }
        #endregion

        #region -- Private Helpers --
        #region -- Loading --
        /// <summary>
        /// This runs on every appearance, so coming back to the page reloads the list from the
        /// server.
        /// </summary>
        private async Task OnPageAppearing()
        {
            await LoadData();
        }
        private async Task LoadData()
        {
            try
            {
                // A new HttpClient is created for each load and disposed when the block ends.
                using (var client = new HttpClient())
                {
                    // The values are joined with a literal separator: with UserName "u1" and Code
                    // "c1", the URL is the base path followed by "u1$$$$$$c1".
                    Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}", Path.WS_FACULTYTIMER_CLASS1, UserName, Code));

                    // response from server
                    var response = await client.GetAsync(uri);
                    // A non-success status sets no message and leaves any earlier list and header
                    // fields as they were.
                    if (response.IsSuccessStatusCode)
                    {
                        var result = JsonConvert.DeserializeObject<List<FacultyAttendanceInfo>>(await response.Content.ReadAsStringAsync());
                        // If the body is the JSON literal null, result is null and Count throws;
                        // the catch below then shows the retry message.
                        if (result.Count > 0)
                        {
                            ItemsSource = new ObservableCollection<FacultyAttendanceInfo>(result);
                            // Only the first entry supplies the term, description and employee
                            // name for the header.
                            Term = result.First().STRM;
                            TermDesc = result.First().STRM_DESCR;
                            EmpName = result.First().NAME;

                            IsDisplay = true;
                        }
                        else
                        {
                            // An empty list sets only the message, and any previously loaded items
                            // and IsDisplay stay unchanged.
                            Message = AppResources.No_Class;
                        }
                    }


                    
                }
            }
            catch (Exception) { Message = AppResources.TryAgain; }
        }
        #endregion

        #region -- Submit --
        public async Task Submit()
        {
            
            
            // With no selection the command does nothing.
            if(SelectedItem != null)
            {
                // The chosen record travels as JSON in shared Settings storage, so whatever reads
                // ObjectParameter next sees this item.
                Settings.ObjectParameter = JsonConvert.SerializeObject(SelectedItem);
                await NavigationService.NavigateAsync(nameof(EmpTimerSubmitPage));
            }
        }

        public ICommand NavigateCommand
        {
            get
            {
                // The getter builds a new Command each time it is read.
                return new Command(async () =>
                {
                    await NavigationService.NavigateAsync(nameof(EmpTimerHistoryPage));
                });
            }
            
        }
      
        #endregion
        #endregion

       
    }
}
