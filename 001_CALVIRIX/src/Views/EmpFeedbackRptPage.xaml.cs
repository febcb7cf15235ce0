/*
 * Shows the stored user's feedback history: the constructor starts a GET to the feedback web
 * service for the saved user name and code, and binds the returned JSON list to the list view.
 */
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class EmpFeedbackRptPage : ContentPage
    {
        /// <summary>
        /// Both properties read Settings on every access, so the request uses whatever values are
        /// stored when the load runs.
        /// </summary>
        private string UserName { get { return Settings.UserName; } }

        private string Code { get { return Settings.Code; } }
        public EmpFeedbackRptPage()
        {
            InitializeComponent();
            LoadFeedback();
        }

        /// <summary>
        /// async void so the constructor can start the load; a non-success status leaves the list
        /// empty with no message, and any exception shows a try-again alert.
        /// </summary>
        private async void LoadFeedback()
        {
            try
            {
                using var client = new HttpClient();                 
                // The user name and code are appended to the service path around a fixed literal
                // separator, without escaping.
                var _url = new Uri(string.Format("{0}{1}$$$$$${2}", Path.WS_FEEDBACK, UserName, Code));               
                List<FeedbackModel> feedbacks = new List<FeedbackModel>();
                using var _response = await client.GetAsync(_url);
                if (_response.IsSuccessStatusCode)
                {
                    var content = await _response.Content.ReadAsStringAsync();
                    // A JSON null body yields a null list, so ItemsSource becomes null, while a
                    // body that isn't a list throws into the catch.
                    feedbacks = JsonConvert.DeserializeObject<List<FeedbackModel>>(content);
                    LstViewHistory.ItemsSource = feedbacks;
                }
            }
            catch
            {
                await DisplayAlert(AppResources.Notification, AppResources.TryAgain, AppResources.Cancel);
            }
        }
    }
}
