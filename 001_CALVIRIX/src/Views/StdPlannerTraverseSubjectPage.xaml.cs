/*
 * Runs a course planner screen. It loads a student's courses grouped by section from a web
 * service, shows one accordion item per section, and lets the user page through each section eight
 * courses at a time and pick courses with switches. The constructor starts the subject load and
 * the planner sequence load side by side. Tapping a section sets SelectView and SequenceView and
 * rebuilds that item's rows; the paging buttons rebuild it again from the position stored in
 * PlannerSubjectPosition. Switches keep ListSelectSubject up to date, and the add button posts
 * those course IDs, numbered from MaxSeq, then closes the page on success.
 */
namespace CALVIRIX.Views
{
    using CALVIRIX.Helpers;
    using CALVIRIX.Models;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using Xamarin.CustomControls;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using static CALVIRIX.Helpers.Constant;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdPlannerTraverseSubjectPage : ContentPage
    {
        /// <summary>
        /// Index of the last clicked item in accordion.Children, used by ProcessSegmentContent to
        /// find the item to rebuild; -1 until a section is tapped.
        /// </summary>
        int SequenceView;
        /// <summary>
        /// Page size: the number of course rows shown per section at once, and the step for the
        /// paging moves.
        /// </summary>
        public const int QuantityRecordDisplay = 8;
        /// <summary>
        /// Last paging move applied ("First", "Previous", "Next" or "Last"); only written here,
        /// never read.
        /// </summary>
        public string PreviousButtonClick;
        /// <summary>
        /// Section key to the index of the first course shown on its current page, always a
        /// multiple of QuantityRecordDisplay.
        /// </summary>
        Dictionary<string, int> PlannerSubjectPosition;
        /// <summary>
        /// Courses per section as returned by the service; its keys are also the accordion item
        /// texts and StyleIds.
        /// </summary>
        Dictionary<string, List<PlannerSubject>> PlannerSubject;
        /// <summary>
        /// Highest stored planner course sequence; null until GetMaxSeq succeeds, and advanced by
        /// DoInsertSubject for each course it numbers.
        /// </summary>
        public int? MaxSeq;
        /// <summary>
        /// CourseIds of the switches currently on, in the order they were turned on.
        /// </summary>
        public List<string> ListSelectSubject;
        /// <summary>
        /// StyleId (section key) of the open section; "###" after the sections are built so the
        /// first tap on any section counts as a change.
        /// </summary>
        public string SelectView;
        public string AcadCareer;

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

        public string AcadCareerSetting
        {
            get
            {
                return Settings.AcadCareer;
            }
        }

        /// <summary>
        /// Both loads start here as fire-and-forget async void calls and run at the same time.
        /// MaxSeq stays null until its response arrives. A failed subject load shows the failure in
        /// the title; a failed MaxSeq load leaves it null, so that an insert fails.
        /// </summary>
        public StdPlannerTraverseSubjectPage()
        {
            InitializeComponent();

            // Copied once here, so a later change to the setting does not reach the insert
            // payload.
            AcadCareer = AcadCareerSetting;

            SelectView = string.Empty;
            SequenceView = -1;
            PreviousButtonClick = string.Empty;
            ListSelectSubject = new List<string>();
            PlannerSubjectPosition = new Dictionary<string, int>();
            lblTitleSubjectList.Text = AppResources.Planner_TitleLoading;
            LoadPlannerSubject();
            GetMaxSeq();
        }

        async void LoadPlannerSubject()
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                var lang = Settings.Lang;

                // The user name, code and language follow the service path, joined by a fixed
                // separator.
                Uri requestUri = new Uri(string.Format("{0}{1}$$$$$${2}$$$$$${3}", Path.WS_STUDENT_PLANNER_SUBJECT, UserName, Code, lang));

                var response = await httpClient.GetAsync(requestUri);
                if (response.IsSuccessStatusCode)
                {
                    // The JSON is an object whose property names become section keys, each holding
                    // a list of courses.
                    PlannerSubject = JsonConvert.DeserializeObject<Dictionary<string, List<PlannerSubject>>>(await response.Content.ReadAsStringAsync());
                    lblTitleSubjectList.Text = AppResources.Planner_TitleSubjectList;
                    // Builds the accordion items before positions exist; this is safe only because
                    // no item can be tapped until this method returns.
                    ProcessContent(PlannerSubject);

                    // Runs after ProcessContent so both dictionaries are filled from the same
                    // enumeration of PlannerSubject.
                    InitialPlannerSubjectPosition(PlannerSubject);
                    return;
                }
            }
            catch
            {
                
            }
            // Reached on a non-success status or any exception, such as a network or JSON error.
            lblTitleSubjectList.Text = AppResources.Fail;
        }

        async void GetMaxSeq()
        {
            try
            {
                HttpClient httpClient = new HttpClient();

                // Same request shape as the subject load, without the language.
                Uri requestUri = new Uri(string.Format("{0}{1}$$$$$${2}", Path.WS_STUDENT_PLANNER_MAX_SEQ, UserName, Code));

                var response = await httpClient.GetAsync(requestUri);
                if (response.IsSuccessStatusCode)
                {
                    // The body is a JSON string holding a number. A null string gives 0, and a
                    // non-numeric one throws into the empty catch, so MaxSeq stays null.
                    MaxSeq = Convert.ToInt32(JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync()));
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Starts every section on its first page. The key order here must match PlannerSubject,
        /// because GetPlannerSubjectPosition reads positions by index.
        /// </summary>
        void InitialPlannerSubjectPosition(Dictionary<string, List<PlannerSubject>> PlannerSubject)
        {
            try
            {
                for (int index = 0; index < PlannerSubject.Count; index++)
                {
                    PlannerSubjectPosition.Add(PlannerSubject.ElementAt(index).Key, 0);
                }
            }
            catch (System.Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Updates a section's position only if the section exists in PlannerSubject; an unknown
        /// section leaves the dictionary as it was. Replacing a value keeps the key order.
        /// </summary>
        void SetPlannerSubjectPosition(string Subject, int Position, Dictionary<string, int> PlannerSubjectPosition)
        {
            try
            {
                for (int index = 0; index < PlannerSubject.Count; index++)
                {
                    if (PlannerSubject.ElementAt(index).Key == Subject)
                    {
                        PlannerSubjectPosition[Subject] = Position;
                    }
                }
            }
            catch (System.Exception ex)
            {
                
            }
        }

        /// <summary>
        /// Finds the section's index in PlannerSubject and returns the position stored under the
        /// key at that same index in PlannerSubjectPosition. Returns -1 if the section is not found
        /// or an exception is raised, such as a missing position entry.
        /// </summary>
        int GetPlannerSubjectPosition(string Subject, Dictionary<string, int> PlannerSubjectPosition)
        {
            try
            {
                for (int index = 0; index < PlannerSubject.Count; index++)
                {
                    if (PlannerSubject.ElementAt(index).Key == Subject)
                    {
                        return PlannerSubjectPosition[PlannerSubjectPosition.Keys.ElementAt(index)];
                    }
                }
            }
            catch (System.Exception ex)
            {
                
            }
            return -1;
        }

        /// <summary>
        /// Builds one closed accordion item per section, each holding a stack whose first child is
        /// a header grid. ProcessSegmentContent later keeps that header and replaces everything
        /// after it.
        /// </summary>
        void ProcessContent(Dictionary<string, List<PlannerSubject>> PlannerSubject)
        {
            try
            {
                // Reset so that no section counts as selected, whatever SelectView held before.
                SelectView = "###";

                for (int index = 0; index < PlannerSubject.Count; index++)
                {
                    var Subject = PlannerSubject.ElementAt(index);
                    var _key = Subject.Key;
                    var _value = Subject.Value;

                    AccordionItemView View = new AccordionItemView
                    {
                        Text = PlannerSubject.ElementAt(index).Key,
                        IsOpen = false,
                        ActiveTextColor = Color.White,
                        TextColor = Color.White,
                        Border = new Thickness(0),
                        ButtonBackgroundColor = Color.FromHex("#0067B7"),
                        ButtonActiveBackgroundColor = Color.FromHex("#d9534f"),
                        RightImage = "arrowRight",
                        TextPosition = TextPosition.Center,
                        RotateImages = true,
                        StyleId = PlannerSubject.ElementAt(index).Key
                    };

                    // Every section shares one handler, which tells them apart by StyleId.
                    View.OnClick += View_OnClick;

                    StackLayout stackLayout = new StackLayout
                    {
                        Padding = new Thickness(2, 0, 0.5, 0.5),
                        BackgroundColor = Color.White,
                    };

                    Grid grid = new Grid();

                    // Star widths 14, 32 and 54 split the row into 14%, 32% and 54% of its width;
                    // course rows copy these widths from this grid.
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(54, GridUnitType.Star) });

                    grid.Children.Add(new Label { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = AppResources.Planner_Select }, 0, 1, 0, 1);
                    grid.Children.Add(new Label { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = AppResources.Planner_CourseCode }, 1, 2, 0, 1);
                    // Spans columns 2 to 4 in the one header row.
                    grid.Children.Add(new Label { FontSize = 14, FontAttributes = FontAttributes.Bold, Text = AppResources.Planner_Title }, 2, 4, 0, 1);

                    stackLayout.Children.Add(grid);
                    View.ItemContent = stackLayout;
                    // Items are added in dictionary order, so an item's index in accordion matches
                    // its section's index in PlannerSubject.
                    accordion.Children.Add(View);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Shows one page of the section's courses below its header grid: a row a course, the
        /// paging buttons and the add button. The section's position moves by
        /// QuantityRecordDisplay, within its courses, and the header text comes back.
        /// </summary>
        void ProcessSegmentContent(string section, string move, string isNewSection, Dictionary<string, List<PlannerSubject>> PlannerSubject)
        {
            try
            {
                List<PlannerSubject> subjects = PlannerSubject[section];
                // Starts from the position saved for this section, so paging continues where the
                // section was left.
                int position = GetPlannerSubjectPosition(section, PlannerSubjectPosition);
                // Start of the last page, rounded down to a multiple of the page size. With 20
                // courses: 19 / 8 = 2, times 8 gives 16, so pages start at 0, 8 and 16. With 0
                // courses, -1 / 8 truncates to 0.
                int last = (subjects.Count - 1) / QuantityRecordDisplay * QuantityRecordDisplay;
                switch (move)
                {
                    case "First": position = 0; break;
                    case "Previous": position = Math.Max(position - QuantityRecordDisplay, 0); break;
                    // Clamped to last: from 16 with 20 courses, 16 + 8 = 24 becomes 16.
                    case "Next": position = Math.Min(position + QuantityRecordDisplay, last); break;
                    case "Last": position = last; break;
                }
                SetPlannerSubjectPosition(section, position, PlannerSubjectPosition);
                PreviousButtonClick = move;

                // Uses the index saved by View_OnClick, so the rebuilt item is the one last
                // tapped; a paging button can only be reached from that item.
                AccordionItemView view = (AccordionItemView)accordion.Children[SequenceView];
                StackLayout stackLayout = (StackLayout)view.ItemContent;
                Grid header = (Grid)stackLayout.Children[0];
                // Keeps only the header grid at index 0 and drops the old course rows, paging row
                // and add button.
                while (stackLayout.Children.Count > 1)
                {
                    stackLayout.Children.RemoveAt(1);
                }

                // At most eight rows; with 20 courses the page at 16 shows four.
                foreach (var subject in subjects.Skip(position).Take(QuantityRecordDisplay))
                {
                    Grid grid = new Grid();
                    foreach (var column in header.ColumnDefinitions)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = column.Width });
                    }
                    // The switch carries the course's CourseId, which Pselect_Toggled records.
                    Switch pSelect = new Switch { StyleId = subject.CourseId };
                    pSelect.Toggled += Pselect_Toggled;
                    grid.Children.Add(new Label { FontSize = 14, Text = subject.CourseCode }, 1, 0);
                    grid.Children.Add(new Label { FontSize = 14, Text = subject.Title }, 2, 0);
                    // Added after its labels, so that the switch follows the course it selects.
                    grid.Children.Add(pSelect, 0, 0);
                    stackLayout.Children.Add(grid);
                }

                StackLayout paging = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center };
                // First and Previous are enabled only past the first page; Next and Last only
                // before the last page. With eight courses or fewer, last is 0, so all four are
                // disabled.
                paging.Children.Add(SegmentButton("First", position > 0, PFirstSubject_Clicked));
                paging.Children.Add(SegmentButton("Previous", position > 0, PPreviousSubject_Clicked));
                paging.Children.Add(SegmentButton("Next", position < last, PNextSubject_Clicked));
                paging.Children.Add(SegmentButton("Last", position < last, PLastSubject_Clicked));
                stackLayout.Children.Add(paging);
                // The add button is rebuilt with each page and always enabled; an empty selection
                // is caught when it is clicked.
                stackLayout.Children.Add(SegmentButton("Add", true, pAddSubject_Clicked));

                // Replaces the loading text View_OnClick put on the section header.
                view.Text = section;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Creates a button with the given text and enabled state and wires its click handler.
        /// </summary>
        static Button SegmentButton(string text, bool isEnabled, EventHandler clicked)
        {
            Button button = new Button { Text = text, IsEnabled = isEnabled };
            button.Clicked += clicked;
            return button;
        }

        private void PLastSubject_Clicked(object sender, EventArgs e)
        {
            // Switches are turned off before the rows are rebuilt, so their Toggled events remove
            // their courses from ListSelectSubject; selections do not carry across pages.
            ResetToggleSwitch();
            CloseViewTab();
            ProcessSegmentContent(SelectView, "Last", "false", PlannerSubject);
            OpenViewTab();
        }

        private void PFirstSubject_Clicked(object sender, EventArgs e)
        {
            ResetToggleSwitch();
            CloseViewTab();
            ProcessSegmentContent(SelectView, "First", "false", PlannerSubject);
            OpenViewTab();
        }

        private void PNextSubject_Clicked(object sender, EventArgs e)
        {
            ResetToggleSwitch();
            CloseViewTab();
            ProcessSegmentContent(SelectView, "Next", "false", PlannerSubject);
            OpenViewTab();
        }

        private void PPreviousSubject_Clicked(object sender, EventArgs e)
        {
            ResetToggleSwitch();
            CloseViewTab();
            ProcessSegmentContent(SelectView, "Previous", "false", PlannerSubject);
            OpenViewTab();
        }

        private void pAddSubject_Clicked(object sender, EventArgs e)
        {
            if (ValidateInputData())
            {
                var pAddSubject = (Button)sender;
                // The button shows the information text while the insert runs; DoInsertSubject
                // sets it back on failure.
                pAddSubject.Text = AppResources.Planner_TitleInformation;

                // Sections are disabled so the selection cannot change while the insert is in
                // progress. They come back if the insert fails.
                for (int index = 0; index < accordion.Children.Count; index++)
                {
                    accordion.Children[index].IsEnabled = false;
                }

                DoInsertSubject(pAddSubject);
            }
            else
            {
                // Shown when no course switch is on.
                DisplayAlert(AppResources.Planner_Warning, AppResources.Planner_TitlePopupAdd, AppResources.Planner_OK);
            }
        }

        /// <summary>
        /// Only checks that at least one course is selected.
        /// </summary>
        bool ValidateInputData()
        {
            if(ListSelectSubject.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks every child of every section's stack and turns off each Switch among the tab-stop
        /// elements GetTabIndexesOnParentPage returns for it.
        /// </summary>
        void ResetToggleSwitch()
        {
            IEnumerator<Xamarin.Forms.View> enumerator;
            enumerator = accordion.Children.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var child = enumerator.Current;
                var _stack = (StackLayout)((AccordionItemView)child).ItemContent;

                for (int index = 0; index < _stack.Children.Count; index++)
                {
                    var toggles = _stack.Children[index].GetTabIndexesOnParentPage(out int localTabIndex);
                    var _tabIndex = _stack.Children[index].GetTabIndexesOnParentPage(out localTabIndex);

                    if(toggles != null)
                    {
                        foreach (var entry in toggles)
                        {
                            if (toggles.TryGetValue(entry.Key, out List<Xamarin.Forms.ITabStopElement> elements))
                            {
                                foreach (var item in elements)
                                {
                                    if (item is Switch _switch)
                                    {
                                        // Turning off a switch that was on raises Toggled, which
                                        // removes its course from ListSelectSubject; a switch
                                        // already off raises nothing.
                                        _switch.IsToggled = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        void View_OnClick(object sender, AccordionItemClickEventArgs e)
        {
            AccordionItemView clickedView = (AccordionItemView)sender;

            // Saved before the comparison, so SequenceView also points at the tapped item when the
            // section has not changed.
            SequenceView = accordion.Children.IndexOf(clickedView);

            // A tap on the section already shown changes nothing; a different section clears all
            // selections and starts again at its first page.
            if (SelectView != clickedView.StyleId)
            {
                SelectView = clickedView.StyleId;

                ResetToggleSwitch();
                clickedView.Text = AppResources.Planner_TitleInformation;

                PreviousButtonClick = "First";
                CloseViewTab();
                ProcessSegmentContent(SelectView, "First", "true", PlannerSubject);
                OpenViewTab();
            }
        }

        /// <summary>
        /// Opens only the item whose StyleId matches SelectView; if none matches, all stay closed.
        /// </summary>
        void OpenViewTab()
        {
            for (int index = 0; index < accordion.Children.Count; index++)
            {
                AccordionItemView item = (AccordionItemView)accordion.Children[index];
                
                if (item.StyleId == SelectView)
                {
                    item.IsOpen = true;
                    item.OpenPanel();
                }
            }
        }

        /// <summary>
        /// Closes every section, so at most one is open after OpenViewTab runs.
        /// </summary>
        void CloseViewTab()
        {
            for (int index = 0; index < accordion.Children.Count; index++)
            {
                AccordionItemView item = (AccordionItemView)accordion.Children[index];

                item.IsOpen = false;
                item.ClosePanel();
            }
        }

        /// <summary>
        /// Keeps ListSelectSubject in step with the switches: on adds the CourseId at the end, off
        /// removes the first matching entry.
        /// </summary>
        private void Pselect_Toggled(object sender, ToggledEventArgs e)
        {
            Switch sSelect = (Switch)sender;

            if(sSelect.IsToggled)
            {
                ListSelectSubject.Add(sSelect.StyleId);
            }
            else
            {
                ListSelectSubject.RemoveAt(ListSelectSubject.IndexOf(sSelect.StyleId));
            }
        }

        /// <summary>
        /// Builds one term per selected course, each holding a single item, posts them in one
        /// request, and closes the page on success.
        /// </summary>
        async void DoInsertSubject(Button pAddSubject)
        {
            try
            {
                // Items are numbered in ListSelectSubject order, that is, the order the switches
                // were turned on.
                List<SSS_CRSPLN_TERM1> List_SSS_CRSPLN_TERM = new List<SSS_CRSPLN_TERM1>();

                foreach (var Item in ListSelectSubject)
                {
                    SSS_CRSPLN_ITEM1 SSS_CRSPLN_ITEM = new SSS_CRSPLN_ITEM1();

                    SSS_CRSPLN_ITEM.CRSE_ID = Item;
                    SSS_CRSPLN_ITEM.SAA_PLNR_SEQ = "1";
                    // Incremented before use, so numbering continues after the stored maximum.
                    // With MaxSeq 5 and three courses the items get 6, 7 and 8, and MaxSeq ends at
                    // 8. If GetMaxSeq has not finished or failed, MaxSeq is null and Value throws.
                    MaxSeq++;
                    SSS_CRSPLN_ITEM.SAA_PLNR_CRSE_SEQ = MaxSeq.Value.ToString();
                    SSS_CRSPLN_ITEM.CRSE_OFFER_NBR = "1";
                    SSS_CRSPLN_ITEM.LASTUPDOPRID = UserName;

                    List<SSS_CRSPLN_ITEM1> _List_SSS_CRSPLN_ITEM = new List<SSS_CRSPLN_ITEM1>();
                    _List_SSS_CRSPLN_ITEM.Add(SSS_CRSPLN_ITEM);

                    SSS_CRSPLN_TERM1 SSS_CRSPLN_TERM = new SSS_CRSPLN_TERM1();
                    SSS_CRSPLN_TERM.List_SSS_CRSPLN_ITEM = _List_SSS_CRSPLN_ITEM;

                    List_SSS_CRSPLN_TERM.Add(SSS_CRSPLN_TERM);
                }

                // One payload carries the user, code and academic career copied in the
                // constructor, plus every term.
                var json = JsonConvert.SerializeObject(new Update__CompIntfc__SSS_MY_PLANNER
                {
                    INSTITUTION = "DTH",
                    ACAD_CAREER = AcadCareer,
                    OPRID = UserName,
                    CODE = Code,
                    List_SSS_CRSPLN_TERM = List_SSS_CRSPLN_TERM
                });

                HttpClient httpClient = new HttpClient();
                //Define request data format
                httpClient.DefaultRequestHeaders.Accept.Clear();
                // Asks for a JSON reply; the body is sent as UTF-8 JSON.
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                HttpContent httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                var uri = Path.WS_STUDENT_PLANNER_INSERT_SUBJECT;
                var response = await httpClient.PostAsync(uri, httpContent);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsStringAsync();
                    // The page closes only on a success status. Any other status or exception
                    // leaves it open, with the sections and the button back and the failure shown.
                    await Navigation.PopAsync();
                    return;
                }
            }
            catch
            {
                
            }
            // MaxSeq has already been advanced when this runs, so a retry continues from the
            // higher value: with MaxSeq 5, three courses and a failed post, the next try numbers
            // them 9, 10 and 11.
            for (int index = 0; index < accordion.Children.Count; index++)
            {
                accordion.Children[index].IsEnabled = true;
            }
            // Restores the text SegmentButton gave the button; the selections and switches stay as
            // they were.
            pAddSubject.Text = "Add";
            await DisplayAlert(AppResources.Planner_Warning, AppResources.Update_Fail, AppResources.Planner_OK);
        }
    }
}
