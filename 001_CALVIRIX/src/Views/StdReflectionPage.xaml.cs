/*
 * Lists reflection tickets fetched from a web service, ten per page, and lets the user filter them
 * by category, status button, search text, date or student, open a ticket's discussion or
 * pictures, and rate an answered ticket. Each filter handler picks an option code and calls
 * LoadReflectionData. That method resets the other filter controls through ControlGUIWhenLoadData,
 * requests the list, stores it in ListInfoReflection and hands it to ProcessUI. ProcessUI renders
 * one slice through MakeStep and BuildContent, and the page buttons later re-slice the stored list
 * without a new request. ReflectionList maps each request number on screen to its rating switches,
 * and answer_Clicked uses it to keep at most one switch on and to save through DoSave.
 * TransferDiscussion is set to "YES" before navigating away, so coming back keeps the current
 * list, while Settings carries the chosen ticket to the other pages and to DoSave.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.ViewModels;
using CALVIRIX.Models;

namespace CALVIRIX.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdReflectionPage : ContentPage
    {
        #region Biến khai báo
        /// <summary>
        /// UserName, Code and Role read Settings on every access, so they follow any change made
        /// elsewhere. Role is compared with "\"EMP\"" and "\"STD\"", quote characters included, so
        /// a match needs the stored value to carry them.
        /// </summary>
        public string UserName { get { return Settings.UserName; } }
        public string Code { get { return Settings.Code;  } }
        public string Role { get { return Settings.Role; } } 

        private string _oprid;
        /// <summary>
        /// Starts as the user name, set in the constructor. It is compared with a ticket's OPRID to
        /// decide who may rate, and it is sent as OPRID with a rating. The setter ignores an
        /// ordinally equal value, so no change notice is raised then.
        /// </summary>
        public string Oprid { get { return _oprid; } set
            {
                if (string.Equals(_oprid, value, StringComparison.Ordinal))
                    return;

                _oprid = value;
                OnPropertyChanged("Oprid");
            } 
        }

        /// <summary>
        /// Guard for answer_Clicked: the handler acts only while this is empty, and it holds a
        /// request number while sibling switches are being turned off. It starts from
        /// Settings.CURRENT_PROCESSING_SWITCH.
        /// </summary>
        private string currentProcessing = Settings.CURRENT_PROCESSING_SWITCH;
        /// <summary>
        /// The code part of the selected category item, the text before its first '-'; for the
        /// first item this is "ALL".
        /// </summary>
        public String SelectCategoryReflection;
        /// <summary>
        /// Score text of the switch just turned on, "0" to "2" for the three scores BuildContent
        /// creates. answer_Clicked hands it to DoSave.
        /// </summary>
        public string ScoreValue = string.Empty;
        /// <summary>
        /// DoSave reads this as the request number to rate. answer_Clicked and the two detail
        /// buttons write Settings.REQ_NBR before it is read.
        /// </summary>
        public string REQ_NBR { get { return Settings.REQ_NBR; } }
        /// <summary>
        /// Every ticket returned by the last load. A successful load replaces it rather than
        /// appending, and the page buttons render slices of it with no further request.
        /// </summary>
        public List<InfoReflection> ListInfoReflection = new List<InfoReflection>();
        /// <summary>
        /// Maps a request number, the part of a switch StyleId before '#', to the rating switches
        /// rendered for that item. It is cleared before every reload or page change so lookups only
        /// see the switches currently on screen.
        /// </summary>
        private Dictionary<string, View[]> ReflectionList;
        /// <summary>
        /// Categories from the server as "code-label" items, with the "ALL-" entry inserted first.
        /// The picker handler splits them on '-'.
        /// </summary>
        public List<String> ListReflectionCategory;
        /// <summary>
        /// Set to "YES" before this page opens another one. The next OnAppearing turns it back to
        /// "NO" and skips the reload, so the list, filters and page stay as the user left them. It
        /// starts from Settings.TRANSFER_DISCUSSION.
        /// </summary>
        public string TransferDiscussion = Settings.TRANSFER_DISCUSSION;
        /// <summary>
        /// Hex colour of page buttons that are not selected; the selected pair turns orange.
        /// </summary>
        public string GeneralBackgroundButtonColor = "#668cff";
        /// <summary>
        /// Year-month-day text with no zero padding, sent as the date parts of options "6" and "7".
        /// </summary>
        public string SearchBeginDate;
        public string SearchEndDate;
        /// <summary>
        /// The number of reflections waiting for the user's answer. Never set: LoadReflectionAnswerQuantity
        /// keeps the count in a local.
        /// </summary>
        public int ReflectionAnswerQuantity;
        #endregion
        /// <summary>
        /// Builds the controls, seeds Oprid from the user name and hides buttons by role. The "EMP"
        /// role loses btnNavigateReflection and btnMyReflection, and the "STD" role loses the
        /// student filter and the expired-tickets button. The two status buttons take the same
        /// colours that MakeStep gives unanswered and overdue items.
        /// </summary>
        public StdReflectionPage()
        {
            InitializeComponent();
            this.Oprid = this.UserName;
            // Created here, before any load, because every filter handler clears it before
            // rendering.
            ReflectionList = new Dictionary<string, View[]>();
            btnChuaXuLyPhanAnh.BackgroundColor = Color.FromHex("#C77355");
            btnViewExpireReflection.BackgroundColor = Color.FromHex("#b32400");
            if (this.Role == "\"EMP\"")
            {
                btnNavigateReflection.IsVisible = false;
                btnMyReflection.IsVisible = false;
            }    
            if (this.Role == "\"STD\"")
            {
                StackChkViewStudentReflection.IsVisible = false;
                btnViewExpireReflection.IsVisible = false;
            }    
        }
        /// <summary>
        /// The answer count is rechecked on every appearance, but only for the "EMP" role.
        /// Categories, and with them the "ALL" list, load only when not returning from a page
        /// opened here.
        /// </summary>
        protected override void OnAppearing()
        {
            if (this.Role == "\"EMP\"")
                LoadReflectionAnswerQuantity();

            // The flag is consumed here, so a later appearance without navigation reloads
            // normally.
            if (this.TransferDiscussion=="YES")
            {
                this.TransferDiscussion = "NO";
            }    
            else
            {
                LoadReflectionCategory();
            }
        }
        /// <summary>
        /// Asks the server how many reflections wait for an answer, and shows btnAnswerReflection
        /// only when the count is above zero and the role is "EMP". The URL joins the user name and
        /// Code with the same run of dollar signs that the other requests use. A failed request, an
        /// error status or a value that is not a number leaves the button as it was, since every
        /// exception is swallowed.
        /// </summary>
        private async void LoadReflectionAnswerQuantity()
        {
            try
            {
                HttpClient p_objHttpClient = new HttpClient();
                var p_objUri = new Uri($"{Path.WS_STUDENT_REFLECTION_ANSWER_QUANTITY}{this.UserName}$$$$$${Code}");
                HttpResponseMessage p_objResponse = await p_objHttpClient.GetAsync(p_objUri);
                if (p_objResponse.IsSuccessStatusCode)
                {
                    string p_strData = await p_objResponse.Content.ReadAsStringAsync();
                    // A body of "\"3\"" gives 3 and shows the button for "EMP". A JSON null gives
                    // a null string, which Convert.ToInt32 turns into 0, hiding the button.
                    int p_intTotalReflectionAnswer= Convert.ToInt32(JsonConvert.DeserializeObject<string>(p_strData));
                    if (p_intTotalReflectionAnswer > 0)
                    {
                        if (this.Role=="\"EMP\"")
                            btnAnswerReflection.IsVisible = true;
                        else
                            btnAnswerReflection.IsVisible = false;
                    }
                    else
                    {
                        btnAnswerReflection.IsVisible = false;
                    }
                }
            }
            catch(Exception)
            {
                
            }    
        }
        /// <summary>
        /// Fills the category filter from the server, with "ALL" first, and selects "ALL", which
        /// loads every ticket.
        /// </summary>
        private async void LoadReflectionCategory()
        {
            try
            {
                HttpClient p_objHttpClient = new HttpClient();
                var p_objUri = new Uri($"{Path.WS_STUDENT_REFLECTION_CATEGORY}{this.UserName}$$$$$${Code}");
                HttpResponseMessage p_objResponse = await p_objHttpClient.GetAsync(p_objUri);
                if (p_objResponse.IsSuccessStatusCode)
                {
                    // On an error status the picker keeps its earlier items. A null list would
                    // throw at the Insert below, and the catch swallows it.
                    ListReflectionCategory = JsonConvert.DeserializeObject<List<string>>(await p_objResponse.Content.ReadAsStringAsync());
                    // The inserted item begins "ALL-", so the picker handler's split yields "ALL"
                    // whatever the localised label says.
                    ListReflectionCategory.Insert(0, "ALL-" + AppResources.ShowAll);
                    PCategoryReflection.Items.Clear();
                    foreach (var p_strCategory in ListReflectionCategory)
                        PCategoryReflection.Items.Add(p_strCategory);
                    // Setting index 0 raises SelectedIndexChanged, which runs the option "1" load.
                    // This is how data first appears on the page.
                    PCategoryReflection.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Index -1, which ControlGUIWhenLoadData sets when another filter runs, is ignored, so
        /// resetting the picker never starts a load. Otherwise the code before the first '-'
        /// chooses the load: "ALL" runs option "1", and any other code runs option "4" with that
        /// code. For example, the item "abc-def" sends "abc". Options "1" and "4" leave the picker
        /// alone in ControlGUIWhenLoadData, so the chosen category stays shown.
        /// </summary>
        private void PCategoryReflection_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            try
            {
                if (picker.SelectedIndex != -1)
                {
                    var ActiveCategory = picker.Items[picker.SelectedIndex].ToString().Split('-');
                    this.SelectCategoryReflection = ActiveCategory[0];
                    if(this.SelectCategoryReflection!="ALL")
                    {
                        // The switch map is emptied because the new load renders a fresh set of
                        // items and switches.
                        ReflectionList.Clear();
                        LoadReflectionData("4", this.SelectCategoryReflection);
                    }    
                    else
                    {
                        this.ReflectionList.Clear();
                        LoadReflectionData("1");
                    }    
                }    
            }
            catch(Exception)
            {
                
            }    
        }
        /// <summary>
        /// Paints the top and footer buttons of pages one to eight in the default colour.
        /// LoadReflectionData calls it before highlighting page one.
        /// </summary>
        private void ResetButtonBackgroundColor()
        {
            btnP1.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnFooterP1.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnP2.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnFooterP2.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnP3.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnFooterP3.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnP4.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnFooterP4.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnP5.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnFooterP5.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnP6.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnFooterP6.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnP7.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnFooterP7.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnP8.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            btnFooterP8.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
        }
        /// <summary>
        /// Each page number has a top button and a footer button. Naming either one turns both
        /// orange and every other pair to the default colour. A name with no pair, such as
        /// "btnP10", leaves all nine pairs in the default colour.
        /// </summary>
        private void ActiveButtonWhenClick(string ButtonName)
        {
            if(ButtonName=="btnP1" || ButtonName=="btnFooterP1")
            {
                btnP1.BackgroundColor = Color.Orange;
                btnFooterP1.BackgroundColor = Color.Orange;
            }    
            else
            {
                btnP1.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
                btnFooterP1.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            }    

            if (ButtonName == "btnP2" || ButtonName == "btnFooterP2")
            {
                btnP2.BackgroundColor = Color.Orange;
                btnFooterP2.BackgroundColor = Color.Orange;
            }
            else
            {
                btnP2.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
                btnFooterP2.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            }

            if (ButtonName == "btnP3" || ButtonName == "btnFooterP3")
            {
                btnP3.BackgroundColor = Color.Orange;
                btnFooterP3.BackgroundColor = Color.Orange;
            }
            else
            {
                btnP3.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
                btnFooterP3.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            }

            if (ButtonName == "btnP4" || ButtonName == "btnFooterP4")
            {
                btnP4.BackgroundColor = Color.Orange;
                btnFooterP4.BackgroundColor = Color.Orange;
            }
            else
            {
                btnP4.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
                btnFooterP4.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            }

            if (ButtonName == "btnP5" || ButtonName == "btnFooterP5")
            {
                btnP5.BackgroundColor = Color.Orange;
                btnFooterP5.BackgroundColor = Color.Orange;
            }
            else
            {
                btnP5.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
                btnFooterP5.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            }

            if (ButtonName == "btnP6" || ButtonName == "btnFooterP6")
            {
                btnP6.BackgroundColor = Color.Orange;
                btnFooterP6.BackgroundColor = Color.Orange;
            }
            else
            {
                btnP6.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
                btnFooterP6.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            }

            if (ButtonName == "btnP7" || ButtonName == "btnFooterP7")
            {
                btnP7.BackgroundColor = Color.Orange;
                btnFooterP7.BackgroundColor = Color.Orange;
            }
            else
            {
                btnP7.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
                btnFooterP7.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            }

            if (ButtonName == "btnP8" || ButtonName == "btnFooterP8")
            {
                btnP8.BackgroundColor = Color.Orange;
                btnFooterP8.BackgroundColor = Color.Orange;
            }
            else
            {
                btnP8.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
                btnFooterP8.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            }

            if (ButtonName == "btnP9" || ButtonName == "btnFooterP9")
            {
                btnP9.BackgroundColor = Color.Orange;
                btnFooterP9.BackgroundColor = Color.Orange;
            }
            else
            {
                btnP9.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
                btnFooterP9.BackgroundColor = Color.FromHex(this.GeneralBackgroundButtonColor);
            }
        }
        /// <summary>
        /// Page button k, top and footer, is shown only when the list holds more than 10·(k−1)
        /// items, matching the ten-per-page slices of ProcessUI. For example, 25 items show pages 1
        /// to 3 and hide pages 4 to 9. The header and footer labels are shown for one item or more
        /// and left as they are otherwise.
        /// </summary>
        private void EnableDisableButtonPageLoadDataComplete()
        {
            if (this.ListInfoReflection.Count >=1)
            {
                lblHeaderPage.IsVisible = true;
                lblFooterPage.IsVisible = true;

                btnP1.IsVisible = true;
                btnFooterP1.IsVisible = true;
            }
            else
            {
                btnP1.IsVisible = false;
                btnFooterP1.IsVisible = false;
            }    

            if (this.ListInfoReflection.Count > 10)
            {
                btnP2.IsVisible = true;
                btnFooterP2.IsVisible = true;
            }
            else
            {
                btnP2.IsVisible = false;
                btnFooterP2.IsVisible = false;
            }    

            if (this.ListInfoReflection.Count>20)
            {
                btnP3.IsVisible = true;
                btnFooterP3.IsVisible = true;
            }
            else
            {
                btnP3.IsVisible = false;
                btnFooterP3.IsVisible = false;
            }    

            if(this.ListInfoReflection.Count>30)
            {
                btnP4.IsVisible = true;
                btnFooterP4.IsVisible = true;
            }
            else
            {
                btnP4.IsVisible = false;
                btnFooterP4.IsVisible = false;
            }    

            if (this.ListInfoReflection.Count > 40)
            {
                btnP5.IsVisible = true;
                btnFooterP5.IsVisible = true;
            }
            else
            {
                btnP5.IsVisible = false;
                btnFooterP5.IsVisible = false;
            }

            if (this.ListInfoReflection.Count>50)
            {
                btnP6.IsVisible = true;
                btnFooterP6.IsVisible = true;
            }
            else
            {
                btnP6.IsVisible = false;
                btnFooterP6.IsVisible = false;
            }    

            if (this.ListInfoReflection.Count >60)
            {
                btnP7.IsVisible = true;
                btnFooterP7.IsVisible = true;
            }
            else
            {
                btnP7.IsVisible = false;
                btnFooterP7.IsVisible = false;
            }    

            if (this.ListInfoReflection.Count > 70)
            {
                btnP8.IsVisible = true;
                btnFooterP8.IsVisible = true;
            }
            else
            {
                btnP8.IsVisible = false;
                btnFooterP8.IsVisible = false;
            }    

            if(this.ListInfoReflection.Count > 80)
            {
                btnP9.IsVisible = true;
                btnFooterP9.IsVisible = true;
            }
            else
            {
                btnP9.IsVisible = false;
                btnFooterP9.IsVisible = false;
            }    
        }
       
        /// <summary>
        /// Its only caller, ProcessUI, reaches it when the list it was given is null or empty. With
        /// the field empty too, the hiding branch runs and hides both labels and all nine pairs.
        /// The other branch shows all nine pairs whatever the count.
        /// </summary>
        private void VisibleButtonPageWhenLoadPage()
        {
            if(this.ListInfoReflection.Count>0)
            {
                lblHeaderPage.IsVisible = true;

                btnP1.IsVisible = true;
                btnP2.IsVisible = true;
                btnP3.IsVisible = true;
                btnP4.IsVisible = true;
                btnP5.IsVisible = true;
                btnP6.IsVisible = true;
                btnP7.IsVisible = true;
                btnP8.IsVisible = true;
                btnP9.IsVisible = true;
                lblFooterPage.IsVisible = true;

                btnFooterP1.IsVisible = true;
                btnFooterP2.IsVisible = true;
                btnFooterP3.IsVisible = true;
                btnFooterP4.IsVisible = true;
                btnFooterP5.IsVisible = true;
                btnFooterP6.IsVisible = true;
                btnFooterP7.IsVisible = true;
                btnFooterP8.IsVisible = true;
                btnFooterP9.IsVisible = true;
            }
            else
            {
                lblHeaderPage.IsVisible = false;
                btnP1.IsVisible = false;
                btnP2.IsVisible = false;
                btnP3.IsVisible = false;
                btnP4.IsVisible = false;
                btnP5.IsVisible = false;
                btnP6.IsVisible = false;
                btnP7.IsVisible = false;
                btnP8.IsVisible = false;
                btnP9.IsVisible = false;
                lblFooterPage.IsVisible = false;

                btnFooterP1.IsVisible = false;
                btnFooterP2.IsVisible = false;
                btnFooterP3.IsVisible = false;
                btnFooterP4.IsVisible = false;
                btnFooterP5.IsVisible = false;
                btnFooterP6.IsVisible = false;
                btnFooterP7.IsVisible = false;
                btnFooterP8.IsVisible = false;
                btnFooterP9.IsVisible = false;
            }    
        }    

        /// <summary>
        /// Before a load, resets every filter control that does not belong to the chosen option, so
        /// only one filter looks active. Option "5" keeps the search text, "1" and "4" keep the
        /// picker, "6" and "7" keep the date panel and its checkbox, and "8" and "9" keep the
        /// student panel. Options "0", "2", "3" and "10" reset everything, and an unknown option
        /// changes nothing. Unchecking a checkbox here raises its handler, which only hides its
        /// panel, and setting the picker to -1 raises a handler that ignores -1.
        /// </summary>
        private void ControlGUIWhenLoadData(string LoadDataOption)
        {
            switch(LoadDataOption)
            {
                case "0":
                    SearchBarReflection.Text ="";
                    PCategoryReflection.SelectedIndex = -1;
                    StackReflectionTime.IsVisible = false;
                    chkViewTimeReflection.IsChecked = false;
                    StackReflectionByStudent.IsVisible = false;
                    chkViewStudentReflection.IsChecked = false;
                    break;
                case "1":
                    SearchBarReflection.Text = "";
                    StackReflectionTime.IsVisible = false;
                    chkViewTimeReflection.IsChecked = false;
                    StackReflectionByStudent.IsVisible = false;
                    chkViewStudentReflection.IsChecked = false;
                    break;
                case "2":
                    SearchBarReflection.Text = "";
                    PCategoryReflection.SelectedIndex = -1;
                    StackReflectionTime.IsVisible = false;
                    chkViewTimeReflection.IsChecked = false;
                    StackReflectionByStudent.IsVisible = false;
                    chkViewStudentReflection.IsChecked = false;
                    break;
                case "3":
                    SearchBarReflection.Text = "";
                    PCategoryReflection.SelectedIndex = -1;
                    StackReflectionTime.IsVisible = false;
                    chkViewTimeReflection.IsChecked = false;
                    StackReflectionByStudent.IsVisible = false;
                    chkViewStudentReflection.IsChecked = false;
                    break;
                case "4":
                    SearchBarReflection.Text = "";
                    StackReflectionTime.IsVisible = false;
                    chkViewTimeReflection.IsChecked = false;
                    StackReflectionByStudent.IsVisible = false;
                    chkViewStudentReflection.IsChecked = false;
                    break;
                case "5":
                    PCategoryReflection.SelectedIndex = -1;
                    StackReflectionTime.IsVisible = false;
                    chkViewTimeReflection.IsChecked = false;
                    StackReflectionByStudent.IsVisible = false;
                    chkViewStudentReflection.IsChecked = false;
                    break;
                case "6":
                    SearchBarReflection.Text = "";
                    PCategoryReflection.SelectedIndex = -1;
                    StackReflectionByStudent.IsVisible = false;
                    chkViewStudentReflection.IsChecked = false;
                    break;
                case "7":
                    SearchBarReflection.Text = "";
                    PCategoryReflection.SelectedIndex = -1;
                    StackReflectionByStudent.IsVisible = false;
                    chkViewStudentReflection.IsChecked = false;
                    break;
                case "8":
                    SearchBarReflection.Text = "";
                    PCategoryReflection.SelectedIndex = -1;
                    StackReflectionTime.IsVisible = false;
                    chkViewTimeReflection.IsChecked = false;
                    break;
                case "9":
                    SearchBarReflection.Text = "";
                    PCategoryReflection.SelectedIndex = -1;
                    StackReflectionTime.IsVisible = false;
                    chkViewTimeReflection.IsChecked = false;
                    break;
                case "10":
                    SearchBarReflection.Text = "";
                    PCategoryReflection.SelectedIndex = -1;
                    StackReflectionTime.IsVisible = false;
                    chkViewTimeReflection.IsChecked = false;
                    StackReflectionByStudent.IsVisible = false;
                    chkViewStudentReflection.IsChecked = false;
                    break;
                default:
                    break;
            }    
        }    

        /// <summary>
        /// Loads one filtered list and renders it at DisplayPage. LoadDataOption is the code sent
        /// to the server. The callers use "0", "2", "3" and "10" from single buttons, "1" and "4"
        /// from the category picker, "5" from the search bar, "6" and "7" from the date filter, and
        /// "8" and "9" from the student entries. Callers clear ReflectionList first, because
        /// rendering registers fresh switches.
        /// </summary>
        private async void LoadReflectionData(string LoadDataOption, string SearchValue="", string DisplayPage="P1", string TuNgay= "", string DenNgay="")
        {
            ControlGUIWhenLoadData(LoadDataOption);
            lblDisplayMessage.IsVisible = true;
            lblDisplayMessage.Text = AppResources.Reflection_Loading;
            // With the flag set no request is made: the flag resets and the list already held is
            // rendered again at page one.
            if (TransferDiscussion=="YES")
            {
                TransferDiscussion = "NO";
                ProcessUI(ListInfoReflection, "P1");
            }    
            else
            {
                // Cleared before the request, so the page shows no rows, and the message to try
                // again, if the call fails or returns an error status.
                ListInfoReflection.Clear();
                // Each URL joins the service path, user name, Code and option with the dollar-sign
                // separator. Options "4", "5", "8" and "9" append SearchValue, "6" appends TuNgay,
                // and "7" appends TuNgay then DenNgay. An option outside "0" to "10" leaves the
                // Uri null, so GetAsync throws and the catch shows the try-again message.
                Uri p_objUriGet=null;
                try
                {    
                    using HttpClient p_objHttpClient = new HttpClient();
                    switch(LoadDataOption)
                    {
                        case "0":
                            p_objUriGet = new Uri($"{Path.WS_STUDENT_REFLECTION}{UserName}$$$$$${Code}$$$$$${LoadDataOption}");
                            break;
                        case "1":
                            p_objUriGet = new Uri($"{Path.WS_STUDENT_REFLECTION}{UserName}$$$$$${Code}$$$$$${LoadDataOption}");
                            break;
                        case "2":
                            p_objUriGet = new Uri($"{Path.WS_STUDENT_REFLECTION}{UserName}$$$$$${Code}$$$$$${LoadDataOption}");
                            break;
                        case "3":
                            p_objUriGet = new Uri($"{Path.WS_STUDENT_REFLECTION}{UserName}$$$$$${Code}$$$$$${LoadDataOption}");
                            break;
                        case "4":
                            p_objUriGet = new Uri($"{Path.WS_STUDENT_REFLECTION}{UserName}$$$$$${Code}$$$$$${LoadDataOption}$$$$$${SearchValue}");
                            break;
                        case "5":
                            p_objUriGet = new Uri($"{Path.WS_STUDENT_REFLECTION}{UserName}$$$$$${Code}$$$$$${LoadDataOption}$$$$$${SearchValue}");
                            break;  
                        case "6":
                            p_objUriGet=new Uri($"{Path.WS_STUDENT_REFLECTION}{UserName}$$$$$${Code}$$$$$${LoadDataOption}$$$$$${TuNgay}");
                            break;    
                        case "7":
                            p_objUriGet = new Uri($"{Path.WS_STUDENT_REFLECTION}{UserName}$$$$$${Code}$$$$$${LoadDataOption}$$$$$${TuNgay}$$$$$${DenNgay}");
                            break;
                        case "8":
                            p_objUriGet = new Uri($"{Path.WS_STUDENT_REFLECTION}{UserName}$$$$$${Code}$$$$$${LoadDataOption}$$$$$${SearchValue}");
                            break;
                        case "9":
                            p_objUriGet = new Uri($"{Path.WS_STUDENT_REFLECTION}{UserName}$$$$$${Code}$$$$$${LoadDataOption}$$$$$${SearchValue}");
                            break;
                        case "10":
                            p_objUriGet = new Uri($"{Path.WS_STUDENT_REFLECTION}{UserName}$$$$$${Code}$$$$$${LoadDataOption}");
                            break;
                            
                    }    

                    // The client and the response are disposed when the try block ends.
                    using var response = await p_objHttpClient.GetAsync(p_objUriGet);
                    if (response.IsSuccessStatusCode)
                    {
                        string json = await response.Content.ReadAsStringAsync();
                        ListInfoReflection = JsonConvert.DeserializeObject<List<InfoReflection>>(json);
                        // Page one is highlighted only when data came back; an empty list leaves
                        // every pair in the default colour.
                        ResetButtonBackgroundColor();
                        if (ListInfoReflection.Count > 0)
                        {
                            ActiveButtonWhenClick("btnP1");
                        }    
                        // ProcessUI hides the loading message once items or the no-data panel are
                        // shown.
                        ProcessUI(ListInfoReflection,DisplayPage);
                        
                    }
                    else
                    {
                        // The list was cleared before the request, so this shows the no-data
                        // panel. ProcessUI hides lblDisplayMessage, which is why the try-again
                        // text is set after the call and not before.
                        ProcessUI(ListInfoReflection, DisplayPage);
                        lblDisplayMessage.IsVisible = true;
                        lblDisplayMessage.Text = AppResources.TryAgain;
                    }
                }
                catch
                {
                    ProcessUI(ListInfoReflection, DisplayPage);
                    lblDisplayMessage.IsVisible = true;
                    lblDisplayMessage.Text = AppResources.TryAgain;
                }
            }
        }
        /// <summary>
        /// Replaces the accordion with the slice of the given list for DisplayPage. "Pn" covers
        /// indexes 10(n−1) to 10n−1 for n from 1 to 10, and the loop stops early at the end of the
        /// list. For example, 25 items on "P3" render indexes 20 to 24. A null or empty list shows
        /// panelNoData, and any exception is swallowed.
        /// </summary>
        private void ProcessUI(List<InfoReflection> ListInfoReflection, string DisplayPage="P1")
        {
            try
            {
                AccordionReflection.Children.Clear();
                if (ListInfoReflection != null && ListInfoReflection.Count > 0)
                {
                    panelNoData.IsVisible = false;
                    // An unrecognised page name leaves both bounds at 0, so no item is rendered.
                    int i = 0; int j = 0;
                    if (DisplayPage=="P1")
                    {
                        i = 0;
                        j = 10;
                    }    

                    if (DisplayPage == "P2")
                    {
                        i = 10;
                        j = 20;
                    }

                    if (DisplayPage == "P3")
                    {
                        i = 20;
                        j = 30;
                    }
                    if (DisplayPage == "P4")
                    {
                        i = 30;
                        j = 40;
                    }

                    if (DisplayPage == "P5")
                    {
                        i = 40;
                        j = 50;
                    }
                    if (DisplayPage == "P6")
                    {
                        i = 50;
                        j = 60;
                    }

                    if (DisplayPage == "P7")
                    {
                        i = 60;
                        j = 70;
                    }
                    if (DisplayPage == "P8")
                    {
                        i = 70;
                        j = 80;
                    }

                    if (DisplayPage == "P9")
                    {
                        i = 80;
                        j = 90;
                    }
                    if (DisplayPage == "P10")
                    {
                        i = 90;
                        j = 100;
                    }    

                    while (i < j && i < ListInfoReflection.Count)
                    {
                        AccordionReflection.Children.Add(MakeStep(ListInfoReflection[i]));
                        i++;
                    }

                    lblDisplayMessage.IsVisible = false;
                    // Page buttons are recomputed from the field, which matches the rendered list
                    // for every caller in this class.
                    EnableDisableButtonPageLoadDataComplete();
                }
                else
                {
                    panelNoData.IsVisible = true;
                    lblDisplayMessage.IsVisible = false;
                    VisibleButtonPageWhenLoadPage();
                }
            }
            catch
            {
                
            }    
        }
        /// <summary>
        /// Builds one collapsible item whose colour follows the status strings. "Đã trả lời" and
        /// any unmatched status keep #0067B7. For "Chưa trả lời", no expiry status gives #C77355,
        /// "Đang xử lý" gives #87ceeb, "Trễ hạn" gives #b32400 for "EMP" and #C77355 for others,
        /// "Chưa trả lời" gives #C77355, and any other expiry value keeps the default.
        /// </summary>
        private Xamarin.CustomControls.AccordionItemView MakeStep(InfoReflection ItemInfoReflection)
        {
            Color BackGroundDefault = Color.FromHex("#0067B7");
            if (ItemInfoReflection.REFLECTION_STATUS == "Đã trả lời")
            {
                BackGroundDefault = Color.FromHex("#0067B7");
            }

            if (ItemInfoReflection.REFLECTION_STATUS == "Chưa trả lời")
            {
                if (ItemInfoReflection.REFLECTION_STATUS_EXPIRE == null)
                {
                    BackGroundDefault = Color.FromHex("#C77355");
                }
                else
                {
                    if (ItemInfoReflection.REFLECTION_STATUS_EXPIRE == "Đang xử lý")
                    {
                        BackGroundDefault = Color.FromHex("#87ceeb");
                    }

                    if (ItemInfoReflection.REFLECTION_STATUS_EXPIRE == "Trễ hạn")
                    {
                        if (this.Role == "\"EMP\"")
                            BackGroundDefault = Color.FromHex("#b32400");
                        else
                            BackGroundDefault = Color.FromHex("#C77355");
                    }
                    if (ItemInfoReflection.REFLECTION_STATUS_EXPIRE == "Chưa trả lời")
                    {
                        BackGroundDefault = Color.FromHex("#C77355");
                    }
                }    
            }

            // StyleId carries the request number, and the orange colours mark the open item.
            var accordionReflection = new Xamarin.CustomControls.AccordionItemView
            {
                ActiveTextColor = Color.White,
                TextColor = Color.White,
                Border = 1,
                ButtonBackgroundColor = BackGroundDefault,
                ButtonActiveBackgroundColor = Color.Orange,
                RightImage = "arrowRight",
                TextPosition = TextPosition.Right,
                RotateImages = true,
                Margin = new Thickness(0.5, 0),
                Padding = new Thickness(0, 0),
                FontSize = 13,
                StyleId = ItemInfoReflection.REQ_NUMBER,
                BorderColor = Color.Orange,
                ActiveBorderColor = Color.Red,
            };

            // If building the content throws, the item is still returned with whatever was set
            // before the failure, but without its content.
            try
            {
                accordionReflection.Text = ItemInfoReflection.REFLECTION_TITLE + " - " + ItemInfoReflection.REFLECTION_DATE;
                // Khai báo và add giá trị vào Stc
                var _stcRef = new StackLayout()
                {
                    Padding = new Thickness(2, 0, 0.5, 0.5),
                    BackgroundColor = Color.White,
                    Margin = new Thickness(0, 15, 0, 0),
                };

                // add content vào
                _stcRef.Children.Add(BuildContent(ItemInfoReflection));

                // chèn StackLayout vào ItemContent
                accordionReflection.ItemContent = _stcRef;
            }
            catch
            {
                
            }    
            return accordionReflection;
        }

        /// <summary>
        /// An item's content: its category, student, content, status and answer. The author of an
        /// answered ticket gets one rating switch a score, each after its label; both have the
        /// StyleId "REQ_NUMBER#score" and the switches are kept in ReflectionList in score order.
        /// Then the buttons to the discussion and to the pictures.
        /// </summary>
        private View BuildContent(InfoReflection ItemInfoReflection)
        {
            var content = TicketContent(ItemInfoReflection);
            void AddLine(string caption, string value) => content.Children.Add(Line(caption, value));
            // The expiry status is appended after " - " only when present, as in "Chưa trả lời -
            // Trễ hạn".
            AddLine(AppResources.Status, ItemInfoReflection.REFLECTION_STATUS +
                (ItemInfoReflection.REFLECTION_STATUS_EXPIRE == null ? "" : " - " + ItemInfoReflection.REFLECTION_STATUS_EXPIRE));
            if (ItemInfoReflection.REFLECTION_STATUS == "Đã trả lời")
            {
                AddLine(AppResources.Reflection_Answer, ItemInfoReflection.REFLECTION_ANSWER);
                // Rating is offered only when the ticket's OPRID equals Oprid, ignoring case.
                // Other users see the answer without switches.
                if (string.Equals(ItemInfoReflection.OPRID, this.Oprid, StringComparison.OrdinalIgnoreCase))
                {
                    content.Children.Add(new Label() { Text = AppResources.Reflection_Rating, FontAttributes = FontAttributes.Bold });
                    // The index into this array is the score sent to the server, so reordering
                    // these captions changes the saved values.
                    var scores = new[] { AppResources.Reflection_Score0, AppResources.Reflection_Score1, AppResources.Reflection_Score2 };
                    var switches = new View[scores.Length];
                    for (int score = 0; score < scores.Length; score++)
                    {
                        string styleId = ItemInfoReflection.REQ_NUMBER + "#" + score;
                        var label = new Label() { Text = scores[score], StyleId = styleId, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
                        var tap = new TapGestureRecognizer();
                        tap.Tapped += Label_Tapped;
                        label.GestureRecognizers.Add(tap);
                        // IsToggled is set from the stored rating before Toggled is subscribed, so
                        // building the page never triggers a save. A stored 1 starts the second
                        // switch on, and a value matching no index starts all three off.
                        var toggle = new Switch() { StyleId = styleId, IsToggled = ItemInfoReflection.CALVIRIX_HAILONG == score };
                        toggle.Toggled += answer_Clicked;
                        switches[score] = toggle;
                        content.Children.Add(new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { label, toggle } });
                    }
                    // The indexer overwrites, so if one request number appears twice on a page,
                    // only the later item's switches are kept for lookups.
                    ReflectionList[ItemInfoReflection.REQ_NUMBER] = switches;
                }
            }

            // Both detail buttons get the same key, and both click handlers split it back as
            // request number, title and date, in that order.
            string key = ItemInfoReflection.REQ_NUMBER + "$$$CALVIRIX$$$" + ItemInfoReflection.REFLECTION_TITLE + "$$$CALVIRIX$$$" + ItemInfoReflection.REFLECTION_DATE;
            var btnComment = new Button() { Text = AppResources.Reflection_Discussion, StyleId = key, FontSize = 13 };
            btnComment.Clicked += ObjButtonViewComment_Clicked;
            var btnMedia = new Button() { Text = AppResources.Reflection_ViewInfoPicture, StyleId = key, FontSize = 13 };
            btnMedia.Clicked += ObjButtonViewMedia_Clicked;
            content.Children.Add(new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { btnComment, btnMedia } });
            return content;
        }

        /// <summary>An item's content as the answer page shows it too: its category, student and content.</summary>
        internal static StackLayout TicketContent(InfoReflection ItemInfoReflection) => new StackLayout()
        {
            Spacing = 4,
            Children =
            {
                Line(AppResources.Reflection_Category, ItemInfoReflection.REFLECTION_CATEGORY),
                Line(AppResources.Reflection_Student, ItemInfoReflection.OPRID + " - " + ItemInfoReflection.NAME),
                Line(AppResources.Reflection_Content, ItemInfoReflection.REFLECTION_CONTENT)
            }
        };

        /// <summary>
        /// One 13-point label reading "caption: value"; a null value leaves nothing after the
        /// colon.
        /// </summary>
        private static Label Line(string caption, string value) => new Label() { Text = caption + ": " + value, FontSize = 13 };

        #region Xử lý tập tin đa phương tiện
        private async void ObjButtonViewMedia_Clicked(object sender, EventArgs e)
        {
            // The button StyleId packs request number, title and date, joined by "$$$CALVIRIX$$$".
            // The target page reads them from Settings, so these values must be written before
            // navigating.
            String[] keyParts = ((Button)sender).StyleId.Split("$$$CALVIRIX$$$");
            Settings.REQ_NBR = keyParts[0];
            Settings.REFLECTION_TITLE = keyParts[1];
            Settings.REFLECTION_DATE = keyParts[2];
            // The flag makes the next OnAppearing skip the reload, so coming back shows the same
            // list and page.
            TransferDiscussion = "YES";
            await (BindingContext as StdReflectionPageViewModel)._nav.NavigateAsync("StdViewMediaReflectionPage");
        }
        #endregion

        #region Xử lý ghi chú
        /// <summary>
        /// Opens the discussion page for the item, with the same Settings handoff and
        /// TransferDiscussion flag as the media button.
        /// </summary>
        private async void ObjButtonViewComment_Clicked(object sender, EventArgs e)
        {
            String[] keyParts = ((Button)sender).StyleId.Split("$$$CALVIRIX$$$");
            Settings.REQ_NBR = keyParts[0];
            Settings.REFLECTION_TITLE = keyParts[1];
            Settings.REFLECTION_DATE = keyParts[2];
            TransferDiscussion = "YES";
            await (BindingContext as StdReflectionPageViewModel)._nav.NavigateAsync("StdSendCommentReflectionPage");
        }
        #endregion

        #region Gửi phản anh xét hài lòng
        /// <summary>
        /// The StyleId of each rating switch is "REQ_NUMBER#index", and the index is the rating
        /// value. Turning one switch on switches off its siblings, so at most one rating per item
        /// stays on. That ordering makes it work like a radio group.
        /// </summary>
        private async void answer_Clicked(object sender, ToggledEventArgs e)
        {
            try
            {
                // Re-entry guard: turning siblings off below raises this handler for each of them,
                // and while currentProcessing holds a request number those calls return at once.
                if (this.currentProcessing != string.Empty)
                {
                    return;
                }  

                // A StyleId of "X#2" gives request number "X" and score text "2".
                var scoreText = ((View)sender).StyleId.Split('#')[1];
                var reqNumber = ((View)sender).StyleId.Split('#')[0];
                var id = int.Parse(scoreText);
                this.currentProcessing = reqNumber;
                // The switches must have been registered by BuildContent; a missing key throws,
                // and the catch abandons the whole handler.
                var allAnswer = ReflectionList[reqNumber];
                foreach (var it in allAnswer)
                {
                    if (it.StyleId != ((View)sender).StyleId)
                    {
                        var item = (Switch)it;
                        if (item.IsToggled) item.IsToggled = false;
                    }
                }

                // Cleared before the save so the next toggle can act; by now every sibling is off.
                this.currentProcessing = string.Empty;

                foreach (var it in allAnswer)
                {
                    if (it.StyleId == ((View)sender).StyleId)
                    {
                        var item = (Switch)it;
                        // Only turning a switch on saves. Turning the lit switch off saves nothing
                        // and leaves the item with no switch on.
                        if (item.IsToggled == true)
                        {
                            string styleId = ((View)sender).StyleId;
                            ScoreValue = styleId.Split('#')[1];
                            // DoSave reads the score from ScoreValue and the request number from
                            // Settings through REQ_NBR, so both must be set before the call.
                            Settings.REQ_NBR = styleId.Split('#')[0];

                            // Every switch of the item is disabled during the request, so no
                            // second rating can start mid-save. They are re-enabled afterwards,
                            // whether or not the save worked, because DoSave catches its own
                            // errors.
                            foreach (var m in allAnswer)
                            {
                                var n = (Switch)m;
                                n.IsEnabled = false;
                            }
                            await DoSave();

                            foreach (var m in allAnswer)
                            {
                                var n = (Switch)m;
                                n.IsEnabled = true;
                            }
                        }
                    }
                }
            }
            catch
            {
                
            }   
        }
        #endregion

        #region Đặt câu hỏi mới
        /// <summary>
        /// Opens the page for a new reflection. The flag keeps this list on return, so a ticket
        /// just sent appears only after another load.
        /// </summary>
        private async void OnSubmitReflectionAsync(object sender, EventArgs args)
        {
            TransferDiscussion = "YES";
            await (BindingContext as StdReflectionPageViewModel)._nav.NavigateAsync("StdSendReflectionPage");
        }
        #endregion

        #region Phản ánh của tôi
        /// <summary>
        /// Option "0" also resets every filter control before loading.
        /// </summary>
        private void btnMyReflection_Clicked(object sender, EventArgs e)
        {
            this.ReflectionList.Clear();
            LoadReflectionData("0");
        }    
        #endregion

        #region Đã xử lý
        /// <summary>
        /// Option "2", with every filter control reset.
        /// </summary>
        private void btnDaXuLyPhanAnh_Clicked(object sender, EventArgs e)
        {
            this.ReflectionList.Clear();
            LoadReflectionData("2");
        }
        #endregion

        #region Chưa xử lý
        /// <summary>
        /// Option "3", with every filter control reset.
        /// </summary>
        private void btnChuaXuLyPhanAnh_Clicked(object sender, EventArgs e)
        {
            this.ReflectionList.Clear();
            LoadReflectionData("3");
        }    
        #endregion

        #region Tìm kiếm phản ánh
        /// <summary>
        /// Searches with option "5" using the bar's text untrimmed. The other filters are reset,
        /// but the search text stays.
        /// </summary>
        private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            this.ReflectionList.Clear();
            LoadReflectionData("5",SearchBarReflection.Text);
        }
        #endregion
        /// <summary>
        /// Posts the rating as JSON with REQ_NBR, OPRID and the score converted to a 16-bit
        /// integer, so ScoreValue "2" sends 2, then reports the outcome in an alert. The client
        /// asks for JSON responses only. A ScoreValue that is not a number throws inside the try
        /// and shows the failure alert.
        /// </summary>
        private async Task DoSave()
        {
            try
            {
                var p = new PhanAnhHaiLong()
                {
                    REQ_NBR = this.REQ_NBR,
                    OPRID = this.Oprid,
                    CALVIRIX_HAILONG = Convert.ToInt16(this.ScoreValue)
                };
                var content = JsonConvert.SerializeObject(p);

                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                HttpContent httpContent = new StringContent(content, Encoding.UTF8, "application/json");

                var requestUri = Path.WS_STUDENT_REFLECTION_EVALUATION_SUBMIT;

                var result = await client.PostAsync(requestUri, httpContent);

                // Success is judged by the word "Success" in the response body. An error status
                // code shows the failure alert.
                if (result.IsSuccessStatusCode)
                {
                    if ((await result.Content.ReadAsStringAsync()).Contains("Success"))
                        await DisplayAlert(AppResources.Reflection_Notify, AppResources.Reflection_EvaluateSuccess , AppResources.Reflection_OK);
                    else
                        await DisplayAlert(AppResources.Reflection_Notify, AppResources.Reflection_EvaluateFail, AppResources.Reflection_OK);
                }
                else
                    await DisplayAlert(AppResources.Reflection_Notify, AppResources.Reflection_EvaluateFail, AppResources.Reflection_OK);

            }
            catch (Exception)
            {
                // Any exception, from the conversion, the network or the alert before it, ends
                // here and shows the failure alert.
                await DisplayAlert(AppResources.Reflection_Notify, AppResources.Reflection_EvaluateFail, AppResources.Reflection_OK);
            }
        }

        #region Phân trang
        /// <summary>
        /// Page buttons only re-slice ListInfoReflection, with no request. The switch map is
        /// cleared because ProcessUI rebuilds the switches for the new page's items.
        /// </summary>
        private void btnP1_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnP1");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P1");
        }

        private void btnP2_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnP2");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P2");
        }

        private void btnP3_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnP3");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P3");
        }

        private void btnP4_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnP4");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P4");
        }

        private void btnP5_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnP5");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P5");
        }

        private void btnP6_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnP6");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P6");
        }

        private void btnP7_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnP7");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P7");
        }

        private void btnP8_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnP8");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P8");
        }

        private void btnP9_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnP9");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P9");
        }

        /// <summary>
        /// Shows indexes 90 to 99. ActiveButtonWhenClick has no pair for this name, so every pair
        /// returns to the default colour.
        /// </summary>
        private void btnP10_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnP10");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P10");
        }    
        #endregion

        /// <summary>
        /// Footer buttons behave like the top buttons of the same number; either one highlights
        /// both buttons of its pair.
        /// </summary>
        private void btnFooterP1_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnFooterP1");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P1");
        }

        private void btnFooterP2_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnFooterP2");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P2");
        }

        private void btnFooterP3_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnFooterP3");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P3");
        }

        private void btnFooterP4_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnFooterP4");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P4");
        }

        private void btnFooterP5_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnFooterP5");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P5");
        }

        private void btnFooterP6_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnFooterP6");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P6");
        }

        private void btnFooterP7_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnFooterP7");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P7");
        }

        private void btnFooterP8_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnFooterP8");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P8");
        }

        private void btnFooterP9_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnFooterP9");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P9");
        }

        /// <summary>
        /// Same as btnP10_Clicked: shows indexes 90 to 99 and leaves every pair in the default
        /// colour.
        /// </summary>
        private void btnFooterP10_Clicked(object sender, EventArgs e)
        {
            ActiveButtonWhenClick("btnFooterP10");
            ReflectionList.Clear();
            ProcessUI(ListInfoReflection, "P10");
        }    
        /// <summary>
        /// Checking the box shows the date panel and unchecks the student filter, whose own handler
        /// then hides its panel. It then loads the dates between the two pickers, always as option
        /// "7" here, even when the begin date is not before the end date. Unchecking only hides the
        /// panel, and the list stays as it was loaded.
        /// </summary>
        private void chkViewTimeReflection_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if(chkViewTimeReflection.IsChecked)
            {
                StackReflectionTime.IsVisible = true;
                chkViewStudentReflection.IsChecked = false;
                StackReflectionByStudent.IsVisible = false;
                // No zero padding: March 5 becomes month "3" and day "5".
                SearchBeginDate = BeginDatePicker.Date.Year.ToString() + "-" + BeginDatePicker.Date.Month.ToString() + "-" + BeginDatePicker.Date.Day.ToString();
                SearchEndDate = EndDatePicker.Date.Year.ToString() + "-" + EndDatePicker.Date.Month.ToString() + "-" + EndDatePicker.Date.Day.ToString();
                ReflectionList.Clear();
                LoadReflectionData("7","",DisplayPage:"P1", TuNgay: SearchBeginDate,DenNgay: SearchEndDate);
            }    
            else
            {
                StackReflectionTime.IsVisible = false;
            }    
        }

        /// <summary>
        /// When the begin date is strictly before the end date, both are sent as option "7".
        /// Otherwise, including equal dates, option "6" sends the begin date alone.
        /// </summary>
        private void BeginDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            SearchBeginDate = BeginDatePicker.Date.Year.ToString() + "-" + BeginDatePicker.Date.Month.ToString() + "-" + BeginDatePicker.Date.Day.ToString();
            ReflectionList.Clear();
            if (BeginDatePicker.Date < EndDatePicker.Date)
            {
                LoadReflectionData("7", "", DisplayPage: "P1", TuNgay: SearchBeginDate, DenNgay: SearchEndDate);
            }
            else
            {
                LoadReflectionData("6","", DisplayPage: "P1", TuNgay: SearchBeginDate);
            }
        }

        /// <summary>
        /// Same rule as the begin picker, but the single-date fallback sends the end date instead.
        /// </summary>
        private void EndDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            SearchEndDate = EndDatePicker.Date.Year.ToString() + "-" + EndDatePicker.Date.Month.ToString() + "-" + EndDatePicker.Date.Day.ToString();
            ReflectionList.Clear();
            if(BeginDatePicker.Date < EndDatePicker.Date)
            {
                LoadReflectionData("7","", DisplayPage: "P1", TuNgay: SearchBeginDate, DenNgay: SearchEndDate);
            }  
            else
            {
                LoadReflectionData("6","", DisplayPage: "P1",TuNgay: SearchEndDate);
            }    
        }

        /// <summary>
        /// Only shows or hides the student panel, and checking it also unchecks the date filter. No
        /// load starts until one of the panel's entries is completed.
        /// </summary>
        private void chkViewStudentReflection_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if(chkViewStudentReflection.IsChecked)
            {
                StackReflectionByStudent.IsVisible = true;
                chkViewTimeReflection.IsChecked = false;
                StackReflectionTime.IsVisible = false;
            }    
            else
            {
                StackReflectionByStudent.IsVisible = false;
            }   
        }

        /// <summary>
        /// Searches by txtMSSV with option "8"; the text is trimmed, and null is treated as empty.
        /// </summary>
        private void txtMSSV_Completed(object sender, EventArgs e)
        {
            ReflectionList.Clear();
            LoadReflectionData("8",(txtMSSV.Text ?? string.Empty).Trim());
        }

        /// <summary>
        /// Searches by txtHoVaTen with option "9", trimmed the same way.
        /// </summary>
        private void txtHoVaTen_Completed(object sender, EventArgs e)
        {
            ReflectionList.Clear();
            LoadReflectionData("9", (txtHoVaTen.Text ?? string.Empty).Trim());
        }

        /// <summary>
        /// Option "10"; the constructor hides this button for the "STD" role.
        /// </summary>
        private void btnViewExpireReflection_Clicked(object sender, EventArgs e)
        {
            ReflectionList.Clear();
            LoadReflectionData("10");
        }

        /// <summary>
        /// Opens the answer page. The flag keeps this list on return, while OnAppearing still
        /// rechecks the count for "EMP".
        /// </summary>
        private async void btnAnswerReflection_Clicked(object sender, EventArgs e)
        {
            TransferDiscussion = "YES";
            await (BindingContext as StdReflectionPageViewModel)._nav.NavigateAsync("StdReflectionAnswerPage");
        }

        /// <summary>
        /// A tappable label beside each rating switch shares its "REQ_NUMBER#index" StyleId. Setting
        /// the matching switch on raises its toggled event, so the rating is saved by
        /// answer_Clicked. An index outside the array is ignored.
        /// </summary>
        private void Label_Tapped(object s, EventArgs e)
        {
            var tempData = ((Label)s).StyleId.Split('#');
            var cate = tempData[0];
            int id = int.Parse(tempData[1]);
            var allAnswer = this.ReflectionList[cate];

            if (id < allAnswer.Length)
            {
                var cur = (Switch) allAnswer[id];
                // A switch that is already on raises no Toggled event when set on again, so
                // tapping the label of the current rating saves nothing.
                cur.IsToggled=true;             
            }    
        }
    }
}
