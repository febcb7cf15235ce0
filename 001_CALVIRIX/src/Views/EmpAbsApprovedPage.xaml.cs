/*
 * Builds a page listing absence requests that await the signed-in user's approval, and sends each
 * approve or deny decision back to the same web service. The constructor starts LoadData, which
 * fetches the requests as JSON. ProcessContent then turns each request into an accordion item with
 * details, a comment box and two buttons. A button click fills in the request's ACTION and
 * COMMENTS, then SaveApprovalAsync posts it. On success the item is hidden after a pause, and the
 * empty-state panel appears once no item is visible. EnableButton switches both buttons between
 * their active and disabled looks.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpAbsApprovedPage : ContentPage
    {
        /// <summary>
        /// Holds the array last deserialized by LoadData; each item is passed to ProcessContent and
        /// later mutated and posted by SaveApprovalAsync.
        /// </summary>
        AbsenseNeededApproval[] requests;

        public EmpAbsApprovedPage()
        {
            InitializeComponent();
            // LoadData is async void, so the constructor returns before the data arrives and the
            // page shows first.
            LoadData();
        }

        /// <summary>
        /// Both properties read Settings on every access, so a changed setting is picked up on the
        /// next load.
        /// </summary>
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;

        private async void LoadData()
        {
            try
            {
                HttpClient client = new HttpClient();
                // The GET goes to the same endpoint that SaveApprovalAsync posts to, with the user
                // name and code appended to the path.
                var uri = new Uri($"{Constant.Path.WS_ABSENSE_APPROVAL}{UserName}$$$$$${Code}");
                HttpResponseMessage response = await client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    requests = JsonConvert.DeserializeObject<AbsenseNeededApproval[]>(content);

                    // An empty array shows the no-data panel instead of building accordion items.
                    if (requests.Length > 0)
                    {
                        panelNoData.IsVisible = false;
                        ProcessContent(requests);
                    }
                    else
                    {
                        panelNoData.IsVisible = true;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// One accordion item a request: its details, the approver's comments, and Approve / Deny,
        /// which send the decision.
        /// </summary>
        private void ProcessContent(AbsenseNeededApproval[] approvals)
        {
            // Clearing first means a repeated call replaces the items instead of appending
            // duplicates.
            accordion.Children.Clear();
            foreach (var approval in approvals)
            {
                var item = new AccordionItemView
                {
                    Text = approval.BGN_DT.ToString("dd/MM/yyyy") + " - " + approval.EMP_NAME,
                    IsOpen = false,
                    ActiveTextColor = Color.White,
                    TextColor = Color.White,
                    Border = 0,
                    ButtonBackgroundColor = Color.FromHex("#0067B7"),
                    ButtonActiveBackgroundColor = Color.FromHex("#d9534f"),
                    RightImage = "arrowRight",
                    TextPosition = TextPosition.MiddleLeft,
                    RotateImages = true
                };

                var details = new Grid();
                details.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
                details.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
                // A flat array of label/value pairs, six pairs in all: pair r sits at indices 2r
                // and 2r+1.
                var rows = new[]
                {
                    AppResources.AbsenseApproval_EmpName, approval.EMP_NAME,
                    AppResources.AbsenseApproval_AbsenseType, approval.PIN_TAKE_NUM_DESCR + " (" + approval.ABSENCE_REASON_DESCR + ")",
                    AppResources.AbsenseApproval_BeginDate, approval.BGN_DT.ToString("dd/MM/yyyy"),
                    AppResources.AbsenseApproval_EndDate, approval.END_DT.ToString("dd/MM/yyyy"),
                    AppResources.AbsenseApproval_Duration, approval.DURATION_ABS + " " + AppResources.AbsenseApproval_Hours,
                    AppResources.AbsenseApproval_Comments, approval.EMP_COMMENTS
                };
                // Example: row 2 takes rows[4] (begin-date label) into column 0 and rows[5] (the
                // formatted date) into column 1. The column widths are split 30 to 70.
                for (var row = 0; row < rows.Length / 2; row++)
                {
                    details.Children.Add(new Label { FontSize = 14, Text = rows[2 * row] }, 0, 1, row, row + 1);
                    details.Children.Add(new Label { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = rows[2 * row + 1] }, 1, 2, row, row + 1);
                }

                var comments = new Editor { FontSize = 14, HeightRequest = 60, Placeholder = AppResources.AbsenseApproval_ApprovalComments };
                var approve = new Button { Text = AppResources.AbsenseApproval_Approve, HorizontalOptions = LayoutOptions.FillAndExpand };
                var deny = new Button { Text = AppResources.AbsenseApproval_Deny, HorizontalOptions = LayoutOptions.FillAndExpand };
                var validate = new Label { FontSize = 14, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.Center };
                // A null label is allowed here because EnableButton only touches it when
                // disabling.
                EnableButton(approve, deny, null, true);

                // Declared inside the loop, so each handler captures this iteration's approval,
                // editor and item. The "A" or "D" it stores is read back later to choose the
                // success message.
                async void Decide(string action)
                {
                    // Disabling both buttons before the request keeps a second tap from sending
                    // another decision while one is pending.
                    EnableButton(approve, deny, validate, false);
                    approval.ACTION = action;
                    approval.COMMENTS = comments.Text;
                    await SaveApprovalAsync(approval, approve, deny, validate, item);
                }
                approve.Clicked += (sender, e) => Decide("A");
                deny.Clicked += (sender, e) => Decide("D");

                var buttons = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { approve, deny } };
                item.ItemContent = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(2, 0, 0.5, 0.5),
                    Children = { details, comments, buttons, validate }
                };
                accordion.Children.Add(item);
            }
        }

        private async Task SaveApprovalAsync(AbsenseNeededApproval approvalDetail, Button approveButton, Button denyButton, Label validateLabel, AccordionItemView view)
        {
            try
            {
                // The decision time is stamped just before serialization, so it travels in the
                // posted JSON.
                approvalDetail.ACTION_DT = DateTime.Now;
                string json = JsonConvert.SerializeObject(approvalDetail);

                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(Constant.Path.WS_ABSENSE_APPROVAL, content);

                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    // Any response body containing the text "true" counts as accepted. Anything
                    // else re-enables the buttons so the user can retry.
                    if (result.Contains("true"))
                    {
                        validateLabel.Text = approvalDetail.ACTION == "A" ? AppResources.AbsenseApproval_ApproveSuccess : AppResources.AbsenseApproval_DenySuccess;

                        // The success message stays visible for five seconds before the item is
                        // hidden. The buttons stay disabled, so the request can't be decided
                        // twice.
                        await Task.Delay(5000);
                        view.IsVisible = false;

                        var isEmpty = true;
                        // Items are hidden, not removed, so emptiness is judged by checking
                        // whether any child is still visible.
                        foreach (AccordionItemView item in accordion.Children)
                        {
                            if (item.IsVisible)
                            {
                                isEmpty = false;
                                break;
                            }
                        }

                        // The last decided item hides the whole accordion and shows the no-data
                        // panel.
                        if (isEmpty)
                        {
                            accordion.IsVisible = false;
                            panelNoData.IsVisible = true;
                        }
                    }
                    else
                    {
                        validateLabel.Text = AppResources.AbsenseApproval_Failed;
                        EnableButton(approveButton, denyButton, null, true);
                    }
                }
                else
                {
                    //show error message
                    validateLabel.Text = AppResources.AbsenseApproval_Failed;
                    EnableButton(approveButton, denyButton, null, true);
                }
            }
            catch
            {
                // A thrown exception gets the same failure text and button reset as a rejected
                // response.
                validateLabel.Text = AppResources.AbsenseApproval_Failed;
                EnableButton(approveButton, denyButton, null, true);
            }
        }

        /// <summary>
        /// When enabling, the validate label is ignored, so callers pass null. When disabling, it
        /// must be non-null because the processing text is written to it.
        /// </summary>
        private void EnableButton(Button approveButton, Button denyButton, Label validate, bool isEnabled)
        {
            if (isEnabled)
            {
                approveButton.TextColor = Color.White;
                approveButton.BackgroundColor = Color.FromHex("#0067B7");
                approveButton.IsEnabled = true;

                denyButton.TextColor = Color.White;
                denyButton.BackgroundColor = Color.FromHex("#FF0000");
                denyButton.IsEnabled = true;
            }
            else
            {
                approveButton.IsEnabled = false;
                approveButton.BackgroundColor = Color.LightGray;

                denyButton.IsEnabled = false;
                denyButton.BackgroundColor = Color.LightGray;

                validate.Text = AppResources.AbsenseApproval_Processing;
            }
        }
    }
}
