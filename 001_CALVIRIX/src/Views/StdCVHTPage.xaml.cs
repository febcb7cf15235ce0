/*
 * Shows a survey welcome page. Each time it appears, it hides the start button, asks a web service
 * for the signed-in user's survey status and then picks what to show. LoadTinhTrangKhaoSat awaits
 * the status and hands it to ProcessUI. ProcessUI shows a thank-you text when there is no status
 * or no period, and a finished text when the completion flag is "Y". When the flag is "" or "N",
 * it calls LoadLoiChao, which fetches a title and greeting, shows them and reveals the start
 * button. The start button disables itself and navigates through the view model to the detail
 * page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.ViewModels;
using System.Threading.Tasks;
using Prism.Mvvm;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdCVHTPage : ContentPage
    {
        private string oprid;
        public string Oprid
        {
            get => oprid;
            set
            {
                // The ordinal equality check means that rebuilding the same id from unchanged
                // settings raises no change notification.
                if (string.Equals(oprid, value, StringComparison.Ordinal))
                {
                    return;
                }

                oprid = value;
                OnPropertyChanged(nameof(Oprid));
            }
        }

        /// <summary>
        /// UserName and Code are read from Settings on every get, so the id picks up the current
        /// stored values.
        /// </summary>
        public string UserName
        {
            get { return Settings.UserName; }
        }

        public string Code
        {
            get { return Settings.Code; }
        }

        /// <summary>
        /// Both fields stay null when their request fails or returns a non-success status.
        /// </summary>
        private FeedbackQuestionCLPV questions;
        private InformationFeedbackCVHT TinhTrangKhaoSat;

        /// <summary>
        /// These stay "" until a greeting response arrives, and they keep the last values received.
        /// </summary>
        public string CALVIRIX_TIEUDE_EN = "";
        public string CALVIRIX_LOICHAO_ENG = "";
        public string CALVIRIX_TIEUDEKHAOSAT = "";
        public string CALVIRIX_LOICHAO = "";

        public string PERIOD_ID = "";
        public string CALVIRIX_HOANTAT = "";

        private async void LoadTinhTrangKhaoSat()
        {
            // For example, user name "abc" and code "12" give "abc$$$$$$12", which is appended to
            // the endpoint path.
            Oprid = UserName + "$$$$$$" + Code;
            TinhTrangKhaoSat = await LoadTinhTrangKhaoSatCVHT(Constant.Path.WS_ADVISOR_INFO + Oprid);
            // This runs only after the request finishes, and a null result falls to the thank-you
            // text.
            ProcessUI();
        }

        private void ProcessUI()
        {
            try
            {
                if (TinhTrangKhaoSat != null)
                {
                    PERIOD_ID = TinhTrangKhaoSat.PERIOD_ID;
                    CALVIRIX_HOANTAT = TinhTrangKhaoSat.CALVIRIX_HOANTAT;

                    if (PERIOD_ID == null)
                    {
                        lbL_LoiChao.Text = AppResources.Feedback_QualityService_ThankFeedback;
                    }
                    else
                    {
                        // Only "" or "N" loads the greeting. Any other value besides "Y", null
                        // included, leaves the label unchanged and the button hidden.
                        if (CALVIRIX_HOANTAT == "" || CALVIRIX_HOANTAT == "N")
                        {
                            LoadLoiChao();
                        }

                        if (CALVIRIX_HOANTAT == "Y")
                        {
                            lbL_LoiChao.Text = AppResources.Feedback_QualityService_ThankFinishFeedback;
                        }
                    }
                }
                else
                {
                    lbL_LoiChao.Text = AppResources.Feedback_QualityService_ThankFeedback;
                }
            }
            catch
            {
                lbL_LoiChao.Text = AppResources.Feedback_QualityService_ThankFeedback;
            }
        }

        private async void LoadLoiChao()
        {
            // Oprid is rebuilt here from the stored user name and code joined by "$$$$$$", as the
            // status request in LoadTinhTrangKhaoSat builds it.
            Oprid = UserName + "$$$$$$" + Code;
            questions = await LoadQuestion(Constant.Path.WS_ADVISOR_LOICHAO + Oprid);
            // When the response is null, the label keeps its earlier text and the start button
            // stays hidden.
            if (questions != null)
            {
                CALVIRIX_TIEUDE_EN = questions.CALVIRIX_TIEUDE_EN;
                CALVIRIX_LOICHAO_ENG = questions.CALVIRIX_LOICHAO_ENG;
                CALVIRIX_TIEUDEKHAOSAT = questions.CALVIRIX_TIEUDEKHAOSAT;
                CALVIRIX_LOICHAO = questions.CALVIRIX_LOICHAO;

                // A Lang of "1" selects the CALVIRIX_TIEUDEKHAOSAT and CALVIRIX_LOICHAO pair. Any
                // other value selects the _EN and _ENG pair.
                lbL_TieuDeKhaoSat.Text = Settings.Lang == "1" ? CALVIRIX_TIEUDEKHAOSAT : CALVIRIX_TIEUDE_EN;
                lbL_LoiChao.Text = Settings.Lang == "1" ? CALVIRIX_LOICHAO : CALVIRIX_LOICHAO_ENG;
                // This is the only place that reveals the start button.
                btnStart.IsVisible = true;
            }
        }

        /// <summary>
        /// Sends a GET request and deserializes the JSON body only on a 2xx status. A bad URI, a
        /// network error or a JSON error is caught and gives null.
        /// </summary>
        private async Task<FeedbackQuestionCLPV> LoadQuestion(string apiURL)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                Uri uri = new Uri(string.Format("{0}", apiURL));
                HttpResponseMessage response = await httpClient.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var objInfo = JsonConvert.DeserializeObject<FeedbackQuestionCLPV>(content);
                    return objInfo;
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Follows the same pattern as LoadQuestion, but deserializes the status model.
        /// </summary>
        private async Task<InformationFeedbackCVHT> LoadTinhTrangKhaoSatCVHT(string apiURL)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                Uri uri = new Uri(string.Format("{0}", apiURL));
                HttpResponseMessage response = await httpClient.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var objInfo = JsonConvert.DeserializeObject<InformationFeedbackCVHT>(content);
                    return objInfo;
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        public StdCVHTPage()
        {
            InitializeComponent();

            Title = AppResources.AppName;

            // Prism sets BindingContext to a resolved view model, and GotoStart depends on it
            // being a StdCVHTPageViewModel.
            ViewModelLocator.SetAutowireViewModel(this, true);
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            btnStart.BackgroundColor = Color.FromHex("#0067B7");
            // Each appearance, a return from the questionnaire included, asks for the survey status
            // again; the start button waits for it, enabled again.
            btnStart.IsVisible = false;
            btnStart.IsEnabled = true;
            LoadTinhTrangKhaoSat();
        }

        async void btnStart_Clicked(object sender, EventArgs e)
        {
            await GotoStart();
        }

        async Task GotoStart()
        {
            // Disabling the button first stops a second tap from navigating twice.
            // ContentPage_Appearing enables it again.
            btnStart.IsEnabled = false;
            // If BindingContext is not a StdCVHTPageViewModel, the as cast yields null and this
            // line throws.
            await (BindingContext as StdCVHTPageViewModel).nav.NavigateAsync($"StdCVHTDetailPage");
        }
    }
}
