/*
 * Tests for leave requests, run through the Phone harness. Each step is a text command such as
 * tap, pick, date or type, and each returns the screen as text that the asserts match. NewRequest
 * signs NV3001 in and fills the form field by field. When the app refuses the form it stays open,
 * so a test can correct fields and tap Submit again. Besides the screen, the tests read and seed
 * the JSON in phone.Store.Root, where the absence requests start with three seeded entries; a
 * count still at 3 means nothing was stored.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CALVIRIX.Tests
{
    public class AbsenceTests
    {
        /// <summary>A Monday and Tuesday more than a year ahead: past every seeded holiday and request.</summary>
        private static readonly DateTime Monday = DateTime.Today.AddDays(400 + (8 - (int)DateTime.Today.DayOfWeek) % 7);

        /// <summary>
        /// AsArray only casts the node, so this is the store's live list: requests the app saves
        /// appear in it, and a count taken after Submit tells whether anything was stored.
        /// </summary>
        private static JsonArray Requests(Phone phone) => phone.Store.Root["absence"]["requests"].AsArray();

        /// <summary>
        /// Returns the screen after Submit. An accepted request gives the list page; otherwise the
        /// form comes back with the app's message or alert at its end, which callers match with
        /// EndsWith.
        /// </summary>
        private static string NewRequest(Phone phone, string type, DateTime start, DateTime end, string comments)
        {
            phone.SignIn("NV3001", "staff2");
            phone.Run("tap Leave requests");
            phone.Run("tap New request");
            phone.Run("pick Absence type " + type);
            phone.Run($"date Start date {start:yyyy-MM-dd}");
            phone.Run($"date End date {end:yyyy-MM-dd}");
            phone.Run("type Comments " + comments);
            return phone.Run("tap Submit request");
        }

        [Fact]
        public void LeaveRequestsShowTheBalancesAndTheHistoryWithTheApproversComments()
        {
            using var phone = Phone.SignedIn("NV3001", "staff2");

            var page = phone.Run("tap Leave requests");
            // The balances appear in days and in hours at eight hours a day: 12 days is 96 hours
            // and 5 days is 40.
            Assert.Contains("Days\n12\n5\nHours\n96\n40", page);
            phone.Run("tap History");
            var history = phone.Run("tap 06/07/2026");

            Assert.Contains("[12/10/2026 - Annual leave]", history);
            // 24 hours is three days at the same eight hours a day.
            Assert.Contains("Duration:\n24 hours\nStatus:\nApproved", history);
            Assert.Contains("Approver comments:\nApproved, enjoy your holiday", history);
        }

        [Fact]
        public void AValidRequestIsStoredForTheApproverAndListedAsSubmitted()
        {
            using var phone = new Phone();
            var back = NewRequest(phone, "Annual leave", Monday, Monday.AddDays(1), "Family trip");

            Assert.StartsWith("== CALVIRIX ==\nLeave requests", back);
            phone.Run("tap History");
            var item = phone.Run($"tap {Monday:dd/MM/yyyy}");
            // Both days of the range count, so two days at eight hours give 16 hours.
            Assert.Contains("Duration:\n16 hours\nStatus:\nSubmitted\nEmployee comments:\nFamily trip", item);
            var stored = Requests(phone).Last();
            // The new request goes to GV2001 as approver with status S, which the history shows as
            // Submitted.
            Assert.Equal("GV2001", (string)stored["APPROVER"]);
            Assert.Equal("S", (string)stored["WF_STATUS"]);
        }

        [Fact]
        public void TheFormRefusesAnEmptyCommentAndARangePastTheBalance()
        {
            using var phone = new Phone();
            // With an empty comment the form stays open, so the commands that follow change the
            // same form rather than a new one.
            var empty = NewRequest(phone, "Annual leave", Monday, Monday, "");
            Assert.EndsWith("Please fill in all required fields.", empty);

            phone.Run("pick Absence type Sick leave");
            // The range now runs from the start date to seven days later, eight days counted,
            // which the app refuses as more than the leave remaining.
            phone.Run($"date End date {Monday.AddDays(7):yyyy-MM-dd}");
            phone.Run("type Comments flu");
            var tooLong = phone.Run("tap Submit request");

            Assert.EndsWith("You do not have enough leave remaining.", tooLong);
            // Still the three seeded requests, so neither refusal stored anything.
            Assert.Equal(3, Requests(phone).Count);
        }

        [Fact]
        public void AFormThatCannotBeCheckedIsNotSent()
        {
            using var phone = new Phone();
            // The type is written straight into the store, so the form offers it by its DESCR when
            // opened; unlike the type in the next test, it has no ABS_TYPE_OPTN.
            phone.Store.Root["absence"]["types"]["ODD"] = new JsonObject
            {
                ["DESCR"] = "Odd leave",
                ["PinTakes"] = new JsonObject { ["500"] = new JsonObject { ["PIN_NUM"] = "500", ["DESCR"] = "Odd leave" } },
                ["AbsenseReasons"] = new JsonObject { ["NKL"] = new JsonObject { ["ABSENCE_REASON"] = "NKL", ["DESCR"] = "Personal matters" } }
            };

            var odd = NewRequest(phone, "Odd leave", Monday, Monday, "");
            Assert.EndsWith("Please fill in all required fields.", odd);
            // A fresh form submitted untouched gets the same message.
            phone.Run("back");
            phone.Run("tap New request");
            Assert.EndsWith("Please fill in all required fields.", phone.Run("tap Submit request"));
            Assert.Equal(3, Requests(phone).Count);
        }

        [Fact]
        public void ATypeWhoseOptionIsOneTakesASingleFullDayOnly()
        {
            using var phone = new Phone();
            // ABS_TYPE_OPTN "1" limits the type to one full day. The two-day range is refused;
            // once the end date equals the start, the same form is sent and the count goes from 3
            // to 4.
            phone.Store.Root["absence"]["types"]["ONE"] = new JsonObject
            {
                ["DESCR"] = "One-day leave",
                ["ABS_TYPE_OPTN"] = "1",
                ["PinTakes"] = new JsonObject { ["500"] = new JsonObject { ["PIN_NUM"] = "500", ["DESCR"] = "One-day leave" } },
                ["AbsenseReasons"] = new JsonObject { ["NKL"] = new JsonObject { ["ABSENCE_REASON"] = "NKL", ["DESCR"] = "Personal matters" } }
            };

            var twoDays = NewRequest(phone, "One-day leave", Monday, Monday.AddDays(1), "Errand");
            Assert.EndsWith("The date range is not allowed for this absence type.", twoDays);
            Assert.Equal(3, Requests(phone).Count);

            phone.Run($"date End date {Monday:yyyy-MM-dd}");
            Assert.StartsWith("== CALVIRIX ==\nLeave requests", phone.Run("tap Submit request"));
            Assert.Equal(4, Requests(phone).Count);
        }

        [Fact]
        public void TheDatesTheFormOpensWithAreFlaggedOnAHoliday()
        {
            using var phone = new Phone();
            // Today is added as a holiday in the sortable "s" format, and the form's dates are
            // left as it opens with them.
            phone.Store.Root["absence"]["holidays"].AsArray().Add(DateTime.Today.ToString("s"));
            phone.SignIn("NV3001", "staff2");
            phone.Run("tap Leave requests");
            phone.Run("tap New request");
            phone.Run("pick Absence type Sick leave");
            phone.Run("type Comments flu");

            var answer = phone.Run("tap Submit request");

            Assert.EndsWith("The start or end date cannot be a weekend or holiday.", answer);
            Assert.Equal(3, Requests(phone).Count);
        }

        [Fact]
        public void ARequestOverlappingAnotherIsRefusedAsDuplicated()
        {
            using var phone = new Phone();
            // This day falls within a seeded request, so the app answers with the duplicate alert
            // and stores nothing.
            var day = new DateTime(2026, 7, 7);

            var answer = NewRequest(phone, "Sick leave", day, day, "flu");

            Assert.EndsWith("alert: Notification: A leave request for these dates already exists. [Cancel]", answer);
            Assert.Equal(3, Requests(phone).Count);
        }

        [Fact]
        public void TheApproverApprovesARequestThatThenLeavesTheListAndLowersTheBalance()
        {
            // SignedIn taps the Approvals tile and then the one request listed, opening it for
            // GV2001.
            using var phone = Phone.SignedIn("GV2001", "staff1", "Approvals", "11/01/2027 - Pham Thi Dung");
            phone.Run("type Approver comments: Fine, good luck");

            var after = phone.Run("tap Approve");

            Assert.EndsWith("Leave approval\nThere are no leave requests to approve.", after);
            // Request number 3 is the one approved. It now has status A and the approver's words
            // in COMMENTS, and DEV4001's NP balance in the store is down to 10.
            var request = Requests(phone).Single(r => (int)r["TRANSACTION_NBR"] == 3);
            Assert.Equal("A", (string)request["WF_STATUS"]);
            Assert.Equal("Fine, good luck", (string)request["COMMENTS"]);
            Assert.Equal(10, (double)phone.Store.Root["absence"]["balances"]["DEV4001"]["NP"]);
        }

        [Fact]
        public void AnApprovalLostOnTheNetworkSaysSoAndCanBeSentAgain()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1", "Approvals", "11/01/2027 - Pham Thi Dung");
            // The harness's server now fails the calls. The page keeps its Approve and Deny
            // buttons and adds the failure message, so the approver can tap again.
            phone.ServerDown();

            var after = phone.Run("tap Approve");

            Assert.EndsWith("[Approve]\n[Deny]\nThe action failed. Please try again.", after);
        }
    }
}
