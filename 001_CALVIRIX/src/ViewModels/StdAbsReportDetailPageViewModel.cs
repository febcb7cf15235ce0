/*
 * Shows absence details for one class of the signed-in user. The constructor reads the class from
 * Settings.ObjectParameter as JSON into a ChuyenCan and sets MonHoc and Lop for the header. It
 * then starts LoadDetail, which fetches absence times over HTTP and publishes one
 * StdAbsDetailModel row per time in ListItems. OnNavigatedTo is empty, so navigation parameters
 * are ignored and the data comes only through Settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Collections.Generic;

using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Prism.Navigation;
using Prism.Services;
using Newtonsoft.Json;
using static CALVIRIX.Helpers.Constant;


namespace CALVIRIX.ViewModels
{
    public class StdAbsReportDetailPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Public copy of the navigation service passed to the constructor.
        /// </summary>
        public INavigationService _nav;
        public StdAbsReportDetailPageViewModel(INavigationService navigationService, IPageDialogService dialog) : base(navigationService, dialog)
        {
            _nav = navigationService;
            // With an empty parameter nothing is loaded, and ListItems stays null.
            if (!string.IsNullOrEmpty(Settings.ObjectParameter))
            {
                ChuyenCan o = JsonConvert.DeserializeObject<ChuyenCan>(Settings.ObjectParameter);
                MonHoc = o.DESCR;
                Lop = o.CLASS_SECTION;
                // LoadDetail is not awaited, so the constructor returns before the list exists.
                // ListItems is filled later and raises PropertyChanged then.
                LoadDetail(o, UserName);
            }
        }
        #region ===Private Properties===
        ObservableCollection<StdAbsDetailModel> listData;
        #endregion

        #region ===Public Properties===

        public ObservableCollection<StdAbsDetailModel> ListItems
        {
            get { return listData; }
            set
            {
                if (Equals(listData, value)) { return; }
                listData = value;
                OnPropertyChanged();
            }
        }
        #endregion
        public string UserName
        {
            get { return Settings.UserName; }
        }
        #region --- PropList ---
        #region --- MonHoc ---
        public string MonHoc
        {
            get { return monHoc; }
            set
            {
                if (string.Equals(monHoc, value, StringComparison.Ordinal)) { return; }
                monHoc = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region --- Lop ---
        public string Lop
        {
            get { return lop; }
            set
            {
                if (string.Equals(lop, value, StringComparison.Ordinal)) { return; }
                lop = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #endregion
        #region --- Variables ---
        string monHoc, lop;
        #endregion
        #region -- Overrides --
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
        }
        #endregion

        #region --- Private methods ---
        /// <summary>
        /// The UserName parameter shadows the property of the same name; the constructor passes
        /// that property in.
        /// </summary>
        private async void LoadDetail(ChuyenCan chuyencan, string UserName)
        {
            try
            {
                List<StdAbsDetailModel> lst = new List<StdAbsDetailModel>();
                using var client = new HttpClient();
                // The URL is Path.WS_ABS followed by the user name, STRM and CLASS_NBR, with a
                // fixed separator between each pair.
                var url = new Uri(string.Format("{0}{1}$$$$$${2}$$$$$${3}", Path.WS_ABS, UserName, chuyencan.STRM, chuyencan.CLASS_NBR));

                List<string> times = new List<string>();
                using var resp = await client.GetAsync(url);
                // A non-success status is not reported. The list simply stays empty.
                if (resp.IsSuccessStatusCode)
                {
                    // The body must be a JSON array of strings; each string becomes one row's
                    // Time. A "null" body makes times null and throws on Count.
                    times = JsonConvert.DeserializeObject<List<string>>(await (resp.Content.ReadAsStringAsync()));
                    if (times.Count > 0)
                    {
                        for (int i = 0; i < times.Count; i++)
                        {
                            lst.Add(new StdAbsDetailModel()
                            {
                                Time = times[i].ToString()
                            });
                        }
                    }
                }
                // Set on every path that does not throw, so a failed status gives an empty
                // collection rather than null.
                ListItems = new ObservableCollection<StdAbsDetailModel>(lst);
            }
            catch
            {
                // Any exception, from the request or from parsing, shows the Fail alert and leaves
                // ListItems unchanged.
                await Alert(AppResources.Fail);
            }
        }
        #endregion
    }
}
