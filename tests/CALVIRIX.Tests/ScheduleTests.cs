/*
 * Checks the three calendar screens (weekly schedule, my schedule and timetable) by signing in,
 * choosing days with the date command, and reading the marked days and the day's items from the
 * screen text. A calendar is addressed by its label or by the index shown in brackets, as in date
 * 1. One test adds a term and a work item for today to the store before signing in, so the page
 * has something to list when it opens.
 */
using System;
using System.Globalization;
using System.Text.Json.Nodes;
using CALVIRIX.Helpers;
using Xunit;

namespace CALVIRIX.Tests
{
    public class ScheduleTests
    {
        [Fact]
        public void WeeklyScheduleMarksTheWorkDaysAndListsATappedDaysItems()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1", "Weekly schedule");

            var monday = phone.Run("date Weekly schedule 2026-12-07");
            // The calendar line names the selected day, then each marked day with its colour. A
            // colour stored as six hex digits is shown with FF put in front of it.
            Assert.Contains("[1] calendar Weekly schedule: selected 2026-12-07, marked 2026-12-03 #FFFF8C00, 2026-12-07 #FF1E90FF,", monday);
            Assert.Contains("08:00-11:30 \nOffice hours, room B2.04\n\n13:30-16:00 \nAdmissions desk, hall A", monday);
            // date 1 reaches the same calendar by its index; the next day has no work, so none of
            // Monday's items show.
            Assert.DoesNotContain("Office hours", phone.Run("date 1 2026-12-08"));
        }

        [Fact]
        public void WeeklyScheduleListsTodaysItemsWhenItOpens()
        {
            using var phone = new Phone();
            // The invariant culture keeps the year-month-day format whatever the machine's locale.
            var today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            phone.Store.List("terms").Add(new JsonObject { ["code"] = "9999", ["description"] = "Today", ["from"] = today, ["to"] = today });
            // day holds the DayOfWeek name, for example Monday, so the item falls on today's
            // weekday inside the one-day term.
            phone.Store.List("schedules").Add(new JsonObject { ["kind"] = "work", ["userName"] = "GV2001", ["term"] = "9999",
                ["day"] = DateTime.Today.DayOfWeek.ToString(), ["name"] = "Open day desk, hall B", ["startTime"] = "09:00", ["endTime"] = "12:00", ["color"] = "#2E8B57" });
            // The store is seeded before SignIn because the page lists today's items as soon as it
            // opens.
            phone.SignIn("GV2001", "staff1");

            Assert.Contains("09:00-12:00 \nOpen day desk, hall B", phone.Run("tap Weekly schedule"));
        }

        [Fact]
        public void MyScheduleShowsASelectedDaysTeachingSessionsAndChangesMonth()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1", "My schedule");

            var tuesday = phone.Run("date 1 2026-12-08");
            // Teaching sessions are marked once a week, without colours.
            Assert.Contains("marked 2026-12-01, 2026-12-08, 2026-12-15, 2026-12-22", tuesday);
            Assert.Contains("> 07:30-10:00 Programming 1, class IT2601, room B2.04\n> 13:00-15:30 Databases, class IT2602, room B3.01", tuesday);

            // The glyph button moves the calendar on by one month, and the marked days are worked
            // out again for that month.
            var january = phone.Run("tap glyph U+F055");
            Assert.Contains("marked 2027-01-13, 2027-01-20, 2027-01-27", january);
            Assert.Contains("January, 2027", january);
            // A day between the marked days shows Nothing scheduled.
            Assert.Contains("Nothing scheduled.", phone.Run("date 1 2027-01-14"));
        }

        [Fact]
        public void TimetableShowsTheFirstTermAtOnceAndAnotherTermAfterRefresh()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");
            var timetable = phone.Run("tap Timetable");
            // The picker starts on the first term in its list.
            Assert.Contains("[1] picker Term: 2610--Fall 2026  {2610--Fall 2026 | 2620--Spring 2027}", timetable);

            Assert.Contains("07:30-10:00 \nProgramming 1, room B2.04\n\n13:00-15:30 \nEnglish 3, room A1.05", phone.Run("date 2 2026-12-14"));
            phone.Run("pick Term 2620--Spring 2027");
            // Picking a term does not reload by itself. The refresh asks for confirmation, and
            // accepting loads the other term's sessions and keeps the choice in
            // Settings.TermCalendar.
            Assert.EndsWith("alert: Confirm: Do you want to refresh the timetable? [Accept] [Cancel]", phone.Run("tap Refresh the timetable"));
            phone.Run("accept");

            var thursday = phone.Run("date 2 2027-01-14");
            Assert.Contains("marked 2027-01-12 #FF8A2BE2, 2027-01-14 #FFDC143C,", thursday);
            Assert.Contains("13:00-15:30 \nDatabases, room B3.01", thursday);
            Assert.Equal("2620--Spring 2027", Settings.TermCalendar);
        }
    }
}
