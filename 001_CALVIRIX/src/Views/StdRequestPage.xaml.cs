/*
 * On each appearance, the page clears its accordion and fetches the user's request history from a
 * web service, building the query address from values kept in Settings. The JSON reply is turned
 * into a list of InfoHocVu records. ProcessUI then either shows the no-data panel or adds one
 * accordion item per record through MakeStep, which places the label grid from BuildContent inside
 * each item. The accordion's children are shared state, so OnAppearing must clear them before
 * LoadData adds new items. A submit handler navigates to the request submission page through the
 * view model's navigator.
 */
using System;
using System.Collections.Generic;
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
    public partial class StdRequestPage : ContentPage
    {
        public StdRequestPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// UserName and Code are read from Settings on every access, so each load uses the values
        /// stored at that moment.
        /// </summary>
        public string UserName
        {
            get { return Settings.UserName; }
        }

        public string Code
        {
            get { return Settings.Code; }
        }

        protected override void OnAppearing()
        {
            // Without this clear, each return to the page would append a second copy of every
            // item, because LoadData only adds. LoadData is async void, so its items arrive after
            // OnAppearing has returned.
            accordion.Children.Clear();
            LoadData();
        }

        private async void LoadData()
        {
            try
            {
                HttpClient client = new HttpClient();

                // The address is the base path followed by user name, code and language, with the
                // same literal separator between each pair of values.
                Uri uri = new Uri(Constant.Path.WS_STUDENT_REQ_HISTORY + UserName + "$$$$$$" + Code + "$$$$$$" + Settings.Lang);
                HttpResponseMessage response = await client.GetAsync(uri);
                // On a non-success status nothing is added, and panelNoData keeps whatever
                // visibility it already had.
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // A JSON body of null gives a null list, which ProcessUI treats the same as an
                    // empty one.
                    List<InfoHocVu> requestHistory = JsonConvert.DeserializeObject<List<InfoHocVu>>(content);
                    ProcessUI(requestHistory);
                    return;
                }
            }
            catch { }
        }

        private void ProcessUI(List<InfoHocVu> requestHistory)
        {
            try
            {
                // Both a null list and an empty list lead to the no-data panel.
                if (requestHistory != null && requestHistory.Count > 0)
                {
                    panelNoData.IsVisible = false;
                    foreach (var request in requestHistory)
                    {
                        // Items are appended in the order the service returned them.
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

        private AccordionItemView MakeStep(InfoHocVu request)
        {
            // The header button is blue while collapsed and red while active, and its arrow image
            // rotates on toggle.
            var item = new AccordionItemView()
            {
                ActiveTextColor = Color.White,
                TextColor = Color.White,
                Border = 0,
                ButtonBackgroundColor = Color.FromHex("#0067B7"),
                ButtonActiveBackgroundColor = Color.FromHex("#d9534f"),
                RightImage = "arrowRight",
                TextPosition = Xamarin.CustomControls.TextPosition.Right,
                RotateImages = true,
                Margin = new Thickness(0.5, 0),
                Padding = new Thickness(0, 0),
                FontSize = 15

            };

            try
            {
                // The header reads as the request number, then " - ", then the request name.
                item.Text = request.REQ_NBR + " - " + request.REQ_NAME;
                var content = new StackLayout { Padding = new Thickness(2, 0, 0.5, 0.5), BackgroundColor = Color.White, Margin = new Thickness(0, 15, 0, 0) };
                content.Children.Add(BuildContent(request));


                // If any step above throws, the item is still returned, styled but possibly
                // without text or content.
                item.ItemContent = content;

            }
            catch { }

            return item;
        }
        private StackLayout BuildContent(InfoHocVu request)
        {
            var layout = new StackLayout { Orientation = StackOrientation.Vertical, Margin = new Thickness(20, 0, 0, 0) };

            try
            {
                var explain = new Grid();
                // Star widths of 40 and 60 split the row width 40% labels and 60% values.
                explain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                explain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });

                // Add(view, left, right, top, bottom) puts captions in column 0 and bold values in
                // column 1. Each field takes its own row, so the seven fields fill rows 0 to 6.
                explain.Children.Add(new Label { Text = AppResources.Request_Emplid, FontSize = 14 }, 0, 1, 0, 1);
                explain.Children.Add(new Label { Text = request.EMPLID, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 0, 1);

                explain.Children.Add(new Label { Text = AppResources.Request_RequestNumber, FontSize = 14 }, 0, 1, 1, 2);
                explain.Children.Add(new Label { Text = request.REQ_NBR, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 1, 2);

                explain.Children.Add(new Label { Text = AppResources.Request_RequestName, FontSize = 14 }, 0, 1, 2, 3);
                explain.Children.Add(new Label { Text = request.REQ_NAME, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 2, 3);

                explain.Children.Add(new Label { Text = AppResources.Request_Status, FontSize = 14 }, 0, 1, 3, 4);
                explain.Children.Add(new Label { Text = request.STATUS, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 3, 4);

                explain.Children.Add(new Label { Text = AppResources.Request_ValidationDate, FontSize = 14 }, 0, 1, 4, 5);
                // Both dates use the model's own string-formatting methods rather than raw values.
                explain.Children.Add(new Label { Text = request.NgayKiemTraString(), FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 4, 5);

                explain.Children.Add(new Label { Text = AppResources.Request_DueDate, FontSize = 14 }, 0, 1, 5, 6);
                explain.Children.Add(new Label { Text = request.NgayHenTraString(), FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 5, 6);

                explain.Children.Add(new Label { Text = AppResources.Request_Campus, FontSize = 14 }, 0, 1, 6, 7);
                explain.Children.Add(new Label { Text = request.CAMPUS, FontSize = 14, FontAttributes = FontAttributes.Bold }, 1, 2, 6, 7);

                // The grid is attached only after all seven rows are built, so an exception while
                // building leaves the layout empty.
                layout.Children.Add(explain);
            }
            catch
            {
            }
            return layout;
        }

        private async void OnSubmitRequestAsync(object sender, EventArgs args)
        {
            // BindingContext must be a StdRequestPageViewModel, because its navigator is reached
            // through the cast. The page is chosen by its name string.
            await (BindingContext as StdRequestPageViewModel)._nav.NavigateAsync("StdRequestSubmitPage");
        }
    }
}
