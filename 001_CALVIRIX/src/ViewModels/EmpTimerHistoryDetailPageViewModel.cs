/*
 * Shows one class's teaching-timer history for the signed-in employee. The page is reached with a
 * FacultyTermInfo under the key "model". OnNavigatedTo copies its faculty name, class number,
 * section, term and subject into bindable properties, then starts LoadData without waiting for it.
 * LoadData builds a URL from the stored user name and code plus the Term and CLASS_NBR just set,
 * so those must be assigned before the call. It then fetches a JSON list, shortens each attendance
 * date and replaces ItemsSource. Two commands show fixed explanatory alerts for the teaching-hour
 * and adjustment-hour figures.
 */
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using CALVIRIX.Services;
using Newtonsoft.Json;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    public class EmpTimerHistoryDetailPageViewModel : BaseViewModel
    {
        #region -- Public properties -- 
        /// <summary>
        /// Set to true in the constructor and not changed anywhere else in this class.
        /// </summary>
        private bool _isVisibleHeader;
        public bool IsVisibleHeader
        {
            get => _isVisibleHeader;
            set
            {
                if (_isVisibleHeader == value)
                {
                    return;
                }

                _isVisibleHeader = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read from Settings on every access, with no change notification; used as the first two
        /// URL segments.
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

        private string _subjectName;
        public string SubjectName
        {
            get => _subjectName;
            set
            {
                if (string.Equals(_subjectName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _subjectName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Filled from the navigation model and sent to the server as the last URL segment.
        /// </summary>
        private string _class_nbr;
        public string CLASS_NBR
        {
            get => _class_nbr;
            set
            {
                if (string.Equals(_class_nbr, value, StringComparison.Ordinal))
                {
                    return;
                }
                _class_nbr = value;
                OnPropertyChanged();
            }
        }

        private string _class_section;
        public string CLASS_SECTION
        {
            get => _class_section;
            set
            {
                if (string.Equals(_class_section, value, StringComparison.Ordinal))
                {
                    return;
                }
                _class_section = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the navigation payload; it stays null when no usable "model" parameter arrives.
        /// </summary>
        private FacultyTermInfo _info;
        public FacultyTermInfo Info
        {
            get => _info;
            set
            {
                if (Equals(_info, value))
                {
                    return;
                }

                _info = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<FacultyAttendanceHistory> _itemsSource;
        public ObservableCollection<FacultyAttendanceHistory> ItemsSource
        {
            get => _itemsSource;
            set
            {
                // Reference equality: only reassigning the same collection instance is skipped.
                if (Equals(ItemsSource, value))
                {
                    return;
                }

                _itemsSource = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region -- Constructor --
        public EmpTimerHistoryDetailPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            Title = AppResources.TeachingTimerHistory;
            IsVisibleHeader = true;
        }
        #endregion

        #region -- Overrides -- 
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                Info = parameters.GetValue<FacultyTermInfo>("model");
                // When Info is null the display fields keep their earlier values (null on a first
                // visit), yet LoadData still runs; string.Format turns null into empty text, so
                // the URL then has empty segments.
                if (Info != null)
                {
                    EmpName = Info.CALVIRIX_FACULTY_NAME;
                    CLASS_NBR = Info.CLASS_NBR;
                    CLASS_SECTION = Info.CLASS_SECTION;
                    Term = Info.STRM;
                    TermDesc = Info.STRM_DESCR;
                    SubjectName = Info.CALVIRIX_SUBJECT_NAME;
                }
                // LoadData is started but not awaited, so this method returns before data arrives;
                // LoadData catches its own errors, so the catch here covers only reading the
                // parameter and copying fields.
                LoadData().GetAwaiter();
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message.
                LogDb.Instance.Error("EmpTimerHistoryDetailPageViewModel", "OnNavigatedTo::" + ex.Message);
            }
            
        }

        private async Task LoadData()
        {

            try
            {
                using (var client = new HttpClient())
                {
                    // With UserName "u1", Code "c1", Term "2210" and CLASS_NBR "305", the URL is
                    // the base path followed by "u1$$$$$$c1$$$$$$2210$$$$$$305".
                    Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}$$$$$${3}$$$$$${4}", Path.WS_FACULTYTIMER_HISTORY, UserName, Code, Term, CLASS_NBR));

                    // response from server
                    var response = await client.GetAsync(uri);
                    // A non-success status sets no message and keeps any earlier list.
                    if (response.IsSuccessStatusCode)
                    {
                        var result = JsonConvert.DeserializeObject<List<FacultyAttendanceHistory>>(await response.Content.ReadAsStringAsync());
                        if(result.Count > 0)
                        {

                            // Dates are rewritten before the items go into the bound collection,
                            // so the view only ever sees the shortened form.
                            foreach (FacultyAttendanceHistory item in result)
                            {
                                // Every "/20" becomes "/", so for example "15/06/2023" is shown as
                                // "15/06/23"; a null date throws here, and the catch below logs
                                // it, so no items are shown.
                                item.CLASS_ATTEND_DT = item.CLASS_ATTEND_DT.Replace("/20", "/");
                            }

                            ItemsSource = new ObservableCollection<FacultyAttendanceHistory>(result);
                        }
                        else
                        {
                            // An empty result sets the no-data message and leaves the previous
                            // ItemsSource in place.
                            Message = AppResources.NoData;
                        }
                        
                    }
                }
            }
            catch (Exception ex) 
            { 
                // This also catches a null list from a JSON body of null; the failure is logged
                // and not shown to the user.
                LogDb.Instance.Error("EmpTimerHistoryPageViewModel", "LoadData::" + ex.Message);
            }
        }
        #endregion

        #region -- Switch tab --

        public ICommand ShowTeachingCommand
        {
            get
            {
                // A new Command is built on each read; the alert body is the heading text followed
                // by its description.
                return new Command(async () =>
                {
                    await Dialog.DisplayAlertAsync("", AppResources.Hour_Teaching + ": " + AppResources.Hour_Teaching_Desc, "Close");
                });
            }
        }

        public ICommand ShowAdjustCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await Dialog.DisplayAlertAsync("", AppResources.Hour_Adjust + ": " + AppResources.Hour_Adjust_Desc, "Close");
                });
            }
        }
        #endregion
    }
}
