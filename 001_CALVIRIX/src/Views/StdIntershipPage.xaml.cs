/*
 * Fetches the signed-in user's internship letter requests from a web service and shows each one as
 * a collapsible accordion item. OnAppearing clears the accordion and starts LoadData, which builds
 * the request URI from Settings values. On a successful response it deserializes the JSON into
 * InfoTGT records and hands them to ProcessUI. ProcessUI adds one item per record through
 * MakeStep, which wraps a details grid from BuildContent. The submit handler navigates to the
 * request form through the page's view model.
 */
using System;
using System.Net.Http;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using CALVIRIX.ViewModels;
using Newtonsoft.Json;
using Xamarin.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
	public partial class StdIntershipPage : ContentPage
	{
		/// <summary>
		/// Read from Settings on every access, so each load uses the current stored values.
		/// </summary>
		public string UserName => Settings.UserName;

		public string Code => Settings.Code;

		Xamarin.Forms.Color normalColor = Xamarin.Forms.Color.FromHex("#0067B7"), normalColorActive = Xamarin.Forms.Color.FromHex("#0067B7");

        public StdIntershipPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Clearing before each load stops repeated appearances from stacking duplicate items,
            // because ProcessUI only appends.
            accordion.Children.Clear();
            LoadData();
        }

        /// <summary>
        /// Runs as async void from OnAppearing, so nothing awaits it; any network or JSON failure
        /// is caught there and shows the no-data panel under the cleared accordion.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                using HttpClient client = new HttpClient();
                // The service path is WS_TGT followed by the user name, code and language, joined
                // by the literal separator in the format string.
                var uri = new Uri(string.Format("{0}{1}$$$$$${2}$$$$$${3}", Constant.Path.WS_TGT,
                                                UserName, Code, Settings.Lang));
                using var response = await client.GetAsync(uri);
                // A non-success status takes neither branch, so the accordion stays empty and
                // panelNoData keeps its current visibility.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // The response must be a JSON array of InfoTGT objects; a JSON null gives a
                    // null list, which ProcessUI treats as no data.
                    var requestHistory = JsonConvert.DeserializeObject<System.Collections.Generic.List<InfoTGT>>(content);
                    ProcessUI(requestHistory);
                }
            }
            catch
            {
                panelNoData.IsVisible = true;
            }
        }

        private void ProcessUI(System.Collections.Generic.List<InfoTGT> requestHistory)
        {
            try
            {
                // A null or empty list shows the no-data panel, while any records hide it before
                // items are appended in response order.
                if (requestHistory != null && requestHistory.Count > 0)
                {
                    panelNoData.IsVisible = false;
                    foreach (InfoTGT request in requestHistory)
                    {
                        accordion.Children.Add(MakeStep(request));
                    }
                }
                else
                {
                    panelNoData.IsVisible = true;
                }
            }
            catch
            {
            }
        }

        private AccordionItemView MakeStep(InfoTGT request)
        {
            // Collapsed items use a blue header and expanded ones a red header; RotateImages turns
            // the arrow on expand.
            AccordionItemView accordionItem = new AccordionItemView
            {
                ActiveTextColor = Color.White,
                TextColor = Color.White,
                Border = new Thickness(0),
                ButtonBackgroundColor = Xamarin.Forms.Color.FromHex("#0067B7"),
                ButtonActiveBackgroundColor = Xamarin.Forms.Color.FromHex("#d9534f"),
                RightImage = "arrowRight",
                TextPosition = TextPosition.Left,
                RotateImages = true,
                Margin = new Thickness(0.5, 0),
                Padding = new Thickness(0, 0),
                FontSize = 15,
            };

            try
            {
                // The header reads as the request number, " - ", then the localized letter title,
                // for example "123 - " plus that title.
                accordionItem.Text = request.REQ_NBR + " - " + AppResources.Internship_IntroducingLetter;
                var stack = new StackLayout
                {
                    Padding = new Thickness(2, 0, 0.5, 0.5),
                    BackgroundColor = Color.White,
                    Margin = new Thickness(0, 15, 0, 0)
                };

                stack.Children.Add(BuildContent(request));
                // If building the content throws, the empty catch leaves the item with its header
                // only and no body.
                accordionItem.ItemContent = stack;
            }
            catch
            {
            }

            return accordionItem;
        }

        /// <summary>
        /// Build content request item accordion
        /// </summary>
        private StackLayout BuildContent(InfoTGT request)
        {
            var stackContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(20, 0, 0, 0),
            };

            try
            {
                // Star widths 40 and 60 split the row width 40% for captions and 60% for values.
                var grid = new Grid()
                {
                    ColumnDefinitions = {
                                        new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) },
                                        new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) }
                                }
                };

                // Each Add(view, left, right, top, bottom) spans one cell: captions go in column 0
                // and bold values in column 1. Row n uses top n and bottom n+1, giving seven rows
                // from term (row 0) to status (row 6).
                grid.Children.Add(new Label() { Text = AppResources.AttendancePage_Term, FontSize = 14 }, 0, 1, 0, 1);
                grid.Children.Add(new Label() { Text = request.STRM, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 0, 1);

                grid.Children.Add(new Label() { Text = AppResources.Internship_Type, FontSize = 14 }, 0, 1, 1, 2);
                grid.Children.Add(new Label() { Text = request.TT_TYPE, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 1, 2);

                grid.Children.Add(new Label() { Text = AppResources.Internship_Company, FontSize = 14 }, 0, 1, 2, 3);
                grid.Children.Add(new Label() { Text = request.COMPANYNAME, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 2, 3);

                grid.Children.Add(new Label() { Text = AppResources.Request_Campus, FontSize = 14 }, 0, 1, 3, 4);
                grid.Children.Add(new Label() { Text = request.CAMPUS, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 3, 4);

                grid.Children.Add(new Label() { Text = AppResources.Internship_Createdate, FontSize = 14 }, 0, 1, 4, 5);
                grid.Children.Add(new Label() { Text = request.NGAYYEUCAU, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 4, 5);

                grid.Children.Add(new Label() { Text = AppResources.Request_ValidationDate, FontSize = 14 }, 0, 1, 5, 6);
                grid.Children.Add(new Label() { Text = request.NGAYKIEMTRA, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 5, 6);

                grid.Children.Add(new Label() { Text = AppResources.Request_Status, FontSize = 14 }, 0, 1, 6, 7);
                grid.Children.Add(new Label() { Text = request.STATUS, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 6, 7);

                stackContent.Children.Add(grid);
            }
            catch
            {
            }

            return stackContent;
        }

        private async void OnSubmitRequestAsync(object sender, EventArgs args)
        {
            // The page's BindingContext must be a StdIntershipPageViewModel, since the as cast
            // gives null for any other type and the call then throws.
            await ((this.BindingContext as StdIntershipPageViewModel).nav.NavigateAsync("StdIntershipRequestPage"));
        }
    }
}
