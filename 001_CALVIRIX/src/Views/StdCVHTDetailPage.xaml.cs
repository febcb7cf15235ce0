/*
 * Fetches an advisor survey from a web service, shows it as a numbered accordion and posts the
 * user's answers back as JSON. The constructor starts LoadData, which fetches the survey, sorts it
 * into rating questions and open comment questions, and hands both to ProcessUI. ProcessUI uses
 * MakeStep, BuildOption and BuildTextBox to build the views, and records them in questionList,
 * commentList and steps, all keyed by question code. Each switch and number label carries a
 * StyleId of "code#index", which is how the event handlers find their question again. Saving runs
 * OnSave, then ProcessAnswer (which fills finalAnswers), then DoSave (which checks that every
 * rating question has a level), then Send and SaveFeedback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdCVHTDetailPage : ContentPage
    {
        /// <summary>
        /// Fetched survey. Send later reads its ADVISOR_ID and PERIOD_ID, so it must be set before
        /// a save.
        /// </summary>
        private AdvisorFB advisorFB;

        /// <summary>
        /// Rating questions in QUESTION_CODE order. Entry i is shown as step i + 1.
        /// </summary>
        protected FeedbackQuestion[] questions;

        /// <summary>
        /// Open questions, numbered after all rating questions and answered in a text editor.
        /// </summary>
        protected FeedbackQuestion[] comments;

        /// <summary>
        /// Question code to its switches, one per level. The switch at index k stands for level k +
        /// 1.
        /// </summary>
        private Dictionary<string, View[]> questionList;

        private Dictionary<string, View> commentList;

        /// <summary>
        /// Question code to the answer text to send. For a rating question, an empty string means
        /// no level is switched on. ProcessAnswer fills it and DoSave reads it.
        /// </summary>
        private Dictionary<string, string> finalAnswers;

        /// <summary>
        /// Question code to its accordion item, so ToggleStepNotification can recolour a step's
        /// title.
        /// </summary>
        private Dictionary<string, View> steps;

        private Color errorColor;

        private Color errorColorActive;

        private Color normalColor;

        private Color normalColorActive;

        private string oprid;

        /// <summary>
        /// Code of the question whose switches answer_Clicked is updating. While it is non-empty,
        /// the Toggled events that the handler raises itself are ignored.
        /// </summary>
        private string currentProcessing;

        public string UserName
        {
            get
            {
                return Settings.UserName;
            }
        }

        public string Code
        {
            get
            {
                return Settings.Code;
            }
        }

        public StdCVHTDetailPage()
        {
            InitializeComponent();
            questionList = new Dictionary<string, View[]>();
            commentList = new Dictionary<string, View>();
            finalAnswers = new Dictionary<string, string>();
            steps = new Dictionary<string, View>();
            normalColor = Color.Black;
            normalColorActive = Color.FromHex("#0067B7");
            errorColor = Color.Red;
            errorColorActive = Color.DarkRed;
            currentProcessing = string.Empty;
            // Joins user name and code into one value, which LoadData appends to the advisor path.
            Oprid = UserName + "$$$$$$" + Code;
            // LoadData is async void, so the constructor returns before the survey arrives; the
            // steps appear once the fetch completes.
            LoadData();
        }

        public string Oprid
        {
            get
            {
                return oprid;
            }
            set
            {
                // Ordinal comparison, so a change notice is raised only for a value that really
                // differs.
                if (string.Equals(oprid, value, StringComparison.Ordinal))
                {
                    return;
                }
                oprid = value;
                OnPropertyChanged("Oprid");
            }
        }

        /// <summary>
        /// Loads the questions into questions and comments, then builds the steps (ProcessUI).
        /// </summary>
        protected virtual async void LoadData()
        {
            // A null result (request error, non-success status or a JSON null) leaves the page
            // with no steps and no save button shown by this code.
            advisorFB = await LoadQuestion<AdvisorFB>(Path.WS_ADVISOR + Oprid);
            if (advisorFB == null)
            {
                return;
            }
            CALVIRIX_ADVISOR_NAME.Text = advisorFB.NAME_DISPLAY;
            // The arrays are sized from the lists' counts and then filled in sorted order by a
            // running index.
            questions = new FeedbackQuestion[advisorFB.LsDetail.Count];
            comments = new FeedbackQuestion[advisorFB.LsDetailOpen.Count];
            int index = 0;
            foreach (AdvisorFBDetail detail in from x in advisorFB.LsDetail
                                               orderby x.QUESTION_CODE
                                               select x)
            {
                FeedbackQuestion feedbackQuestion = new FeedbackQuestion();
                feedbackQuestion.CALVIRIX_Q_GRP_ID = "CVHT";
                feedbackQuestion.CALVIRIX_Q_ID = detail.QUESTION_CODE;
                feedbackQuestion.CALVIRIX_Q_VN_NAME = detail.DESCRIPTION;
                feedbackQuestion.CALVIRIX_Q_EN_NAME = detail.DESCRIPTIONENG;
                feedbackQuestion.CALVIRIX_FB_ANS_LEVEL = detail.CALVIRIX_FB_ANS_LEVEL;
                feedbackQuestion.CALVIRIX_YKSV = "";
                questions[index] = feedbackQuestion;
                index++;
            }
            index = 0;
            foreach (AdvisorFBDetailOpen detailOpen in from x in advisorFB.LsDetailOpen
                                                       orderby x.QUESTION_CODE
                                                       select x)
            {
                FeedbackQuestion commentQuestion = new FeedbackQuestion();
                commentQuestion.CALVIRIX_Q_GRP_ID = "CVHT";
                commentQuestion.CALVIRIX_Q_ID = detailOpen.QUESTION_CODE;
                commentQuestion.CALVIRIX_Q_VN_NAME = detailOpen.DESCRIPTION;
                commentQuestion.CALVIRIX_Q_EN_NAME = detailOpen.DESCRIPTIONENG;
                // Open questions get level "0"; MakeStep renders them as editors, so this level is
                // never turned into switches.
                commentQuestion.CALVIRIX_FB_ANS_LEVEL = "0";
                commentQuestion.CALVIRIX_YKSV = "";
                comments[index] = commentQuestion;
                index++;
            }
            ProcessUI();
        }

        /// <summary>
        /// Any exception or non-success status is swallowed, and default(T) is returned, which is
        /// null for a class type.
        /// </summary>
        protected async Task<T> LoadQuestion<T>(string apiURL)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                // The URL is used as given; a relative or malformed one makes the Uri constructor
                // throw, and the method then returns default(T).
                Uri requestUri = new Uri(string.Format("{0}", apiURL));
                HttpResponseMessage httpResponseMessage = await httpClient.GetAsync(requestUri);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<T>(await httpResponseMessage.Content.ReadAsStringAsync());
                }
            }
            catch
            {
            }
            return default;
        }

        protected void ProcessUI()
        {
            try
            {
                // Both arrays are non-null only after LoadData has finished successfully.
                if (questions != null && comments != null)
                {
                    for (int i = 0; i < questions.Length; i++)
                    {
                        var questionStep = MakeStep(i + 1, questions[i]);
                        this.accordion.Children.Add(questionStep);
                    }
                    for (int j = 0; j < comments.Length; j++)
                    {
                        // Comment steps continue the numbering: with 5 rating questions and 2
                        // comments, the comments are steps 6 and 7.
                        var commentStep = MakeStep(j + 1 + questions.Length, comments[j], true);
                        this.accordion.Children.Add(commentStep);
                    }
                    // The save controls are shown only once every step has been added without an
                    // exception.
                    this.btnSave.IsEnabled = true;
                    this.btnSave.IsVisible = true;
                    this.panelContact.IsVisible = true;
                }
            }
            catch
            {
            }
        }

        private AccordionItemView MakeStep(int step, FeedbackQuestion question, bool isCommentField = false)
        {
            AccordionItemView accordionItemView = new AccordionItemView
            {
                ActiveTextColor = normalColorActive,
                Border = new Thickness(0.0),
                ButtonBackgroundColor = Color.White,
                ButtonActiveBackgroundColor = Color.White,
                RightImage = "arrowRight",
                TextPosition = TextPosition.Left,
                RotateImages = true,
                Margin = new Thickness(0.5, 0.0),
                Padding = new Thickness(0.0, 0.0)
            };
            // Dictionary.Add throws on a duplicate question code. This line is outside the local
            // try, so the exception reaches ProcessUI's catch, which stops adding steps and leaves
            // the save controls hidden.
            steps.Add(question.CALVIRIX_Q_ID, accordionItemView);
            try
            {
                // Language setting "1" selects the Vietnamese-field name; any other value selects
                // the English one.
                accordionItemView.Text = step + ". " + ((Settings.Lang == "1") ? question.CALVIRIX_Q_VN_NAME : question.CALVIRIX_Q_EN_NAME);
                StackLayout stackLayout = new StackLayout
                {
                    Padding = new Thickness(2.0, 0.0, 0.5, 0.5),
                    BackgroundColor = Color.White,
                    Margin = new Thickness(0.0, 15.0, 0.0, 0.0)
                };
                if (isCommentField)
                {
                    stackLayout.Children.Add(BuildTextBox(question));
                }
                else
                {
                    stackLayout.Children.Add(BuildOption(question));
                }
                accordionItemView.ItemContent = stackLayout;
            }
            catch
            {
            }
            return accordionItemView;
        }

        private StackLayout BuildTextBox(FeedbackQuestion question)
        {
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            try
            {
                Editor editor = new Editor();
                editor.Placeholder = AppResources.Feedback_YourAnswer;
                editor.HeightRequest = 100.0;
                editor.BackgroundColor = Color.LightGray;
                stackLayout.Children.Add(editor);
                // Registered by question code so ProcessAnswer can read the typed text at save
                // time.
                commentList.Add(question.CALVIRIX_Q_ID, editor);
            }
            catch
            {
            }
            return stackLayout;
        }

        private StackLayout BuildOption(FeedbackQuestion question)
        {
            // One switch a level, each after its number; the switches of a question act as one
            // radio group (answer_Clicked), and tapping a number turns its switch on.
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            // The level count comes from CALVIRIX_FB_ANS_LEVEL. For "5" there are five rows
            // labelled 1 to 5, with StyleIds "code#0" to "code#4". For "0" there are no switches,
            // so DoSave always reports the question as unanswered. A value that is not a number
            // throws here, and MakeStep's catch leaves that step without content.
            View[] options = new View[int.Parse(question.CALVIRIX_FB_ANS_LEVEL)];
            for (int i = 0; i < options.Length; i++)
            {
                Label label = new Label
                {
                    Text = (i + 1).ToString(),
                    StyleId = question.CALVIRIX_Q_ID + "#" + i,
                    VerticalOptions = LayoutOptions.Center
                };
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // Tapping a number switches on the switch with the same StyleId, through
                // answerLabel_Tapped.
                tapGestureRecognizer.Tapped += answerLabel_Tapped;
                label.GestureRecognizers.Add(tapGestureRecognizer);
                Switch option = new Switch
                {
                    StyleId = question.CALVIRIX_Q_ID + "#" + i
                };
                option.Toggled += answer_Clicked;
                options[i] = option;
                stackLayout.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { label, option }
                });
            }
            // Added after the loop, so the array holds every switch of the question.
            questionList.Add(question.CALVIRIX_Q_ID, options);
            return stackLayout;
        }

        private void answer_Clicked(object sender, ToggledEventArgs e)
        {
            try
            {
                // Switching off the other options below raises Toggled again for each of them;
                // this guard returns early for those nested calls.
                if (currentProcessing != string.Empty)
                {
                    return;
                }
                string[] parts = ((View)sender).StyleId.Split('#');
                int index = int.Parse(parts[1]);
                string questionId = parts[0];
                currentProcessing = questionId;
                View[] options = questionList[questionId];
                // Switching one option on turns off any other option that is on, so at most one
                // level stays chosen. Switching an option off also runs this loop, finds nothing
                // else on, and leaves the question unanswered.
                foreach (View view in options)
                {
                    if (!(view.StyleId == ((View)sender).StyleId) && ((Switch)view).IsToggled)
                    {
                        ((Switch)view).IsToggled = false;
                    }
                }
                // Puts the title back in normal colours, clearing any red that DoSave set for this
                // question.
                ToggleStepNotification(questionId);
                currentProcessing = string.Empty;
            }
            catch
            {
            }
        }

        private void OnSave(object sender, EventArgs args)
        {
            // Disabled at once so a second tap can't start another save. DoSave enables it again
            // if validation fails.
            btnSave.IsEnabled = false;
            // Rating answers are collected first, then comments, all into finalAnswers.
            ProcessAnswer(questionList.Keys.ToList());
            ProcessAnswer(commentList.Keys.ToList());
            DoSave();
        }

        private void ProcessAnswer(List<string> keys)
        {
            try
            {
                foreach (string key in keys)
                {
                    string value = string.Empty;
                    // A key found in questionList is a rating question; any other key is looked up
                    // as a comment editor.
                    if (questionList.ContainsKey(key))
                    {
                        View[] options = questionList[key];
                        foreach (View view in options)
                        {
                            if (((Switch)view).IsToggled)
                            {
                                // The StyleId index plus one is the level. For example, "Q1#2"
                                // gives "3". If several were on, the last one in the array wins.
                                value = (int.Parse(view.StyleId.Split('#')[1]) + 1).ToString();
                            }
                        }
                    }
                    else
                    {
                        Editor editor = (Editor)commentList[key];
                        // An editor the user never typed in has null Text, so it is stored as an
                        // empty string.
                        if (editor.Text != null)
                        {
                            value = editor.Text;
                        }
                    }
                    // Overwrites earlier values, so a retried save sends the latest answers.
                    if (finalAnswers.ContainsKey(key))
                    {
                        finalAnswers[key] = value;
                    }
                    else
                    {
                        finalAnswers.Add(key, value);
                    }
                }
            }
            catch
            {
            }
        }

        private void DoSave()
        {
            try
            {
                List<string> questionIds = questionList.Keys.ToList();
                StringBuilder unanswered = new StringBuilder();
                StringBuilder answered = new StringBuilder();
                foreach (string item in questionIds)
                {
                    // Only rating questions are checked; an empty comment is still sent.
                    if (finalAnswers[item] == string.Empty)
                    {
                        unanswered.Append(item);
                        unanswered.Append(", ");
                        // Unanswered steps turn red; answered ones are reset to the normal
                        // colours.
                        ToggleStepNotification(item, true);
                    }
                    else
                    {
                        answered.AppendLine(item + " => " + finalAnswers[item]);
                        ToggleStepNotification(item);
                    }
                }
                string unansweredIds = unanswered.ToString();
                if (unansweredIds != string.Empty)
                {
                    // The trailing separator is cut off, so "Q1, Q3, " is shown as "Q1, Q3".
                    lblValidate.Text = AppResources.Feedback_Unanswered + Environment.NewLine + unansweredIds.Substring(0, unansweredIds.LastIndexOf(", ", StringComparison.Ordinal));
                    lblResult.Text = string.Empty;
                    // The save button comes back so the user can answer the listed questions and
                    // try again.
                    btnSave.IsEnabled = true;
                    return;
                }
                List<ChiTietTraloiCVHT> answers = new List<ChiTietTraloiCVHT>();
                List<ChiTietTraloiCVHT> commentAnswers = new List<ChiTietTraloiCVHT>();
                // Each answer goes to the rating list or the comment list, depending on whether
                // its code is in questionList.
                foreach (string key in finalAnswers.Keys.ToList())
                {
                    ChiTietTraloiCVHT chiTietTraloiCVHT = new ChiTietTraloiCVHT();
                    chiTietTraloiCVHT.CALVIRIX_Q_ID = key;
                    chiTietTraloiCVHT.CALVIRIX_FB_ANS_LEVEL = finalAnswers[key];
                    if (questionList.ContainsKey(key))
                    {
                        answers.Add(chiTietTraloiCVHT);
                    }
                    else
                    {
                        commentAnswers.Add(chiTietTraloiCVHT);
                    }
                }
                try
                {
                    // The post is async void and is not awaited. This catch only sees exceptions
                    // thrown before its first await; SaveFeedback's own catch handles network
                    // failures. The "sending" text set below can therefore be overwritten later by
                    // the result text that SaveFeedback sets.
                    Send(answers, commentAnswers);
                    btnSave.IsEnabled = false;
                    btnSave.BackgroundColor = Color.LightGray;
                    lblResult.Text = AppResources.Feedback_Sending;
                }
                catch
                {
                    btnSave.IsEnabled = true;
                    btnSave.BackgroundColor = Color.FromHex("#0067B7");
                    lblResult.Text = AppResources.Feedback_Answer_NoSuccess;
                }
                lblValidate.Text = string.Empty;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends the choice answers and the comments, as the advisor survey's answers.
        /// </summary>
        protected virtual void Send(List<ChiTietTraloiCVHT> answers, List<ChiTietTraloiCVHT> commentAnswers)
        {
            TraLoiFeedbackCVHT traLoiFeedbackCVHT = new TraLoiFeedbackCVHT();
            // OPRID here is the user name alone, not the joined Oprid value used for fetching.
            traLoiFeedbackCVHT.OPRID = UserName;
            traLoiFeedbackCVHT.CODE = Code;
            traLoiFeedbackCVHT.CALVIRIX_HOANTAT = "Y";
            traLoiFeedbackCVHT.ADVISOR_ID = advisorFB.ADVISOR_ID;
            traLoiFeedbackCVHT.PERIOD_ID = advisorFB.PERIOD_ID;
            traLoiFeedbackCVHT.lsChiTiet = answers;
            traLoiFeedbackCVHT.lsChiTietOpen = commentAnswers;
            // Fire-and-forget: SaveFeedback is async void, so Send returns before the server
            // replies.
            SaveFeedback(traLoiFeedbackCVHT, Path.WS_SAVECVHT);
        }

        protected async void SaveFeedback(object ObjTraLoiFeedback, string uri)
        {
            try
            {
                // Blocks input to the answers while the request is in flight. An answer ends by
                // popping the page; only a request that fails turns it back on.
                accordion.InputTransparent = true;
                // Serialized with Newtonsoft.Json's default settings, so property names go out as
                // declared on the payload type.
                string json = JsonConvert.SerializeObject(ObjTraLoiFeedback);
                using HttpClient httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                using StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                using HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(uri, content);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    // Success is decided only by the body containing the text "true". Any other
                    // body counts as a failed save, yet the page is still closed below.
                    if ((await httpResponseMessage.Content.ReadAsStringAsync()).Contains("true"))
                    {
                        lblResult.Text = AppResources.Feedback_Answer_Success;
                    }
                    else
                    {
                        lblResult.Text = AppResources.Feedback_Answer_NoSuccess;
                    }
                }
                else
                {
                    lblResult.Text = AppResources.Feedback_Answer_NoSuccess;
                }
                // Waits one second so the result text can be read before the page is popped off
                // the navigation stack.
                await Task.Delay(1000);
                await Navigation.PopAsync();
            }
            catch
            {
                // As DoSave does when the send fails: the user can answer again and retry.
                accordion.InputTransparent = false;
                btnSave.IsEnabled = true;
                btnSave.BackgroundColor = Color.FromHex("#0067B7");
                lblResult.Text = AppResources.Feedback_Answer_NoSuccess;
            }
        }

        private void ToggleStepNotification(string questionId, bool isError = false)
        {
            try
            {
                // A code missing from steps throws KeyNotFoundException, which the catch ignores,
                // so nothing is recoloured.
                AccordionItemView accordionItemView = (AccordionItemView)steps[questionId];
                if (isError)
                {
                    // The error colours differ from the normal ones for both the title's active
                    // and resting states.
                    accordionItemView.ActiveTextColor = errorColorActive;
                    accordionItemView.TextColor = errorColor;
                }
                else
                {
                    accordionItemView.ActiveTextColor = normalColorActive;
                    accordionItemView.TextColor = normalColor;
                }
            }
            catch
            {
            }
        }
        
        private void answerLabel_Tapped(object s, EventArgs e)
        {
            // The label's StyleId matches its switch's StyleId, so its two parts pick out that
            // switch in questionList.
            string[] parts = ((Label)s).StyleId.Split('#');
            string key = parts[0];
            int index = int.Parse(parts[1]);
            ((Switch)questionList[key][index]).IsToggled = true;
        }
    }
}
