/*
 * Builds every web-service address as a new string each time it is read, so a change to
 * CALVIRIX_SERVER or to the test flag shows up at the next read and is not fixed at start-up.
 * Server normalises the base so that it ends in exactly one slash. Each Path property passes its
 * own name through CallerMemberName into Url, which joins the server, the api/ or apitest/
 * segment, and that name. ReBuildMode sets the one shared flag, which switches every Path address
 * at once. WS_SERVER and WS_DEV_ACCOUNTS ignore that flag.
 */
using System;
using System.Runtime.CompilerServices;

namespace CALVIRIX.Helpers
{
    /// <summary>
    /// The addresses of the college's web services. Every one is built from the server that the
    /// CALVIRIX_SERVER setting names (an environment variable; default http://localhost:5080/).
    /// </summary>
    public static class Constant
    {
        public static string Server =>
            Environment.GetEnvironmentVariable("CALVIRIX_SERVER") is string server && server.Length > 0
                ? server.TrimEnd('/') + "/"
                : "http://localhost:5080/";

        /// <summary>
        /// The base of the REST services that Refit calls.
        /// </summary>
        public static string WS_SERVER => Server + "api/";

        public static string WS_DEV_ACCOUNTS => WS_SERVER + nameof(WS_DEV_ACCOUNTS) + "/";

        /// <summary>
        /// One address a service, below the API, or below the test API once ReBuildMode(true) runs.
        /// </summary>
        public static class Path
        {
            /// <summary>
            /// Shared by every Path address. It is false until ReBuildMode is called, so addresses
            /// start out below api/.
            /// </summary>
            private static bool _testMode;

            /// <summary>
            /// The flag applies to addresses read after the call. A string a caller already read
            /// and kept still holds the old segment, because strings do not change.
            /// </summary>
            public static void ReBuildMode(bool testMode)
            {
                _testMode = testMode;
            }

            private static string Url([CallerMemberName] string service = null)
            {
                // Test mode swaps only the middle segment; the server and the service name stay
                // the same.
                return Server + (_testMode ? "apitest/" : "api/") + service + "/";
            }

            /// <summary>
            /// {oprid} stands for the user.
            /// </summary>
            public static string PreName => Url() + "{oprid}";
            /// <summary>
            /// From here on, each address is just Url() under the property's own name. Renaming one
            /// of these properties therefore changes the path it sends to the server.
            /// </summary>
            public static string BookRoom => Url();
            public static string ClubList => Url();
            public static string EmpRole => Url();
            public static string FoodCheckin => Url();
            public static string GiftCheckin => Url();
            public static string HandBookLink => Url();
            public static string Log => Url();
            public static string LogLevel => Url();
            public static string RoomLocation => Url();
            public static string TimeRange => Url();
            /// <summary>
            /// The name goes into the address exactly as written, so the path segment is
            /// Version_fobidden.
            /// </summary>
            public static string Version_fobidden => Url();
            public static string Videos => Url();
            public static string WS_ABS => Url();
            public static string WS_ABSENSE_APPROVAL => Url();
            public static string WS_ABSENSE_REQUEST => Url();
            public static string WS_ADVISOR => Url();
            public static string WS_ADVISOR_INFO => Url();
            public static string WS_ADVISOR_LOICHAO => Url();
            public static string WS_ATTENDANCE => Url();
            public static string WS_AUTHENTICATE => Url();
            public static string WS_CHAMCONG_HISTORY => Url();
            public static string WS_CHAMCONG_INSERT => Url();
            public static string WS_CHAMCONG_TIMEIN => Url();
            public static string WS_CHAMCONG_TIMEIN4 => Url();
            public static string WS_CHECKATTEND => Url();
            public static string WS_CHECKIP => Url();
            public static string WS_CHECKVALID_CHAMCONG => Url();
            public static string WS_CLASSLIST1 => Url();
            public static string WS_CLASSLISTBBB => Url();
            public static string WS_CLASS_ROSTER => Url();
            public static string WS_EVENT_QR => Url();
            public static string WS_FACULTYTIMER_CLASS1 => Url();
            public static string WS_FACULTYTIMER_HISTORY => Url();
            public static string WS_FACULTYTIMER_SUBMIT => Url();
            public static string WS_FACULTYTIMER_TERM => Url();
            public static string WS_FEEDBACK => Url();
            public static string WS_FEEDBACK_QUESTION => Url();
            public static string WS_GRD => Url();
            public static string WS_JOINROOMBBB => Url();
            public static string WS_LICHTHI => Url();
            public static string WS_LOGIPFAIL => Url();
            public static string WS_NOTIFICATION_LIST => Url();
            public static string WS_PERSONALDATA => Url();
            public static string WS_PERSONALDATA_CHAMCONG => Url();
            public static string WS_PHOTOCOPY => Url();
            public static string WS_POPUP_NV => Url();
            public static string WS_POPUP_TUITION => Url();
            public static string WS_ROLE => Url();
            public static string WS_SAVECVHT => Url();
            public static string WS_SAVEFEEDBACK => Url();
            public static string WS_SCHEDULING => Url();
            public static string WS_SCHEDULINGBYTERM => Url();
            public static string WS_SCHEDULING_TERMLIST => Url();
            public static string WS_STATUS_HOCVU => Url();
            public static string WS_STRM => Url();
            public static string WS_STUDENT_PLANNER => Url();
            public static string WS_STUDENT_PLANNER_ACAD_CAREER => Url();
            public static string WS_STUDENT_PLANNER_CURRENT_TERM => Url();
            public static string WS_STUDENT_PLANNER_INSERT_SUBJECT => Url();
            public static string WS_STUDENT_PLANNER_MAX_SEQ => Url();
            public static string WS_STUDENT_PLANNER_SESSION => Url();
            public static string WS_STUDENT_PLANNER_SUBJECT => Url();
            public static string WS_STUDENT_PLANNER_TERM => Url();
            public static string WS_STUDENT_PLANNER_UPDATE_TERM => Url();
            public static string WS_STUDENT_REFLECTION => Url();
            public static string WS_STUDENT_REFLECTION_ANSWER => Url();
            public static string WS_STUDENT_REFLECTION_ANSWER_QUANTITY => Url();
            public static string WS_STUDENT_REFLECTION_ANSWER_SETTING => Url();
            public static string WS_STUDENT_REFLECTION_CATEGORY => Url();
            public static string WS_STUDENT_REFLECTION_COMMENT_IMAGE_SUBMIT => Url();
            public static string WS_STUDENT_REFLECTION_COMMENT_SUBMIT => Url();
            public static string WS_STUDENT_REFLECTION_DISCUSSION => Url();
            public static string WS_STUDENT_REFLECTION_EVALUATION_SUBMIT => Url();
            public static string WS_STUDENT_REFLECTION_MEDIA_CUSTOM => Url();
            public static string WS_STUDENT_REFLECTION_SETTING => Url();
            public static string WS_STUDENT_REFLECTION_SUBMIT => Url();
            public static string WS_STUDENT_REFLECTION_UPLOAD => Url();
            public static string WS_STUDENT_REQ_ADDNEW => Url();
            public static string WS_STUDENT_REQ_CAMPUS => Url();
            public static string WS_STUDENT_REQ_HISTORY => Url();
            public static string WS_STUDENT_REQ_TYPE => Url();
            public static string WS_STUDENT_TGT_CAMPUS => Url();
            /// <summary>
            /// The whole joined name, WS_SUBMITATTEND_WS_LOGDVCGET, becomes a single path segment.
            /// </summary>
            public static string WS_SUBMITATTEND_WS_LOGDVCGET => Url();
            public static string WS_TEACHING => Url();
            public static string WS_TGT => Url();
            public static string WS_TGT_ACADPLAN => Url();
            public static string WS_TGT_ADDNEW => Url();
            public static string WS_TGT_COMPANY => Url();
            public static string WS_TGT_HTTT => Url();
            public static string WS_TGT_STRM => Url();
            public static string WS_THONGKE_SV => Url();
            public static string WS_TUITION_ACADGROUP => Url();
            public static string WS_TUITION_ACADGROUPNOFEE => Url();
            public static string WS_TUIV3 => Url();
            /// <summary>
            /// To add a service, add one more property of this form; its name becomes its path
            /// below api/ or apitest/.
            /// </summary>
            public static string WS_WEEKLY_SCHEDULE => Url();
        }
    }
}
