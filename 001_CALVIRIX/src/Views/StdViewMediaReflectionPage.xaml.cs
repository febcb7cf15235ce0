/*
 * Shows the pictures attached to one reflection: the constructor starts a request built from the
 * stored user name, code and request number, and the reply is a JSON list of strings kept in
 * ListReflectionMedia. BuildGUIMediaContent then reads that list and adds to StackMedia a heading
 * and the downloaded student pictures, then a heading and the reply pictures, or a no-picture
 * label when the list is empty. The read-only properties fetch their values from Helpers.Settings
 * on every access, so the request and the title use whatever is stored at that moment. lblThongBao
 * serves as the loading label and turns into a try-again message on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CALVIRIX.Helpers;

using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdViewMediaReflectionPage : ContentPage
    {
        /// <summary>
        /// Filled only by LoadReflectionMedia from the response body; BuildGUIMediaContent reads it
        /// without a null check, so calling the build before a load finishes, or after a body of
        /// JSON null, throws inside the build and ends in its try-again label.
        /// </summary>
        public List<string> ListReflectionMedia;

        public string UserName
        {
            get { return Helpers.Settings.UserName; }
        }

        public string Code
        {
            get { return Helpers.Settings.Code; }
        }

        public string REQ_NBR
        {
            get { return Helpers.Settings.REQ_NBR; }
        }

        public string REFLECTION_TITLE
        {
            get { return Helpers.Settings.REFLECTION_TITLE; }
        }

        public string REFLECTION_DATE
        {
            get { return Helpers.Settings.REFLECTION_DATE; }
        }
        private string _oprid;

        public string Oprid
        {
            get { return _oprid; }
            set
            {
                // Ordinal comparison means assigning an identical string raises no change
                // notification, while a value differing only in case still counts as a change.
                if (string.Equals(_oprid, value, StringComparison.Ordinal))
                    return;
                _oprid = value;
                OnPropertyChanged();
            }
        }

        public StdViewMediaReflectionPage()
        {
            InitializeComponent();
            lblTitlePage.Text = CALVIRIX.Helpers.AppResources.Reflection_ViewInfoPicture;
            // Copied once here, so a user name stored later does not reach Oprid.
            this.Oprid = this.UserName;

            lblThongBao.IsVisible = true;
            // Not awaited: the constructor returns once the load reaches its first unfinished
            // await, and the media area stays empty behind the loading label until the build runs.
            LoadReflectionMedia();
        }

        private async void LoadReflectionMedia()
        {
            try
            {
                HttpClient client = new HttpClient();
                // The base path is followed by user name, code and request number with the literal
                // "$$$$$$" between each; for example parts "u", "c" and "r" give base +
                // "u$$$$$$c$$$$$$r". A malformed result makes the Uri constructor throw, which the
                // catch turns into the try-again text.
                Uri url = new Uri(string.Format("{0}{1}$$$$$${2}$$$$$${3}", Constant.Path.WS_STUDENT_REFLECTION_MEDIA_CUSTOM, UserName, this.Code, this.REQ_NBR));

                HttpResponseMessage response = await client.GetAsync(url);
                // On a non-success status, or any exception, the loading label asks to try again
                // and nothing is added.
                if (response.IsSuccessStatusCode)
                {
                    ListReflectionMedia = JsonConvert.DeserializeObject<List<string>>(await response.Content.ReadAsStringAsync());
                    await BuildGUIMediaContent();
                    // The loading label is hidden only after the build has finished; a build that
                    // failed has added the message to try again below what it drew.
                    lblThongBao.IsVisible = false;
                }
                else
                    lblThongBao.Text = CALVIRIX.Helpers.AppResources.TryAgain;
            }
            catch (Exception ex)
            {
                lblThongBao.Text = CALVIRIX.Helpers.AppResources.TryAgain;
            }
        }

        public async Task BuildGUIMediaContent()
        {
            try
            {
                // Shown as title, " - ", date, even when either stored value is empty.
                lblTitleReflection.Text = REFLECTION_TITLE + " - " + REFLECTION_DATE;

                bool isHaveReflectionMedia = false;
                bool isHaveResponseMedia = false;
                // Each entry is "<url>$$$CALVIRIX$$$<flag>", where flag "0" is a student picture
                // and "1" a reply picture. An entry without the separator has no index 1, so the
                // throw is caught below and the page stops part-built, with the message to try
                // again after what it drew.
                for (int i = 0; i < ListReflectionMedia.Count; i++)
                {
                    // For example "p$$$CALVIRIX$$$1" splits into "p" and "1". A flag other than
                    // "0" or "1" sets neither flag, so that entry is drawn nowhere yet still keeps
                    // Count above zero.
                    string[] arrListMedia = ListReflectionMedia[i].Split(new string[] { "$$$CALVIRIX$$$" }, StringSplitOptions.None);
                    if (arrListMedia[1] == "0")
                    {
                        isHaveReflectionMedia = true;
                    }
                    if (arrListMedia[1] == "1")
                    {
                        isHaveResponseMedia = true;
                    }
                }

                if (isHaveReflectionMedia)
                {
                    StackMedia.Children.Add(
                        new Label
                        {
                            FontSize = 16,
                            Text = CALVIRIX.Helpers.AppResources.Reflection_PictureReflectionStudent,
                            HorizontalOptions = LayoutOptions.Start,
                            TextColor = Color.Black,
                            TextDecorations = TextDecorations.Underline
                        });
                    
                    // Each group rescans the whole list, so all student pictures come before all
                    // reply pictures, each group in list order, whatever the order of entries in
                    // the list.
                    for (int i = 0; i < ListReflectionMedia.Count; i++)
                    {
                        string[] arrListMedia = ListReflectionMedia[i].Split(new string[] { "$$$CALVIRIX$$$" }, StringSplitOptions.None);
                        if (arrListMedia[1] == "0")
                        {
                            WebClient wc = new WebClient();
                            // Each picture is awaited in turn without blocking the calling thread;
                            // a failure on one picture ends the whole build, leaving later
                            // pictures and headings undrawn.
                            byte[] ByteArray = await wc.DownloadDataTaskAsync(arrListMedia[0]);
                            // The factory lambda makes a new MemoryStream over the same downloaded
                            // bytes each time the image asks for its stream.
                            Image image = new Image
                            {
                                Source = ImageSource.FromStream(() => new MemoryStream(ByteArray)),
                                HorizontalOptions = LayoutOptions.CenterAndExpand
                            };
                            StackMedia.Children.Add(image); ;
                        }
                    }
                }

                if (isHaveResponseMedia)
                {
                    StackMedia.Children.Add(
                        new Label
                        {
                            FontSize = 16,
                            Text = CALVIRIX.Helpers.AppResources.Reflection_PictureResponseCALVIRIX,
                            HorizontalOptions = LayoutOptions.Start,
                            TextColor = Color.Blue,
                            TextDecorations = TextDecorations.Underline
                        });
                    for (int i = 0; i < ListReflectionMedia.Count; i++)
                    {
                        string[] arrListMedia = ListReflectionMedia[i].Split(new string[] { "$$$CALVIRIX$$$" }, StringSplitOptions.None);
                        if (arrListMedia[1] == "1")
                        {
                            WebClient wc = new WebClient();
                            byte[] ByteArray = await wc.DownloadDataTaskAsync(arrListMedia[0]);
                            Image image = new Image
                            {
                                Source = ImageSource.FromStream(() => new MemoryStream(ByteArray)),
                                HorizontalOptions = LayoutOptions.CenterAndExpand
                            };
                            StackMedia.Children.Add(image); ;
                        }
                    }
                }

                // Only an empty list gets this label; a list whose entries all carry other flags
                // shows neither heading nor this label.
                if (ListReflectionMedia.Count == 0)
                {
                    StackMedia.Children.Add(
                        new Label
                        {
                            FontSize = 12,
                            Text = CALVIRIX.Helpers.AppResources.Reflection_NoPicture,
                            HorizontalOptions = LayoutOptions.Start,
                            TextColor = Color.Black,
                        });
                }
            }
            catch (Exception ex)
            {
                StackMedia.Children.Add(new Label { FontSize = 12, Text = CALVIRIX.Helpers.AppResources.TryAgain, HorizontalOptions = LayoutOptions.Start, TextColor = Color.Black });
            }
        }
    }
}
