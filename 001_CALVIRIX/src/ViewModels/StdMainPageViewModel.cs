/*
 * Builds the student menu once in the constructor and gives every item the theme's Primary colour.
 * It exposes a title-sorted copy of the menu for the grid, and selecting an item navigates to that
 * item's page. A message on the "FCM" channel sets Settings.FCM to "true". Each time the page
 * appears, that flag sends the user to NotificationPage, the same page the bell opens.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace CALVIRIX.ViewModels
{
    /// <summary>
    /// View model for the student home page: a grid of the student screens, sorted by title, and
    /// the bell to the notifications, which also open when the page appears after a push.
    /// </summary>
    internal class StdMainPageViewModel : BaseMenuViewModel
    {
        /// <summary>
        /// The commands exist before LoadMenu runs, and each instance of this view model subscribes
        /// once.
        /// </summary>
        public StdMainPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            NavigateCommand = new DelegateCommand(Navigate);
            NotificationCommand = new DelegateCommand(NavigateToNotification);
            PageAppearingCommand = new DelegateCommand(OnPageAppearing);
            // As on the staff home: a push that arrives sets the flag, and so does a start from a
            // notification (App).
            MessagingCenter.Subscribe<string>("", "FCM", (value) => { Settings.FCM = "true"; });
            // The menu is built here, so it is ready before the page first binds and is not
            // rebuilt when the page reappears.
            LoadMenu();
        }

        public DelegateCommand NotificationCommand { get; }

        public DelegateCommand PageAppearingCommand { get; }

        /// <summary>
        /// The flag must equal the exact text "true". This method does not reset it, so while it
        /// stays "true", every appearance opens the notifications again.
        /// </summary>
        private void OnPageAppearing()
        {
            if (Settings.FCM == "true")
                NavigateToNotification();
        }

        private void LoadMenu()
        {
            // MenuItems keeps this declaration order, but the grid binds MenuIcons, so reordering
            // here changes nothing on screen; icon texts may repeat between items.
            MenuItems = new ObservableCollection<MainMenuItem>()
            {
                new MainMenuItem { Icon = "\uF0F5", PageName = "TimeTablePage", Title = AppResources.TimeTable },
                new MainMenuItem { Icon = "\uF0EB", PageName = "StdPlannerPage", Title = AppResources.Planner_Name },
                new MainMenuItem { Icon = "\uF428", PageName = "StdPhotocopyPage", Title = AppResources.Request_Add_RequestCopy },
                new MainMenuItem { Icon = "\uF219", PageName = "StdRequestPage", Title = AppResources.Request_AddNew },
                new MainMenuItem { Icon = "\uF4CE", PageName = "StdSurveyPage", Title = AppResources.QualityRating },
                new MainMenuItem { Icon = "\uF5A1", PageName = "StdLearningPage", Title = AppResources.OnlineBBB_Title },
                new MainMenuItem { Icon = "\uF46E", PageName = "StdAbsReportPage", Title = AppResources.AbsReport },
                new MainMenuItem { Icon = "\uF12A", PageName = "StdGradingPage", Title = AppResources.Grade },
                new MainMenuItem { Icon = "\uDB80\uDD96", PageName = "StdTuitionPage", Title = AppResources.Tuition_FeeInfo },
                new MainMenuItem { Icon = "\uF5A9", PageName = "StdAttendancePage", Title = AppResources.Attendance },
                new MainMenuItem { Icon = "\uDB80\uDDF0", PageName = "StdFeedbackPage", Title = AppResources.Feedback_ClassList_Student },
                new MainMenuItem { Icon = "\uF0F6", PageName = "StdExaminationPage", Title = AppResources.Examination },
                new MainMenuItem { Icon = "\uF0BE", PageName = "StdHandbookPage", Title = AppResources.StdHandBook },
                new MainMenuItem { Icon = "\uF00C", PageName = "StdCVHTPage", Title = AppResources.Advisor_Title },
                new MainMenuItem { Icon = "\uF216", PageName = "StdIntershipPage", Title = AppResources.Internship_Title },
                new MainMenuItem { Icon = "\uF848", PageName = "StdHB_HoatDongPage", Title = AppResources.StdHB_HoatDong },
                new MainMenuItem { Icon = "\uF2DC", PageName = "StdHB_DSSVPage", Title = AppResources.StdHB_DSSV },
                new MainMenuItem { Icon = "\uDB80\uDE02", PageName = "StdHB_ThucTapPage", Title = AppResources.StdHB_ThucTap },
                new MainMenuItem { Icon = "\uF238", PageName = "StdHB_QTHDPage", Title = AppResources.StdHB_QTHD },
                new MainMenuItem { Icon = "\uF2DC", PageName = "StdHB_NhaTroPage", Title = AppResources.StdHB_NhaTro },
                new MainMenuItem { Icon = "\uF219", PageName = "StdHB_VanBanPage", Title = AppResources.StdHB_VanBan },
                new MainMenuItem { Icon = "ﾱ", PageName = "MasterPage", Title = AppResources.Event_Calendar },
                new MainMenuItem { Icon = "\uDB80\uDC58", PageName = "StdReflectionPage", Title = AppResources.Reflection_Title },
                new MainMenuItem { Icon = "\uDB80\uDDA2", PageName = "PageLetPage", Title = AppResources.Info_Policy }
            };
            // The colour is looked up once and set on each item. MenuIcons, built next, holds the
            // same instances, so the grid shows the colour too. Its OrderBy uses the culture-aware
            // string comparer, so the order follows the current language's titles.
            string primaryColor = HexColor("Primary");
            MenuItems.ForEach(x => x.IconColor = primaryColor);
            // As on the staff home, the grid shows the items in title order.
            MenuIcons = new ObservableCollection<MainMenuItem>(MenuItems.OrderBy(x => x.Title));
        }

        /// <summary>
        /// The page name is passed to Prism as it stands, for example the timetable item navigates
        /// to "TimeTablePage".
        /// </summary>
        private async void Navigate()
        {
            await NavigationService.NavigateAsync(SelectedMenuItem.PageName);
        }

        /// <summary>
        /// Shared by the bell command and OnPageAppearing, so both open the same page.
        /// </summary>
        private async void NavigateToNotification()
        {
            await NavigationService.NavigateAsync("NotificationPage");
        }
    }
}
