/*
 * Loads a faculty member's teaching-timer records from a web service and turns them into two
 * linked pickers: terms, then the classes within the chosen term. LoadData fetches the list,
 * stores the raw JSON in Settings.ObjectParameter, builds one term entry per STRM, selects a term
 * and then calls ClassDisplayCommand. ClassDisplayCommand reads the stored JSON back, not an
 * in-memory list, so it only yields classes after a load has stored something. Choosing a class
 * runs SubjectCommand, which opens the detail page with that class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// Exposes the term and class lists for binding, with commands for changing term and opening a
    /// class.
    /// </summary>
    public class EmpTimerHistoryPageViewModel : BaseViewModel
    {
        private ObservableCollection<FacultyAttendanceHistory> _itemsSource;
        private ObservableCollection<FacultyTermInfo> _termList;
        private FacultyTermInfo _currentTerm;
        private DelegateCommand _showClassCommand;
        private ObservableCollection<FacultyTermInfo> _subjectList;
        private FacultyTermInfo _currentSubject;
        private DelegateCommand _subjectSelectedCommand;

        public ObservableCollection<FacultyAttendanceHistory> ItemsSource
        {
            get => _itemsSource;
            set
            {
                // Returns early when the value is equal, so no change notification is raised and
                // bound views are not refreshed again.
                if (Equals(ItemsSource, value))
                {
                    return;
                }

                _itemsSource = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<FacultyTermInfo> TermList
        {
            get => _termList;
            set
            {
                if (Equals(TermList, value))
                {
                    return;
                }

                _termList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting the term does not reload SubjectList by itself; ShowClassCommand (or
        /// TermSelectedCommand) has to run afterwards.
        /// </summary>
        public FacultyTermInfo CurrentTerm
        {
            get => _currentTerm;
            set
            {
                if (Equals(_currentTerm, value))
                {
                    return;
                }

                _currentTerm = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand ShowClassCommand
        {
            get => _showClassCommand;
            private set
            {
                if (Equals(_showClassCommand, value))
                {
                    return;
                }

                _showClassCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Picking a term shows its classes, as the Show button does.
        /// </summary>
        public DelegateCommand TermSelectedCommand => ShowClassCommand;

        public ObservableCollection<FacultyTermInfo> SubjectList
        {
            get => _subjectList;
            set
            {
                if (Equals(SubjectList, value))
                {
                    return;
                }

                _subjectList = value;
                OnPropertyChanged();
            }
        }

        public FacultyTermInfo CurrentSubject
        {
            get => _currentSubject;
            set
            {
                if (Equals(_currentSubject, value))
                {
                    return;
                }

                _currentSubject = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand SubjectSelectedCommand
        {
            get => _subjectSelectedCommand;
            private set
            {
                if (Equals(_subjectSelectedCommand, value))
                {
                    return;
                }

                _subjectSelectedCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read from Settings on every access; LoadData uses this and Code to build its request
        /// URL.
        /// </summary>
        public string UserName => Settings.UserName;

        public string Code => Settings.Code;

        public EmpTimerHistoryPageViewModel(INavigationService navigationService, IPageDialogService dialog)
            : base(navigationService, dialog)
        {
            Title = AppResources.TeachingTimerHistory;
            ShowClassCommand = new DelegateCommand(() => { ClassDisplayCommand(); });
            SubjectSelectedCommand = new DelegateCommand(async () => await SubjectCommand());
            // The load is started but not awaited, so the constructor returns first and the lists
            // arrive later through property change notifications.
            LoadData().GetAwaiter();
        }

        private void ClassDisplayCommand()
        {
            try
            {
                // When nothing has been stored yet, SubjectList and CurrentSubject keep their
                // previous values.
                if (!string.IsNullOrEmpty(Settings.ObjectParameter))
                {
                    var termlist = JsonConvert.DeserializeObject<List<FacultyTermInfo>>(Settings.ObjectParameter);
                    // Keeps only rows of the current term, then the first row of each CLASS_NBR in
                    // source order; e.g. rows (T1,10), (T1,10), (T1,11), (T2,10) with term T1 give
                    // two classes, 10 and 11.
                    var qry = termlist.Where(p => p.STRM != null && p.STRM == CurrentTerm.STRM).GroupBy(p => p.CLASS_NBR).Select(grp => grp.FirstOrDefault());
                    SubjectList = new ObservableCollection<FacultyTermInfo>(qry);
                    // Defaults to the first class, or null when the term has none.
                    CurrentSubject = SubjectList.FirstOrDefault();

                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message.
                LogDb.Instance.Error("EmpTimerHistoryPageViewModel", "ClassDisplayCommand::" + ex.Message);
            }
        }

        private async Task SubjectCommand()
        {
            // The detail page receives the selected class under the key "model"; this may be null
            // if no class is selected.
            var navigate = new NavigationParameters
            {
                { "model", CurrentSubject }
            };
            await NavigationService.NavigateAsync("EmpTimerHistoryDetailPage", navigate);
        }

        private async Task LoadData()
        {
            try
            {
                using var client = new HttpClient();
                // Joins the service path, the user name and the code into a single URL, with a
                // fixed literal between the name and the code.
                var url = new Uri(string.Format("{0}{1}$$$$$${2}", Path.WS_FACULTYTIMER_TERM, UserName, Code));
                using var response = await client.GetAsync(url);
                // On a non-success status nothing changes and Message is not set.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var model = JsonConvert.DeserializeObject<List<FacultyTermInfo>>(content);
                    if (model.Count > 0)
                    {
                        // Stored so that ClassDisplayCommand can later rebuild the class list from
                        // Settings.
                        Settings.ObjectParameter = JsonConvert.SerializeObject(model);

                        // One entry per distinct STRM, namely its first row, in the order each
                        // term first appears.
                        var qry = model.Where(p => p.STRM != null).GroupBy(p => p.STRM).Select(grp => grp.FirstOrDefault());
                        TermList = new ObservableCollection<FacultyTermInfo>(qry);
                        // Selects the term whose first row appears latest; e.g. terms first seen
                        // in order T1, T2, T3 select T3.
                        CurrentTerm = TermList.LastOrDefault();
                        ClassDisplayCommand();
                    }
                    else
                    {
                        Message = AppResources.NoData;
                    }
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error("EmpTimerHistoryPageViewModel", "LoadData::" + ex.Message);
            }
        }

    }

    /// <summary>
    /// Holds a term code together with its description text.
    /// </summary>
    internal class Term
    {
        public string STRM { get; set; }

        public string STRM_DESCR { get; set; }
    }
}
