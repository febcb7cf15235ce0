/*
 * Requests the student's photocopy records once, when the view model is built. It fills ListItems
 * in the order the server sends them and sets Detail to the sum of their amounts. A failed status
 * leaves both properties unchanged, and exceptions are only logged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Prism.Navigation;
using static CALVIRIX.Helpers.Constant;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// The student's photocopy account: its top-ups and copies, newest first, and the balance they
    /// leave.
    /// </summary>
    public class StdPhotocopyPageViewModel : BaseViewModel
    {
        ObservableCollection<StdPhotocopyModel> listItems;
        string detail;

        public StdPhotocopyPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = AppResources.Request_Add_RequestCopy;
            // Started without awaiting, so the list fills after the page shows.
            LoadData();
        }

        public ObservableCollection<StdPhotocopyModel> ListItems
        {
            get { return listItems; }
            set
            {
                // A change is raised only for a different collection instance; LoadData always
                // assigns a new one, so each load raises.
                if (Equals(listItems, value)) { return; }
                listItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>The summary line: the balance.</summary>
        public string Detail
        {
            get { return detail; }
            set
            {
                if (string.Equals(detail, value, StringComparison.Ordinal)) { return; }
                detail = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This is async void so the constructor can start it; every exception is caught here,
        /// because none could reach a caller.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                var client = new HttpClient();
                // The path is followed by the user name and sign-in code, joined with "$$$$$$".
                var url = new Uri(string.Format("{0}{1}$$$$$${2}", Path.WS_PHOTOCOPY, Settings.UserName, Settings.Code));
                var resp = await client.GetAsync(url);
                if (resp.IsSuccessStatusCode)
                {
                    var items = JsonConvert.DeserializeObject<List<StdPhotocopyModel>>(await resp.Content.ReadAsStringAsync());
                    ListItems = new ObservableCollection<StdPhotocopyModel>(items);
                    // Amounts are summed as sent, so signed entries net out: 50000 and -12000 give
                    // 38000, shown as "38,000" where the current culture groups digits with
                    // commas.
                    Detail = AppResources.Photocopy_Balance + " " + items.Sum(i => i.Amount).ToString("#,##0");
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(ToString(), "LoadData::ex:" + ex.Message);
            }
        }
    }
}
