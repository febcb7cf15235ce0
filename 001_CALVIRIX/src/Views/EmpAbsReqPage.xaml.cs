/*
 * Shows the signed-in user's remaining leave balances and a collapsible history of their absence
 * requests, and opens the page for filing a new one. Each time the page appears, the history
 * accordion is cleared and hidden, and LoadData fetches an AbsenseData object over HTTP, stores it
 * in MyAbsenseData and passes it to ProcessUI to fill the balance labels. The history is built
 * only when OnShowHistory fires: ShowHistory turns each AbsenseRequestHistory entry into an
 * accordion item through MakeStep, whose body comes from BuildContent. OnSubmitRequestAsync
 * serializes the same MyAbsenseData into Settings.ObjectParameter before navigating, so that field
 * is the state shared by loading, display and submission.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

using Xamarin.Forms;

using CALVIRIX.ViewModels;
using CALVIRIX.Models;
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using Xamarin.CustomControls;

namespace CALVIRIX.Views
{
    public partial class EmpAbsReqPage : ContentPage
    {

        /// <summary>
        /// Holds the last response from LoadData; it stays null until a request succeeds, and
        /// ShowHistory and OnSubmitRequestAsync read it.
        /// </summary>
        private AbsenseData _myAbsenseData;

        public EmpAbsReqPage()
        {
            InitializeComponent();
        }

        public string UserName { get { return Settings.UserName; } }

        public string Code { get { return Settings.Code; } }

        public AbsenseData MyAbsenseData
        {
            get
            {
                return _myAbsenseData;
            }
            set
            {
                // Compared with object.Equals, so assigning a value equal to the current one
                // raises no change notification.
                if (object.Equals(_myAbsenseData, value))
                {
                    return;
                }

                _myAbsenseData = value;

                this.OnPropertyChanged("MyAbsenseData");
            }
        }

        protected override void OnAppearing()
        {
            // The accordion and the history label are reset on every appearance, so returning to
            // the page always shows the balances view until the history is requested again.
            accordion.Children.Clear();
            lbHistory.IsVisible = false;
            LoadData();
        }

        /// <summary>
        /// Declared async void, so callers cannot await it, and any exception is caught here and
        /// ignored, leaving the labels as they were.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                var client = new HttpClient();
                // The request URL is the service path followed by UserName and Code, joined by a
                // fixed separator string.
                var uri = new Uri(string.Format("{0}{1}$$$$$${2}", Path.WS_ABSENSE_REQUEST, UserName, Code));
                var response = await client.GetAsync(uri);

                // A non-success status skips both assignment and display, so MyAbsenseData keeps
                // its earlier value.
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    MyAbsenseData = JsonConvert.DeserializeObject<AbsenseData>(result);
                    ProcessUI(MyAbsenseData);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void ShowHistory(AbsenseData absenseData) {
            try
            {
                accordion.Children.Clear();
                lbHistory.IsVisible = true;

                // Null data, a null history list or an empty one all fall through to the no-data
                // panel instead of leaving the accordion blank.
                if (absenseData != null && absenseData.AbsenseRequestHistory != null && absenseData.AbsenseRequestHistory.Count > 0)
                {
                    panelNoData.IsVisible = false;

                    foreach(AbsenseHistory item in absenseData.AbsenseRequestHistory)
                    {
                        accordion.Children.Add(MakeStep(item));
                    }
                }
                else
                {
                    panelNoData.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void ProcessUI(AbsenseData absenseData) {
            try
            {
                // Needs exactly two balance entries; if either key "NO" or "NP" is missing, the
                // lookup throws and the catch below leaves all four labels unchanged.
                if (absenseData != null && MyAbsenseData.RemainingLeave != null && MyAbsenseData.RemainingLeave.Count == 2)
                {
                    // Days are rounded to one decimal with Math.Round's default to-even rule, so a
                    // balance of 1.25 displays as 1.2.
                    lblSickLeaveDays.Text = string.Format("{0}", Math.Round(MyAbsenseData.RemainingLeave["NO"],1));
                    lblAnnualLeaveDays.Text = string.Format("{0}", Math.Round(MyAbsenseData.RemainingLeave["NP"],1));
                    // Hours are the unrounded day value times 8, so the same 1.25 days displays as
                    // 10 hours.
                    lblSickLeaveHours.Text = string.Format("{0}", MyAbsenseData.RemainingLeave["NO"] * 8 );
                    lblAnnualLeaveHours.Text = string.Format("{0}", MyAbsenseData.RemainingLeave["NP"] * 8 );
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Handler for the history control; it builds the list from whatever MyAbsenseData holds at
        /// the moment of the tap.
        /// </summary>
        void OnShowHistory(object sender, EventArgs args)
        {
            ShowHistory(MyAbsenseData);
        }

        async void OnSubmitRequestAsync(object sender, EventArgs args)
        {
            // Relies on the BindingContext being an EmpAbsReqPageViewModel, whose nav member
            // performs the navigation.
            var viewModel = this.BindingContext as EmpAbsReqPageViewModel;

            // The current data is serialized into Settings.ObjectParameter before navigating, so
            // the value is already stored when EmpAddAbsReqPage is pushed.
            Settings.ObjectParameter = JsonConvert.SerializeObject(MyAbsenseData);
            await viewModel.nav.NavigateAsync(@"EmpAddAbsReqPage");
        }

        private AccordionItemView MakeStep(AbsenseHistory currentRequest)
        {

            // The header shows the begin date and the absence type; requests with status "S" get a
            // red button and all other statuses a blue one.
            AccordionItemView myItem = new AccordionItemView()
            {
                Text = currentRequest.BGN_DT.ToString("dd/MM/yyyy") + " - " + currentRequest.PIN_TAKE_NUM_DESCR,
                IsOpen = false,
                ActiveTextColor = Color.White,
                TextColor = Color.White,
                Border = 0,
                ButtonBackgroundColor = (currentRequest.WF_STATUS == "S") ? Color.FromHex("#FF0000") : Color.FromHex("#0067B7"),
                ButtonActiveBackgroundColor = Color.FromHex("#d9534f"),
                RightImage = "arrowRight",
                TextPosition = TextPosition.MiddleLeft,
                RotateImages = true
            };

            // If building the body throws, the item is still returned with its header but without
            // ItemContent.
            try
            {
                //Create stack layout for your Content that will be displayed when the AccordionItem is open
                var viewContent = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(2, 0, 0.5, 0.5),
                    Margin = new Thickness(0, 15, 0, 0)
                };
                viewContent.Children.Add(BuildContent(currentRequest));

                myItem.ItemContent = viewContent;
            }
            catch (Exception ex)
            {

            }

            return myItem;
        }

        /// <summary>
        /// Builds the detail body as three stacked blocks: the request fields, the employee
        /// comment, and, unless the status is "S", the approval comment.
        /// </summary>
        private StackLayout BuildContent(AbsenseHistory currentRequest) {

            var viewBuild = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(2, 0, 0.5, 0.5)
            };

            try { 

                viewBuild.Children.Add(new Label() { FontSize = 16, FontAttributes = FontAttributes.Bold, Text = AppResources.AbsenseApproval_RequestDetail });

                // Each two-column grid splits its width 30 to 70 between the caption and the
                // value; the Add calls give left, right, top and bottom cells, so 0, 1, 2, 3
                // places a caption in column 0, row 2.
                Grid gridLLeaveAbs = new Grid();
                gridLLeaveAbs.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(30, GridUnitType.Star)
                });
                gridLLeaveAbs.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(70, GridUnitType.Star)
                });

                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, Text = AppResources.AbsenseApproval_EmpName }, 0, 1, 0, 1);
                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = currentRequest.EMP_NAME }, 1, 2, 0, 1);

                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, Text = AppResources.AbsenseApproval_AbsenseType }, 0, 1, 1, 2);
                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = currentRequest.PIN_TAKE_NUM_DESCR + " (" + currentRequest.ABSENCE_REASON_DESCR + ")" }, 1, 2, 1, 2);

                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, Text = AppResources.AbsenseApproval_BeginDate }, 0, 1, 2, 3);
                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = currentRequest.BGN_DT.ToString("dd/MM/yyyy") }, 1, 2, 2, 3);

                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, Text = AppResources.AbsenseApproval_EndDate }, 0, 1, 3, 4);
                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = currentRequest.END_DT.ToString("dd/MM/yyyy") }, 1, 2, 3, 4);

                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, Text = AppResources.AbsenseApproval_Duration }, 0, 1, 4, 5);
                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = currentRequest.DURATION_ABS.ToString() + " " + AppResources.AbsenseApproval_Hours }, 1, 2, 4, 5);

                // Maps the status codes to localized text; only "A", "D" and "S" are known here.
                Dictionary<string, string> statusList = new Dictionary<string, string>();
                statusList.Add("A", AppResources.AbsenseApproval_StatusApproved);
                statusList.Add("D", AppResources.AbsenseApproval_StatusDenied);
                statusList.Add("S", AppResources.AbsenseApproval_StatusSubmitted);

                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, Text = AppResources.AbsenseApproval_Status }, 0, 1, 5, 6);
                // An unknown WF_STATUS throws KeyNotFoundException here; the catch then skips
                // adding this grid and both comment grids, so the body shows only the heading.
                gridLLeaveAbs.Children.Add(new Label() { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = statusList[currentRequest.WF_STATUS] }, 1, 2, 5, 6);
                viewBuild.Children.Add(gridLLeaveAbs);


                Grid gridEC = new Grid();
                gridEC.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(30, GridUnitType.Star)
                });
                gridEC.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(70, GridUnitType.Star)
                });

                gridEC.Children.Add(new Label() { FontSize = 14, Text = AppResources.AbsenseApproval_Comments }, 0, 1, 0, 1);
                gridEC.Children.Add(new Label() { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = currentRequest.EMP_COMMENTS }, 1, 2, 0, 1);
                viewBuild.Children.Add(gridEC);

                // Requests still at status "S" have no approval comment block.
                if (currentRequest.WF_STATUS != "S")
                {
                    //Supervisor's comment
                    Grid gridSC = new Grid();
                    gridSC.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(30, GridUnitType.Star)
                    });
                    gridSC.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(70, GridUnitType.Star)
                    });

                    gridSC.Children.Add(new Label() { FontSize = 14, Text = AppResources.AbsenseApproval_ApprovalComments }, 0, 1, 0, 1);
                    gridSC.Children.Add(new Label() { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = currentRequest.COMMENTS }, 1, 2, 0, 1);
                    viewBuild.Children.Add(gridSC);
                }
            }
            catch (Exception ex)
            {

            }

            return viewBuild;
        }
    }
}
