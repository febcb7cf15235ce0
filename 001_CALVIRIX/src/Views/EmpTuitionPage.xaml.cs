/*
 * Loads a tuition summary for the signed-in user and shows it in the page's labels. The
 * constructor clears the labels, shows a waiting text, then starts LoadInfo. LoadInfo makes two
 * GET requests in sequence, with URLs built from the stored user name, code and language. It
 * deserializes each JSON list and writes fields of its first record into the labels. Any exception
 * is swallowed, so the labels keep whatever text they had.
 */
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
        /// <summary>
        /// Both properties read Settings on every access, so the URLs use the values current when
        /// LoadInfo runs.
        /// </summary>
        private string UserName => Settings.UserName;
        private string Code => Settings.Code;
        public List<TuitionFeeGroupModel> feeGroups = new List<TuitionFeeGroupModel>();

        public EmpTuitionPage()
        {
            InitializeComponent();

            LBLAcadGroup.Text = "";
          
            LBLAcadGroup.Text = "";
            LBLTotal.Text = "";
            LBLPaid.Text = "";
            LBLTotalEnrol.Text = "";
            LBLTotalStudentNotYet.Text = "";
            LBLTotalFeeNotYet.Text = "";

            // The term label shows the waiting text until LoadInfo replaces it. The other labels
            // start empty, so nothing stale shows if loading stops early.
            LBLStrm.Text = AppResources.Waiting;

            // LoadInfo is async void and is not awaited, so the constructor returns at once and
            // the labels are filled after the requests complete.
            LoadInfo();
        }

        public async void LoadInfo()
        {
            try
            {
                HttpClient httpClient = new HttpClient();

                var url = Constant.Path.WS_TUITION_ACADGROUP + UserName + "$$$$$$0000$$$$$$" + Code + "$$$$$$" + Settings.Lang;

                var uri = new Uri(url);
                var response = await httpClient.GetAsync(uri);

                // A non-success status skips this block but still falls through to the second
                // request.
                if(response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    feeGroups = JsonConvert.DeserializeObject<List<TuitionFeeGroupModel>>(content);

                    // Only the first record is shown. An empty list shows the dean message and
                    // returns, so the second request is never made.
                    if (feeGroups.Count > 0)
                    {
                        LBLAcadGroup.Text = (AppResources.Faculty + " " + feeGroups[0].TENKHOA).ToUpper();
                        LBLStrm.Text = "  " + AppResources.Term + ": " + feeGroups[0].HOCKY + "  ";

                        LBLTotal.Text = "- " + AppResources.Tuition_Total + ": " + feeGroups[0].TONGTIEN;

                        LBLPaid.Text = "- " + AppResources.Tuition_Paid + ": " + feeGroups[0].DADONG;
                    }
                    else
                    {
                        LBLStrm.Text = AppResources.Tuition_ForDean;
                        return;
                    }
                }

                // Unlike the first URL, this one has no language segment.
                var noFeeUrl = Constant.Path.WS_TUITION_ACADGROUPNOFEE + UserName + "$$$$$$0000$$$$$$" + Code;
                
                var noFeeUri = new Uri(noFeeUrl);
            
                var noFeeResponse = await httpClient.GetAsync(noFeeUri);

                if (noFeeResponse.IsSuccessStatusCode)
                {
                    var noFeeContent = await noFeeResponse.Content.ReadAsStringAsync();

                    List<TuitionFeeAcadGroupNoFeeModel> noFeeGroups = JsonConvert.DeserializeObject<List<TuitionFeeAcadGroupNoFeeModel>>(noFeeContent);

                    // The list is indexed without a count check. An empty result throws, and the
                    // empty catch leaves these three labels blank.
                    LBLTotalEnrol.Text = "- " + AppResources.Tuition_TotalEnrol + ": " + noFeeGroups[0].TONGSVDK;

                    LBLTotalStudentNotYet.Text = "- " + AppResources.Tuition_TotalStudentNotYet + ": " + noFeeGroups[0].TONGSVNOFEE;

                    LBLTotalFeeNotYet.Text = "- " + AppResources.Tuition_TotalFeeNotYet + ": " + noFeeGroups[0].TONGTIEN;
                }
            }
            catch
            {}
        }
    }
}
