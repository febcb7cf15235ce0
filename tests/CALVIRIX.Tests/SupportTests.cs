/*
 * Exercises support tickets end to end. Staff fill the request form through numbered fields and
 * incident taps. Supporters then list and work the tickets that concern their department, and
 * creators see the outcome. AddTicket seeds tickets straight into the store, so list and detail
 * screens can be checked without going through the form. Screens are checked as text, and ticket
 * rows are the lines that start with "- ".
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CALVIRIX.Tests
{
    public class SupportTests
    {
        /// <summary>
        /// Signs the account in, opens the support list and returns the new request form's text so
        /// callers can check pre-filled fields.
        /// </summary>
        private static string OpenRequestForm(Phone phone, string user, string password)
        {
            phone.SignIn(user, password);
            phone.Run("tap Support requests");
            return phone.Run("tap New request");
        }

        /// <summary>
        /// TicketId follows the list count, so tickets seeded into an empty list are numbered from
        /// one. DateLog lies daysAgo before now in sortable "s" format, which places a ticket
        /// inside or outside the one-day view. Each matching incident is deep-cloned because a
        /// JsonNode can have only one parent; the originals stay in the incidents list.
        /// </summary>
        private static void AddTicket(Phone phone, string user, string campus, string room, int daysAgo, params int[] incidents)
        {
            var tickets = phone.Store.List("tickets");
            tickets.Add(new JsonObject
            {
                ["TicketId"] = tickets.Count + 1, ["UserName"] = user, ["CreatedBy"] = user, ["Campus"] = campus, ["RoomNo"] = room,
                ["DateLog"] = DateTime.Now.AddDays(-daysAgo).ToString("s"), ["Note"] = "", ["UpdatedContent"] = new JsonArray(),
                ["Issues"] = new JsonArray(phone.Store.List("incidents").Where(i => incidents.Contains((int)i["Id"])).Select(i => i.DeepClone()).ToArray())
            });
        }

        [Fact]
        public void StaffFilesATicketThatListsItsIncidentsByDepartment()
        {
            using var phone = new Phone();
            OpenRequestForm(phone, "NV3001", "staff2");
            // The campus and room are typed in lowercase and come back uppercased as NVT and A.101
            // in the list.
            phone.Run("type 1 nvt");
            phone.Run("type 2 a.101");
            phone.Run("tap Computer does not start");
            phone.Run("tap Lights are out");
            phone.Run("type 8 By the window");
            // Submit only asks for confirmation; the ticket is stored after accept.
            Assert.EndsWith("alert: Confirm: Do you want to submit [Agree] [Disagree]", phone.Run("tap Submit"));

            var list = phone.Run("accept");

            Assert.StartsWith("== CALVIRIX ==\nSupport requests", list);
            Assert.Contains($"- {DateTime.Now:dd-MM-yyyy} · NVT · A.101", list);
            var ticket = Assert.Single(phone.Store.List("tickets"));
            Assert.Equal("NV3001", (string)ticket["UserName"]);
            // UserName keeps the account id, while CreatedBy holds the account's display name.
            Assert.Equal("Le Van Cuong", (string)ticket["CreatedBy"]);
            Assert.Equal("By the window", (string)ticket["Note"]);
            // One incident from each department was tapped, so the issues carry FAC and ITS;
            // sorting makes the check independent of tap order.
            Assert.Equal(new[] { "FAC", "ITS" }, ticket["Issues"].AsArray().Select(i => (string)i["DeptID"]).OrderBy(d => d));
        }

        [Fact]
        public void AnEmptyCampusOrRoomNoIncidentOrAnUnknownCampusIsRefused()
        {
            using var phone = new Phone();
            OpenRequestForm(phone, "NV3001", "staff2");
            phone.Run("type 2 a.101");
            // Each refusal is a Close alert that accept dismisses before the next attempt.
            Assert.EndsWith("alert: Alert: Invalid data: Campus,Room [Close]", phone.Run("tap Submit"));
            phone.Run("accept");

            phone.Run("type 1 B2");
            Assert.EndsWith("alert: Alert: Invalid data incidents [Close]", phone.Run("tap Submit"));
            phone.Run("accept");

            phone.Run("tap Lights are out");
            // B2 is not among the offered campuses NVT, TT, QT and CZ, so after confirming the
            // send is refused for Campus. Accepting that alert returns to the form with the room
            // still filled.
            phone.Run("tap Submit");
            Assert.EndsWith("alert: Alert: Invalid data: Campus [Close]", phone.Run("accept"));
            Assert.Contains("[2] entry Room:  : a.101", phone.Run("accept"));
            Assert.Empty(phone.Store.List("tickets"));
        }

        [Fact]
        public void ALecturerTeachingNowFindsCampusRoomAndTimeFilledIn()
        {
            using var phone = new Phone();
            // A term spanning only today and an all-day slot on today's weekday make GV2001
            // teaching now at any hour the test runs.
            phone.Store.List("terms").Add(new JsonObject { ["code"] = "now", ["from"] = $"{DateTime.Today:yyyy-MM-dd}", ["to"] = $"{DateTime.Today:yyyy-MM-dd}" });
            phone.Store.List("schedules").Add(new JsonObject
            {
                ["kind"] = "teaching", ["userName"] = "GV2001", ["term"] = "now", ["day"] = DateTime.Now.DayOfWeek.ToString(),
                ["startTime"] = "00:00", ["endTime"] = "24:00", ["BLDG_CD"] = "TT", ["ROOM"] = "C.303"
            });
            var form = OpenRequestForm(phone, "GV2001", "staff1");
            Assert.Contains("[1] entry NVT, TT, QT, CZ: TT", form);
            Assert.Contains("[2] entry Room:  : C.303", form);

            phone.Run("tap No network or Wi-Fi");
            phone.Run("tap Submit");
            phone.Run("accept");

            // TimeRange joins the slot's start and end with a colon.
            Assert.Equal("00:00:24:00", (string)Assert.Single(phone.Store.List("tickets"))["TimeRange"]);
        }

        [Fact]
        public void StaffSeeTheirOwnTicketsAndSupportersThoseOfTheirDepartment()
        {
            using var phone = new Phone();
            // The supporter never sees the today ticket with incident 5, and sees the
            // three-day-old ticket with incident 1 only after Show all.
            AddTicket(phone, "NV3001", "NVT", "A.101", 0, 4);
            AddTicket(phone, "IT5001", "TT", "B.202", 0, 5);
            AddTicket(phone, "IT5001", "TT", "B.303", 3, 1);
            phone.SignIn("NV3001", "staff2");
            var own = phone.Run("tap Support requests");
            Assert.Single(own.Split('\n'), l => l.StartsWith("- "));
            Assert.Contains("· NVT · A.101", own);
            Assert.DoesNotContain("Show all", own);
            phone.Run("menu");
            phone.Run("tap Sign out");
            // Signing out needs its confirmation accepted before another account can sign in.
            phone.Run("accept");

            // GV2001 supports ITS at NVT and views every campus's report: ITS tickets only, one day
            // until "Show all".
            phone.SignIn("GV2001", "staff1");
            var today = phone.Run("tap Support requests");
            Assert.DoesNotContain(today.Split('\n'), l => l.StartsWith("- "));
            var week = phone.Run("check Show all");
            Assert.Contains("· TT · B.303", week);
            Assert.Single(week.Split('\n'), l => l.StartsWith("- "));
        }

        [Fact]
        public void TheSupporterTakesAndFinishesATicketAndTheCreatorSeesItDone()
        {
            using var phone = new Phone();
            AddTicket(phone, "NV3001", "NVT", "A.101", 0, 1, 3);
            phone.SignIn("GV2001", "staff1");
            phone.Run("tap Support requests");
            var detail = phone.Run("tap A.101");
            Assert.Contains("Campus:  NVT - Room:  A.101", detail);
            Assert.Contains("[Assign to me]", detail);

            // Assign to me and Done each wait for accept; after assignment the detail names the
            // supporter and offers Done.
            phone.Run("tap Assign to me");
            var assigned = phone.Run("accept");
            Assert.Contains("- Tran Thi Binh\n[Done]", assigned);
            phone.Run("tap Done");
            Assert.DoesNotContain("[Done]", phone.Run("accept"));
            // Finishing is recorded as the first entry of UpdatedContent.
            Assert.Equal("done", (string)phone.Store.List("tickets")[0]["UpdatedContent"][0]["Status"]);
            phone.Run("menu");
            phone.Run("tap Sign out");
            phone.Run("accept");

            phone.SignIn("NV3001", "staff2");
            // For the creator, the done glyph marks the room in the list and each incident in the
            // detail, and Assign to me is not offered.
            Assert.Contains("· A.101 · image: glyph U+F134", phone.Run("tap Support requests"));
            var done = phone.Run("tap A.101");
            Assert.Contains("- Computer does not start · image: glyph U+F134", done);
            Assert.Contains("- Projector shows no picture · image: glyph U+F134", done);
            Assert.DoesNotContain("[Assign to me]", done);
        }

        [Fact]
        public void ATicketSentWithNoUpdateListShowsItsIncidentsAndOffersToTakeIt()
        {
            using var phone = new Phone();
            AddTicket(phone, "NV3001", "NVT", "A.101", 0, 1, 3);
            // A null UpdatedContent, not just an empty array, must still show as a ticket nobody
            // has taken.
            phone.Store.List("tickets")[0]["UpdatedContent"] = null;
            phone.SignIn("GV2001", "staff1");
            phone.Run("tap Support requests");

            var detail = phone.Run("tap A.101");

            Assert.Contains("- Computer does not start", detail);
            Assert.Contains("[Assign to me]", detail);
        }
    }
}
