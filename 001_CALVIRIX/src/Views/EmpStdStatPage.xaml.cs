/*
 * Fetches student statistics for the signed-in user from a web service and renders them as
 * expandable accordion rows, each showing active, graduated and discontinued counts plus their
 * sum. LoadData downloads and deserializes the list, then picks a layout. If the records span more
 * than one ACAD_GROUP, ProcessUI_HT adds a grand-total row and one row per year, and each year
 * opens into a nested list of groups. Otherwise ProcessUI shows one row per record plus a total
 * row. BuildContent produces the count grid in every case, and the nested rows build their content
 * only on first click.
 */
using CALVIRIX.Helpers;
using static CALVIRIX.Helpers.Constant;
using CALVIRIX.Models;


using Newtonsoft.Json;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpStdStatPage : ContentPage
    {
        /// <summary>
        /// LoadData is async void and is not awaited, so the constructor returns before the request
        /// finishes and the accordion fills in later.
        /// </summary>
        public EmpStdStatPage()
        {
            InitializeComponent();           
            LoadData();
        }

        /// <summary>
        /// Reads Settings on every access, so the request uses whatever user is stored when
        /// LoadData runs.
        /// </summary>
        public string UserName { get => Settings.UserName; }

        public string Code { get => Settings.Code; }        

        /// <summary>
        /// Any exception during the request, parsing or the summary build reaches the catch, which
        /// casts BindingContext to BaseViewModel to show a retry message. A non-success HTTP status
        /// falls through silently and leaves the page empty.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                using HttpClient httpClient = new HttpClient();
                // The URI is the service path, the user name, a fixed literal and the code,
                // concatenated with no encoding.
                var uri = new Uri(string.Format("{0}{1}$$$$$${2}",
                                 Path.WS_THONGKE_SV, UserName, Code));                

                using var response = await httpClient.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // Each record's count fields are strings, and every later sum or display runs
                    // int.Parse on them.
                    var stats = JsonConvert.DeserializeObject<List<StdStatModel>>(content);

                    if (stats != null)
                    {
                        // The layout depends on how many distinct group values appear: two or more
                        // use the per-year view, and zero or one use the flat list.
                        var distintACAD_GROUP = (from k in stats select k.ACAD_GROUP).Distinct();
                        if (distintACAD_GROUP.Count() > 1)
                            ProcessUI_HT(stats);
                        else
                            ProcessUI(stats);
                    }
                    else
                    {
                        // A null result is passed on so ProcessUI can reveal lblForDean as the
                        // empty-data message.
                        ProcessUI(stats);
                    }
                }
            }
            catch
            {
                ((ViewModels.BaseViewModel)BindingContext).MessageError(AppResources.TryAgain);
            }

        }

        /// <summary>
        /// An empty or null list only shows lblForDean. Any unparsable count throws before a child
        /// is added, and the empty catch then leaves the accordion blank.
        /// </summary>
        private void ProcessUI(List<StdStatModel> request)
        {
            try
            {
                if (request != null && request.Count > 0)
                {
                    lblForDean.IsVisible = false;
                    // Example: records (10, 2, 1) and (5, 0, 0) give totals 15, 2 and 1 for the
                    // added row.
                    int tongDangHoc = (from k in request select int.Parse(k.DANG_HOC)).Sum();
                    int tongTotNghiep = (from k in request select int.Parse(k.TOT_NGHIEP)).Sum();
                    int tongNghiHoc = (from k in request select int.Parse(k.NGHI_HOC)).Sum();

                    // This mutates the caller's list by appending a total row whose NAM is the
                    // localized total text, so the sort below places it among the years by string
                    // order.
                    request.Add(new StdStatModel()
                    {
                        ACAD_GROUP = "",
                        NAM = AppResources.Total,
                        DANG_HOC = tongDangHoc.ToString(),
                        TOT_NGHIEP = tongTotNghiep.ToString(),
                        NGHI_HOC = tongNghiHoc.ToString()
                    });

                    // The sort is ordinal-free string ordering on NAM, so years compare as text.
                    // Each row's content is built eagerly by MakeStep.
                    foreach (StdStatModel thongke in request.OrderByDescending(k => k.NAM))
                    {
                        accordion.Children.Add(MakeStep(thongke));
                    }                    
                }
                else
                {
                    lblForDean.IsVisible = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The summary row is added before the year rows, so it appears first. It sits outside the
        /// try, so a parse failure there goes to LoadData's catch instead of being swallowed.
        /// </summary>
        private void ProcessUI_HT(List<StdStatModel> requestHT)
        {
            ////Hien thi tong quat SV
            ProcessUI_HT_Summary(requestHT);
            // Groups the records by NAM, keeping their original order within each year.
            Dictionary<string, List<StdStatModel>> dicQuery = new Dictionary<string, List<StdStatModel>>();

            foreach (var item in requestHT)
            {
                if (!dicQuery.ContainsKey(item.NAM))
                {
                    dicQuery.Add(item.NAM, new List<StdStatModel>());
                }

                dicQuery[item.NAM].Add(item);
            }

            try
            {
                // Keys are sorted descending as strings, so the newest year comes first when all
                // years have the same length.
                foreach (var k in dicQuery.Keys.OrderByDescending(k => k))
                {
                    // Every list in the dictionary has at least one item, so indexing element 0 is
                    // safe, and its NAM equals the key k.
                    List<StdStatModel> ThongKeList = dicQuery[k];
                    AccordionItemView Year = new AccordionItemView()
                    {
                        Text = string.Concat(AppResources.StudentStatistics_Year, "  ", ThongKeList[0].NAM),
                        IsOpen = false,
                        ActiveTextColor = Color.White,
                        TextColor = Color.White,
                        Border = new Thickness(0),
                        ButtonBackgroundColor = Color.FromHex("#0067B7"),
                        ButtonActiveBackgroundColor = Color.FromHex("#d9534f"),
                        RightImage = "rightarrow",
                        ActiveRightImage = "downarrow",
                        TextPosition = TextPosition.Left,
                        RotateImages = true
                    };


                    StackLayout stackLayout = new StackLayout()
                    {
                        Padding = new Thickness(0, 0.5, 0, 0.5),
                        BackgroundColor = Color.White
                    };
                    // Content is built lazily on the first click. The Children.Count guard stops
                    // later clicks from adding duplicates, and it also stops GenerateClassList
                    // from appending a second total to the shared list.
                    Year.OnClick += (sender, e) =>
                    {
                        if (stackLayout.Children.Count == 0)
                        {
                            stackLayout.Children.Add(GenerateClassList(ThongKeList));
                        }
                    };

                    Year.ItemContent = stackLayout;

                    accordion.Children.Add(Year);
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Appends a total row to the given list, so it must run only once per list. The click
        /// guard in ProcessUI_HT ensures this.
        /// </summary>
        private View GenerateClassList(List<StdStatModel> ThongKeList)
        {
            // KeepOnlyOneItemOpen closes a sibling group when another one opens.
            AccordionView accordionList = new AccordionView()
            {
                KeepOnlyOneItemOpen = true,
                Spacing = 0
            };

            //Add summary
            int tongDangHoc = (from k in ThongKeList select int.Parse(k.DANG_HOC)).Sum();
            int tongTotNghiep = (from k in ThongKeList select int.Parse(k.TOT_NGHIEP)).Sum();
            int tongNghiHoc = (from k in ThongKeList select int.Parse(k.NGHI_HOC)).Sum();


            // The total row uses the localized total text as its ACAD_GROUP, which drives both its
            // sort position and its color below.
            ThongKeList.Add(new StdStatModel()
            {
                ACAD_GROUP = AppResources.Total,
                NAM = AppResources.Total,
                DANG_HOC = tongDangHoc.ToString(),
                TOT_NGHIEP = tongTotNghiep.ToString(),
                NGHI_HOC = tongNghiHoc.ToString()
            });

            // Groups are ordered descending by name, and the total row lands wherever its text
            // sorts.
            foreach (StdStatModel thongke in ThongKeList.OrderByDescending(k => k.ACAD_GROUP))
            {
                AccordionItemView accordionItem = new AccordionItemView()
                {
                    Text = thongke.ACAD_GROUP ?? "",
                    IsOpen = false,
                    ActiveTextColor = Color.White,
                    TextColor = Color.White,
                    Border = new Thickness(0),
                    ButtonBackgroundColor = (thongke.ACAD_GROUP == AppResources.Total ? Color.FromHex("#00cc44") : Color.FromHex("#0000FF")),
                    ButtonActiveBackgroundColor = Color.FromHex("#3fa45b"),
                    TextPosition = TextPosition.Left,
                    RotateImages = true
                };


                StackLayout stackLayout = new StackLayout()
                {
                    Padding = new Thickness(0, 0.5, 0, 0.5),
                    BackgroundColor = Color.White
                };
                // As with the year rows, the count grid is built once, on the first click.
                accordionItem.OnClick += (sender, e) =>
                {
                    if (stackLayout.Children.Count == 0)
                    {
                        stackLayout.Children.Add(BuildContent(thongke));
                    }
                };

                accordionItem.ItemContent = stackLayout;

                accordionList.Children.Add(accordionItem);
            }

            return accordionList;
        }

        /// <summary>
        /// Builds a flat-view row whose count grid is created eagerly. If BuildContent's caller
        /// code throws, the empty catch still returns the header with no content.
        /// </summary>
        private AccordionItemView MakeStep(StdStatModel request)
        {
            AccordionItemView accordionItem = new AccordionItemView()
            {
                ActiveTextColor = Color.White,
                TextColor = Color.White,
                Border = new Thickness(0),
                ButtonBackgroundColor = (request.NAM == AppResources.Total ? Color.FromHex("#00cc44") : Color.FromHex("#0000FF")),
                ButtonActiveBackgroundColor = Color.FromHex("#d9534f"),
                RightImage = "arrowRight",
                TextPosition = TextPosition.Right,
                RotateImages = true,
                Margin = new Thickness(0.5, 0),
                Padding = new Thickness(0, 0),
                FontSize = 15
            };

            try
            {
                // A total row shows only the padded total text. Other rows show the year label,
                // NAM, and the group in parentheses.
                if (request.NAM == AppResources.Total)
                {
                    accordionItem.Text = " " + request.NAM + " ";
                }
                else
                {
                    accordionItem.Text = AppResources.StudentStatistics_Year + " " + request.NAM + " (" + request.ACAD_GROUP + ")";
                }
                StackLayout stackLayout = new StackLayout()
                {
                    Padding = new Thickness(2, 0, 0.5, 0.5),
                    BackgroundColor = Color.White,
                    Margin = new Thickness(0, 15, 0, 0)
                };

                stackLayout.Children.Add(BuildContent(request));

                accordionItem.ItemContent = stackLayout;
            }
            catch { }

            return accordionItem;
        }

        /// <summary>
        /// Always returns the outer StackLayout. If any count fails to parse, the grid is never
        /// attached and the layout stays empty.
        /// </summary>
        private StackLayout BuildContent(StdStatModel request)
        {
            StackLayout stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(20, 0, 0, 0)
            };

            try
            {
                Grid grid = new Grid();
                // Star widths 40 and 60 split the row into 40% labels and 60% values.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
                // Children.Add(view, left, right, top, bottom) places each label in column 0 or 1
                // and rows 0 through 3, creating the rows implicitly.
                grid.Children.Add(new Label()
                {
                    FontSize = 14,
                    Text = AppResources.StudentStatistics_Active
                }, 0, 1, 0, 1);

                grid.Children.Add(new Label()
                {
                    FontSize = 14,
                    Text = int.Parse(request.DANG_HOC).ToString("#,##0"),
                    FontAttributes = FontAttributes.Bold
                }, 1, 2, 0, 1);

                grid.Children.Add(new Label()
                {
                    FontSize = 14,
                    Text = AppResources.Complete
                }, 0, 1, 1, 2);

                grid.Children.Add(new Label()
                {
                    FontSize = 14,
                    Text = int.Parse(request.TOT_NGHIEP).ToString("#,##0"),
                    FontAttributes = FontAttributes.Bold
                }, 1, 2, 1, 2);

                grid.Children.Add(new Label()
                {
                    FontSize = 14,
                    Text = AppResources.StudentStatistics_Discontinue
                }, 0, 1, 2, 3);

                grid.Children.Add(new Label()
                {
                    FontSize = 14,
                    Text = int.Parse(request.NGHI_HOC).ToString("#,##0"),
                    FontAttributes = FontAttributes.Bold
                }, 1, 2, 2, 3);

                grid.Children.Add(new Label()
                {
                    FontSize = 14,
                    Text = AppResources.Total,
                    TextColor = Color.Red
                }, 0, 1, 3, 4);

                // Example: counts 15, 2 and 1 give 18 in the red total row. The sum is recomputed
                // here from the strings, not taken from a stored field.
                int tongSL = int.Parse(request.DANG_HOC) + int.Parse(request.TOT_NGHIEP) + int.Parse(request.NGHI_HOC);
                grid.Children.Add(new Label()
                {
                    FontSize = 14,
                    Text = tongSL.ToString("#,##0"),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Red
                }, 1, 2, 3, 4);


                stackLayout.Children.Add(grid);
            }
            catch
            {

            }



            return stackLayout;
        }

        /// <summary>
        /// Sums every record across all years and groups into one synthetic model, with empty NAM
        /// and ACAD_GROUP, shown under a single total row.
        /// </summary>
        private void ProcessUI_HT_Summary(List<StdStatModel> requestHT)
        {
            int tongDangHoc = (from k in requestHT select int.Parse(k.DANG_HOC)).Sum();
            int tongTotNghiep = (from k in requestHT select int.Parse(k.TOT_NGHIEP)).Sum();
            int tongNghiHoc = (from k in requestHT select int.Parse(k.NGHI_HOC)).Sum();

            StdStatModel thongkesummary = new StdStatModel()
            {
                ACAD_GROUP = "",
                NAM = "",
                DANG_HOC = tongDangHoc.ToString(),
                TOT_NGHIEP = tongTotNghiep.ToString(),
                NGHI_HOC = tongNghiHoc.ToString()
            };

            AccordionItemView Year = new AccordionItemView()
            {
                Text = AppResources.Total + "",
                IsOpen = false,
                ActiveTextColor = Color.White,
                TextColor = Color.White,
                Border = new Thickness(0),
                ButtonBackgroundColor = Color.FromHex("#0000FF"),
                ButtonActiveBackgroundColor = Color.FromHex("#3fa45b"),
                TextPosition = TextPosition.Left,
                RotateImages = true
            };


            StackLayout stackLayout = new StackLayout()
            {
                Padding = new Thickness(0, 0.5, 0, 0.5),
                BackgroundColor = Color.White
            };

            // The grand-total grid is built only on the first expand, and the count guard prevents
            // duplicates on later clicks.
            Year.OnClick += (sender, e) =>
            {
                if (stackLayout.Children.Count == 0)
                {
                    stackLayout.Children.Add(BuildContent(thongkesummary));
                }
            };

            Year.ItemContent = stackLayout;
            // Added straight to the page's accordion, ahead of the year rows that ProcessUI_HT
            // adds afterwards.
            accordion.Children.Add(Year);
        }
    }
}
