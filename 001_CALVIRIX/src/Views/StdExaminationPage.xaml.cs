/*
 * Fetches the signed-in user's exam schedule from a web service and shows it as a two-level
 * accordion. LoadData downloads and deserializes the list, then hands it to ProcessContent.
 * ProcessContent groups the exams by STRM into one collapsed item per group. The nested views are
 * built only on first click: GenerateClassList makes one item per exam, and GenerateStudentList
 * makes that exam's detail grid. The outer accordion and the labels lbTitle and lblNoExam come
 * from the XAML, so InitializeComponent must run before anything touches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Xamarin.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    public partial class StdExaminationPage : ContentPage
    {
        public StdExaminationPage()
        {
            InitializeComponent();
            // The title shows the waiting text until LoadData finishes. It keeps that text if the
            // service returns a non-success status, because only the success and exception paths
            // change it.
            lbTitle.Text = Helpers.AppResources.OnlineBBB_Waiting;
            LoadData();
        }

        /// <summary>
        /// Both properties read the stored settings on each access, so a request always uses the
        /// current values.
        /// </summary>
        public string UserName => Helpers.Settings.UserName;

        public string Code => Helpers.Settings.Code;
        
        /// <summary>
        /// This is async void and is started from the constructor without being awaited. The page
        /// therefore appears at once and fills in later, and every exception has to be handled
        /// inside this method.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                var client=new HttpClient();
                // The request URL is the service path, then the user name, a fixed separator, and
                // the code.
                var uri = new Uri(string.Format("{0}{1}$$$$$${2}", Helpers.Constant.Path.WS_LICHTHI, UserName, Code));
                var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var lichthi = JsonConvert.DeserializeObject<List<Models.ExamInfo>>(json);
                    // If the body deserializes to null, Count throws. The catch below then sets
                    // the title and leaves lblNoExam as it was.
                    if (lichthi.Count > 0)
                    {
                        ProcessContent(lichthi);
                        lblNoExam.IsVisible = false;
                    }
                    else
                    {
                        lblNoExam.Text = Helpers.AppResources.NoExam;
                        lblNoExam.IsVisible = true;
                    }
                    
                    // The title changes only after the content is built, so it stays on the
                    // waiting text while the list is being processed.
                    lbTitle.Text = Helpers.AppResources.Examination;
                }
            }
            catch (Exception)
            {
                // Any failure (network, JSON or grouping) ends with the normal title and no exam
                // content.
                lbTitle.Text = Helpers.AppResources.Examination;
            }
        }


        /// <summary>
        /// Exams with equal STRM values share a list and keep the order they had in the response.
        /// This grouping runs outside the try below, so an exam with a null STRM makes ContainsKey
        /// throw, and LoadData's catch handles it.
        /// </summary>
        private void ProcessContent(List<Models.ExamInfo> lichthi)
        {
            Dictionary<string, List<Models.ExamInfo>> dicLichThi = new Dictionary<string, List<Models.ExamInfo>>();
            foreach (var exam in lichthi)
            {
                
                if (!dicLichThi.ContainsKey(exam.STRM))
                {
                    dicLichThi.Add(exam.STRM,new List<Models.ExamInfo>());
                }

                dicLichThi[exam.STRM].Add(exam);
            }

            try
            {
                // Groups appear in descending string order of STRM. For example, keys "2210" and
                // "2220" show "2220" first.
                foreach (var key in dicLichThi.Keys.OrderByDescending(k=>k))
                {
                    var examList = dicLichThi[key];
                    // The header text comes from the first exam in the group, because every list
                    // here holds at least one exam. A null DESCR_TERM becomes an empty title.
                    var itemView = new AccordionItemView
                    {
                        Text = examList[0].DESCR_TERM ?? "",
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

                    var stackLayout = new StackLayout()
                    {
                        Padding = new Thickness(5, 0.5, 0, 0.5),
                        BackgroundColor = Color.White
                    };
                    // The inner list is built only the first time the item is clicked. The
                    // empty-children check stops later clicks from adding a duplicate copy.
                    itemView.OnClick += (sender, e) =>
                    {
                        if (stackLayout.Children.Count == 0)
                            stackLayout.Children.Add(GenerateClassList(examList));
                    };

                    itemView.ItemContent = stackLayout;
                    accordion.Children.Add(itemView);
                }
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Each exam gets its own collapsed item. Because KeepOnlyOneItemOpen is set, opening one
        /// exam closes the others in this group.
        /// </summary>
        private View GenerateClassList(List<Models.ExamInfo> examList)
        {
            var accordion = new AccordionView()
            {
                KeepOnlyOneItemOpen = true,
                Spacing = 0
            };
            
            foreach (var exam in examList)
            {
                var contentSb = new StringBuilder();
                // For example, a code "ABC101" with title "Physics" gives "- ABC101 - Physics "
                // with a trailing space. A null part becomes empty in the concatenation.
                contentSb.Append("- " + exam.CALVIRIX_CRSE_CODE + " - " + exam.COURSE_TITLE_LONG + " ");

                var itemView = new AccordionItemView
                {
                    Text = contentSb.ToString(),
                    IsOpen = false,
                    ActiveTextColor = Color.White,
                    TextColor = Color.White,
                    Border = new Thickness(0),
                    ButtonBackgroundColor = Color.FromHex("#74abe2"),
                    ButtonActiveBackgroundColor = Color.FromHex("#3fa45b"),
                    TextPosition = TextPosition.Left,
                    RotateImages = true
                };
                var stackLayout = new StackLayout()
                {
                    Padding = new Thickness(0, 0.5, 0, 0.5),
                    BackgroundColor = Color.White
                };
                // The details are built lazily, like the outer level. Each handler keeps its own
                // exam and stackLayout from its loop iteration.
                itemView.OnClick += (sender, e) =>
                {
                    if (stackLayout.Children.Count == 0)
                        stackLayout.Children.Add(GenerateStudentList(exam));
                };

                itemView.ItemContent = stackLayout;
                accordion.Children.Add(itemView);
            }
            return accordion;
        }

        /// <summary>
        /// The result is a five-row grid. Each row pairs a resource caption in column 0 with the
        /// exam's value in column 1.
        /// </summary>
        private View GenerateStudentList(Models.ExamInfo exam)
        {
            var stackLayout=new StackLayout()
            {
                Padding=new Thickness(5,0.5,0.5,1),
                BackgroundColor = Color.FromHex("#3399FF")
            };

            var grid = new Grid();
            // The star widths split the width 23:77, which gives the captions about a quarter of
            // the row.
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(23, GridUnitType.Star)
            });

            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(77, GridUnitType.Star)
            });

            // Children.Add takes left, right, top and bottom, so (0, 1, 0, 1) puts the caption in
            // column 0, row 0. The grid creates rows implicitly as higher top values are used.
            grid.Children.Add(new Label()
            {
                FontSize = 13,
                Text = Helpers.AppResources.ExamDT,
                TextColor = Color.White

            }, 0, 1, 0, 1);
            var lbExamDT = new Label()
            {
                FontSize = 13,
                Text = exam.EXAM_DT,
                TextColor = Color.White

            };
            grid.Children.Add(lbExamDT, 1, 2, 0, 1);

            grid.Children.Add(new Label()
            {
                FontSize = 13,
                Text = Helpers.AppResources.StartTime,
                TextColor = Color.White

            }, 0, 1, 1, 2);
            var lbStartTime = new Label()
            {
                FontSize = 13,
                Text = exam.CALVIRIX_START_TIME,
                TextColor = Color.White

            };
            grid.Children.Add(lbStartTime, 1, 2, 1, 2);

            grid.Children.Add(new Label()
            {
                FontSize = 13,
                Text = Helpers.AppResources.Duration,
                TextColor = Color.White

            }, 0, 1, 2, 3);
            // CONTACT_MINUTES is shown as its plain ToString form, with no unit added.
            var lbDuration = new Label()
            {
                FontSize = 13,
                Text = exam.CONTACT_MINUTES.ToString(),
                TextColor = Color.White

            };
            grid.Children.Add(lbDuration, 1, 2, 2, 3);

            grid.Children.Add(new Label()
            {
                FontSize = 13,
                Text = Helpers.AppResources.Class,
                TextColor = Color.White

            }, 0, 1, 3, 4);
            var lbClass = new Label()
            {
                FontSize = 13,
                Text = exam.CLASS_SECTION,
                TextColor = Color.White

            };
            grid.Children.Add(lbClass, 1, 2, 3, 4);

            grid.Children.Add(new Label()
            {
                FontSize = 13,
                Text = Helpers.AppResources.Room,
                TextColor = Color.White

            }, 0, 1, 4, 5);
            var lbRoom = new Label()
            {
                FontSize = 13,
                Text = exam.DESCR_ROOM,
                TextColor = Color.White

            };
            grid.Children.Add(lbRoom, 1, 2, 4, 5);

            // The grid is wrapped in a padded, coloured StackLayout, which the caller adds into
            // the clicked item's content.
            stackLayout.Children.Add(grid);

            return stackLayout;

        }
    }
}
