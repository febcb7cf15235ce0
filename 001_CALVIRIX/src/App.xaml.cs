/*
 * Starts the Prism-based Xamarin.Forms app. The constructors record launch flags, RegisterTypes
 * maps each page to a navigation key and, for most pages, to an explicit view model, and
 * OnInitialized loads resources, initialises the media plugin, sets shared Settings values and
 * opens RootPage. The DryIoc container and the navigation service come from the PrismApplication
 * base. A page can be reached by name only after it is registered here. Settings is the state
 * shared across the app: FCM comes from the constructors, and Lang and SerectKey come from
 * OnInitialized.
 */
using CALVIRIX.Helpers;
using CALVIRIX.ViewModels;
using CALVIRIX.Views;
using Plugin.Media;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace CALVIRIX
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Plain start with no notification flag; whatever Settings.FCM already holds is left as it
        /// is.
        /// </summary>
        public App(IPlatformInitializer initializer = null) : base(initializer)
        {
        }

        /// <summary>
        /// Passing true marks the launch as coming from a notification by storing the string "true"
        /// in Settings.FCM. Passing false leaves the stored value unchanged, so an earlier "true"
        /// is not cleared. The base constructor runs before this body, so Prism's start-up has
        /// already begun when FCM is set.
        /// </summary>
        public App(bool notification, IPlatformInitializer initializer = null) : base(initializer)
        {
            if (notification)
            {
                Settings.FCM = "true";
            }
        }

        public App(bool notification, string strBundle, IPlatformInitializer initializer = null) : base(initializer)
        {
            if (notification)
            {
                Settings.FCM = "true";
            }

            // Same as the two-argument form, except that the bundle text is also written to LogDb
            // under the tag "App".
            LogDb.Instance.Information("App", strBundle);
        }

        /// <summary>
        /// Empty, because all start-up work happens in OnInitialized, which Prism calls once the
        /// container is built.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        /// <summary>
        /// Prism calls this before OnInitialized to fill the DryIoc container. Each
        /// RegisterForNavigation&lt;TView&gt; makes the page reachable by its type name as a
        /// navigation key. The two-type form binds the page to the given view model explicitly. The
        /// one-type form, used for the first eight pages, leaves the view model to Prism's naming
        /// convention.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<RootPage>();
            containerRegistry.RegisterForNavigation<MenuPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<LogoutPage>();
            containerRegistry.RegisterForNavigation<ContactUsPage>();
            containerRegistry.RegisterForNavigation<MasterPage>();
            containerRegistry.RegisterForNavigation<StdMainPage>();
            // From here on each page is paired with its view model. For example, navigating to
            // "EmpMainPage" creates EmpMainPage with an EmpMainPageViewModel as its binding
            // context.
            containerRegistry.RegisterForNavigation<EmpMainPage, EmpMainPageViewModel>();
            containerRegistry.RegisterForNavigation<EmpTimeKeepingPage, EmpTimeKeepingPageViewModel>();
            containerRegistry.RegisterForNavigation<EmpTimeKeepingHistoryPage, EmpTimeKeepingHistoryPageViewModel>();
            containerRegistry.RegisterForNavigation<NotificationPage, NotificationPageViewModel>();
            containerRegistry.RegisterForNavigation<TimeTablePage, TimeTablePageViewModel>();
            containerRegistry.RegisterForNavigation<StdPlannerPage, StdPlannerPageViewModel>();
            containerRegistry.RegisterForNavigation<StdPhotocopyPage, StdPhotocopyPageViewModel>();
            containerRegistry.RegisterForNavigation<StdRequestPage, StdRequestPageViewModel>();
            containerRegistry.RegisterForNavigation<StdSurveyPage, StdSurveyPageViewModel>();
            containerRegistry.RegisterForNavigation<StdLearningPage, StdLearningPageViewModel>();
            containerRegistry.RegisterForNavigation<StdAbsReportPage, StdAbsReportPageViewModel>();
            containerRegistry.RegisterForNavigation<StdGradingPage, StdGradingPageViewModel>();
            containerRegistry.RegisterForNavigation<StdTuitionPage, StdTuitionPageViewModel>();
            containerRegistry.RegisterForNavigation<StdAttendancePage, StdAttendancePageViewModel>();
            containerRegistry.RegisterForNavigation<StdFeedbackPage, StdFeedbackPageViewModel>();
            containerRegistry.RegisterForNavigation<StdExaminationPage, StdExaminationPageViewModel>();
            containerRegistry.RegisterForNavigation<StdIntershipPage, StdIntershipPageViewModel>();

            // The order of registration has no effect on navigation; only the key and the
            // page/view-model pairing matter.
            containerRegistry.RegisterForNavigation<EmpSchedulePage, EmpSchedulePageViewModel>();
            containerRegistry.RegisterForNavigation<EmpMySchedulePage, EmpMySchedulePageViewModel>();
            containerRegistry.RegisterForNavigation<EmpFeedbackRptPage, EmpFeedbackRptPageViewModel>();
            containerRegistry.RegisterForNavigation<EmpTuitionPage, EmpTuitionPageViewModel>();
            containerRegistry.RegisterForNavigation<EmpAbsReqPage, EmpAbsReqPageViewModel>();
            containerRegistry.RegisterForNavigation<EmpStdStatPage, EmpStdStatPageViewModel>();
            containerRegistry.RegisterForNavigation<EmpClassMngPage, EmpClassMngPageViewModel>();
            containerRegistry.RegisterForNavigation<ScanQrCodePage, ScanQrCodePageViewModel>();
            containerRegistry.RegisterForNavigation<EmpAddAbsReqPage, EmpAddAbsReqPageViewModel>();
            containerRegistry.RegisterForNavigation<StdAbsReportDetailPage, StdAbsReportDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<StdPlannerTraverseSubjectPage, StdPlannerTraverseSubjectPageViewModel>();
            containerRegistry.RegisterForNavigation<StdRequestSubmitPage, StdRequestSubmitPageViewModel>();
            containerRegistry.RegisterForNavigation<StdSurveyDetailPage, StdSurveyDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<StdFeedbackDetailPage, StdFeedbackDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<StdIntershipRequestPage, StdIntershipRequestPageViewModel>();
            containerRegistry.RegisterForNavigation<EmpAbsApprovedPage, EmpAbsApprovedPageViewModel>();
            containerRegistry.RegisterForNavigation<EmpConfigPage, EmpConfigPageViewModel>();
            containerRegistry.RegisterForNavigation<MediaPage, MediaPageViewModel>();
            containerRegistry.RegisterForNavigation<MediaDetailPage, MediaDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<StdReflectionPage, StdReflectionPageViewModel>();
            containerRegistry.RegisterForNavigation<StdSendReflectionPage, StdSendReflectionPageViewModel>();
            containerRegistry.RegisterForNavigation<StdSendCommentReflectionPage, StdSendCommentReflectionPageViewModel>();
            containerRegistry.RegisterForNavigation<StdViewMediaReflectionPage, StdViewMediaReflectionPageViewModel>();
            containerRegistry.RegisterForNavigation<StdReflectionAnswerPage, StdReflectionAnswerPageViewModel>();
            containerRegistry.RegisterForNavigation<StdHandbookPage, StdHandbookPageViewModel>();
            containerRegistry.RegisterForNavigation<StdHB_ThucTapPage, StdHB_ThucTapPageViewModel>();
            containerRegistry.RegisterForNavigation<StdHB_HoatDongPage, StdHB_HoatDongPageViewModel>();
            containerRegistry.RegisterForNavigation<StdHB_DSSVPage, StdHB_DSSVPageViewModel>();
            containerRegistry.RegisterForNavigation<StdHB_DoanTNPage, StdHB_DoanTNPageViewModel>();
            containerRegistry.RegisterForNavigation<StdHB_CLBPage, StdHB_CLBPageViewModel>();
            containerRegistry.RegisterForNavigation<StdHB_QTHDPage, StdHB_QTHDPageViewModel>();
            containerRegistry.RegisterForNavigation<StdHB_NhaTroPage, StdHB_NhaTroPageViewModel>();
            containerRegistry.RegisterForNavigation<StdHB_CSVCPage, StdHB_CSVCPageViewModel>();
            containerRegistry.RegisterForNavigation<StdHB_VanBanPage, StdHB_VanBanPageViewModel>();
            containerRegistry.RegisterForNavigation<StdHB_CLBDetailPage, StdHB_CLBDetailPageViewModel>();


            //NS1
            containerRegistry.RegisterForNavigation<PageLetPage, PageLetPageViewModel>();
            containerRegistry.RegisterForNavigation<StdCVHTDetailPage, StdCVHTDetailPageViewModel>();

            //Cham cong lop hoc
            containerRegistry.RegisterForNavigation<EmpTimerClassPage, EmpTimerClassPageViewModel>();
            containerRegistry.RegisterForNavigation<EmpTimerSubmitPage, EmpTimerSubmitPageViewModel>();
            containerRegistry.RegisterForNavigation<EmpTimerHistoryPage, EmpTimerHistoryPageViewModel>();
            containerRegistry.RegisterForNavigation<EmpTimerHistoryDetailPage, EmpTimerHistoryDetailPageViewModel>();

            //Cong viec ho tro
            containerRegistry.RegisterForNavigation<StdCVHTPage, StdCVHTPageViewModel>();

            //Food
            containerRegistry.RegisterForNavigation<FoodPage, FoodPageViewModel>();
            containerRegistry.RegisterForNavigation<FoodHistoryPage, FoodHistoryPageViewModel>();
            containerRegistry.RegisterForNavigation<FoodRegisterPage, FoodRegisterPageViewModel>();
            containerRegistry.RegisterForNavigation<MyQRPage, MyQRPageViewModel>();
            containerRegistry.RegisterForNavigation<FoodRecordPage, FoodRecordPageViewModel>();

            //Food Manage
            containerRegistry.RegisterForNavigation<FoodManagePage, FoodManagePageViewModel>();
            containerRegistry.RegisterForNavigation<FoodMCheckInPage, FoodMCheckInPageViewModel>();
            containerRegistry.RegisterForNavigation<FoodMRegisterPage, FoodMRegisterPageViewModel>();
            containerRegistry.RegisterForNavigation<FoodMRatingPage, FoodMRatingPageViewModel>();

            containerRegistry.RegisterForNavigation<NotifyPopupPage, NotifyPopupPageViewModel>();

            containerRegistry.RegisterForNavigation<ScanQRGiftPage, ScanQRGiftPageViewModel>();

            //NPH
            containerRegistry.RegisterForNavigation<SPRequestPage, SPRequestPageViewModel>();
            // Any page added to the app needs its own line in this method before it can be
            // navigated to by name.
            containerRegistry.RegisterForNavigation<SPMyRequestPage, SPMyRequestPageViewModel>();
            containerRegistry.RegisterForNavigation<SPDetailPage, SPDetailPageViewModel>();
        }

        /// <summary>
        /// Prism calls this after RegisterTypes. The steps run in this order so that resources,
        /// plugins and settings are ready before the first page is built by the final navigation
        /// call.
        /// </summary>
        protected override void OnInitialized()
        {
            // Loads App.xaml, including its application resources, before any page is created.
            InitializeComponent();
            // Initialises the Plugin.Media implementation once, before any page can request camera
            // or gallery access.
            CrossMedia.Current.Initialize();

            // Turns on the Xamarin.Forms Brush_Experimental flag. It is set ahead of navigation so
            // that pages using brushes are built with the flag already enabled.
            Device.SetFlags(new System.Collections.Generic.List<string> { "Brush_Experimental" });
            // Assigned on every initialisation, before the first navigation.
            Settings.SerectKey = "YOUR_SECRET_KEY";
            // AppResources follow the device's installed UI culture, so localized strings match
            // the operating system language.
            AppResources.Culture = System.Globalization.CultureInfo.InstalledUICulture;
            // Lang is "1" when the lowercased culture name contains "vi" and "2" otherwise. For
            // example, "vi-VN" becomes "vi-vn" and gives "1", while "en-US" gives "2". The test is
            // a substring match on the whole name, not a comparison of the language part alone.
            Settings.Lang = AppResources.Culture.ToString().ToLower().Contains("vi") ? "1" : "2";
            // Starts navigation to RootPage, which was registered without an explicit view model.
            // The returned task is not awaited, so OnInitialized returns before the page is shown.
            NavigationService.NavigateAsync("RootPage");
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
