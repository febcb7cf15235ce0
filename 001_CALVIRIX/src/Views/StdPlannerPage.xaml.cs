/*
 * Loads a student's course plan from web services and lets the user move courses between terms.
 * Each term becomes an accordion item, with a switch per course, a picker for the target term and
 * a move button. OnAppearing resets the page and starts four loaders. LoadData waits on the
 * combined task of three of them, and the career loader decides whether LoadData runs at all. The
 * event handlers share the switched-on course ids, the open term (SelectView) and the target term
 * (SelectTerm). A move is checked against credit limits and posted, and after a successful save
 * the page reloads and rebuilds the accordion.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using CALVIRIX.Models;
using CALVIRIX.Helpers;
using System.Text;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CustomControls;
using CALVIRIX.ViewModels;

namespace CALVIRIX.Views
{
	public partial class StdPlannerPage : ContentPage
	{
		/// <summary>
		/// Last planner returned by the service, read by the limit and subject checks. It stays
		/// null until LoadData succeeds.
		/// </summary>
		private StudentPlanner planner;
		/// <summary>
		/// Term code to course list, keyed by the codes ProcessContent leaves in the model, so the
		/// keys match the accordion items' StyleIds.
		/// </summary>
		Dictionary<string, List<Course>> DictionaryCourseList;

		/// <summary>
		/// Session term codes, the only terms the move handler checks against credit limits. The
		/// field stays null when its loader fails.
		/// </summary>
		public List<string> ListSession;
		/// <summary>
		/// Shared by every picker as its item source: the service's terms plus the unassigned entry
		/// at the end.
		/// </summary>
		public List<string> ListTerm;
		/// <summary>
		/// Course ids of the switches that are on, kept in step by Pselect_Toggled.
		/// </summary>
		public List<string> ListSelectSubject;

		/// <summary>
		/// Target term chosen in a picker. An empty string means none has been chosen, which
		/// ValidateInputData rejects.
		/// </summary>
		public string SelectTerm;
		/// <summary>
		/// Term code (StyleId) of the accordion item clicked last; selected course ids are looked
		/// up under this key.
		/// </summary>
		public string SelectView;
		public string CurrentTerm;
		public string AcadCareer;
		/// <summary>
		/// Set in OnAppearing and awaited by LoadData, so the pickers and checks see loaded lists.
		/// </summary>
		private Task loaders;
		public StdPlannerPage()
		{
			InitializeComponent();
		}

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
		/// Fetches the term list from the base path, user name and code joined by the "$$$$$$"
		/// separator. On success ListTerm is replaced and the unassigned entry is appended so it
		/// can be picked as a target. Failures are swallowed, so the combined loader task completes
		/// and ListTerm keeps the empty list set in OnAppearing.
		/// </summary>
		private async Task LoadPlannerTerm()
		{
			try
			{
				HttpClient client = new HttpClient();
				Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}", Constant.Path.WS_STUDENT_PLANNER_TERM, UserName, Code));

				HttpResponseMessage response = await client.GetAsync(uri);
				if (response.IsSuccessStatusCode)
				{

					string content = await response.Content.ReadAsStringAsync();
					ListTerm = JsonConvert.DeserializeObject<List<string>>(content);
					ListTerm.Add(AppResources.Planner_DataTermUnassigned);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Same request pattern as LoadPlannerTerm; on any failure ListSession is left as it was.
		/// </summary>
		private async Task LoadPlannerSession()
		{
			try
			{
				HttpClient client = new HttpClient();
				Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}", Constant.Path.WS_STUDENT_PLANNER_SESSION, UserName, Code));

				HttpResponseMessage response = await client.GetAsync(uri);
				if (response.IsSuccessStatusCode)
				{

					string content = await response.Content.ReadAsStringAsync();
					ListSession = JsonConvert.DeserializeObject<List<string>>(content);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Fetches the current term code as a JSON string; the move handler later compares it as a
		/// number.
		/// </summary>
		private async Task LoadPlannerCurrentTerm()
		{
			try
			{
				HttpClient client = new HttpClient();
				Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}", Constant.Path.WS_STUDENT_PLANNER_CURRENT_TERM, UserName, Code));

				HttpResponseMessage response = await client.GetAsync(uri);
				if (response.IsSuccessStatusCode)
				{

					string content = await response.Content.ReadAsStringAsync();
					CurrentTerm = JsonConvert.DeserializeObject<string>(content);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Decides whether the planner loads. An empty career shows the no-access text, and a
		/// non-success status leaves the loading text in place. A thrown error shows the fail text.
		/// Any other value, including null from a JSON null, calls LoadData. Being async void,
		/// OnAppearing cannot wait on it.
		/// </summary>
		private async void LoadPlannerAcadCareer()
		{
			try
			{
				HttpClient client = new HttpClient();
				Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}", Constant.Path.WS_STUDENT_PLANNER_ACAD_CAREER, UserName, Code));

				HttpResponseMessage response = await client.GetAsync(uri);
				if (response.IsSuccessStatusCode)
				{

					string content = await response.Content.ReadAsStringAsync();
					AcadCareer = JsonConvert.DeserializeObject<string>(content);
					if (AcadCareer == string.Empty)
					{
						lblStudentPlanner.Text = AppResources.Planner_NoAccessPlanner;
					}
					else
					{
						LoadData();
					}
				}
			}
			catch
			{
				lblStudentPlanner.Text = AppResources.Fail;
			}

		}

		/// <summary>
		/// Fetches the planner with the language setting added to the URL. The traverse button
		/// stays disabled until the accordion has been built. Every path that does not reach the
		/// return shows the fail text.
		/// </summary>
		private async void LoadData()
		{
			btnTraveseSubject.IsEnabled = false;
			try
			{
				HttpClient client = new HttpClient();
				Uri uri = new Uri(string.Format("{0}{1}$$$$$${2}$$$$$${3}", Constant.Path.WS_STUDENT_PLANNER, UserName, Code, Settings.Lang));

				HttpResponseMessage response = await client.GetAsync(uri);
				if (response.IsSuccessStatusCode)
				{

					string content = await response.Content.ReadAsStringAsync();
					planner = JsonConvert.DeserializeObject<StudentPlanner>(content);
					// The move's checks and the term pickers need the terms, sessions and current term.
					await loaders;
					// ProcessContent must run first: it turns blank term codes into the unassigned
					// text, and ProcessDictionary then uses those codes as keys.
					ProcessContent(planner);
					ProcessDictionary(planner);
					btnTraveseSubject.IsEnabled = true;
					lblStudentPlanner.Text = AppResources.Planner_Name;
					return;
				}
			}
			catch
			{
			}
			lblStudentPlanner.Text = AppResources.Fail;
		}

		/// <summary>
		/// One accordion item per term, then the unassigned one: the planner's term with no code,
		/// which takes the unassigned text as its code so that the page finds its courses. Each
		/// holds a switch per course, the target term picker and the move button.
		/// </summary>
		private void ProcessContent(StudentPlanner planner)
		{
			foreach (var term in planner.Term)
			{
				// The code is rewritten in the model itself, so the dictionary, the TB check and
				// SelectView all see the same key for this term.
				if (string.IsNullOrWhiteSpace(term.Strm))
				{
					term.Strm = AppResources.Planner_DataTermUnassigned;
				}
				// The header reads "code - description (label: credits)", or just "code (label:
				// credits)" for the unassigned term. StyleId carries the code for View_OnClick.
				AccordionItemView view = new AccordionItemView
				{
					Text = (term.Strm == AppResources.Planner_DataTermUnassigned ? term.Strm : term.Strm + " - " + term.Description)
						+ " (" + AppResources.ClassRoster_UnitTaken + ": " + term.TotalCredit() + ")",
					IsOpen = false,
					ActiveTextColor = Color.White,
					TextColor = Color.White,
					Border = new Thickness(0),
					ButtonBackgroundColor = Color.FromHex("#0067B7"),
					ButtonActiveBackgroundColor = Color.FromHex("#d9534f"),
					RightImage = "rightarrow",
					ActiveRightImage = "downarrow",
					TextPosition = TextPosition.Left,
					RotateImages = true,
					StyleId = term.Strm
				};
				view.OnClick += View_OnClick;

				StackLayout content = new StackLayout
				{
					Padding = new Thickness(2, 0, 0.5, 0.5),
					BackgroundColor = Color.White
				};
				foreach (var course in term.CourseList)
				{
					// StyleId carries the course id, which Pselect_Toggled records.
					Switch pselect = new Switch { StyleId = course.CourseId };
					pselect.Toggled += Pselect_Toggled;
					content.Children.Add(new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Children = { new Label { Text = course.ToString(), HorizontalOptions = LayoutOptions.FillAndExpand }, pselect }
					});
				}
				// The list is not filtered, so the source term itself can be picked as the target.
				Picker pterm = new Picker { Title = AppResources.Term, ItemsSource = ListTerm };
				pterm.SelectedIndexChanged += Pterm_SelectedIndexChanged;
				content.Children.Add(pterm);
				// DoUpdateTerm puts this same literal back after a failed save.
				Button pChuyenHocKi = new Button { Text = "Move" };
				pChuyenHocKi.Clicked += PChuyenHocKi_Clicked;
				content.Children.Add(pChuyenHocKi);

				view.ItemContent = content;
				accordion.Children.Add(view);
			}
		}

		/// <summary>
		/// Linear search of one term's courses; returns the first course with that id. It returns
		/// null when the term key or the id is absent, and callers skip null.
		/// </summary>
		private Course SearchCourseFromDictionary(string Strm, string CourseId)
		{
			if (DictionaryCourseList.TryGetValue(Strm, out List<Course> CourseList))
			{

				foreach (var item in CourseList)
				{
					if (item.CourseId == CourseId)
					{
						return item;
					}
				}
				return null;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Rebuilds the map from the planner's terms in order. A duplicate code makes Add throw,
		/// and the catch then leaves out that term and every later one.
		/// </summary>
		private void ProcessDictionary(StudentPlanner planner)
		{
			try
			{
				DictionaryCourseList.Clear();
				for (int j = 0; j < planner.Term.Count; j++)
				{
					DictionaryCourseList.Add(planner.Term[j].Strm, planner.Term[j].CourseList);
				}
			}
			catch (Exception)
			{
			}
		}
		//which can be use to check Learning Hour, Credit or whatever in this case check limit of course
		private int CalculateTotalUnitTaken(string SelectStrm, string Operator, StudentPlanner planner)
		{
			// The starting total comes from the first term matching SelectStrm whose TotalCredit
			// converts. A term with no match starts at 0.
			int total = 0;
			int totalNew = 0;
			for (int j = 0; j < planner.Term.Count; j++)
			{
				var item = planner.Term[j];
				if (item.Strm == SelectStrm)
				{
					try
					{
						total = Convert.ToInt32(item.TotalCredit());
					}
					catch (Exception)
					{
						continue;
					}
					break;
				}
			}
			totalNew = total;
			// Courses are looked up in SelectView, not SelectStrm: the selected courses always
			// come from the open term. E.g. source 15 with selected 3 and 4 under "Minus" gives 8;
			// a target of 10 under "Add" gives 17. Courses not found or not convertible are
			// skipped, and any other operator leaves the total unchanged.
			foreach (var courseId in ListSelectSubject)
			{
				// tính tổng số tin chỉ trong selectItemID
				int unitTaken = 0;
				Course course = SearchCourseFromDictionary(this.SelectView, courseId);
				if (course != null)
				{
					try
					{
						unitTaken = Convert.ToInt32(course.UnitTaken);
						if (Operator == "Add")
						{
							totalNew += unitTaken;
						}
						if (Operator == "Minus")
						{
							totalNew -= unitTaken;
						}
					}
					catch (Exception)
					{
						continue;
					}
				}
			}
			return totalNew;
		}

		/// <summary>
		/// Returns true when any term with this code has a course whose Subject is "TB". Callers
		/// use it only to warn; it never blocks a move.
		/// </summary>
		private bool ValidateTBSubject(string Strm, StudentPlanner planner)
		{
			bool GiaiTrinhTBFound = false;

			for (int j = 0; j < planner.Term.Count; j++)
			{
				var item = planner.Term[j];
				List<Course> listCoursePlannerSkilllab = item.CourseList;
				if (Strm == item.Strm)
				{
					for (int i = 0; i < listCoursePlannerSkilllab.Count; i++)
					{
						if (listCoursePlannerSkilllab[i].Subject == "TB")
						{
							GiaiTrinhTBFound = true;
							break;
						}
						else
						{
							continue;
						}
					}
				}
			}
			return GiaiTrinhTBFound;
		}

		/// <summary>
		/// A move needs at least one switched-on course and a picked target term.
		/// </summary>
		private bool ValidateInputData()
		{
			if (ListSelectSubject.Count == 0)
			{
				return false;
			}

			if (SelectTerm == string.Empty)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// For each child of each item, Xamarin.Forms' GetTabIndexesOnParentPage gives the page's
		/// tab-stop elements grouped by tab index. Every Switch found is turned off and every
		/// Picker is cleared. Turning a switch off fires Pselect_Toggled, which takes its id out of
		/// ListSelectSubject. A picker set to -1 is ignored by its handler, so View_OnClick clears
		/// SelectTerm itself.
		/// </summary>
		private void ResetToggleSwitch()
		{
			//Lặp qua từng accordion
			IEnumerator<View> enumerator = accordion.Children.GetEnumerator();
			while (enumerator.MoveNext())
			{
				// The casts rely on the accordion holding only items built by ProcessContent, each
				// with a StackLayout as content.
				AccordionItemView acn = (AccordionItemView)enumerator.Current;
				StackLayout stacklayoutContent = (StackLayout)acn.ItemContent;
				//Lặp qua từng toggole switch trong accordion
				for (int i = 0; i < stacklayoutContent.Children.Count; i++)
				{
					var tabStopElements = stacklayoutContent.Children[i].GetTabIndexesOnParentPage(out int tabIndex);
					if (tabStopElements != null)
					{
						foreach (var item in tabStopElements)
						{
							if (tabStopElements.TryGetValue(item.Key, out List<ITabStopElement> tabIndexElements))
							{
								foreach (var element in tabIndexElements)
								{
									if (element is Switch)
									{
										Switch switchToggle = (Switch)element;
										switchToggle.IsToggled = false;
									}
									if (element is Picker)
									{
										var pick = (Picker)element;
										pick.SelectedIndex = -1;
									}
								}
							}
						}
					}
				}
			}

		}
		/// <summary>
		/// totalOld is the source term's credits after removing the selection; totalNew is the
		/// target's after adding it. Limits apply only to terms listed in ListSession and
		/// numerically not earlier than CurrentTerm. A source term with "31" or "33" at positions
		/// 2–3 must keep at least 12. Such a target may hold at most 24, any other target 12. E.g.
		/// a "31" target at 20 plus 6 gives 26 and is refused.
		/// </summary>
		private void PChuyenHocKi_Clicked(object sender, EventArgs e)
		{
			int totalOld = 0;
			int totalNew = 0;
			if (!ValidateInputData())
			{
				DisplayAlert(AppResources.Planner_Warning, AppResources.Planner_TitlePopupMove, AppResources.Planner_OK);
				return;
			}
			bool validate = true;
			// An unassigned side keeps a total of 0 and skips its limit check.
			if (SelectView != AppResources.Planner_DataTermUnassigned)
			{
				totalOld = CalculateTotalUnitTaken(SelectView, "Minus", planner);
			}

			if (SelectTerm != AppResources.Planner_DataTermUnassigned)
			{
				totalNew = CalculateTotalUnitTaken(SelectTerm, "Add", planner);
			}

			//Check limit

			if (SelectView != AppResources.Planner_DataTermUnassigned)
			{
				try
				{
					// Non-numeric codes, a missing session list or a short code throw here, and
					// the catch skips the check without changing validate.
					if (ListSession.Contains(SelectView) && Convert.ToInt32(SelectView) >= Convert.ToInt32(CurrentTerm))
					{
						if (SelectView.Substring(2, 2) == "31" || SelectView.Substring(2, 2) == "33")
						{
							if (totalOld < 12)
							{
								validate = false;
							}
						}
					}
				}
				catch (Exception)
				{
				}

			}
			if (SelectTerm != AppResources.Planner_DataTermUnassigned)
			{
				try
				{
					if (ListSession.Contains(SelectTerm) && Convert.ToInt32(SelectTerm) >= Convert.ToInt32(CurrentTerm))
					{
						if (SelectTerm.Substring(2, 2) == "31" || SelectTerm.Substring(2, 2) == "33")
						{
							if (totalNew > 24)
							{
								validate = false;
							}
						}
						else
						{
							if (totalNew > 12)
							{
								validate = false;
							}
						}
					}
				}
				catch (Exception)
				{
				}

			}

			// Only a warning: the alert is not awaited and the move below still goes ahead.
			if(SelectTerm != AppResources.Planner_DataTermUnassigned)
			{
				if (ValidateTBSubject(SelectTerm, planner))
				{
					DisplayAlert(AppResources.Planner_Warning,
					AppResources.Planner_Term + SelectTerm + AppResources.Planner_TBSubject,
					AppResources.Planner_OK);
				}
			}
			if (validate == true)
			{
				// Items stay disabled and the button shows the progress text until DoUpdateTerm
				// reloads the page or puts them back.
				Button sen = (Button)sender;
				sen.Text = AppResources.Planner_TitleInformation;
				for (int x = 0; x < accordion.Children.Count; x++)
				{
					accordion.Children[x].IsEnabled = false;
				}
				DoUpdateTerm(sen);
			}
			if (validate == false)
			{
				DisplayAlert(AppResources.Planner_Warning, AppResources.Planner_TitlePopupUnitTaken, AppResources.Planner_OK);
			}
		}

		/// <summary>
		/// Runs on every header click, closing ones too. Opening a different term clears the
		/// switches and the target; clicking the same term keeps the selection.
		/// </summary>
		private void View_OnClick(object sender, AccordionItemClickEventArgs e)
		{
			AccordionItemView view = (AccordionItemView)sender;
			if(view.StyleId != AppResources.Planner_DataTermUnassigned)
			{
				if (ValidateTBSubject(view.StyleId, planner))
				{
					DisplayAlert(AppResources.Planner_Warning,
					AppResources.Planner_Term + view.StyleId + AppResources.Planner_TBSubject,
					AppResources.Planner_OK);
				}
			}
			
			if (SelectView != view.StyleId)
			{
				SelectView = view.StyleId;
				ResetToggleSwitch();
				SelectTerm = string.Empty;
			}
			
		}

		/// <summary>
		/// An off event only comes after an on, so the id is in the list and its first occurrence
		/// is removed.
		/// </summary>
		private void Pselect_Toggled(object sender, ToggledEventArgs e)
		{
			Switch sw = (Switch)sender;
			if (sw.IsToggled)
			{
				ListSelectSubject.Add(sw.StyleId);
			}
			else
			{
				ListSelectSubject.RemoveAt(ListSelectSubject.IndexOf(sw.StyleId));
			}
		}

		/// <summary>
		/// Index -1 comes from ResetToggleSwitch and is ignored, leaving SelectTerm for
		/// View_OnClick to clear.
		/// </summary>
		private void Pterm_SelectedIndexChanged(object sender, EventArgs e)
		{
			Picker picker = (Picker)sender;
			try
			{
				if (picker.SelectedIndex != -1)
				{
					SelectTerm = picker.Items[picker.SelectedIndex];
				}
			}
			catch (Exception)
			{
			}

		}

		/// <summary>
		/// Sends one term entry per selected course, each holding one item with the course id and
		/// target term. The planner sequence numbers come from the course found under SelectView
		/// and stay unset when it is not found. The body is posted as JSON with a JSON Accept
		/// header.
		/// </summary>
		async void DoUpdateTerm(Button sen)
		{
			try
			{
				List<SSS_CRSPLN_TERM> List_CRSPLN_TERM = new List<SSS_CRSPLN_TERM>();
				foreach (var cid in ListSelectSubject)
				{
					SSS_CRSPLN_ITEM item = new SSS_CRSPLN_ITEM();
					item.CRSE_ID = cid;
					if (SelectTerm == AppResources.Planner_DataTermUnassigned || SelectTerm == string.Empty)
					{
						// A single space stands for no term; on reload ProcessContent reads such a
						// blank code back as the unassigned term.
						item.STRM = " ";
					}
					else
					{
						item.STRM = SelectTerm;
					}

					Course course = SearchCourseFromDictionary(SelectView, cid);
					if (course != null)
					{
						item.SAA_PLNR_SEQ = course.Saa_Plnr_Seq;
						item.SAA_PLNR_CRSE_SEQ = course.Saa_Plnr_Crse_Seq;
					}
					item.LASTUPDOPRID = UserName;
					SSS_CRSPLN_TERM termUpdate = new SSS_CRSPLN_TERM();
					List<SSS_CRSPLN_ITEM> List_SSS_CRSPLN_ITEM1 = new List<SSS_CRSPLN_ITEM>();
					List_SSS_CRSPLN_ITEM1.Add(item);
					termUpdate.List_SSS_CRSPLN_ITEM = List_SSS_CRSPLN_ITEM1;
					List_CRSPLN_TERM.Add(termUpdate);

				}
				string content = JsonConvert.SerializeObject(
					new Create__CompIntfc__SSS_MY_PLANNER()
					{
						INSTITUTION = "DTH",
						ACAD_CAREER = AcadCareer,
						OPRID = UserName,
						CODE = Code,
						List_SSS_CRSPLN_TERM = List_CRSPLN_TERM
					}
				);

				HttpClient client = new HttpClient();
				client.DefaultRequestHeaders.Accept.Clear();
				client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
				var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
				string uri = Constant.Path.WS_STUDENT_PLANNER_UPDATE_TERM;

				HttpResponseMessage response = await client.PostAsync(uri, httpContent);

				if (response.IsSuccessStatusCode)
				{
					// After a successful save the page clears the selection and reloads the
					// planner. On any other response or a failed request the terms and the button
					// come back, with the selection kept, and the failure is shown.
					accordion.Children.Clear();
					ListSelectSubject.Clear();
					lblStudentPlanner.Text = AppResources.Planner_TitleLoading;
					// The loaders task has already finished, so only the planner is fetched again.
					// SelectView and SelectTerm keep their values.
					LoadData();
					return;
				}
			}
			catch
			{
			}
			for (int x = 0; x < accordion.Children.Count; x++)
			{
				accordion.Children[x].IsEnabled = true;
			}
			sen.Text = "Move";
			await DisplayAlert(AppResources.Planner_Warning, AppResources.Update_Fail, AppResources.Planner_OK);
		}

		/// <summary>
		/// Fields are reset before the loaders start because the loaders write into them. The four
		/// loaders run at the same time and may finish in any order; LoadData waits for the first
		/// three. Only LoadPlannerAcadCareer goes on to LoadData, and it does so only when the
		/// career is non-empty.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();			
			accordion.Children.Clear();
			SelectTerm = string.Empty;
			SelectView = string.Empty;
			ListSelectSubject = new List<string>();
			ListTerm = new List<string>();
			DictionaryCourseList = new Dictionary<string, List<Course>>();
			btnTraveseSubject.IsEnabled = false;
			lblStudentPlanner.Text = AppResources.Planner_TitleLoading;
			loaders = Task.WhenAll(LoadPlannerTerm(), LoadPlannerCurrentTerm(), LoadPlannerSession());
			LoadPlannerAcadCareer();
		}

		/// <summary>
		/// Starts the navigation without waiting for it.
		/// </summary>
		private void btnTraveseSubject_Clicked(object sender, EventArgs e)
		{
			GoToTraverse().GetAwaiter();
		}

		/// <summary>
		/// Stores the career in Settings before navigating, because the next page is opened by name
		/// through the view model's _nav.
		/// </summary>
		async Task GoToTraverse()
		{
			StdPlannerPageViewModel plannerPageViewModel = BindingContext as StdPlannerPageViewModel;
			Settings.AcadCareer = AcadCareer;
			await plannerPageViewModel._nav.NavigateAsync("StdPlannerTraverseSubjectPage");
		}
	}
}
