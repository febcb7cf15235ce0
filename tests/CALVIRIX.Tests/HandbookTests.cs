/*
 * Walks through the handbook, student activities, internship, student life, activity rules and
 * room booking screens. Link tiles are checked by the "open ..." line the driver returns when one
 * is tapped, and grouped lists by where headings and items fall in the screen's lines. The booking
 * tests read the server Store's "roomBookings" objects to check the fields the form sends, that an
 * overlapping time is refused and that a form missing a required field stores nothing. Other tests
 * stop the server partway through to show that data already loaded, or the form's defaults, still
 * appear.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CALVIRIX.Tests
{
    public class HandbookTests
    {
        private static Phone Student() => Phone.SignedIn("SV1001", "student1");

        [Fact]
        public void TheHandbookShowsTheLinksBySectionAndOpensThem()
        {
            using var phone = Student();
            var handbook = phone.Run("tap Student handbook");

            var lines = handbook.Split('\n').ToList();
            // Returns the index of the first line that contains the text, or -1. Each assert below
            // then checks that a section heading comes before the item that must fall under it.
            int Line(string text) => lines.FindIndex(l => l.Contains(text));
            Assert.True(Line("Tổng quan") < Line("About Green Valley College"));
            Assert.True(Line("Thực học") < Line("Projects with partner companies"));
            Assert.True(Line("Projects with partner companies") < Line("Nộp đơn thực tập"));
            Assert.True(Line("thông tin liên hệ") < Line("- Contacts"));
            // Boarding houses belongs to the student life screen, not to the handbook.
            Assert.DoesNotContain("Boarding houses", handbook);
            Assert.StartsWith("open https://greenvalley.example/handbook/contacts", phone.Run("tap Contacts"));
        }

        [Fact]
        public void AClubOpensWithItsContacts()
        {
            using var phone = Student();
            phone.Run("tap Student activities");
            var clubs = phone.Run("tap Clubs");
            var lines = clubs.Split('\n').ToList();
            // One line separates English Club from its heading, while Football Club comes right
            // under its own, so the offsets are +2 and +1.
            Assert.Equal(lines.IndexOf("Academic clubs") + 2, lines.IndexOf("- > English Club"));
            Assert.Equal(lines.IndexOf("Sports clubs") + 1, lines.IndexOf("- > Football Club"));

            var club = phone.Run("tap Music Club");
            // The contact block is the name followed by label and value lines for phone and email,
            // all separated by newlines.
            Assert.Contains("Pham Thi Dung\nPhone\n0901000003\nEmail\nmusic@greenvalley.example", club);
            Assert.Contains("Spring concert 2024", club);
        }

        [Fact]
        public void AClubStillShownOpensWhenTheListCannotBeLoadedAgain()
        {
            using var phone = Student();
            phone.Run("tap Student activities");
            phone.Run("tap Clubs");
            phone.Run("tap Music Club");
            // The server stops while the club page is open. Going back and tapping the club again
            // must still work from the list already shown.
            phone.ServerDown();
            phone.Run("back");
            Assert.Contains("Pham Thi Dung", phone.Run("tap Music Club"));
        }

        [Fact]
        public void TheUnionTilesOpenTheirLinks()
        {
            using var phone = Student();
            phone.Run("tap Student activities");
            Assert.Contains("· 5-Merit Student", phone.Run("tap Youth Union & Student Association"));
            Assert.StartsWith("open https://greenvalley.example/union/volunteering", phone.Run("tap Volunteer activities"));
        }

        [Fact]
        public void InternshipAndStudentLifeTilesOpenTheirLinks()
        {
            using var phone = Student();
            Assert.Contains("· Internship requests", phone.Run("tap Internship"));
            Assert.StartsWith("open https://greenvalley.example/internship/jobs", phone.Run("tap Job postings"));
            phone.Run("back");

            Assert.Contains("- Book a room", phone.Run("tap Student life"));
            Assert.StartsWith("open https://greenvalley.example/student-life/boarding", phone.Run("tap Boarding houses"));
        }

        [Fact]
        public void TheActivityRulesShowTheirFourLinks()
        {
            using var phone = Student();
            var rules = phone.Run("tap Activity regulations");
            // The four rule links are drawn as image tiles, so they are counted by lines starting
            // with "- image".
            Assert.Equal(4, rules.Split('\n').Count(l => l.StartsWith("- image")));
            Assert.StartsWith("open https://", phone.Run("tap 5-Merit Student"));
            phone.Run("back");
            // The Documents page shows the header image right above its title.
            Assert.Contains("image: header480\nDocuments", phone.Run("tap Documents"));
        }

        [Fact]
        public void ABookedRoomIsStoredAndTheSameTimeIsRefused()
        {
            using var phone = Student();
            phone.Run("tap Student life");
            phone.Run("tap Book a room");
            phone.Run("type Phone 0912345678");
            phone.Run("type Purpose of use Club meeting");
            // Pickers 4 and 5 set the start and end of the first booking, 09:00 to 11:00.
            phone.Run("pick Location Building B2");
            phone.Run("pick 4 09:00");
            phone.Run("pick 5 11:00");
            phone.Run("check This is an event");
            phone.Run("type Name Welcome night");
            phone.Run("type Description Freshers party");
            phone.Run("check Table setup");

            // The stored booking uses the server's field names: the building code comes from the
            // picked location, the date is today's in yyyy-MM-dd, and the table setup checkbox
            // becomes the first room characteristic.
            Assert.Contains("Submitted successfully.", phone.Run("tap Submit"));
            var booking = Assert.Single(phone.Store.List("roomBookings").OfType<JsonObject>());
            Assert.Equal("B2", (string)booking["BLDG_CD"]);
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), (string)booking["DATE_FROM"]);
            Assert.Equal("09:00", (string)booking["MEETING_TIME_START"]);
            Assert.Equal("SV1001", (string)booking["OPRID"]);
            Assert.Equal("2", (string)booking["CALVIRIX_OPT_XULY"]);
            Assert.Equal("SK_02", (string)booking["List_DacDiemPhong"][0]["ROOM_CHRSTC_1"]);

            phone.Run("type Phone 0912345679");
            phone.Run("type Purpose of use Another meeting");
            // 10:00 to 13:00 overlaps the stored 09:00 to 11:00, so this submit fails.
            phone.Run("pick 4 10:00");
            phone.Run("pick 5 13:00");
            Assert.Contains("Failed", phone.Run("tap Submit"));
            // A start of 11:00 touches the first booking's end without overlapping it and is
            // accepted, which leaves two bookings stored.
            phone.Run("pick 4 11:00");
            Assert.Contains("Submitted successfully.", phone.Run("tap Submit"));
            Assert.Equal(2, phone.Store.List("roomBookings").Count);
        }

        [Fact]
        public void TheBookingFormIsSetUpWhenTheTimeSlotsCannotBeLoaded()
        {
            using var phone = Student();
            phone.Run("tap Student life");
            phone.ServerDown();
            // The server stops before the form opens, yet the form is still built with its
            // attendee count preset to 3.
            Assert.Contains("[6] entry Attendees: 3", phone.Run("tap Book a room"));
        }

        [Fact]
        public void ABookingWithoutPhoneOrPurposeIsRefused()
        {
            using var phone = Student();
            phone.Run("tap Student life");
            phone.Run("tap Book a room");
            phone.Run("type Purpose of use Club meeting");
            // The phone field is left empty while the purpose is filled, so the form is refused.
            Assert.Contains("Invalid data", phone.Run("tap Submit"));
            // Going back and reopening gives a form without the typed purpose, so the second try
            // lacks only the purpose.
            phone.Run("back");
            phone.Run("tap Book a room");
            phone.Run("type Phone 0912345678");
            Assert.Contains("Invalid data", phone.Run("tap Submit"));
            // Neither refused attempt stores a booking.
            Assert.Empty(phone.Store.List("roomBookings"));
        }
    }
}
