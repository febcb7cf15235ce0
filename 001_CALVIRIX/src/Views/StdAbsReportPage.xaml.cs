/*
 * Loads picker options from a web service using the user name and code held in Settings, then
 * fetches attendance rows for the chosen option into a list view when Load is pressed. Tapping a
 * row with a positive NOABS count passes it, as JSON, to a detail page. The option fetch runs from
 * the page's PropertyChanged event but only while the picker is still empty. Changing the
 * selection clears the list, so rows never sit under a different option.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class StdAbsReportPage : ContentPage
    {
        /// <summary>
        /// Read from Settings on every access, so each request uses the current values.
        /// </summary>
        public string UserName { get { return Settings.UserName; } }
        public string Code { get { return Settings.Code; } }
        static List<Attendance> attendanceList = new List<Attendance>();


        /// <summary>
        /// Fires on every page property change; if a fetch fails or returns nothing, the next
        /// change tries again.
        /// </summary>
        private async void BindData(object s, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (pSTRM.Items.Count > 0)
                    return;

                var clientSTRM = new System.Net.Http.HttpClient();
                var uriSTRM = new Uri(Constant.Path.WS_STRM + UserName + "$$$$$$" + Code);
                var itemsSTRM = new List<string>();
                var responseSTRM = await clientSTRM.GetAsync(uriSTRM);
                if (responseSTRM.IsSuccessStatusCode)
                {
                    var content = await responseSTRM.Content.ReadAsStringAsync();
                    itemsSTRM = JsonConvert.DeserializeObject<List<string>>(content);
                    pSTRM.ItemsSource = itemsSTRM;
                }
                // Also reached on a non-success response, leaving Load disabled while the picker
                // is empty.
                btnLoad.IsEnabled = pSTRM.Items.Count > 0;
            }
            catch
            {
                lstviewAttendance.ItemsSource = null;
            }
        }

        public StdAbsReportPage()
        {
            InitializeComponent();
            PropertyChanged += BindData;
        }

        private void PSTRM_SelectedIndexChanged(object sender, EventArgs e)
        {
            lstviewAttendance.ItemsSource = null;
        }

        private async void BtnLoad_Clicked(object sender, EventArgs e)
        {
            try
            {
                var client = new System.Net.Http.HttpClient();
                if (pSTRM.SelectedIndex < 0)
                    return;
                // Encoding keeps spaces or slashes in the option from breaking the URI path.
                var selectedSTRM = System.Net.WebUtility.UrlEncode(pSTRM.SelectedItem.ToString());
                var uriAttendance = new Uri(Constant.Path.WS_ATTENDANCE + UserName + "$$$$$$" + selectedSTRM + "$$$$$$" + Code);
                var attendanceItems = new List<ChuyenCan>();
                var response = await client.GetAsync(uriAttendance);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    attendanceItems = JsonConvert.DeserializeObject<List<ChuyenCan>>(content);
                    lstviewAttendance.ItemsSource = attendanceItems;
                }
            }
            catch
            {
                // ignored
            }
        }

        private async void LstviewAttendance_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var item = (ChuyenCan)((ListView)sender).SelectedItem;
                // NOABS is text: a non-numeric value throws and is swallowed below, and zero or
                // less means no navigation.
                if (int.Parse(item.NOABS) > 0)
                {
                    var vm = BindingContext as StdAbsReportPageViewModel;
                    // The detail page reads the row from this setting, so it must be written
                    // before navigating.
                    Settings.ObjectParameter = JsonConvert.SerializeObject(item);
                    await vm._nav.NavigateAsync("StdAbsReportDetailPage");
                }
            }
            catch
            {
                // ignored
            }
        }
    }
}
