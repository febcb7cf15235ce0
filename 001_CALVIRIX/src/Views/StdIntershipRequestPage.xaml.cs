/*
 * Fetches campus, term and plan lists from web services when the page opens and binds them to
 * pickers. Choosing a term fetches the HTTT list, choosing an HTTT fetches the company list, and a
 * search bar filters that company list by name. The list fields are shared state: each fetch
 * overwrites its field, and later steps and the search read from them. Saving first validates
 * every picker, then posts a ThucTap object as JSON and leaves the page once the server reports
 * success.
 */
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdIntershipRequestPage : ContentPage
    {
        #region Property
        /// <summary>
        /// Each list stays null until its own service call returns a success status, so code that
        /// reads these fields has to handle null.
        /// </summary>
        List<Campus> Campuses;
        List<string> RequestTerms;
        List<InfoHTTT> RequestHTTTs;
        List<Company_TGT> RequestCompanys;
        /// <summary>
        /// Rebuilt from RequestCompanys on every non-empty search keystroke; it never replaces the
        /// full list.
        /// </summary>
        List<Company_TGT> RequestCompany_Searchs;
        List<string> RequestPlans;
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;
        public string Unit_Prog;
        #endregion

        /// <summary>
        /// LoadData is async void, so the constructor returns before any data arrives, and the
        /// pickers start out empty. The other-company text box stays disabled until the matching
        /// company is chosen.
        /// </summary>
        public StdIntershipRequestPage()
        {
            InitializeComponent();
            txtDNKhac.IsEnabled = false;
            LoadData();
        }

        /// <summary>
        /// Makes three GET calls one after another. Each URL is a base path followed by UserName,
        /// Code and the language, joined by the six-dollar separator: base "P", user "u", code "c"
        /// and language "en" give "Pu$$$$$$c$$$$$$en". A non-success status leaves that list null
        /// and the method carries on, but any exception skips ProcessUI entirely.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                string url;
                Uri uri;
                //Campus           
                HttpClient client = new HttpClient();
                url = string.Format("{0}{1}$$$$$${2}$$$$$${3}", Path.WS_STUDENT_TGT_CAMPUS, UserName, Code, Settings.Lang);
                uri = new Uri(url);
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Campuses = JsonConvert.DeserializeObject<List<Campus>>(content);
                }
                //RequestType                
                HttpClient clientRequestType = new HttpClient();
                url = string.Format("{0}{1}$$$$$${2}$$$$$${3}", Path.WS_TGT_STRM, UserName, Code, Settings.Lang);
                uri = new Uri(url);
                HttpResponseMessage responseRequestType = await clientRequestType.GetAsync(uri);
                if (responseRequestType.IsSuccessStatusCode)
                {
                    string contentRequestType = await responseRequestType.Content.ReadAsStringAsync();
                    RequestTerms = JsonConvert.DeserializeObject<List<string>>(contentRequestType);
                }
                //RequestPlan
                HttpClient clientRequestPlan = new HttpClient();
                url = string.Format("{0}{1}$$$$$${2}$$$$$${3}", Path.WS_TGT_ACADPLAN, UserName, Code, Settings.Lang);
                uri = new Uri(url);
                HttpResponseMessage responseRequestPlan = await clientRequestType.GetAsync(uri);
                if (responseRequestPlan.IsSuccessStatusCode)
                {
                    string contentRequestPlan = await responseRequestPlan.Content.ReadAsStringAsync();
                    RequestPlans = JsonConvert.DeserializeObject<List<string>>(contentRequestPlan);
                }
                // Runs only after all three awaits, so every picker is bound in a single pass.
                ProcessUI();
            }
            catch
            {

            }

        }
        /// <summary>
        /// After binding, it also calls ProcessFormContent, which fetches HTTT options only if a
        /// term is already selected.
        /// </summary>
        private void ProcessUI()
        {
            try
            {
                cboRequestTerm.ItemsSource = RequestTerms;
                cboCampus.ItemsSource = Campuses;
                cboPlan.ItemsSource = RequestPlans;
                ProcessFormContent();
            }
            catch
            {

            }


        }
        /// <summary>
        /// Works like the startup calls, except that the last URL segment is the selected term
        /// string instead of the language. It does nothing when no term is selected. On success it
        /// replaces RequestHTTTs and rebinds the HTTT picker.
        /// </summary>
        async void ProcessFormContent()
        {
            try
            {
                if (cboRequestTerm.SelectedIndex != -1 && cboRequestTerm.SelectedItem != null)
                {
                    string strm = (string)cboRequestTerm.SelectedItem;
                    //HTTT                   
                    HttpClient client = new HttpClient();
                    string url = string.Format("{0}{1}$$$$$${2}$$$$$${3}", Path.WS_TGT_HTTT, UserName, Code, strm);
                    Uri uri = new Uri(url);
                    HttpResponseMessage response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        string content = await response.Content.ReadAsStringAsync();
                        RequestHTTTs = JsonConvert.DeserializeObject<List<InfoHTTT>>(content);
                        cboRequestHTTT.ItemsSource = RequestHTTTs;

                    }
                }

            }
            catch
            {

            }


        }

        private void RequestTerm_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ProcessFormContent();
            }
            catch
            {

            }
        }



        /// <summary>
        /// Empty text brings back the full company list. Otherwise it keeps the companies whose
        /// name contains the text, ignoring case because both sides are lowercased, so "abc"
        /// matches "ABC Corp". If no HTTT has been picked yet, RequestCompanys is null, Where
        /// throws, and the catch leaves the picker as it was.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                cboRequestCompany.ItemsSource = RequestCompanys;
            }
            else
            {
                try
                {
                    RequestCompany_Searchs = RequestCompanys.Where(p => p.COMPANY_NAME.ToLower().Contains(e.NewTextValue.ToLower())).ToList();

                    cboRequestCompany.ItemsSource = RequestCompany_Searchs;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Uses the selected HTTT's HTTT_TYPE as the last URL segment. A successful response
        /// replaces RequestCompanys and rebinds the full list, so any search text typed earlier no
        /// longer filters the picker.
        /// </summary>
        async void ProcessHTTT()
        {
            try
            {
                if (cboRequestHTTT.SelectedIndex != -1 && cboRequestHTTT.SelectedItem != null)
                {
                    InfoHTTT httt = (InfoHTTT)cboRequestHTTT.SelectedItem;

                    //Company                   
                    HttpClient client = new HttpClient();
                    string url = string.Format("{0}{1}$$$$$${2}$$$$$${3}", Path.WS_TGT_COMPANY, UserName, Code, httt.HTTT_TYPE);
                    Uri uri = new Uri(url);
                    HttpResponseMessage response = await client.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        string content = await response.Content.ReadAsStringAsync();
                        RequestCompanys = JsonConvert.DeserializeObject<List<Company_TGT>>(content);
                        cboRequestCompany.ItemsSource = RequestCompanys;
                    }
                }

            }
            catch (Exception)
            {


            }


        }
        private void RequestHTTT_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ProcessHTTT();
            }
            catch (Exception)
            {

            }
        }
        private void btnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Validate returns an empty string only when every check passes, so the same text
                // serves as the on-screen message and as the gate for saving.
                lblMessage.Text = Validate();
                if (lblMessage.Text == "")
                {
                    // The button is disabled before the async save so a second tap cannot post
                    // twice; DoSave enables it again only when the save fails.
                    btnSave.IsEnabled = false;
                    btnSave.BackgroundColor = Color.LightGray;
                    DoSave();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// When the company ItemsSource is replaced, for example by a search, SelectedItem can be
        /// null. Then choice.ID throws, the catch swallows it, and the text box keeps its state.
        /// </summary>
        private void RequestCompany_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Company_TGT choice = (Company_TGT)cboRequestCompany.SelectedItem;
                // Only the company with this exact ID opens the free-text box.
                if (choice.ID == "Z-9999999999")
                {
                    txtDNKhac.IsEnabled = true;
                }
                else
                {
                    txtDNKhac.IsEnabled = false;
                    // Clearing the text means any other company is posted with an empty DESCR254.
                    txtDNKhac.Text = "";
                }

            }
            catch (Exception)
            {


            }

        }
        /// <summary>
        /// Adds one localized line per missing field, in this order: plan, term, HTTT, company (or
        /// the other-company text), campus. AppendLine ends each message with a newline, so several
        /// errors show on separate lines.
        /// </summary>
        string Validate()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                if (cboPlan.SelectedIndex == -1 || cboPlan.SelectedItem == null)
                {
                    sb.AppendLine(AppResources.Request_ErrorPlan);
                }
                if (cboRequestTerm.SelectedIndex == -1 || cboRequestTerm.SelectedItem == null)
                {
                    sb.AppendLine(AppResources.Request_Error_RequestType);
                }
                if (cboRequestHTTT.SelectedIndex == -1 || cboRequestHTTT.SelectedItem == null)
                {
                    sb.AppendLine(AppResources.Request_ErrorType);
                }
                if (cboRequestCompany.SelectedIndex == -1 || cboRequestCompany.SelectedItem == null)
                {
                    sb.AppendLine(AppResources.Request_ErrorCompany);
                }
                else
                {
                    // The free text is trimmed first, so text that is only whitespace counts as
                    // missing. A null Text counts as empty.
                    if (((Company_TGT)cboRequestCompany.SelectedItem).ID == "Z-9999999999" && (txtDNKhac.Text ?? "").Trim() == "")
                    {
                        sb.AppendLine(AppResources.Request_ErrorCompanyOther);
                    }
                }
                if (cboCampus.SelectedIndex == -1 || cboCampus.SelectedItem == null)
                {
                    sb.AppendLine(AppResources.Request_Error_Campus);
                }

            }
            catch
            {

            }

            return sb.ToString();
        }
        /// <summary>
        /// Assumes Validate has just confirmed every selection. If one is null, a cast or ToString
        /// throws, and the catch shows the error and re-enables the button.
        /// </summary>
        async void DoSave()
        {
            try
            {
                // The building code is NVT by default and becomes QT only when the campus code is
                // exactly CS2.
                string bldg = "NVT";
                Campus Choice_Campus = (Campus)cboCampus.SelectedItem;
                if (Choice_Campus.CAMPUS == "CS2")
                {
                    bldg = "QT";
                }
                // ID joins UserName and Code with the same six-dollar separator the GET URLs use.
                // REQ_NBR is always sent as "0000".
                var thuctap = new ThucTap
                {
                    ID = UserName+ "$$$$$$" +Code,
                    REQ_NBR = "0000",
                    ACAD_PLAN = cboPlan.SelectedItem.ToString(),
                    STRM = cboRequestTerm.SelectedItem.ToString(),
                    CALVIRIX_HTTT = ((InfoHTTT)cboRequestHTTT.SelectedItem).HTTT_TYPE,
                    COMPANYID = ((Company_TGT)cboRequestCompany.SelectedItem).ID,
                    DESCR254 = txtDNKhac.Text??"",
                    BLDG_CD = bldg,
                    SCC_ROW_ADD_OPRID=UserName,
                    SCC_ROW_UPD_OPRID = UserName

                };
                string Json = JsonConvert.SerializeObject(thuctap);

                var client = new System.Net.Http.HttpClient();
                // The default Accept header is cleared and set to JSON only, so the server is
                // asked for a JSON response.
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                var content = new StringContent(Json, Encoding.UTF8, "application/json");
                var url = Path.WS_TGT_ADDNEW;
                var response = await client.PostAsync(url, content);
                if (response.IsSuccessStatusCode)
                {
                    string responeResult = await response.Content.ReadAsStringAsync();
                    // A success status alone is not enough: a body that contains this phrase is
                    // handled as a failed save.
                    if (!responeResult.Contains("không thành công"))
                    {
                        lblMessage.Text = AppResources.Request_Add_Success;
                        // The three-second wait keeps the success message on screen before the
                        // page is popped. The button stays disabled during the wait, so the
                        // request cannot be sent again.
                        await Task.Delay(3000);
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        lblMessage.Text = AppResources.Request_Add_Error;
                        // Restores both the enabled state and the normal colour that replaced
                        // LightGray when saving began, so the user can correct the input and
                        // retry.
                        btnSave.IsEnabled = true;
                        btnSave.BackgroundColor = Color.FromHex("#0067B7");
                    }

                }
                else
                {
                    // A non-success HTTP status takes the same recovery path as a rejection in the
                    // body.
                    lblMessage.Text = AppResources.Request_Add_Error;
                    btnSave.IsEnabled = true;
                    btnSave.BackgroundColor = Color.FromHex("#0067B7");
                }
            }
            catch
            {
                // Any exception, including a failed cast or a network error, also restores the
                // button so the page never stays locked.
                lblMessage.Text = AppResources.Request_Add_Error;
                btnSave.IsEnabled = true;
                btnSave.BackgroundColor = Color.FromHex("#0067B7");
            }
        }
    }
}
