/*
 * Checks the side menu: the sign-out confirmation and its cancel path, the hotline entry and the
 * way back home. After sign-out the tests read the push plugin's subscribed topics and the
 * Settings values directly, to check that sign-out clears both while cancelling keeps the
 * student's topic.
 */
using CALVIRIX.Helpers;
using Plugin.FirebasePushNotification;
using Xunit;

namespace CALVIRIX.Tests
{
    public class MenuTests
    {
        [Fact]
        public void SignOutUnsubscribesAndKeepsTheUserNameForTheNextSignIn()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");
            phone.Run("menu");

            var asked = phone.Run("tap Sign out");
            Assert.EndsWith("alert: Confirm: Do you want to sign out? [Accept] [Cancel]", asked);
            var login = phone.Run("accept");

            Assert.StartsWith("== Sign in ==", login);
            // The sign-in screen comes back with the last username already filled in.
            Assert.Contains("[1] entry Username: GV2001", login);
            Assert.Empty(CrossFirebasePushNotification.Current.SubscribedTopics);
            Assert.Equal("", Settings.Role);
            Assert.Equal("", Settings.Code);
            // Once signed out, the menu offers Sign in.
            Assert.Contains("· Sign in", phone.Run("menu"));
        }

        [Fact]
        public void DecliningSignOutGoesBackHome()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");
            phone.Run("menu");
            phone.Run("tap Sign out");

            var home = phone.Run("cancel");

            Assert.Contains("· Timetable", home);
            // Cancelling keeps the student's push subscription to the students topic.
            Assert.Contains("students", CrossFirebasePushNotification.Current.SubscribedTopics);
        }

        [Fact]
        public void TheMenuLeadsHomeAndTheHotlineOpensThePhone()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");
            var menu = phone.Run("menu");
            Assert.StartsWith("== Tran Thi Binh ==", menu);
            Assert.DoesNotContain("· Video", menu);

            // The hotline is tapped by its shown label and opens a tel: link with the number to
            // dial.
            var call = phone.Run("tap 000.12345678");
            Assert.StartsWith("open tel:0123456789", call);
            var home = phone.Run("tap Home");
            Assert.StartsWith("== CALVIRIX ==", home);
            Assert.Contains("· Approvals", home);
        }
    }
}
