/*
 * Builds a new reflection from a category, a title, content and an optional photo, then submits
 * it. The constructor starts two loads that run without being awaited: one fills the category
 * picker and one sets the maximum lengths of the title and content editors. The picker handler
 * stores the chosen category code, and PickPhoto_Clicked stores the picked file and its name.
 * DoSave reads these fields, uploads the photo first as multipart form data, and then puts the
 * returned file name into a JSON submit. When the reply contains "Success", the page navigates to
 * StdReflectionPage through the view model's navigation.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.ViewModels;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Plugin.Media;
using Plugin.Media.Abstractions;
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
	public partial class StdSendReflectionPage : ContentPage
	{
        public string UserName { get { return Settings.UserName; } }
        public string Code { get { return Settings.Code; } }

        string oprid;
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

        /// <summary>
        /// Holds the text before the first '-' of the chosen picker item. It stays null until the
        /// user picks, and Validate rejects it while it is empty.
        /// </summary>
        public string SelectCategoryReflection;
        public List<string> ListReflectionCategory;
        /// <summary>
        /// This field is set together with AttachFileName by PickPhoto_Clicked, and DoSave reads
        /// its stream only when AttachFileName is non-empty.
        /// </summary>
        private MediaFile _mediaFile;
        public string AttachFileName = string.Empty;
       
        public  StdSendReflectionPage()
		{
			InitializeComponent();
            Oprid = UserName;
            // The two loads run at the same time and the page is usable before either finishes, so
            // the picker can be opened while still empty and the editors start with their default
            // limits.
            LoadReflectionCategory();
            LoadReflectionSetting();


        }

        private async void LoadReflectionCategory()
        {
            try
            {
                HttpClient client = new HttpClient();
                // The URL is built as the base path, the user name, the literal separator and then
                // the code.
                Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}", Constant.Path.WS_STUDENT_REFLECTION_CATEGORY, UserName, Code));
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    ListReflectionCategory = JsonConvert.DeserializeObject<List<string>>(result);
                    for (int i = 0; i < ListReflectionCategory.Count; i++)
                    {
                        // Items are appended without clearing the picker first, and this method is
                        // called only from the constructor, so the list fills once.
                        PCategoryReflection.Items.Add(ListReflectionCategory[i]);
                    }
                }
            }
            catch (Exception ex) { }
        }

        private async void LoadReflectionSetting()
        {
            try
            {
                HttpClient client = new HttpClient();
                Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}", Constant.Path.WS_STUDENT_REFLECTION_SETTING, UserName, Code));
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // The response is a JSON string holding two numbers separated by the marker;
                    // the first limits the title length and the second the content length.
                    // "100$$$CALVIRIX$$$2000" gives 100 and 2000. A malformed value is swallowed
                    // and the editors keep their default limits.
                    String Setting = JsonConvert.DeserializeObject<string>(result);
                    string[] SettingInput = Setting.Split("$$$CALVIRIX$$$");
                    // The title limit is set before the content is parsed, so a reply with a bad
                    // second part still applies the title limit before the exception is swallowed.
                    txtReflectionTitle.MaxLength = Convert.ToInt32(SettingInput[0]);
                    txtReflectionContent.MaxLength = Convert.ToInt32(SettingInput[1]);
                }
            }
            catch { }
        }
        private void PCategoryReflection_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            Picker picker = (Picker)sender;
            try
            {
                if (picker.SelectedIndex != -1)
                {
                    // An item "A1-Some name" gives "A1", and an item with no '-' keeps its whole
                    // text. When the index is -1 the earlier value is kept.
                    string[] category_code = picker.Items[picker.SelectedIndex].ToString().Split('-');
                    SelectCategoryReflection = category_code[0];
                }
            }
            catch (Exception ex)
            {

            }
        }

        string Validate()
        {
            StringBuilder valid = new StringBuilder();

            if (string.IsNullOrEmpty(SelectCategoryReflection))
                valid.AppendLine(AppResources.Reflection_SelectSendCategory);

            if (string.IsNullOrEmpty(txtReflectionTitle.Text))
                valid.AppendLine(AppResources.Reflection_EnterTitleSend);

            if (string.IsNullOrEmpty(txtReflectionContent.Text))
                valid.AppendLine(AppResources.Reflection_EnterContentSend);


            return valid.ToString();
        }

        async void PickPhoto_Clicked(System.Object sender, System.EventArgs e)
        {
            // Initialize has to finish before IsPickPhotoSupported can be read.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert(AppResources.Reflection_SelectImage, AppResources.Reflection_NotSelectImage, AppResources.Reflection_OK);
                return;
            }
            var file = await CrossMedia.Current.PickPhotoAsync(null);

            // Cancelling the picker sets the file to null and clears any earlier pick, its name
            // and its image.
            _mediaFile = file;
            if (_mediaFile == null)
            {
                AttachFileName = string.Empty;
                FileImage.Source = null;
                return;
            }

            GetFileName(_mediaFile.Path);
            // The factory opens a new stream each time the image loads, reading _mediaFile at that
            // moment.
            FileImage.Source = ImageSource.FromStream(() =>
            {
                return _mediaFile.GetStream();
            });
        }

        void GetFileName(string Path)
        {
            // The name is the last segment after '/': "/storage/x/img01.jpg" gives "img01.jpg",
            // and a path with no '/' gives the whole path.
            string[] file_paths = Path.Split('/');
            AttachFileName = file_paths[(file_paths.Length - 1)];
        }

        async void btnSendReflection_Clicked(System.Object sender, System.EventArgs e)
        {
            string Validate_Message = Validate();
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
                lblSendResult.Text = AppResources.Reflection_SendingReflection;
                string AttachFile = string.Empty;

                if (AttachFileName.Length > 0)
                {

                    //Send Image
                    string url = Constant.Path.WS_STUDENT_REFLECTION_UPLOAD;
                    var formcontent = new MultipartFormDataContent();
                    // The part name and the file name are sent with literal quotes around them,
                    // and the file name is the full local path, not AttachFileName.
                    formcontent.Add(new StreamContent(_mediaFile.GetStream()), "\"file\"", "\"" + _mediaFile.Path + "\"");
                    var httpClient = new System.Net.Http.HttpClient();
                    var response = await httpClient.PostAsync(url, formcontent);

                    var responseString = await response.Content.ReadAsStringAsync();

                    // The upload reply is read as a JSON string, either a stored file name or
                    // "fail"; the HTTP status is not checked here.
                    AttachFile = JsonConvert.DeserializeObject<string>(responseString);

                }

                // The submit goes ahead unless the upload returned "fail". With no photo,
                // AttachFile stays empty and also gets through. On "fail" the buttons were never
                // disabled, so only the message changes.
                if (AttachFile != "fail" || AttachFile == string.Empty)
                {
                    // Both buttons are turned off during the submit. They are turned back on after
                    // a failure, but stay off after a success because the page navigates away.
                    btnSendReflection.IsEnabled = false;
                    btnAddtachFile.IsEnabled = false;
                    List<AttachFilePhanAnh> lstfile = new List<AttachFilePhanAnh>();

                    // The uploaded name fills both constructor arguments, and the image list is
                    // sent as null when nothing was uploaded.
                    if (AttachFile != "fail" && AttachFile.Length > 0)
                        lstfile.Add(new AttachFilePhanAnh(AttachFile, AttachFile));

                    string DataSend = JsonConvert.SerializeObject(new PhanAnh()
                    {
                        OPRID = Oprid,
                        CALVIRIX_TITLE = txtReflectionTitle.Text,
                        PHANANH_TYPE = SelectCategoryReflection,
                        DESCRLONG = txtReflectionContent.Text,
                        CALVIRIX_PHANANH_IMG = AttachFile != "fail" && AttachFile.Length > 0 ? lstfile : null

                    });
                    HttpClient client = new HttpClient();
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    HttpContent formcontent = new StringContent(DataSend, Encoding.UTF8, "application/json");
                    string url = Constant.Path.WS_STUDENT_REFLECTION_SUBMIT;

                    HttpResponseMessage response = await client.PostAsync(url, formcontent);

                    if (response.IsSuccessStatusCode)
                    {
                        var responseString = await response.Content.ReadAsStringAsync();
                        // As on the comment page, success is found by looking for the substring in
                        // the body.
                        if (responseString.Contains("Success"))
                        {
                            lblSendResult.IsVisible = true;
                            lblSendResult.Text = AppResources.Reflection_SendReflectionSuccess;
                            btnSendReflection.IsEnabled = false;
                            btnAddtachFile.IsEnabled = false;
                            // Navigation depends on BindingContext being a
                            // StdSendReflectionPageViewModel that exposes _nav.
                            var viewModel = BindingContext as StdSendReflectionPageViewModel;
                            await viewModel._nav.NavigateAsync("StdReflectionPage");
                        }
                        else
                        {
                            lblSendResult.IsVisible = true;
                            lblSendResult.Text = AppResources.Reflection_SendReflectionFail;
                            btnSendReflection.IsEnabled = true;
                            btnAddtachFile.IsEnabled = true;
                        }

                    }
                    else
                    {
                        lblSendResult.Text = AppResources.Reflection_SendReflectionFail;
                        btnSendReflection.IsEnabled = true;
                        btnAddtachFile.IsEnabled = true;
                    }
                }
                else
                    lblSendResult.Text = AppResources.Reflection_SendReflectionFail;
            }
            catch (Exception ex)
            {
                // Any exception, whether from the upload, reading the stream, the submit or
                // navigating, lands here, shows the failure text and turns both buttons back on.
                lblSendResult.IsVisible = true;
                lblSendResult.Text = AppResources.Reflection_SendReflectionFail;
                btnSendReflection.IsEnabled = true;
                btnAddtachFile.IsEnabled = true;
            }
        }
    }
}
