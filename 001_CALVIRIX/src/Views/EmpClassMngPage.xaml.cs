/*
 * Loads the signed-in user's class roster from a web service and shows it as nested accordions:
 * terms, then classes, then students. The constructor starts LoadData, which fetches and parses
 * the roster and passes it to ProcessContent. ProcessContent groups classes by term and adds one
 * expandable item per term. Deeper levels are built only when an item is first clicked:
 * GenerateClassList builds a term's classes and GenerateStudentList_1 builds a class's student
 * cards. GenerateStudentList builds a per-student accordion with a details grid.
 */
using Xamarin.CustomControls;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Text;

    using CALVIRIX.Helpers;
    using CALVIRIX.Models;
    using CALVIRIX.ViewModels;

    public partial class EmpClassMngPage : ContentPage
    {
        public EmpClassMngPage()
        {
            InitializeComponent();
            // LoadData is async void, so the constructor returns before any data arrives and the
            // accordion fills in later, once the request completes.
            this.LoadData();
        }

        /// <summary>
        /// Read from Settings on every access; together with Code it forms the request URL.
        /// </summary>
        public string UserName => Settings.UserName;
        public string Code => Settings.Code;

        /// <summary>
        /// Failures anywhere in the request, parsing or grouping end in the catch and show the
        /// TryAgain message through the view model. A non-success status shows nothing at all.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                using var client = new HttpClient();
                // The URL is the roster base path, then the user name, then a fixed separator,
                // then the code.
                var uri = new Uri($"{Constant.Path.WS_CLASS_ROSTER}{UserName}$$$$$${Code}");
                using var response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    var teacher = JsonConvert.DeserializeObject<TeacherInfoModel>(content);
                    // An empty teacher id counts as no roster and sets Message instead.
                    // BindingContext must be a BaseViewModel or the cast throws.
                    if (teacher.EMPLID_GV != "")
                    {
                        this.ProcessContent(teacher);
                    }
                    else
                    {
                        ((BaseViewModel)BindingContext).Message = AppResources.NoData;
                    }
                }
            }
            catch (Exception ex)
            {
                ((BaseViewModel)BindingContext).MessageError(AppResources.TryAgain);
            }
        }

        /// <summary>
        /// Sets the header label, groups the classes by term and adds one collapsed accordion item
        /// per term. Grouping runs outside the inner try, so its errors reach LoadData's catch.
        /// </summary>
        private void ProcessContent(TeacherInfoModel teacher)
        {
            lblName.Text = $"{teacher.EMPLID_GV} - {teacher.NAME_GV}";

            // Maps each term key to its classes in input order; classes with terms A, A, B give
            // two keys, A with two entries and B with one.
            var courses = new Dictionary<string, List<ClassInfoModel>>();
            foreach (var course in teacher.CLASS_INF)
            {
                if (!courses.ContainsKey(course.STRM))
                {
                    courses.Add(course.STRM, new List<ClassInfoModel>());
                }
                courses[course.STRM].Add(course);
            }

            try
            {
                // Sorts term keys as strings in descending order, so "9" comes before "10". Items
                // are added in this order, which puts the highest key at the top.
                foreach (var key in courses.Keys.OrderByDescending(k => k))
                {
                    var courseList = courses[key];
                    // The plural label is used for two or more classes; one class gives "Class".
                    var clsClasses = courseList.Count > 1 ? AppResources.Classes : AppResources.Class;
                    var itemView = new AccordionItemView
                    {
                        Text = $"{AppResources.Term}: {key} - {courseList.Count} {clsClasses}",
                        IsOpen = false,
                        ActiveTextColor = Color.White,
                        TextColor = Color.White,
                        Border = 0,
                        ButtonBackgroundColor = Color.FromHex("#0067B7"),
                        ButtonActiveBackgroundColor = Color.FromHex("#d9534f"),
                        RightImage = "rightarrow",
                        ActiveRightImage = "downarrow",
                        TextPosition = TextPosition.AfterImage,
                        RotateImages = true
                    };
                    var stackLayout = new StackLayout
                    {
                        Padding = new Thickness(5, 0.5, 0, 0.5),
                        BackgroundColor = Color.White,
                    };
                    // Each iteration's lambda captures its own stackLayout and courseList. The
                    // empty check builds the class list on the first click only, so later clicks
                    // reuse it instead of appending duplicates.
                    itemView.OnClick += (sender, e) =>
                    {
                        if (stackLayout.Children.Count == 0)
                        {
                            stackLayout.Children.Add(this.GenerateClassList(courseList));
                        }
                    };
                    itemView.ItemContent = stackLayout;
                    this.accordion.Children.Add(itemView);
                }
            }
            catch
            {
                // load error
            }
        }

        /// <summary>
        /// Builds the second level: one accordion item per class, with KeepOnlyOneItemOpen so
        /// opening a class closes its sibling.
        /// </summary>
        private View GenerateClassList(List<ClassInfoModel> courseList)
        {
            var accordionView = new AccordionView
            {
                KeepOnlyOneItemOpen = true,
                Spacing = 0,
            };

            foreach (var course in courseList)
            {
                var classBuilder = new StringBuilder();
                // The header reads "- SUBJECT - CLASS_NBR Enroll: n", with a trailing newline
                // added by AppendLine.
                classBuilder.Append($"- {course.SUBJECT} - {course.CLASS_NBR} ");
                classBuilder.AppendLine($"{AppResources.ClassRoster_Enroll}: {course.ENROL_NBR}");
                var itemView = new AccordionItemView
                {
                    Text = classBuilder.ToString(),
                    IsOpen = false,
                    ActiveTextColor = Color.White,
                    TextColor = Color.White,
                    Border = 0,
                    ButtonBackgroundColor = Color.FromHex("#74abe2"),
                    ButtonActiveBackgroundColor = Color.FromHex("#3fa45b"),
                    TextPosition = TextPosition.AfterImage,
                    RotateImages = true
                };
                var stackLayout = new StackLayout
                {
                    Padding = new Thickness(5, 0.5, 0, 0.5),
                    BackgroundColor = Color.White,
                };
                // Uses the same lazy pattern as the term level: the student cards for this class
                // are built on the first click and kept afterwards.
                itemView.OnClick += (sender, e) =>
                {
                    if (stackLayout.Children.Count == 0)
                    {
                        stackLayout.Children.Add(this.GenerateStudentList_1(course.STUDENT_INFO_L));
                    }
                };
                itemView.ItemContent = stackLayout;
                accordionView.Children.Add(itemView);
            }

            return accordionView;
        }

        /// <summary>
        /// Builds a flat stack with one blue card per student and no further expansion. Each card
        /// holds a three-row details grid and a one-row program grid.
        /// </summary>
        private View GenerateStudentList_1(List<StudentInfoModel> students)
        {
            var stackLayout = new StackLayout
            {
                Padding = new Thickness(0, 0.5, 0, 1),
                BackgroundColor = Color.White,
            };

            var count = 0;
            foreach (var student in students)
            {
                count++;
                var subStack = new StackLayout
                {
                    Padding = new Thickness(5, 0.5, 0.5, 1),
                    BackgroundColor = Color.FromHex("#3399FF"),
                };
                var grid = new Grid();
                // Star widths of 23 and 77 split the row width proportionally between label and
                // value. The rows come from the attach indices used below.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(23, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(77, GridUnitType.Star) });
                grid.Children.Add(new Label { FontSize = 13, Text = student.EMPLID, TextColor = Color.White }, 0, 1, 0, 1);
                var label = new Label { FontSize = 13, Text = student.NAME, TextColor = Color.White };
                grid.Children.Add(label, 1, 2, 0, 1);
                grid.Children.Add(new Label { FontSize = 13, Text = AppResources.ClassRoster_UnitTaken, TextColor = Color.White }, 0, 1, 1, 2);
                var lblUnits = new Label { FontSize = 13, Text = student.UNT_TAKEN, TextColor = Color.White };
                grid.Children.Add(lblUnits, 1, 2, 1, 2);
                // A null email becomes empty so Replace can run, and the "mailto:" prefix is
                // stripped for display.
                var strEmail = student.EMAIL_ADDR ?? "";
                grid.Children.Add(new Label { FontSize = 13, Text = AppResources.Email, TextColor = Color.White }, 0, 1, 2, 3);
                var lblEmail = new Label { FontSize = 13, Text = strEmail.Replace("mailto:", ""), TextColor = Color.White };
                var tagGesture = new TapGestureRecognizer();
                lblEmail.GestureRecognizers.Add(tagGesture);
                grid.Children.Add(lblEmail, 1, 2, 2, 3);
                subStack.Children.Add(grid);

                var programGrid = new Grid();
                programGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(23, GridUnitType.Star) });
                programGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(77, GridUnitType.Star) });
                programGrid.Children.Add(new Label { FontSize = 13, Text = AppResources.ClassRoster_AcadProg, TextColor = Color.White }, 0, 1, 0, 1);
                // A null program becomes empty, and platform newlines are removed so the
                // description stays on one line.
                var lblAcademicProg = new Label { FontSize = 13, Text = (student.DESCRLONG??"").Replace(Environment.NewLine, ""), TextColor = Color.White };
                programGrid.Children.Add(lblAcademicProg, 1, 2, 0, 1);
                subStack.Children.Add(programGrid);

                stackLayout.Children.Add(subStack);
            }

            return stackLayout;
        }

        /// <summary>
        /// An alternative student view: one accordion item per student, with a details grid built
        /// on the first click.
        /// </summary>
        private View GenerateStudentList(List<StudentInfoModel> students)
        {
            var accordionView = new AccordionView
            {
                KeepOnlyOneItemOpen = true,
                Spacing = 0,
            };

            // Gives each header its 1-based position, so the third student shows as "3.  id -
            // name".
            var count = 0;
            foreach (var student in students)
            {
                count++;
                var itemView = new AccordionItemView
                {
                    Text = $"{count.ToString()}.  {student.EMPLID} - {student.NAME}",
                    IsOpen = false,
                    ActiveTextColor = Color.White,
                    TextColor = Color.White,
                    Border = 0,
                    ButtonBackgroundColor = Color.FromHex("#5899DA"),
                    ButtonActiveBackgroundColor = Color.FromHex("#8DEEEE"),
                    RightImage = "arrowRight",
                    TextPosition = TextPosition.AfterImage,
                    RotateImages = true
                };
                var stackLayout = new StackLayout
                {
                    Padding = new Thickness(10, 0, 0.5, 0.5),
                    BackgroundColor = Color.White,
                };

                // Builds the four-row grid (units, level, program, email) on the first expansion
                // only. The empty check stops repeated clicks from adding more grids.
                itemView.OnClick += (sender, e) =>
                {
                    if (stackLayout.Children.Count == 0)
                    {
                        var grid = new Grid();
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });
                        grid.Children.Add(new Label { FontSize = 13, Text = AppResources.ClassRoster_UnitTaken }, 0, 1, 0, 1);
                        var lblUnits = new Label { FontSize = 14, Text = student.UNT_TAKEN };
                        grid.Children.Add(lblUnits, 1, 2, 0, 1);
                        grid.Children.Add(new Label { FontSize = 13, Text = AppResources.ClassRoster_AcademicLevel }, 0, 1, 1, 2);
                        var lblLevel = new Label { FontSize = 14, Text = student.ACADEMIC_LEVEL };
                        grid.Children.Add(lblLevel, 1, 2, 1, 2);
                        grid.Children.Add(new Label { FontSize = 13, Text = AppResources.ClassRoster_AcadProg }, 0, 1, 2, 3);
                        var lblAcademicProg = new Label { FontSize = 14, Text = student.DESCRLONG.Replace(Environment.NewLine, "") };
                        grid.Children.Add(lblAcademicProg, 1, 2, 2, 3);

                        grid.Children.Add(new Label { FontSize = 13, Text = AppResources.Email }, 0, 1, 3, 4);
                        var lblEmail = new Label { FontSize = 14, Text = student.EMAIL_ADDR.Replace("mailto:", "")};
                        var tagGesture = new TapGestureRecognizer();
                        lblEmail.GestureRecognizers.Add(tagGesture);
                        grid.Children.Add(lblEmail, 1, 2, 3, 4);

                        stackLayout.Children.Add(grid);
                    }
                };
                itemView.ItemContent = stackLayout;
                accordionView.Children.Add(itemView);
            }


            return accordionView;
        }
    }
}
