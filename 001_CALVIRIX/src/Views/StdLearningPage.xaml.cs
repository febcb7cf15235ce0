/*
 * Fetches the signed-in user's online class list from a web service and shows it as nested
 * accordions: terms on the page, subjects inside each term, and a join link inside each subject.
 * Term and subject panels are built lazily: each click handler fills its own empty StackLayout
 * only the first time it runs. Settings.UserName and Settings.Code feed both web requests. The
 * join label's StyleId carries the room's server, meeting id and secret from GenerateStudentList
 * to OnJoinRoomTapped. OnJoinRoomTapped splits them apart again to request a room URL, which it
 * opens.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.CustomControls;
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class StdLearningPage : ContentPage
    {
        public StdLearningPage()
        {
            InitializeComponent();
            // The waiting text stays until LoadData gets a successful response or fails.
            lbTitle.Text = AppResources.OnlineBBB_Waiting;
            // LoadData is async void and not awaited, so the constructor returns while the request
            // is still in flight.
            LoadData();
        }

        /// <summary>
        /// Read from Settings on every access rather than cached, so both requests use whatever
        /// values Settings holds at that moment.
        /// </summary>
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
        /// <summary>
        /// Because this is async void, the catch is the only place its exceptions are handled. Any
        /// failure restores the title and shows lblError with the failure text.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                HttpClient client = new HttpClient();
                // The path is WS_CLASSLISTBBB followed by UserName, a fixed separator and Code;
                // OnJoinRoomTapped builds its path in the same way.
                Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}", Constant.Path.WS_CLASSLISTBBB, UserName, Code));
                HttpResponseMessage response = await client.GetAsync(uri);
                // On a non-success status neither branch runs, so the title keeps the waiting text
                // and lblError is left as it was.
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // The JSON literal null yields a null list and the NoClass message; an empty
                    // array yields an empty list, so no terms are added and the error is hidden.
                    List<MonHocBBB> classes = JsonConvert.DeserializeObject<List<MonHocBBB>>(content);
                    if (classes != null)
                    {
                        ProcessContent(classes);
                        lblError.IsVisible = false;
                    }
                    else
                    {
                        lblError.Text = AppResources.OnlineBBB_NoClass;
                        lblError.IsVisible = true;
                    }
                    // Reached in both branches, so the title is restored whether or not classes
                    // arrived.
                    lbTitle.Text = AppResources.OnlineBBB_Title;
                }
            }
            catch
            {
                lbTitle.Text = AppResources.OnlineBBB_Title;
                lblError.Text = AppResources.Fail;
                lblError.IsVisible = true;
            }
        }
        /// <summary>
        /// Groups the classes by CALVIRIX_TERM, keeping their input order within each term, then
        /// appends one collapsed accordion item per term to the page's accordion.
        /// </summary>
        private void ProcessContent(List<MonHocBBB> classes)
        {
            Dictionary<string, List<MonHocBBB>> classesByTerm = new Dictionary<string, List<MonHocBBB>>();
            foreach (MonHocBBB item in classes)
            {
                // A null CALVIRIX_TERM makes ContainsKey throw here, outside the try below; that
                // exception reaches the catch in LoadData.
                if (!classesByTerm.ContainsKey(item.CALVIRIX_TERM))
                {
                    classesByTerm.Add(item.CALVIRIX_TERM, new List<MonHocBBB>());
                }
                classesByTerm[item.CALVIRIX_TERM].Add(item);
            }
            try
            {
                // Keys sort in descending string order, not numeric order; for example, terms "10"
                // and "9" come out as "9" then "10".
                foreach (string key in classesByTerm.Keys.OrderByDescending(k => k))
                {
                    List<MonHocBBB> termClasses = classesByTerm[key];
                    // Every list in classesByTerm has at least one item, because a key is only
                    // added together with its first entry, so termClasses[0] is always present.
                    AccordionItemView item = new AccordionItemView()
                    {
                        Text = AppResources.Grading_Strm + "  " + termClasses[0].CALVIRIX_TERM,
                        IsOpen = false,
                        ActiveTextColor = Xamarin.Forms.Color.White,
                        TextColor = Xamarin.Forms.Color.White,
                        Border = new Thickness(0),
                        ButtonBackgroundColor = Xamarin.Forms.Color.FromHex("#0067B7"),
                        ButtonActiveBackgroundColor = Xamarin.Forms.Color.FromHex("#d9534f"),
                        RightImage = "rightarrow",
                        ActiveRightImage = "downarrow",
                        TextPosition = TextPosition.Left,
                        RotateImages = true
                    };
                    // The panel starts empty and gets its subject list on the term's first click.
                    StackLayout stackLayout = new StackLayout()
                    {
                        Padding = new Thickness(0, .5, 0, .5),
                        BackgroundColor = Xamarin.Forms.Color.White
                    };
                    // The handler captures this iteration's stackLayout and termClasses, so each
                    // term panel fills only its own content.
                    item.OnClick += (s, e) =>
                    {
                        // The count check makes the fill happen once; later clicks reuse the list
                        // already built.
                        if (stackLayout.Children.Count == 0)
                        {
                            stackLayout.Children.Add(GenerateClassList(termClasses));
                        }
                    };
                    item.ItemContent = stackLayout;
                    // Items are appended in the sorted key order, so the first term in that order
                    // appears at the top.
                    accordion.Children.Add(item);
                }
            }
            catch { }
        }
        private View GenerateClassList(List<MonHocBBB> termClasses)
        {
            // This local hides the page's accordion, so subject items go into a new nested view
            // returned to the caller. KeepOnlyOneItemOpen makes opening one subject close the
            // others within the same term.
            var accordion = new AccordionView()
            {
                KeepOnlyOneItemOpen = true,
                Spacing = 0
            };
            foreach (MonHocBBB subject in termClasses)
            {
                // The default blue applies to any status except the exact, case-sensitive string
                // "false", including a null status.
                string color = "#0000FF";
                if (subject.CALVIRIX_BBB_STATUS == "false")
                {
                    color = "#74abe2";
                }
                AccordionItemView item = new AccordionItemView()
                {
                    Text = subject.CALVIRIX_SUBJECT,
                    IsOpen = false,
                    ActiveTextColor = Xamarin.Forms.Color.White,
                    TextColor = Xamarin.Forms.Color.White,
                    Border = new Thickness(0),
                    ButtonBackgroundColor = Xamarin.Forms.Color.FromHex(color),
                    ButtonActiveBackgroundColor = Xamarin.Forms.Color.FromHex("#3fa45b"),
                    TextPosition = TextPosition.Left,
                    RotateImages = true
                };
                StackLayout stackLayout = new StackLayout()
                {
                    Padding = new Thickness(0, .5, 0, .5),
                    BackgroundColor = Xamarin.Forms.Color.White
                };
                item.OnClick += (s, e) =>
                {
                    // Same lazy, one-time fill as the term panels, built per subject from its
                    // captured subject.
                    if (stackLayout.Children.Count == 0)
                    {
                        stackLayout.Children.Add(GenerateStudentList(subject));
                    }
                };
                item.ItemContent = stackLayout;
                accordion.Children.Add(item);
            }
            return accordion;
        }
        /// <summary>
        /// The content of an open subject: the link that joins its room, which carries the room's
        /// server, meeting id and secret for OnJoinRoomTapped.
        /// </summary>
        private View GenerateStudentList(MonHocBBB subject)
        {
            // C# string concatenation treats a null field as empty, so a missing value still
            // leaves both separators in place.
            var join = new Label()
            {
                FontSize = 13,
                Text = AppResources.OnlineBBB_JoinRoom,
                TextColor = Color.White,
                StyleId = subject.CALVIRIX_SERVERNAME + "$$CALVIRIX$$" + subject.CALVIRIX_MEETINGID + "$$CALVIRIX$$" + subject.CALVIRIX_SECRET
            };
            var tap = new TapGestureRecognizer();
            // Every join label gets its own recognizer but shares one handler, which finds the
            // tapped label through its sender.
            tap.Tapped += OnJoinRoomTapped;
            join.GestureRecognizers.Add(tap);
            return new StackLayout()
            {
                Padding = new Thickness(5, 0.5, 0.5, 1),
                BackgroundColor = Color.FromHex("#3399FF"),
                Children = { join }
            };
        }
        /// <summary>
        /// Any exception, such as a bad cast, a short split or a network error, is swallowed, and
        /// lblError is left unchanged.
        /// </summary>
        private async void OnJoinRoomTapped(object s, EventArgs e)
        {
            try
            {
                HttpClient client = new HttpClient();
                // For example, "s1$$CALVIRIX$$m1$$CALVIRIX$$k1" splits into "s1", "m1" and "k1".
                // With fewer than three parts, the indexing below throws and the catch ends the
                // tap silently.
                string[] parts = ((Label)s).StyleId.Split(new string[] { "$$CALVIRIX$$" }, StringSplitOptions.None);
                string servername = parts[0];
                string meetingid = parts[1];
                string secret = parts[2];
                // UserName appears twice: in the path with Code, and again as the Fullname query
                // value.
                Uri uri = new Uri(Constant.Path.WS_JOINROOMBBB + UserName + "$$$$$$" + Code+"&Servername="+ servername + "&MeetingID="+ meetingid + "&Fullname="+UserName+"&Secret="+secret);
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // The body is a JSON string literal, so the quoted "false" becomes false. A
                    // JSON null becomes null, passes the check below, and then throws at Split,
                    // which the catch swallows.
                    string url = JsonConvert.DeserializeObject<string>(content);
                    if(url != "false")
                    {
                        // Only the text before the first separator is opened; afterwards the label
                        // is disabled and turned red, and any earlier error is hidden.
                        Device.OpenUri(new Uri(url.Split(new string[] { "$$CALVIRIX$$" }, StringSplitOptions.None)[0]));
                        ((Label)s).IsEnabled = false;
                        ((Label)s).TextColor = Color.Red;
                        lblError.IsVisible = false;
                    }
                    else
                    {
                        // A "false" reply from the service is the only case in this handler that
                        // shows an error message.
                        lblError.Text = AppResources.OnlineBBB_Error;
                        lblError.IsVisible = true;
                    }
                }
            }
            catch { }
        }
    }
}
