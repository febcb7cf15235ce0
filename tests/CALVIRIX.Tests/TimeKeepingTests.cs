/*
 * Covers staff timekeeping and lecturer teaching check-in. The tests tap through the screens and
 * compare what is shown with the punches and teachingSessions records written to the store. Being
 * on the workplace network is set up by inserting AnyAddressInA1 from StudentRecordsTests at the
 * front of workplaceNetworks, and taken away by clearing that list. Expected times are read back
 * from the stored records, so the assertions hold whatever minute the tests run in.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CALVIRIX.Tests
{
    public class TimeKeepingTests
    {
        /// <summary>
        /// Turns a stored punch time of yyyy-MM-dd HH:mm:ss into the HH:mm the screens show. The
        /// invariant culture keeps the parse and format independent of the machine's locale, and
        /// ParseExact throws on any other shape.
        /// </summary>
        private static string Time(JsonNode punch) =>
            DateTime.ParseExact((string)punch["time"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).ToString("HH:mm", CultureInfo.InvariantCulture);

        [Fact]
        public void StaffChecksInThenOutOnTheWorkplaceNetworkAndSeesTheDayInTheHistory()
        {
            using var phone = new Phone();
            phone.Store.List("workplaceNetworks").Insert(0, StudentRecordsTests.AnyAddressInA1());
            phone.SignIn("GV2001", "staff1");
            var page = phone.Run("tap Timekeeping");
            Assert.Contains("Faculty of Information Technology", page);

            // After checking in, the check-in button shows as off; check 1 must be ticked before
            // Check out appears.
            Assert.Contains("[Check in] (off)", phone.Run("tap Check in"));
            Assert.Contains("[Check out]", phone.Run("check 1"));
            var done = phone.Run("tap Check out");

            // Only this user's punches from today are taken, which leaves the seeded punches of
            // other days out.
            var today = phone.Store.List("punches").Where(p => (string)p["userName"] == "GV2001" && ((string)p["time"]).StartsWith(DateTime.Today.ToString("yyyy-MM-dd"))).ToList();
            Assert.Equal(new[] { "I", "O" }, today.Select(p => (string)p["inOut"]));
            // Both punches record building A1, matching the network entry inserted above.
            Assert.All(today, p => Assert.Equal("A1", (string)p["BLDG_CD"]));
            Assert.Contains($"{Time(today[0])} - {Time(today[1])}", done);
            Assert.Contains("Successful", done);

            var history = phone.Run("tap Timekeeping history");
            // Today's row is directly followed by the seeded 2026-12-11 row in the history.
            Assert.Contains($"- {DateTime.Today:yyyy-MM-dd} · {Time(today[0])} · {Time(today[1])}\n- 2026-12-11 · 08:03 · 16:58", history);
        }

        [Fact]
        public void OffTheWorkplaceNetworkNeitherCheckInIsOpen()
        {
            using var phone = new Phone();
            phone.Store.List("workplaceNetworks").Clear();
            phone.SignIn("GV2001", "staff1");

            var page = phone.Run("tap Timekeeping");
            Assert.Contains("[Check in] (off)\nPlease connect to the internal Wi-Fi.", page);
            phone.Run("tap Check in");
            // With no workplace network, the tap writes no punch for today.
            Assert.DoesNotContain(phone.Store.List("punches"), p => ((string)p["time"]).StartsWith(DateTime.Today.ToString("yyyy-MM-dd")));

            phone.Run("back");
            phone.Run("tap Teaching check-in");
            var teaching = phone.Run("tap Databases (Lab)");
            Assert.Contains("Please connect to the internal Wi-Fi.", teaching);
            Assert.DoesNotContain("[Check in]", teaching);
            // Tapping the empty time records nothing either, so the two seeded sessions remain the
            // only ones.
            phone.Run("tap --:--");
            Assert.Equal(2, phone.Store.List("teachingSessions").Count);
        }

        [Fact]
        public void LecturerClocksASessionInAndOutAndSeesItInTheClassHistory()
        {
            using var phone = new Phone();
            phone.Store.List("workplaceNetworks").Insert(0, StudentRecordsTests.AnyAddressInA1());
            phone.SignIn("GV2001", "staff1");
            var classes = phone.Run("tap Teaching check-in");
            Assert.Contains("- Programming 1 (Lecture) · (Class number: 2101 - Section: 01)", classes);
            // Software Engineering, which the history lists under term 2520, is not offered here
            // for check-in.
            Assert.DoesNotContain("Software Engineering", classes);

            var page = phone.Run("tap Databases (Lab)");
            Assert.Contains("(Class Number: 2102 - Section: 01)\n> --:--\n----\n> --:--\n[Check in]", page);
            phone.Run("tap Check in");
            var done = phone.Run("tap Check out");

            var session = phone.Store.List("teachingSessions").Single(s => (string)s["CLASS_NBR"] == "2102");
            // Begin and end are read back from the stored session so the expected screen text
            // matches the minute the test ran.
            var begin = (string)session["CALVIRIX_GIOBD_GVDD"];
            var end = (string)session["CALVIRIX_GIOKT_GVDD"];
            Assert.Equal(DateTime.Today.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), (string)session["CLASS_ATTEND_DT"]);
            Assert.Contains($"> {begin}\n----\n> {end}\n> Teaching check-in history", done);

            var history = phone.Run("tap Teaching check-in history");
            // The history prints the date as dd/MM/yy, unlike the dd/MM/yyyy stored in
            // CLASS_ATTEND_DT.
            Assert.Contains($"- {DateTime.Today.ToString("dd/MM/yy", CultureInfo.InvariantCulture)} · {begin} · {end} · 0.0", history);
        }

        [Fact]
        public void PickingATermListsItsClassesAndAClassOpensItsSessions()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1", "Teaching check-in");
            var terms = phone.Run("tap Teaching check-in history");
            // The picker starts on 2610 and already lists that term's classes below Show.
            Assert.Contains("[1] picker Term: 2610  {2520 | 2610}\n[Show]\n- Programming 1 (2101 - 01)\n- Databases (2102 - 01)", terms);

            var classes = phone.Run("pick Term 2520");
            Assert.Contains("[Show]\n- Software Engineering (1201 - 01)", classes);
            Assert.DoesNotContain("Databases", classes);

            var sessions = phone.Run("tap Software Engineering");
            Assert.Contains("Software Engineering (Nbr: 1201 - section: 01)\n- 09/03/26 · 07:30 · 10:05 · 2.6 · 2.5", sessions);
        }
    }
}
