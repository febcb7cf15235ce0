/*
 * A page that lists a student's reflection requests in an accordion and lets the student type an
 * answer, attach one picture and submit it, or open the pictures page for a request. The
 * constructor starts two unawaited loads: one reads the maximum answer length and the other
 * fetches the requests and rebuilds the accordion. Each item's editor and picture controls are
 * registered in two dictionaries keyed by the request number. The buttons carry that number, and
 * for the action buttons also the title and date, in their StyleId, which is how each handler
 * finds its controls. A successful submission reloads the whole list.
 */
using FFImageLoading.Forms;
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;
using CALVIRIX.ViewModels;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.CustomControls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdReflectionAnswerPage : ContentPage
    {
        private string _oprid;

        public string UserName { get { return Settings.UserName; } }
        public string Code { get { return Settings.Code; } }
        public string Role { get { return Settings.Role; } }
        /// <summary>
        /// Raises a property change only when the new value differs by ordinal comparison, so
        /// assigning the same string does nothing.
        /// </summary>
        public string Oprid
        {
            get { return _oprid; }
            set
            {
                if (string.Equals(_oprid, value, StringComparison.Ordinal))
                    return;
                _oprid = value;
                OnPropertyChanged(nameof(Oprid));
            }
        }


        /// <summary>
        /// Answer editors keyed by request number. A duplicate REQ_NUMBER replaces the earlier
        /// entry, so buttons of either item then reach the controls built last.
        /// </summary>
        private Dictionary<string, Editor> EditorList;
        /// <summary>
        /// Picture state per request number, holding the picked file, its name, the preview image
        /// and the attach button, with the same replace-on-duplicate rule as EditorList.
        /// </summary>
        private Dictionary<string, MediaAnswer> MediaAnswerList;
        public List<InfoReflection> ListInfoReflection = new List<InfoReflection>();
        /// <summary>
        /// Maximum answer length, passed to each editor's MaxLength when BuildContent creates it;
        /// 2000 until the server reply replaces it.
        /// </summary>
        public int LenghtResponseContent = 2000;

        public StdReflectionAnswerPage()
        {
            InitializeComponent();
            // The signed-in user name becomes the operator id sent with each answer.
            Oprid = UserName;

            EditorList = new Dictionary<string, Editor>();
            MediaAnswerList = new Dictionary<string, MediaAnswer>();

            // Neither load is awaited, so they run side by side. If the length reply arrives after
            // the accordion is built, the editors already built keep the old limit and only
            // editors from a later reload use the new one.
            LoadReflectionAnswerSetting();
            LoadReflectionNotAnswer();
        }

        private async void LoadReflectionAnswerSetting()
        {
            try
            {
                var http = new HttpClient();
                // The URL is the service path followed by the user name and code joined by
                // "$$$$$$"; for example, "u1" and "c2" give path + "u1$$$$$$c2".
                var url = new Uri(string.Format("{0}{1}$$$$$${2}", Path.WS_STUDENT_REFLECTION_ANSWER_SETTING, UserName, Code));
                var response = await http.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    // The body is a JSON string holding the number. Any failure, including a
                    // non-numeric value, is swallowed and the current limit stays.
                    var result = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    LenghtResponseContent = Convert.ToInt32(result);
                }
            }
            catch
            { }
        }

        private async void LoadReflectionNotAnswer()
        {
            try
            {
                // Clearing both dictionaries first drops controls from an earlier build, so only
                // controls built from this reply are registered.
                EditorList.Clear();
                MediaAnswerList.Clear();

                lblDisplayMessage.IsVisible = true;
                lblDisplayMessage.Text = AppResources.Reflection_Loading;

                var http = new HttpClient();
                var url = new Uri(string.Format("{0}{1}$$$$$${2}", Path.WS_STUDENT_REFLECTION_ANSWER, UserName, Code));
                var response = await http.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    // A non-success status, or a failure, removes the previous list, whose
                    // controls are no longer registered, and asks to try again; only a successful
                    // reply rebuilds the screen.
                    ListInfoReflection = JsonConvert.DeserializeObject<List<InfoReflection>>(await response.Content.ReadAsStringAsync());
                    ProcessUI(ListInfoReflection);
                }
                else
                {
                    // Clearing the accordion keeps stale items from staying on screen after their
                    // controls were unregistered above.
                    AccordionReflectionAnswer.Children.Clear();
                    lblDisplayMessage.Text = AppResources.TryAgain;
                }
            }
            catch (Exception)
            {
                AccordionReflectionAnswer.Children.Clear();
                lblDisplayMessage.Text = AppResources.TryAgain;
            }
        }

        /// <summary>
        /// Shows the loading text, empties the accordion and adds one item per request in list
        /// order. For a null or empty list it shows the no-data panel instead. Exceptions are
        /// swallowed, which can leave the loading text showing.
        /// </summary>
        private void ProcessUI(List<InfoReflection> ListInfoReflection)
        {
            try
            {
                lblDisplayMessage.IsVisible = true;
                lblDisplayMessage.Text = AppResources.Reflection_Loading;

                AccordionReflectionAnswer.Children.Clear();

                if (ListInfoReflection != null && ListInfoReflection.Count > 0)
                {
                    for (int i = 0; i < ListInfoReflection.Count; i++)
                    {
                        AccordionReflectionAnswer.Children.Add(MakeStep(ListInfoReflection[i]));
                    }
                    lblDisplayMessage.IsVisible = false;
                }
                else
                {
                    panelNoData.IsVisible = true;
                    lblDisplayMessage.IsVisible = false;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Builds one collapsible item, titled "TITLE - DATE", whose StyleId is the request number.
        /// </summary>
        private AccordionItemView MakeStep(InfoReflection ItemInfoReflection)
        {
            var colorStatus = Color.FromHex("#0067B7");
            // Items whose status equals this exact literal get the second button color and all
            // others the first; the match is exact and case-sensitive.
            if (ItemInfoReflection.REFLECTION_STATUS == "Chưa trả lời") { colorStatus = Color.FromHex("#C77355"); }

            AccordionItemView accordionItemView = new AccordionItemView
            {
                ActiveTextColor = Color.White,
                TextColor = Color.White,
                Border = new Thickness(1),
                ButtonBackgroundColor = colorStatus,
                ButtonActiveBackgroundColor = Color.Orange,
                RightImage = (FileImageSource)ImageSource.FromFile("arrowRight"),
                TextPosition = TextPosition.Right,
                RotateImages = true,
                Margin = new Thickness(0.5, 0, 0.5, 0),
                Padding = new Thickness(0, 0, 0, 0),
                FontSize = 13,
                StyleId = ItemInfoReflection.REQ_NUMBER,
                BorderColor = Color.Orange,
                ActiveBorderColor = Color.Red
            };

            // If building the content throws, the item is still returned, with its title but
            // without content.
            try
            {

                accordionItemView.Text = ItemInfoReflection.REFLECTION_TITLE + " - " + ItemInfoReflection.REFLECTION_DATE;

                var layoutContent = new StackLayout { Padding = new Thickness(2, 0, 0.5, 0.5), BackgroundColor = Xamarin.Forms.Color.White, Margin = new Thickness(0, 15, 00, 0) };
                layoutContent.Children.Add(BuildContent(ItemInfoReflection));
                accordionItemView.ItemContent = layoutContent;
            }
            catch
            { }

            return accordionItemView;
        }

        /// <summary>
        /// An item's content: its category, student and content as the list shows them, the answer editor (registered in
        /// EditorList) and the picture to attach (registered in MediaAnswerList), both with the
        /// StyleId REQ_NUMBER; then the answer and view-pictures buttons, whose StyleId is
        /// "REQ_NUMBER$$$CALVIRIX$$$TITLE$$$CALVIRIX$$$DATE".
        /// </summary>
        private View BuildContent(InfoReflection ItemInfoReflection)
        {
            // The category, student and content part comes from StdReflectionPage.TicketContent;
            // the editor, picture and buttons are appended to that returned layout.
            var content = StdReflectionPage.TicketContent(ItemInfoReflection);

            string reqNumber = ItemInfoReflection.REQ_NUMBER;
            var editor = new Editor() { StyleId = reqNumber, Placeholder = AppResources.Reflection_Answer, MaxLength = LenghtResponseContent, AutoSize = EditorAutoSizeOption.TextChanges, HeightRequest = 100 };
            // The Completed handler finds this editor again through its StyleId.
            editor.Completed += ObjEditorReflectionAnswer_Completed;
            EditorList[reqNumber] = editor;
            var mediaAnswer = new MediaAnswer()
            {
                ImageControl = new Image() { HeightRequest = 200 },
                AttachButton = new Button() { Text = AppResources.Reflection_SelectImage, StyleId = reqNumber, FontSize = 13 }
            };
            mediaAnswer.AttachButton.Clicked += ObjButtonAttachFile_Clicked;
            MediaAnswerList[reqNumber] = mediaAnswer;

            // Example: request "R1", title "T" and date "D" give
            // "R1$$$CALVIRIX$$$T$$$CALVIRIX$$$D". A title containing the separator would shift the
            // later parts.
            string key = reqNumber + "$$$CALVIRIX$$$" + ItemInfoReflection.REFLECTION_TITLE + "$$$CALVIRIX$$$" + ItemInfoReflection.REFLECTION_DATE;
            var btnAnswer = new Button() { Text = AppResources.Reflection_Answer, StyleId = key, FontSize = 13 };
            btnAnswer.Clicked += ObjButtonAnswerReflection_Clicked;
            var btnMedia = new Button() { Text = AppResources.Reflection_ViewInfoPicture, StyleId = key, FontSize = 13 };
            btnMedia.Clicked += ObjButtonViewMedia_Clicked;
            content.Children.Add(editor);
            content.Children.Add(mediaAnswer.ImageControl);
            content.Children.Add(mediaAnswer.AttachButton);
            content.Children.Add(new StackLayout() { Orientation = StackOrientation.Horizontal, Children = { btnAnswer, btnMedia } });
            return content;
        }

        /// <summary>
        /// Finds the request's MediaAnswer through the clicked button's StyleId, then lets the user
        /// pick one photo and shows it as the preview. An unknown key or any other exception is
        /// swallowed, so nothing changes.
        /// </summary>
        private async void ObjButtonAttachFile_Clicked(object sender, EventArgs e)
        {
            try
            {
                Button ButtonAttachTemp = (Button)sender;
                MediaAnswer MediaAnswerTemp = MediaAnswerList[ButtonAttachTemp.StyleId];

                await CrossMedia.Current.Initialize();
                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlert(AppResources.Reflection_SelectImage, AppResources.Reflection_NotSelectImage, AppResources.Reflection_OK);
                    return;
                }
                // Cancelling the picker returns null, which clears any photo picked earlier for
                // this request, its name and its image, before the method returns.
                MediaAnswerTemp.CrossMediaFile = await CrossMedia.Current.PickPhotoAsync();
                if (MediaAnswerTemp.CrossMediaFile == null)
                {
                    MediaAnswerTemp.AttachFileName = string.Empty;
                    MediaAnswerTemp.ImageControl.Source = null;
                    return;
                }

                // Only the last path segment is kept as the name; DoSave sends an upload only when
                // this name is non-empty.
                MediaAnswerTemp.AttachFileName = GetFileName(MediaAnswerTemp.CrossMediaFile.Path);
                // The stream factory reopens the picked file each time the image loads it, instead
                // of reusing one stream.
                MediaAnswerTemp.ImageControl.Source = ImageSource.FromStream(() => { return MediaAnswerTemp.CrossMediaFile.GetStream(); });

                MediaAnswerList[ButtonAttachTemp.StyleId] = MediaAnswerTemp;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Returns the text after the last '/': "/a/b/img.jpg" gives "img.jpg", a path with no '/'
        /// is returned whole, and a trailing '/' gives an empty string.
        /// </summary>
        private string GetFileName(string Path)
        {
            var TempPath = Path.Split('/');
            return TempPath[TempPath.Length - 1];
        }

        /// <summary>
        /// Looks up the editor registered under the sender's StyleId and copies the sender's text
        /// into it, so the dictionary entry holds the text Validate and DoSave read.
        /// </summary>
        private void ObjEditorReflectionAnswer_Completed(object sender, EventArgs e)
        {
            try
            {
                Editor editorTemp = (Editor)sender;
                EditorList[editorTemp.StyleId].Text = editorTemp.Text;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Validates the answer for the request in the button's StyleId, shows a notice if it is
        /// empty, and otherwise asks for confirmation before DoSave runs. Exceptions, such as a
        /// request number missing from EditorList, are swallowed.
        /// </summary>
        private async void ObjButtonAnswerReflection_Clicked(object sender, EventArgs e)
        {
            try
            {
                Button ClickedButton = (Button)sender;
                #region validate
                // The StyleId is split on the "$$$CALVIRIX$$$" separator and only the first part is
                // used here, as the request number that keys EditorList and MediaAnswerList; any
                // other parts are ignored on this path.
                var TempInfo = ClickedButton.StyleId.Split(new[] { @"$$$CALVIRIX$$$" }, StringSplitOptions.None);

                var ValidateResult = Validate(TempInfo[0]);

                if (ValidateResult.Length > 0)
                { 
                    await DisplayAlert(AppResources.Reflection_Notify, AppResources.Reflection_EnterAnswerContent, AppResources.Reflection_OK);
                }
                #endregion

                if (ValidateResult.Length == 0)
                {
                    if (ClickedButton != null)
                    {
                        var result = await DisplayAlert(AppResources.Reflection_Confirm, AppResources.Reflection_ConfirmMessage, AppResources.Reflection_Yes, AppResources.Reflection_No);

                        if (result)
                        {
                            await DoSave(ClickedButton);
                        }
                    }
                    else
                    {
                        ClickedButton.Text = AppResources.Reflection_SendAnswerFail;
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Returns an empty string when the request's editor has text and one message line when its
        /// text is null or empty. Whitespace-only text passes. An unregistered request number
        /// throws KeyNotFoundException.
        /// </summary>
        private string Validate(string ReqNbr)
        {
            StringBuilder sb = new StringBuilder();
            Editor AnswerEditor = EditorList[ReqNbr];
            if (AnswerEditor.Text != null)
            {
                if (AnswerEditor.Text.Length == 0)
                {
                    sb.AppendLine(AppResources.Reflection_EnterAnswerContent);
                }
            }
            else
            {
                sb.AppendLine(AppResources.Reflection_EnterAnswerContent);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Submits one answer. The button, editor and attach button are disabled during the send.
        /// If a picture was picked, it is uploaded first and the returned server file name goes
        /// into the answer. Every failure path re-enables the three controls and shows the failure
        /// text on the button.
        /// </summary>
        private async System.Threading.Tasks.Task DoSave(Button ClickedButton)
        {
            var TempInfo = ClickedButton.StyleId.Split(new[] { @"$$$CALVIRIX$$$" }, StringSplitOptions.None);
            // These lookups are outside the try, so an unknown request number throws to the caller
            // instead of reaching the catch below.
            MediaAnswer MediaAnswerTemp = MediaAnswerList[TempInfo[0]];
            Editor AnswerEditor = EditorList[TempInfo[0]];
            try
            {
                ClickedButton.Text = AppResources.Reflection_SendingAnswerContent;
                ClickedButton.IsEnabled = false;

                EditorList[TempInfo[0]].IsEnabled = false;
                MediaAnswerTemp.AttachButton.IsEnabled = false;
                var CurrentCrossMediaFile = MediaAnswerTemp.CrossMediaFile;

                var sFileSysName = string.Empty;

                if (MediaAnswerTemp.AttachFileName.Length > 0)
                {
                    var _Content = new MultipartFormDataContent();

                    // The form part is named "file", and its file name is the picked file's full
                    // path wrapped in quotes.
                    _Content.Add(new StreamContent(CurrentCrossMediaFile.GetStream()), "\"file\"", "\"" + CurrentCrossMediaFile.Path + "\"");

                    var httpClient = new HttpClient();

                    var _url = Path.WS_STUDENT_REFLECTION_UPLOAD;
                    var _response = await httpClient.PostAsync(_url, _Content);
                    // The upload reply is a JSON string: the stored file name, or "fail".
                    sFileSysName = JsonConvert.DeserializeObject<string>(await _response.Content.ReadAsStringAsync());
                }

                // Submission goes ahead unless the upload reply was "fail". With no picture,
                // sFileSysName stays empty, which still passes.
                if (sFileSysName != "fail" || sFileSysName == string.Empty)
                {
                    string sJson = JsonConvert.SerializeObject(new PhanAnhCommentImage()
                    {
                        REQ_NBR = TempInfo[0],
                        OPRID = Oprid,
                        ANS_TYPE = "1",
                        PA_ISVISIBLE = "1",
                        DESCRLONG = AnswerEditor.Text,
                        ATTACHSYSFILENAME = sFileSysName,
                        ATTACHUSERFILE = sFileSysName
                    });

                    var client = new HttpClient();
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var content = new StringContent(sJson, Encoding.UTF8, "application/json");

                    var url = Path.WS_STUDENT_REFLECTION_COMMENT_IMAGE_SUBMIT;
                    var response = await client.PostAsync(url, content);

                    if (response.IsSuccessStatusCode)
                    {
                        var strResult = await response.Content.ReadAsStringAsync();
                        // Success is detected by the substring "Success" anywhere in the body, not
                        // by parsing it.
                        if (strResult.Contains("Success"))
                        {
                            // The reload is not awaited and rebuilds every item, so the disabled
                            // controls are replaced, not re-enabled.
                            LoadReflectionNotAnswer();
                        }
                        else
                        {
                            ClickedButton.IsEnabled = true;
                            MediaAnswerTemp.AttachButton.IsEnabled = true;
                            AnswerEditor.IsEnabled = true;
                            ClickedButton.Text = AppResources.Reflection_SendAnswerFail;
                        }
                    }
                    else
                    {
                        ClickedButton.IsEnabled = true;
                        MediaAnswerTemp.AttachButton.IsEnabled = true;
                        AnswerEditor.IsEnabled = true;
                        ClickedButton.Text = AppResources.Reflection_SendAnswerFail;
                    }
                }
                else
                {
                    ClickedButton.IsEnabled = true;
                    MediaAnswerTemp.AttachButton.IsEnabled = true;
                    AnswerEditor.IsEnabled = true;
                    ClickedButton.Text = AppResources.Reflection_SendAnswerFail;
                }

            }
            catch (Exception)
            {
                ClickedButton.IsEnabled = true;
                MediaAnswerTemp.AttachButton.IsEnabled = true;
                AnswerEditor.IsEnabled = true;
                ClickedButton.Text = AppResources.Reflection_SendAnswerFail;
            }
        }

        /// <summary>
        /// Copies the request number, title and date from the button's StyleId into Settings, then
        /// navigates to the pictures page through the binding context's navigation service. A
        /// StyleId with fewer than three parts, or a different BindingContext, throws and is
        /// swallowed, so nothing happens.
        /// </summary>
        private async void ObjButtonViewMedia_Clicked(object sender, EventArgs e)
        {
            try
            {
                Button ButtonTemp = (Button)sender;
                var TempInfo = ButtonTemp.StyleId.Split(new[] { @"$$$CALVIRIX$$$" }, StringSplitOptions.None);
                Settings.REQ_NBR = TempInfo[0];
                Settings.REFLECTION_TITLE = TempInfo[1];
                Settings.REFLECTION_DATE = TempInfo[2];

                await (BindingContext as StdReflectionAnswerPageViewModel)._nav.NavigateAsync("StdViewMediaReflectionPage");
            }
            catch (Exception)
            { }
        }
    }
}
