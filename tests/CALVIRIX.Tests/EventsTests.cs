/*
 * Each test signs a seeded account in through the Phone harness, walks to a page by text commands
 * and matches the screen text. Scans go through the scan command, and their effect is checked in
 * the store's eventCheckins and giftCheckins lists. Screens that carry carriage returns are
 * stripped of them before multi-line matches.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CALVIRIX.Tests
{
    /// <summary>The event calendar and its check-in, the policies, the videos, My QR and gifts.</summary>
    public class EventsTests
    {
        /// <summary>
        /// Three parts split by dashes: the event id, a hash and the event name. A check-in stores
        /// the id and the name with the user.
        /// </summary>
        private const string OpenDayQr = "EV01-7e4da227183033b3d138f9da61f22333-Open Day";
        /// <summary>
        /// Gift QR as JSON with Campus, Type and Target; the Type reappears in the gift code
        /// TET-0001.
        /// </summary>
        private const string GiftQr = "{\"Campus\":\"B2\",\"Type\":\"TET\",\"Target\":\"ALL\"}";

        [Fact]
        public void TheCalendarListsTheEventsToComeByStartAndOpensTheirPage()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");

            var calendar = phone.Run("tap Event calendar");
            // Only lines starting with "- " are events, and Open Day at 00:00 comes before the
            // Career Fair at 08:30.
            var events = calendar.Split('\n').Where(l => l.StartsWith("- ")).ToList();
            Assert.Equal(2, events.Count);
            Assert.Contains("open-day.jpg · Open Day · 00:00 - ", events[0]);
            Assert.Contains("Career Fair · 08:30 - ", events[1]);
            // View details opens the event's link, which the harness shows as an open line.
            Assert.StartsWith("open https://www.campus.example/events/open-day", phone.Run("tap View details"));
        }

        [Fact]
        public void ACalendarThatCannotLoadIsNotLeftBusy()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");
            phone.ServerDown();

            var calendar = phone.Run("tap Event calendar");

            // With the server down, the calendar still renders and no busy text is left on it.
            Assert.StartsWith("== CALVIRIX ==\nEvent calendar", calendar.Replace("\r", ""));
            Assert.DoesNotContain("working...", calendar);
        }

        [Fact]
        public void ScanningAnEventsQrChecksTheUserIn()
        {
            // SignedIn taps the calendar tile and then the scan glyph, leaving the scanner open.
            using var phone = Phone.SignedIn("SV1001", "student1", "Event calendar", "glyph U+F433");

            Assert.EndsWith("alert: Alert: Successful scanning. [OK]", phone.Run("scan " + OpenDayQr));
            Assert.StartsWith("== CALVIRIX ==\nEvent calendar", phone.Run("accept").Replace("\r", ""));
            var checkin = Assert.Single(phone.Store.List("eventCheckins").OfType<JsonObject>());
            Assert.Equal("EV01 SV1001 Open Day", $"{checkin["eventId"]} {checkin["userName"]} {checkin["descr"]}");
        }

        [Fact]
        public void AQrThatFailsItsHashOrAnEventNotRunningChecksNoOneIn()
        {
            using var phone = Phone.SignedIn("SV1001", "student1", "Event calendar", "glyph U+F433");

            // A hash part that fails the check gives Invalid QR Coding. EV02 is not running now,
            // so its code gives Time is invalid, and neither stores a check-in.
            Assert.EndsWith("alert: Alert: Invalid QR Coding. [OK]", phone.Run("scan EV01-7e4da227-Open Day"));
            phone.Run("accept");
            Assert.EndsWith("alert: Alert: Time is invalid. [OK]", phone.Run("scan EV02-26d40e2f726bcdb619ff1eb73cb0a042-Career Fair"));
            Assert.Empty(phone.Store.List("eventCheckins"));
        }

        [Fact]
        public void PoliciesOfTheUsersTypeAreNumberedAndANonPdfOneWarnsBeforeItOpens()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");

            var policies = phone.Run("tap Information & policies");
            // Only student policies, numbered in order; staff ones are left out.
            Assert.Contains("- 1. Academic regulations\n- 2. Student conduct code", policies.Replace("\r", ""));
            Assert.DoesNotContain("Staff working hours", policies);
            // The conduct code is a .docx rather than a PDF, so an alert comes first and accepting
            // it opens the document's link.
            Assert.EndsWith("[Close]", phone.Run("tap Student conduct code"));
            Assert.StartsWith("open https://www.campus.example/policies/student-conduct.docx", phone.Run("accept"));
        }

        [Fact]
        public void StaffSeeTheStaffPolicies()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");

            var policies = phone.Run("tap Information & policies");
            Assert.Contains("- 1. Staff working hours", policies);
            Assert.DoesNotContain("Academic regulations", policies);
        }

        [Fact]
        public void AVideoTappedIsShownByItsUrl()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");
            phone.Run("menu");

            Assert.Contains("- 2. Using the library", phone.Run("tap Video"));
            // The tapped video is shown in a web view by its URL.
            Assert.Contains("web: https://video.campus.example/library", phone.Run("tap Using the library"));
        }

        [Fact]
        public void MyQrShowsTheNameAndACodeOfTheProfile()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");
            phone.Run("menu");

            var myQr = phone.Run("tap My QR code");
            // My QR carries the profile as JSON starting with UserName and IsStudent, under the
            // user's name.
            Assert.Contains("Tran Thi Binh\nqr: {\"UserName\":\"GV2001\",\"IsStudent\":false,", myQr.Replace("\r", ""));
        }

        [Fact]
        public void AGiftIsGivenOnceAUser()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");
            phone.Run("menu");
            phone.Run("tap My QR code");
            phone.Run("tap glyph U+F433");
            // The scan glyph asks first; accepting opens the scanner.
            phone.Run("accept");

            var given = phone.Run("scan " + GiftQr);
            Assert.Contains("Successful", given);
            Assert.Contains("Nguyen Van An", given);
            Assert.Contains("Code:  TET-0001", given);
            phone.Run("back");
            phone.Run("tap glyph U+F433");
            phone.Run("accept");
            var again = phone.Run("scan " + GiftQr);
            // The same gift scanned again for the same user fails and shows no code, and the store
            // keeps one gift check-in.
            Assert.Contains("Failed", again);
            Assert.DoesNotContain("Code:", again);
            Assert.Single(phone.Store.List("giftCheckins"));
        }

        [Fact]
        public void AQrThatIsNoGiftIsPassedOverAndTheScannerGoesOn()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");
            phone.Run("menu");
            phone.Run("tap My QR code");
            phone.Run("tap glyph U+F433");
            phone.Run("accept");

            // Text that is not a gift's QR gives no failure and leaves the scanner open, so the
            // next scan of the gift code goes through.
            Assert.DoesNotContain("Failed", phone.Run("scan hello"));
            Assert.Contains("Code:  TET-0001", phone.Run("scan " + GiftQr));
            Assert.Single(phone.Store.List("giftCheckins"));
        }
    }
}
