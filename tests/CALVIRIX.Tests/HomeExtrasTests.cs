/*
 * Covers what surrounds the home screen: the contact lists, the announcements list opened from the
 * bell, the text and image popups shown at sign-in, version blocking, push notifications and the
 * greeting card. The tests sign in different seeded users because each one has different
 * announcements and popups. Some tests change server data through Store.Root before signing in,
 * and some read Settings afterwards because the app keeps pending state there between screens.
 */
using System.Linq;
using System.Text.Json.Nodes;
using CALVIRIX.Helpers;
using Xunit;

namespace CALVIRIX.Tests
{
    public class HomeExtrasTests
    {
        /// <summary>
        /// The bell is tapped by this label; the tests put "tap " in front of it.
        /// </summary>
        private const string Bell = "U+F09F";

        [Fact]
        public void TheContactsShowFromTheSignInHelpAndFromTheSideMenu()
        {
            // A new Phone that is not signed in starts on the sign-in screen, where the contact
            // help is offered.
            using var phone = new Phone();
            var help = phone.Run("tap Contact us");
            Assert.StartsWith("== Contact us ==", help);
            Assert.Contains("- Admissions office · 028 3812 3456 · admissions@campus.example", help);

            phone.Run("back");
            phone.SignIn("SV1001", "student1");
            phone.Run("menu");
            var contacts = phone.Run("tap Contact");
            // The signed-in contact list has exactly four entries, counted as lines starting with
            // "- ".
            Assert.Equal(4, contacts.Split('\n').Count(l => l.StartsWith("- ")));
            Assert.Contains("- IT help desk · 028 3812 3459 · helpdesk@campus.example", contacts);
        }

        [Fact]
        public void TheBellListsTheAnnouncementsOfTheUserWithTheirHtmlBodyAsText()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");

            var list = phone.Run("tap " + Bell);

            Assert.Contains("- 05/05/2025 · Exams of the second term · The exams start on 9 June.\n" +
                "Please send your papers to academic affairs & check the room list.", list.Replace("\r", ""));
            Assert.Contains("- 28/04/2025 · Staff meeting · The staff meeting is on Friday at 14:00 in hall A.", list);
            Assert.DoesNotContain("There are no announcements.", list);
        }

        [Fact]
        public void AUserWithNoAnnouncementSeesTheMessageAndTheirTextPopupOpensItsLink()
        {
            using var phone = new Phone();
            var home = phone.SignIn("NV3001", "staff2");
            // A text popup leaves the header image in place; the image popup test below shows the
            // opposite.
            Assert.Contains("image: header480", home);

            var opened = phone.Run("tap Sign up for the staff sports day before 15 May.");
            Assert.StartsWith("open https://www.greenvalley.example/news/sports-day", opened);
            var list = phone.Run("tap " + Bell);
            Assert.Contains("There are no announcements.", list);
            // Besides the message, the list has no entry lines at all.
            Assert.DoesNotContain("- ", list);
        }

        [Fact]
        public void TheImagePopupTakesThePlaceOfTheHeaderAndOpensItsLink()
        {
            using var phone = new Phone();
            var home = phone.SignIn("GV2001", "staff1");
            Assert.Contains("> image: https://www.greenvalley.example/news/open-day.jpg", home);
            // An image popup takes the place of the header image.
            Assert.DoesNotContain("header480", home);

            var opened = phone.Run("tap https://www.greenvalley.example/news/open-day.jpg");
            Assert.StartsWith("open https://www.greenvalley.example/news/open-day", opened);
        }

        [Fact]
        public void AForbiddenVersionShowsTheAlertAndEmptiesTheGrid()
        {
            using var phone = new Phone();
            ((JsonArray)phone.Store.Root["forbiddenVersions"]["GV"]).Add("1.0");

            var alert = phone.SignIn("NV3001", "staff2");
            Assert.EndsWith("alert: Notification: This version is no longer supported. Please update the app. [Close]", alert);
            // Closing the alert leaves the home title with no tiles under it.
            var home = phone.Run("cancel");

            Assert.StartsWith("== CALVIRIX ==", home);
            Assert.DoesNotContain("- ", home);
        }

        [Fact]
        public void APushOnTheStaffHomeOpensTheAnnouncementsWhenTheHomeAppearsAgain()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");
            // A push while the staff home is showing does not open the announcements at once.
            Assert.DoesNotContain("Staff meeting", phone.Run("push"));

            phone.Run("menu");
            // The pending push takes effect when the home screen appears again, and Settings.FCM
            // is empty afterwards.
            var list = phone.Run("tap Home");

            Assert.Contains("Staff meeting", list);
            Assert.Equal("", Settings.FCM);
        }

        [Fact]
        public void TheStudentHomeOpensTheAnnouncementsFromTheBellAndWhenStartedFromANotification()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");
            Assert.Contains("- 02/05/2025 · Tuition of the second term · Please pay before 31 May:", phone.Run("tap Notification"));
            // Screen still holds the last command's output, so the announcement body's bullet line
            // is checked without running another command.
            Assert.Contains("• at the finance office", phone.Screen);

            // Restarting as from a notification opens that announcement; going back from it lands
            // on the student home.
            var started = phone.Start("Tuition reminder");

            Assert.Contains("Tuition of the second term", started);
            Assert.Contains("· Timetable", phone.Run("back"));
        }

        [Fact]
        public void TheGreetingCardIsFilledForTheUserAndOpensOnce()
        {
            using var phone = new Phone();
            var card = phone.SignIn("DEV4001", "dev1");

            Assert.Contains("animation: chucmung.json", card);
            Assert.Contains("Happy work anniversary!\nCô Pham Thi Dung\n10 years with Green Valley College", card.Replace("\r", ""));
            Assert.Contains("Staff number 100401", card);
            // Tapping this label closes the card and shows the home tiles.
            Assert.Contains("· Timekeeping", phone.Run("tap U+0074"));
            phone.Run("tap " + Bell);
            // Coming back after the bell shows home with no card, so the card opens only once.
            var again = phone.Run("back");
            Assert.StartsWith("== CALVIRIX ==", again);
            Assert.Contains("· Timekeeping", again);
        }
    }
}
