/*
 * Loads the signed-in user's timekeeping records and turns them into one row per day for display.
 * The constructor starts LoadData without awaiting it; LoadData requests the history for
 * Settings.UserName and Settings.Code, sets Message to the no-data text when the list is empty,
 * and otherwise passes it to ProcessContent. ProcessContent groups records by DateString, orders
 * the days, picks a check-in and check-out time for each, and publishes the rows through
 * TimeKeepingHistoryItems and the IsVisibleHeader flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Prism.Navigation;

using CALVIRIX.Helpers;
using CALVIRIX.Models;

namespace CALVIRIX.ViewModels
{
    public class EmpTimeKeepingHistoryPageViewModel : BaseViewModel
    {
        public ObservableCollection<TimeKeepingHistoryItem> TimeKeepingHistoryItems
        {
            get { return _timeKeepingHistoryItems; }
            set
            {
                if (object.Equals(TimeKeepingHistoryItems, value))
                    return;

                _timeKeepingHistoryItems = value;
                OnPropertyChanged();
            }
        }
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;

        public bool IsVisibleHeader
        {
            get { return _isVisibleHeader; }
            set
            {
                if (_isVisibleHeader == value)
                    return;

                _isVisibleHeader = value;
                OnPropertyChanged();
            }
        }
        #region Constructor
        public EmpTimeKeepingHistoryPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            Title = AppResources.TimeKeeping_History;
            LoadData().GetAwaiter();
        }

        async Task LoadData()
        {
            try
            {
                HttpClient client = new HttpClient();

                // Unlike the schedule pages, this request joins user name and code with
                // "$$CALVIRIX$$".
                var _WSURI = new Uri($"{Constant.Path.WS_CHAMCONG_HISTORY}{UserName}$$CALVIRIX$${Code}");

                HttpResponseMessage response = await client.GetAsync(_WSURI);

                // A failed status sets nothing, so neither the rows nor Message change.
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    List<TimeKeepingHistoryModel> listHistory = JsonConvert.DeserializeObject<List<TimeKeepingHistoryModel>>(result);

                    if (listHistory.Count > 0)
                    {
                        ProcessContent(listHistory);
                    }
                    else
                    {
                        Message = AppResources.NoData;
                    }
                }
            }
            catch { }
        }

        private void ProcessContent(List<TimeKeepingHistoryModel> listHistory)
        {
            Dictionary<string, List<TimeKeepingHistoryModel>> dicHistory = new Dictionary<string, List<TimeKeepingHistoryModel>>();

            foreach (var item in listHistory)
            {
                // The grouping key is the DateString text itself, so two records share a row only
                // when their date strings match exactly.
                if (!dicHistory.ContainsKey(item.DateString))
                {
                    dicHistory.Add(item.DateString, new List<TimeKeepingHistoryModel>());
                }

                dicHistory[item.DateString].Add(item);
            }

            // Any exception while building rows, such as a null TypeInOut, leaves
            // TimeKeepingHistoryItems and IsVisibleHeader unchanged.
            try
            {
                var listTeacherHistory = new List<TimeKeepingHistoryItem>();
                // Days are ordered by descending string comparison, so newest-first order holds
                // only when the DateString format sorts like a date, such as year-month-day text.
                foreach (var key in dicHistory.Keys.OrderByDescending(k => k))
                {
                    var listItems = dicHistory[key];
                    // CheckIn is the DateTimeString of the first record whose TypeInOut contains a
                    // capital "I", CheckOut the first containing "O"; a day with only a check-in
                    // gets a null CheckOut, while records "I" then "O" on one day fill both.
                    listTeacherHistory.Add(new TimeKeepingHistoryItem
                    {
                        Date = listItems[0].DateString,
                        CheckIn = listItems.Where(p => p.TypeInOut.Contains("I")).Select(p => p.DateTimeString).FirstOrDefault(),
                        CheckOut = listItems.Where(p => p.TypeInOut.Contains("O")).Select(p => p.DateTimeString).FirstOrDefault()
                    });
                }
                // The header shows only for fewer than 9 rows: 8 days gives true, 9 gives false.
                IsVisibleHeader = listTeacherHistory.Count < 9;
                TimeKeepingHistoryItems = new ObservableCollection<TimeKeepingHistoryItem>(listTeacherHistory);
            }
            catch
            {

            }
        }

        #endregion

        private ObservableCollection<TimeKeepingHistoryItem> _timeKeepingHistoryItems;
        private bool _isVisibleHeader;
    }
}
