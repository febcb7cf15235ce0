using System;
using System.Collections.Generic;
using System.Net.Http;
using CALVIRIX.Models;
using CALVIRIX.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class EmpTuitionPage : ContentPage
    {
        private string UserName => Settings.UserName;
        private string Code => Settings.Code;
        public List<TuitionFeeGroupModel> lstAttends = new List<TuitionFeeGroupModel>();

        public EmpTuitionPage()
        {
            InitializeComponent();

            // Clears the XAML placeholder captions so nothing shows until data arrives.
            LBLAcadGroup.Text = "";
          
            LBLAcadGroup.Text = "";
            LBLTotal.Text = "";
            LBLPaid.Text = "";
            LBLTotalEnrol.Text = "";
            LBLTotalStudentNotYet.Text = "";
            LBLTotalFeeNotYet.Text = "";

            LBLStrm.Text = AppResources.Waiting;

            LoadInfo();
        }

        /// <summary>
        /// async void so the constructor can start it; any exception is swallowed, leaving the
        /// "waiting" text on screen.
        /// </summary>
        public async void LoadInfo()
        {
            try
            {
                HttpClient httpClient = new HttpClient();

                // The service takes one path segment with fields joined by "$$$$$$" separators;
                // field order (user, fixed "0000", code, language) must match what the endpoint
                // splits on.
                var url = Constant.Path.WS_TUITION_ACADGROUP + UserName + "$$$$$$0000$$$$$$" + Code + "$$$$$$" + Settings.Lang;

                var uri = new Uri(url);
                var response = await httpClient.GetAsync(uri);

                if(response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    lstAttends = JsonConvert.DeserializeObject<List<TuitionFeeGroupModel>>(content);

                    if (lstAttends.Count > 0)
                    {
                        LBLAcadGroup.Text = (AppResources.Faculty + " " + lstAttends[0].TENKHOA).ToUpper();
                        LBLStrm.Text = "  " + AppResources.Term + ": " + lstAttends[0].HOCKY + "  ";

                        LBLTotal.Text = "- " + AppResources.Tuition_Total + ": " + lstAttends[0].TONGTIEN;

                        LBLPaid.Text = "- " + AppResources.Tuition_Paid + ": " + lstAttends[0].DADONG;
                    }
                    else
                    {
                        // An empty list means the user has no faculty data, so the dean-only
                        // notice replaces the term and the second request is skipped.
                        LBLStrm.Text = AppResources.Tuition_ForDean;
                        return;
                    }
                }

                // Runs even when the first request fails with a non-success status, so enrolment
                // counts can appear without fees.
                var url2 = Constant.Path.WS_TUITION_ACADGROUPNOFEE + UserName + "$$$$$$0000$$$$$$" + Code;
                
                var uri2 = new Uri(url2);
            
                var response2 = await httpClient.GetAsync(uri2);

                if (response2.IsSuccessStatusCode)
                {
                    var content2 = await response2.Content.ReadAsStringAsync();

                    List<TuitionFeeAcadGroupNoFeeModel> lstAttends1 = JsonConvert.DeserializeObject<List<TuitionFeeAcadGroupNoFeeModel>>(content2);

                    // Only the first row is read; an empty array throws here and the catch leaves
                    // the labels blank.
                    LBLTotalEnrol.Text = "- " + AppResources.Tuition_TotalEnrol + ": " + lstAttends1[0].TONGSVDK;

                    LBLTotalStudentNotYet.Text = "- " + AppResources.Tuition_TotalStudentNotYet + ": " + lstAttends1[0].TONGSVNOFEE;

                    LBLTotalFeeNotYet.Text = "- " + AppResources.Tuition_TotalFeeNotYet + ": " + lstAttends1[0].TONGTIEN;
                }
            }
            catch
            {}
        }
    }
}
