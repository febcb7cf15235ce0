/*
 * Shows the discussion thread for one reflection and lets the user post a new comment to it. The
 * reflection is picked by REQ_NBR, which is read from Settings. The constructor starts
 * LoadReflectionDiscusion, which fetches the comments into ListReflectionDiscussion and then calls
 * BuildGUIContentDiscussion to turn each one into a label. The send button runs Validate and then
 * DoSave, which posts the comment as JSON and, when the reply reports success, starts the load
 * again so the new comment shows up.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StdSendCommentReflectionPage : ContentPage
	{
        /// <summary>
        /// These getters read Settings on every access instead of copying the values once, so the
        /// URLs and the title always use the current settings.
        /// </summary>
        public string UserName { get { return Settings.UserName; } }
        public string Code { get { return Settings.Code; } }

        public string REQ_NBR { get { return Settings.REQ_NBR; } }
        public string REFLECTION_TITLE { get { return Settings.REFLECTION_TITLE; } }
        public string REFLECTION_DATE { get { return Settings.REFLECTION_DATE; } }

        /// <summary>
        /// Only LoadReflectionDiscusion sets this list, and BuildGUIContentDiscussion reads it; it
        /// stays null until the first successful load.
        /// </summary>
        public List<string> ListReflectionDiscussion;

        string oprid;
        /// <summary>
        /// An ordinal comparison skips the change notification when the same value is assigned
        /// again.
        /// </summary>
        public string Oprid
        {
            get => oprid;
            set
            {
                if (string.Equals(oprid, value, StringComparison.Ordinal))
                {
                    return;
                }
                oprid = value;
                OnPropertyChanged();
            }
        }

        public StdSendCommentReflectionPage()
		{
			InitializeComponent();
            // The user name is copied here once, and DoSave sends this value as OPRID.
            Oprid = UserName;
            // Async void: the constructor does not wait, so the page appears first and fills in
            // when the reply arrives.
            LoadReflectionDiscusion();
        }

        async void LoadReflectionDiscusion()
        {
            try
            {
                HttpClient client = new HttpClient();
                // The base path is followed by the user name, code and request number, with the
                // literal separator placed between each of them; for example, base P with u1, c1
                // and r1 gives P, u1, separator, c1, separator, r1.
                Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}$$$$$${3}", Constant.Path.WS_STUDENT_REFLECTION_DISCUSSION, UserName, Code, REQ_NBR));
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // The body must be a JSON array of strings, and each string becomes one label.
                    // A non-success status leaves the old list and labels untouched, and any
                    // exception, including a parse error, is swallowed.
                    ListReflectionDiscussion = JsonConvert.DeserializeObject<List<string>>(result);
                    BuildGUIContentDiscussion();
                }
            }
            catch (Exception ex) { }
        }

        public void BuildGUIContentDiscussion()
        {
            // Clearing first means a reload after a post replaces the labels instead of adding to
            // them.
            StackComments.Children.Clear();
            lblTitleReflection.Text = string.Format("{0} - {1}", REFLECTION_TITLE, REFLECTION_DATE);
            for (int i = 0; i < ListReflectionDiscussion.Count; i++)
            {
                StackComments.Children.Add(new Label()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 12,
                    TextColor = Color.Black,
                    Text = ListReflectionDiscussion[i].ToString()
                });
            }
            // An empty list gets a single placeholder label, so the area never looks blank after a
            // load.
            if (ListReflectionDiscussion.Count == 0)
            {
                StackComments.Children.Add(new Label()
                {
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 12,
                    TextColor = Color.Black,
                    Text = AppResources.Reflection_NotHaveDiscussion
                });
            }
        }

        /// <summary>
        /// An empty string means the input is valid, and each failing check adds one line of
        /// message text.
        /// </summary>
        string Validate()
        {
            StringBuilder valid = new StringBuilder();

            if (string.IsNullOrEmpty(EditorDiscussion.Text))
                valid.AppendLine(AppResources.Reflection_PleaseEnterDiscussion);

            return valid.ToString();
        }

        async void btnSendReflectionDiscussion_Clicked(System.Object sender, System.EventArgs e)
        {
            string Validate_Message = Validate();
            // These two checks are exclusive, so either the message is shown or the save runs,
            // never both.
            if (Validate_Message.Length > 0)
            {
                lblValidateResult.Text = Validate_Message;
                lblValidateResult.IsVisible = true;
            }
            if (Validate_Message.Length == 0)
            {
                lblValidateResult.IsVisible = false;
                await DoSave();
            }
        }

        async Task DoSave()
        {
            try
            {
                lblSendResult.IsVisible = true;
                lblSendResult.Text = AppResources.Reflection_SendingDiscussion;
                // The button stays disabled while the request is in flight to block double sends,
                // and each outcome below turns it back on.
                btnSendReflectionDiscussion.IsEnabled = false;
                // ANS_TYPE and PA_ISVISIBLE are sent as the same fixed strings on every comment,
                // and only the editor text changes.
                string DataSend = JsonConvert.SerializeObject(new PhanAnhComment()
                {
                    REQ_NBR = REQ_NBR,
                    OPRID = Oprid,
                    ANS_TYPE = "0",
                    PA_ISVISIBLE = "1",
                    DESCRLONG = EditorDiscussion.Text

                });
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                HttpContent formcontent = new StringContent(DataSend, Encoding.UTF8, "application/json");
                string url = Constant.Path.WS_STUDENT_REFLECTION_COMMENT_SUBMIT;

                HttpResponseMessage response = await client.PostAsync(url, formcontent);

                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    // Success is detected by the substring in the body, not by parsing it.
                    if (responseString.Contains("Success"))
                    {
                        lblSendResult.IsVisible = true;
                        lblSendResult.Text = AppResources.Reflection_SendDiscussionSuccess;
                        btnSendReflectionDiscussion.IsEnabled = true;
                        // The reload is not awaited and the editor is not cleared, so the sent
                        // text stays in the box while the list refreshes.
                        LoadReflectionDiscusion();
                    }
                    else
                    {
                        lblSendResult.IsVisible = true;
                        lblSendResult.Text = AppResources.Reflection_SendDiscussionFail;
                        btnSendReflectionDiscussion.IsEnabled = true;                        
                    }

                }
                else
                {
                    // The label is already visible from the start of the method, so only its text
                    // changes here.
                    lblSendResult.Text = AppResources.Reflection_SendDiscussionFail;
                    btnSendReflectionDiscussion.IsEnabled = true;
                }

            }
            catch (Exception ex)
            {
                lblSendResult.IsVisible = true;
                lblSendResult.Text = AppResources.Reflection_SendDiscussionFail;
                btnSendReflectionDiscussion.IsEnabled = true;
            }
        }
    }
}
