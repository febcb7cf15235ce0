/*
 * Tests for the lunch canteen, driven through the Phone harness with the registrations seeded as
 * the class summary tells. Most tests act through text commands, then check both the screen text
 * and the registration records in phone.Store, which Registration finds by user and day. Add
 * writes a record straight into the store, as if made elsewhere, before the app acts. One test
 * instead finds the scanner view, holds the store's lock while it scans, and counts the check-in
 * requests that HttpClient reports through its diagnostic events. Screen dates use dd-MM-yyyy,
 * while stored dates use yyyy-MM-dd.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using CALVIRIX.Helpers;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace CALVIRIX.Tests
{
    /// <summary>
    /// The canteen: GV2001 is registered for today at NVT, DEV4001 at TT; yesterday both ate at NVT
    /// and rated it 4 and 5, two days ago DEV4001 rated NVT 3 and GV2001's QT lunch was cancelled.
    /// </summary>
    public class CanteenTests
    {
        /// <summary>
        /// JSON naming the NVT campus. Scanned by GV2001, registered at NVT today, it checks the
        /// registration in and gives code NVT-0001.
        /// </summary>
        private const string NvtQr = "{\"Campus\":\"NVT\"}";

        private static string Day(DateTime date) => date.ToString("dd-MM-yyyy");

        /// <summary>
        /// SingleOrDefault gives null when the user has no record for that day and throws if the
        /// store holds two, so callers that index the result expect exactly one.
        /// </summary>
        private static JsonObject Registration(Phone phone, string user, DateTime date) =>
            phone.Store.List("foodRegistrations").OfType<JsonObject>().SingleOrDefault(r =>
                (string)r["UserName"] == user && (string)r["DateReg"] == date.ToString("yyyy-MM-dd"));

        /// <summary>
        /// Bypasses the app entirely. An empty RatePoint and IsCancel "0" make the record unrated
        /// and not cancelled.
        /// </summary>
        private static void Add(Phone phone, string user, DateTime date, string campus) =>
            phone.Store.List("foodRegistrations").Add(new JsonObject
            {
                ["UserName"] = user, ["DateReg"] = date.ToString("yyyy-MM-dd"), ["Campus"] = campus,
                ["Status"] = "register", ["RatePoint"] = "", ["IsCancel"] = "0"
            });

        /// <summary>GV2001, consumer and manager, on the tile's page, or on the page it links to.</summary>
        private static Phone Open(params string[] tileThenPage) => Phone.SignedIn("GV2001", "staff1", tileThenPage);

        [Fact]
        public void TheConsumerChecksInByTheCanteensQrAndRatesTheLunchOnce()
        {
            using var phone = Open("Lunch");
            // The scan glyph has nothing to tap until the lunch policy box is checked.
            Assert.Contains("? nothing to tap", phone.Run("tap glyph U+F433"));
            phone.Run("check I agree to the lunch policy");
            phone.Run("tap glyph U+F433");

            var scanned = phone.Run("scan " + NvtQr);
            Assert.Contains("Successful", scanned);
            Assert.Contains("Code:  NVT-0001", scanned);
            // The check-in turns the stored Status from register to checkin.
            Assert.Equal("checkin", (string)Registration(phone, "GV2001", DateTime.Today)["Status"]);
            phone.Run("back");
            // The fourth star of glyph U+F4D2 asks to confirm 4 stars. After acceptance the rating
            // is stored, and a later tap on a star asks nothing, so a lunch is rated once.
            Assert.EndsWith("alert: Quality rating: Do you want to submit 4 stars ? [Yes] [No]", phone.Run("tap glyph U+F4D2 #4"));
            phone.Run("accept");
            Assert.Equal("4", (string)Registration(phone, "GV2001", DateTime.Today)["RatePoint"]);
            Assert.DoesNotContain("alert:", phone.Run("tap glyph U+F4D2 #1"));
        }

        [Fact]
        public void TheCameraHeldOnTheCodeWhileTheCheckInIsOutPostsItOnce()
        {
            using var phone = Open("Lunch");
            phone.Run("check I agree to the lunch policy");
            phone.Run("tap glyph U+F433");
            // Finds the scanner in the page's logical tree, so the test can call Scan directly
            // instead of using the scan command.
            var scanner = Find<ZXingScannerView>(Application.Current.MainPage);
            var checkIns = new CheckIns();

            // AllListeners hands every existing and later DiagnosticListener to CheckIns, which
            // subscribes to HttpClient's one. The subscription ends with this block, after the
            // check-in has finished.
            using (DiagnosticListener.AllListeners.Subscribe(checkIns))
            {
                // The server holds the check-in while the camera reports the code again.
                lock (phone.Store)
                {
                    scanner.Scan(NvtQr);
                    // Waiting on an empty main-thread call lets the main thread catch up, so each
                    // scan result has been handled before the next scan.
                    Device.InvokeOnMainThreadAsync(() => { }).Wait();
                    scanner.Scan(NvtQr);
                    Device.InvokeOnMainThreadAsync(() => { }).Wait();
                }
                // Once the lock is released, the check-in completes and the page shows its code.
                Assert.Contains("Code:  NVT-0001", phone.Run("show"));
            }
            // Two scans while the first check-in was pending must send one request to FoodCheckin.
            Assert.Equal(1, checkIns.Posted);
        }

        /// <summary>
        /// Searches depth first: the element itself if it is a T, otherwise the first match among
        /// its logical children in order, or null when the subtree has none.
        /// </summary>
        private static T Find<T>(Element element) where T : Element => element as T ??
            ((IElementController)element).LogicalChildren.Select(Find<T>).FirstOrDefault(found => found != null);

        /// <summary>Counts the check-ins that the app posts, from HttpClient's diagnostic events.</summary>
        private sealed class CheckIns : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            /// <summary>
            /// A public field so that Interlocked can take it by ref; requests may start on threads
            /// other than the test's.
            /// </summary>
            public int Posted;

            public void OnNext(DiagnosticListener listener)
            {
                // HttpClient's handler publishes its events under this listener name; other
                // listeners are ignored.
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                // The Start event's payload is an anonymous object, so its Request property is
                // read by reflection. Any request whose path ends in /FoodCheckin/ counts,
                // whatever its method.
                if (e.Key == "System.Net.Http.HttpRequestOut.Start" &&
                    e.Value.GetType().GetProperty("Request")?.GetValue(e.Value) is HttpRequestMessage request &&
                    request.RequestUri.AbsolutePath.EndsWith("/FoodCheckin/"))
                    Interlocked.Increment(ref Posted);
            }

            public void OnCompleted() { }

            public void OnError(Exception error) { }
        }

        [Fact]
        public void AScanAtACampusNotRegisteredChecksNoOneIn()
        {
            using var phone = Open("Lunch");
            phone.Run("check I agree to the lunch policy");
            phone.Run("tap glyph U+F433");

            // GV2001 is not registered at QT today, so the scan fails and Status stays register.
            Assert.Contains("Failed", phone.Run("scan {\"Campus\":\"QT\"}"));
            Assert.Equal("register", (string)Registration(phone, "GV2001", DateTime.Today)["Status"]);
        }

        [Fact]
        public void TheLunchPageShownAgainWhenTheServerIsLostNoLongerShowsTodaysRegistration()
        {
            using var phone = Open("Lunch", "History");
            // The server goes down while History is open. Going back reloads the lunch page, which
            // then shows no registration for today instead of the one loaded before.
            phone.ServerDown();

            var lunch = phone.Run("back");
            Assert.Contains("You have not registered for lunch today.", lunch);
            Assert.DoesNotContain("Campus:", lunch);
        }

        [Fact]
        public void TheHistoryListsRegistrationsNewestFirstAndAPastOneIsReadOnly()
        {
            using var phone = Open("Lunch", "History");

            // History rows are the screen lines starting with "- ". A rated day adds its rating,
            // and the cancelled QT lunch shows glyph U+F159, as a registration cancelled in the
            // edit-window test does.
            var lines = phone.Screen.Split('\n').Where(l => l.StartsWith("- ")).ToList();
            Assert.Equal(new[]
            {
                $"- {Day(DateTime.Today)} · NVT",
                $"- {Day(DateTime.Today.AddDays(-1))} · NVT · image: glyph U+F134 #FF4CBB17 · 4",
                $"- {Day(DateTime.Today.AddDays(-2))} · QT · image: glyph U+F159 #FFED0241"
            }, lines);
            // Yesterday's record opens its details with no Update button, since the day is past.
            var record = phone.Run("tap " + Day(DateTime.Today.AddDays(-1)));
            Assert.Contains("Registration details", record);
            Assert.DoesNotContain("[Update]", record);
        }

        [Fact]
        public void ThreeDaysRegisteredForNextWeekShowInTheHistory()
        {
            using var phone = Open("Lunch", "Register");
            // The day boxes are picked by number. The assertion shows 1, 6 and 11 ending as next
            // Monday at NVT, Tuesday at QT and Wednesday at TT, listed newest first.
            phone.Run("check 1");
            phone.Run("check 6");
            phone.Run("check 11");
            phone.Run("check I agree to the lunch policy");

            Assert.Contains("Register Successful", phone.Run("tap Register"));
            phone.Run("back");
            var history = phone.Run("tap History");
            var monday = Util.GetNextMonday();
            Assert.Contains($"- {Day(monday.AddDays(2))} · TT\n- {Day(monday.AddDays(1))} · QT\n- {Day(monday)} · NVT", history);
        }

        [Fact]
        public void ADayTakenMeanwhileIsRefusedAndTheOthersAreRegistered()
        {
            using var phone = Open("Lunch", "Register");
            var monday = Util.GetNextMonday();
            phone.Run("check 1");
            phone.Run("check 6");
            phone.Run("check I agree to the lunch policy");
            // Monday is written into the store at TT after the boxes are checked. Register then
            // fails for Monday only, and Tuesday at QT still goes through.
            Add(phone, "GV2001", monday, "TT");

            Assert.EndsWith($"Failed: {Day(monday)};", phone.Run("tap Register"));
            Assert.Equal("TT", (string)Registration(phone, "GV2001", monday)["Campus"]);
            Assert.Equal("QT", (string)Registration(phone, "GV2001", monday.AddDays(1))["Campus"]);
        }

        [Fact]
        public void ARegistrationInTheEditWindowIsMovedThenCancelled()
        {
            using var phone = Open("Lunch");
            // Friday of next week, a day the app still lets the user edit.
            var friday = Util.GetNextMonday().AddDays(4);
            Add(phone, "GV2001", friday, "NVT");
            phone.Run("tap History");
            phone.Run("tap " + Day(friday));
            phone.Run("pick Campus Quang Trung campus");
            phone.Run("check I agree to the lunch policy");

            Assert.Contains($"- {Day(friday)} · QT\n", phone.Run("tap Update"));
            phone.Run("tap " + Day(friday));
            // Cancelling keeps the row in the history with the cancelled glyph and sets IsCancel
            // to "1" in the store.
            Assert.EndsWith("alert: Alert: Do you want to cancel this lunch registration? [Agree] [Disagree]", phone.Run("tap Cancel"));
            Assert.Contains($"- {Day(friday)} · QT · image: glyph U+F159", phone.Run("accept"));
            Assert.Equal("1", (string)Registration(phone, "GV2001", friday)["IsCancel"]);
        }

        [Fact]
        public void TheManagerCountsEachDaysRegistrationsPerCampusAndRefreshes()
        {
            using var phone = Open("Lunch management");
            // Columns follow the campuses NVT, QT, TT. Today's row counts GV2001 at NVT and
            // DEV4001 at TT.
            Assert.Contains($"- {Day(DateTime.Today)} · 1 · 0 · 1 · 0\n", phone.Screen);
            // Added after the page loaded, so only refresh brings tomorrow's row, with 1 in the QT
            // column.
            Add(phone, "NV3001", DateTime.Today.AddDays(1), "QT");

            Assert.Contains($"- {Day(DateTime.Today.AddDays(1))} · 0 · 1 · 0 · 0\n", phone.Run("refresh"));
        }

        [Fact]
        public void TheManagerChecksInSomeoneRegisteredToday()
        {
            using var phone = Open("Lunch management", "Manual check-in");
            // The lowercase username finds DEV4001, registered today at TT.
            phone.Run("type Username dev4001");
            Assert.Contains("DEV4001\nCampus:  TT", phone.Run("tap Search"));

            Assert.EndsWith("alert: Confirm: Do you want to  Check in DEV4001: TT [Agree] [Disagree]", phone.Run("tap Check-in"));
            Assert.EndsWith("alert: Notification: Check-in Successful [Close]", phone.Run("accept"));
            var registration = Registration(phone, "DEV4001", DateTime.Today);
            // The record now holds status checkin, GV2001 as the one who checked in, and code
            // TT-0001.
            Assert.Equal("checkin GV2001 TT-0001", $"{registration["Status"]} {registration["CheckInBy"]} {registration["Code"]}");
        }

        [Fact]
        public void TheManagerRegistersSomeoneWhoNeverRegistered()
        {
            using var phone = Open("Lunch management", "Register");
            phone.Run("type Username nv3001");
            phone.Run("tap Search");
            // Box 2 is a day for NV3001, who had no registration; the one record made is at NVT.
            phone.Run("check 2");

            Assert.EndsWith("alert: Alert: Do you want to register NV3001 [Yes] [No]", phone.Run("tap Register"));
            Assert.EndsWith("alert: Notification: Register Successful [Close]", phone.Run("accept"));
            var registration = Assert.Single(phone.Store.List("foodRegistrations").OfType<JsonObject>(), r => (string)r["UserName"] == "NV3001");
            Assert.Equal("NVT", (string)registration["Campus"]);
        }

        [Fact]
        public void ASearchForNoOneTakesAwayTheDaysOfThePersonFoundBefore()
        {
            using var phone = Open("Lunch management", "Register");
            phone.Run("type Username nv3001");
            Assert.Contains("[Register]", phone.Run("tap Search"));
            phone.Run("type Username nv3002");

            // NV3002 is not found, so an alert asks to retry. Once it closes, the Register button
            // is gone, and NV3001's days are no longer offered.
            Assert.EndsWith("alert: Alert: Please try again. [Close]", phone.Run("tap Search"));
            Assert.DoesNotContain("[Register]", phone.Run("accept"));
        }

        [Fact]
        public void TheRatingReportCountsEachDaysStarsAndAverage()
        {
            using var phone = Open("Lunch management", "Quality rating");

            var report = phone.Screen;
            // Columns run from one star to five, then the average. Yesterday's ratings of 4 and 5
            // give one four-star, one five-star and (4 + 5) / 2 = 4.5. Two days ago a single 3
            // averages 3.
            Assert.Contains($"- {Day(DateTime.Today.AddDays(-1))} · 0 · 0 · 0 · 1 · 1 · 4.5\n- {Day(DateTime.Today.AddDays(-2))} · 0 · 0 · 1 · 0 · 0 · 3", report);
            phone.Run("pick Campus Tan Thuan campus");
            // Tan Thuan has no ratings, so the report lists no rows.
            Assert.DoesNotContain("- ", phone.Run("tap View details"));
        }
    }
}
