/*
 * Fetches the signed-in user's grade records from a web service and turns them into a per-term
 * accordion with charts. LoadData sends the request using the user name and code from Settings,
 * deserializes a GradeDetail array and hands it to ProcessContent. ProcessContent groups the
 * records by STRM and fills three views. A line chart shows each term's average and a donut chart
 * counts grade bands across all terms. Each term also gets an accordion item holding a bar chart
 * and a grid of subject details. ChartColor maps a grade to the band colors shared by the bar and
 * donut charts.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Microcharts;
using Microcharts.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdGradingPage : ContentPage
    {
        /// <summary>
        /// The constructor starts the asynchronous load without awaiting it, so the page is shown
        /// empty and fills in when the response arrives.
        /// </summary>
        public StdGradingPage()
        {
            InitializeComponent();
            LoadData();
        }

        /// <summary>
        /// Reads Settings on every access, so the request always uses the current stored values.
        /// </summary>
        public string UserName
        {
            get { return Settings.UserName; }
        }

        public string Code
        {
            get { return Settings.Code; }
        }

        /// <summary>
        /// An async void method, so failures cannot reach the caller; any exception from the
        /// request or deserialization is caught here and reported as an alert.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                // The URI joins the service base path, the user name, a fixed literal segment and
                // the code with no separators added.
                var uri = new Uri(string.Format(
                      "{0}{1}$$$$$$0000$$$$$${2}",
                      Constant.Path.WS_GRD, UserName, Code));
                var response = await httpClient.GetAsync(uri);
                // A non-success status is ignored silently: no alert is shown and the page stays
                // empty.
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    GradeDetail[] gradeDetails = JsonConvert.DeserializeObject<GradeDetail[]>(json);
                    ProcessContent(gradeDetails);
                }
            }
            catch
            {
                // Reached for network errors, malformed URIs or JSON that does not match
                // GradeDetail[].
                await DisplayAlert(AppResources.Notification, AppResources.Fail, AppResources.Close);
            }
        }

        // Process the content
        private void ProcessContent(GradeDetail[] gradeDetails)
        {
            // Builds all UI in one pass. Any exception not caught by an inner handler, for example
            // a null array from a JSON "null" body, is swallowed by the outer catch, which can
            // leave the page partly built.
            try
            {
                // Split stream and grade detail
                Dictionary<String, List<GradeDetail>> dictionaryGrade = new Dictionary<String, List<GradeDetail>>() { };

                // Groups records by term while keeping their input order within each term; the
                // first record of each group is later used as that term's source of AVG.
                foreach (var gradeDetail in gradeDetails)
                {
                    if (!dictionaryGrade.ContainsKey(gradeDetail.STRM))
                    {
                        var listGradeDetail = new List<GradeDetail>() { gradeDetail };
                        dictionaryGrade.Add(gradeDetail.STRM, listGradeDetail);
                    }
                    else
                    {
                        dictionaryGrade[gradeDetail.STRM].Add(gradeDetail);
                    }
                }

                // Terms are processed in the dictionary's key enumeration order, which decides the
                // order of accordion items and line-chart points.
                var allStreams = dictionaryGrade.Keys.ToList();

                // Chart data
                List<ChartEntry> lineChartEntries = new List<ChartEntry>() { };
                List<ChartEntry> donutChartEntries = new List<ChartEntry>() { };

                // Find highest/lowest
                float max = 0;
                // Max starts at 0 and min at 4, so min only changes for a nonzero average below 4;
                // with averages 3.1 and 2.5, max becomes 3.1 and min 2.5.
                float min = 4;

                foreach (var term in allStreams)
                {
                    // Only the first record's AVG is read per term, so other records in the term
                    // do not affect the average shown.
                    var avgGrade = dictionaryGrade[term][0].AVG;
                    if (avgGrade > max)
                    {
                        max = avgGrade;
                    }

                    // Zero averages are skipped so that terms without an average are not marked as
                    // the lowest.
                    if (avgGrade < min && avgGrade != 0)
                    {
                        min = avgGrade;
                    }
                }

                var countA = 0;
                var countB = 0;
                var countC = 0;
                var countOther = 0;

                //For each stream
                foreach (var term in allStreams)
                {
                    List<GradeDetail> termDetails = dictionaryGrade[term];

                    // Grade Point Average Chart
                    if (allStreams.Count > 0)
                    {
                        // Terms with an average of 0 or less get no line-chart point, but they
                        // still get an accordion item.
                        if (termDetails[0].AVG > 0)
                        {
                            // The point color checks max before min, so if one term is both
                            // highest and lowest it is shown green, not red.
                            lineChartEntries.Add(new ChartEntry(termDetails[0].AVG)
                            {
                                Label = term,
                                ValueLabel = termDetails[0].AVG.ToString(),
                                Color = termDetails[0].AVG == max ? SkiaSharp.SKColor.Parse("#3fa45b") : termDetails[0].AVG == min ? SkiaSharp.SKColor.Parse("#dc0d0e") : SkiaSharp.SKColor.Parse("#74abe2"),
                                TextColor = SkiaSharp.SKColor.Parse("#596468")
                            });

                        }

                    }
                    else
                    {
                        gPAChartView.IsVisible = false;
                    }

                    // Gen GradePointAverageView
                    string gpaString = "";
                    // Shows the average in the header text only when it is positive.
                    if (termDetails[0].AVG > 0)
                    {
                        gpaString = " - " + AppResources.Grading_Avg + " " + termDetails[0].AVG.ToString();
                    }

                    // Each term becomes one collapsible item, and its content is the bar chart (if
                    // any) stacked above the detail grid.
                    AccordionItemView accordionItem = new AccordionItemView()
                    {
                        Text = AppResources.Grading_Strm + ": " + term + gpaString,
                        ActiveTextColor = Color.White,
                        TextColor = Color.White,
                        Border = new Thickness(0),
                        ButtonBackgroundColor = Color.FromHex("#0067B7"),
                        ButtonActiveBackgroundColor = Color.FromHex("#d9534f"),
                        RightImage = "arrowRight",
                        TextPosition = TextPosition.Center,
                        RotateImages = true,

                    };

                    StackLayout itemContentStackLayout = new StackLayout()
                    {
                        Padding = new Thickness(2, 0, 0.5, 0.5),
                        BackgroundColor = Color.White
                    };

                    // Two columns in a 25:75 star ratio: captions on the left, values on the
                    // right, and each subject heading spans both.
                    Grid detailContent = new Grid
                    {
                        ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) },
                    }
                    };

                    // Each subject takes three grid rows: the heading at row+subjectNumber, then
                    // the detail row and the final-grade row. Because row grows by 2 and
                    // subjectNumber by 1 per subject, subject k starts at row 3k (0, 3, 6...).
                    int row = 0;
                    int subjectNumber = 0;

                    //Bar Chart
                    List<ChartEntry> barChartEntries = new List<ChartEntry>() { };

                    //For each subject
                    foreach (GradeDetail gradeDetail in termDetails)
                    {
                        string descr1 = "";
                        string grade = "";

                        try
                        {
                            // Descr1 holds semicolon-separated numbers, and empty entries are
                            // dropped; a null or empty Descr1 leaves descr1 as an empty string.
                            var splitResult = string.IsNullOrEmpty(gradeDetail.Descr1) ? null : gradeDetail.Descr1.Trim().Split(';', StringSplitOptions.RemoveEmptyEntries);
                            if (splitResult != null)
                            {
                                for (int i = 0; i < splitResult.Length; i++)
                                {
                                    // Each part is parsed with the invariant culture and rounded
                                    // to one decimal. Values of 10 or more are then rounded to a
                                    // whole number, so "7.26;12.34" becomes "7.3; 12".
                                    decimal descr1Dec = Math.Round(decimal.Parse(splitResult[i].Trim(), CultureInfo.InvariantCulture), 1);
                                    descr1 = descr1 + (descr1Dec >= 10 ? Math.Round(descr1Dec, 0) : descr1Dec);

                                    if (i != splitResult.Length - 1)
                                    {
                                        descr1 = descr1 + "; ";
                                    }
                                }


                            }
                            // The final grade is rounded to one decimal for display; a null or
                            // non-numeric Grade throws and falls into the catch below.
                            grade = Math.Round(decimal.Parse(gradeDetail.Grade, CultureInfo.InvariantCulture), 1).ToString();
                        }
                        catch
                        {
                            // If any part fails to parse, both texts fall back to the raw strings,
                            // even when Descr1 itself parsed correctly.
                            descr1 = gradeDetail.Descr1;
                            grade = gradeDetail.Grade;
                        }

                        // Gen GradeDetailView
                        detailContent.Children.Add(new Label
                        {
                            FontSize = 16,
                            FontAttributes = FontAttributes.Bold,
                            Text = gradeDetail.Subject + " - " + gradeDetail.Descr,
                        }, 0, 2, row + subjectNumber, row + subjectNumber + 1);

                        // Caption and value rows sit one and two rows below the subject heading.
                        detailContent.Children.Add(new Label
                        {
                            FontSize = 14,
                            Text = AppResources.Grading_GradeDetail,
                        }, 0, 1, row + subjectNumber + 1, row + subjectNumber + 2);

                        detailContent.Children.Add(new Label
                        {
                            FontSize = 14,
                            Text = descr1
                        }, 1, 2, row + subjectNumber + 1, row + subjectNumber + 2);

                        detailContent.Children.Add(new Label
                        {
                            FontSize = 14,
                            Text = AppResources.Grading_FinalGrade
                        }, 0, 1, row + subjectNumber + 2, row + subjectNumber + 3);

                        detailContent.Children.Add(new Label
                        {
                            FontSize = 14,
                            FontAttributes = FontAttributes.Bold,
                            Text = grade
                        }, 1, 2, row + subjectNumber + 2, row + subjectNumber + 3);

                        // Both counters advance so that the next subject starts three rows further
                        // down.
                        subjectNumber++;
                        row = row + 2;

                        try
                        {
                            // The grade is parsed again as a float for the charts; if parsing
                            // fails, the subject is skipped in both the bar chart and the donut
                            // counts but stays in the grid.
                            float finalGrade = float.Parse(gradeDetail.Grade, CultureInfo.InvariantCulture);
                            // Grades above 10 are treated as 0, so they count under "other" and
                            // are drawn red with zero height.
                            if (finalGrade > 10)
                            {
                                finalGrade = 0;
                            }

                            //Prepare pie chart
                            if (finalGrade < 4)
                            {
                                // These bands use the same thresholds as ChartColor: below 4,
                                // below 6, below 8.5, and 8.5 or above.
                                countOther++;
                            }
                            else if (finalGrade < 6)
                            {
                                countC++;
                            }
                            else if (finalGrade < 8.5)
                            {
                                countB++;
                            }
                            else
                            {
                                countA++;
                            }

                            //Add bar chart entry
                            barChartEntries.Add(new ChartEntry(finalGrade)
                            {
                                Label = gradeDetail.Subject,
                                ValueLabel = finalGrade.ToString(),
                                Color = SkiaSharp.SKColor.Parse(ChartColor(finalGrade)),
                                TextColor = SkiaSharp.SKColor.Parse("#596468")
                            });
                        }
                        catch
                        {

                        }

                    }

                    // Gen BarChart
                    if (barChartEntries.Count > 0)
                    {
                        // The value axis is fixed at 0 to 10, matching the clamp above; a term
                        // where no grade parsed gets no bar chart at all.
                        BarChart barChart = new BarChart
                        {
                            Entries = barChartEntries,
                            LabelTextSize = 25,
                            PointSize = 5,
                            PointMode = PointMode.None,
                            MaxValue = 10,
                            MinValue = 0
                        };


                        ChartView barChartView = new ChartView
                        {
                            HeightRequest = 300,
                            Chart = barChart
                        };

                        itemContentStackLayout.Children.Add(barChartView);
                    }

                    // The detail grid is always added, even when the term has no chartable grades.
                    itemContentStackLayout.Children.Add(detailContent);
                    accordionItem.ItemContent = itemContentStackLayout;
                    // Items are appended in term order to the accordion defined in XAML.
                    accordion.Children.Add(accordionItem);
                }

                // Donut counts cover every term together, and each band's color comes from
                // ChartColor using a grade inside that band (10, 8, 5, 0).
                donutChartEntries.Add(new ChartEntry(countA)
                {
                    Label = AppResources.Grading_Grade + " A",
                    ValueLabel = countA.ToString() + " " + AppResources.Grading_ChartSubject,
                    Color = SkiaSharp.SKColor.Parse(ChartColor(10)),
                    TextColor = SkiaSharp.SKColor.Parse("#596468")
                });

                donutChartEntries.Add(new ChartEntry(countB)
                {
                    Label = AppResources.Grading_Grade + " B",
                    ValueLabel = countB.ToString() + " " + AppResources.Grading_ChartSubject,
                    Color = SkiaSharp.SKColor.Parse(ChartColor(8)),
                    TextColor = SkiaSharp.SKColor.Parse("#596468")
                });

                donutChartEntries.Add(new ChartEntry(countC)
                {
                    Label = AppResources.Grading_Grade + " C",
                    ValueLabel = countC.ToString() + " " + AppResources.Grading_ChartSubject,
                    Color = SkiaSharp.SKColor.Parse(ChartColor(5)),
                    TextColor = SkiaSharp.SKColor.Parse("#596468")
                });

                donutChartEntries.Add(new ChartEntry(countOther)
                {
                    Label = AppResources.Grading_Others,
                    ValueLabel = countOther.ToString() + " " + AppResources.Grading_ChartSubject,
                    Color = SkiaSharp.SKColor.Parse(ChartColor(0)),
                    TextColor = SkiaSharp.SKColor.Parse("#596468")
                });

                // The donut always has four entries, including bands with a count of zero.
                DonutChart donutChart = new DonutChart
                {
                    Entries = donutChartEntries,
                    LabelTextSize = 25,
                    MaxValue = 4,
                    MinValue = 0
                };

                summaryChartView.Chart = donutChart;

                // The average line chart uses a fixed 0 to 4 range, so averages above 4 are drawn
                // outside that range.
                LineChart lineChart = new LineChart
                {
                    Entries = lineChartEntries,
                    LabelTextSize = 25,
                    PointSize = 5,
                    PointMode = PointMode.None,
                    MaxValue = 4,
                    MinValue = 0,
                    LineMode = LineMode.Straight,
                    LineSize = 5
                };

                gPAChartView.Chart = lineChart;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns the band color for a grade, using the same boundaries as the donut counts: 3.9
        /// gives red, 5.5 orange, 8.4 blue and 8.5 green.
        /// </summary>
        private string ChartColor(float finalGrade)
        {
            if (finalGrade < 4)
            {
                return "#dc0d0e";
            }
            else if (finalGrade < 6)
            {
                return "#f29b1d";
            }
            else if (finalGrade < 8.5)
            {
                return "#74abe2";
            }
            else
            {
                return "#3fa45b";
            }
        }
    }
}
