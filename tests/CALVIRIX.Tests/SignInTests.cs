/*
 * Covers sign-in: the start page and its menu, staff and student homes whose tiles follow role
 * flags, push topic subscriptions, failed attempts, a stored session on the next start, and the
 * log entry sent to the server. Each test builds a fresh Phone. Settings and
 * CrossFirebasePushNotification.Current are static, so the assertions read whatever the latest
 * sign-in left there.
 */
using System.Linq;
using CALVIRIX.Helpers;
using Plugin.FirebasePushNotification;
using Xunit;

namespace CALVIRIX.Tests
{
    public class SignInTests
    {
        [Fact]
        public void StartShowsTheSignInPageWithALoginOnlyMenu()
        {
            using var phone = new Phone();
            Assert.StartsWith("== Sign in ==", phone.Screen);

            var menu = phone.Run("menu");
            Assert.StartsWith("== Green Valley College ==", menu);
            // Before sign-in the menu holds exactly one entry line, the one for signing in.
            Assert.Single(menu.Split('\n'), l => l.StartsWith("- "));
            Assert.Contains("· Sign in", menu);
            Assert.Contains("Version: 1.0", menu);
        }

        [Fact]
        public void StaffSignsInToTheStaffHomeWithTheTilesOfTheirRoles()
        {
            using var phone = new Phone();
            // The username is typed in lower case. Settings.UserName keeps it upper-cased, while
            // the topics below use the lower-case form.
            var home = phone.SignIn("gv2001", "staff1");

            Assert.Contains("· Tuition", home);
            Assert.Contains("· Lunch management", home);
            Assert.Contains("· Approvals", home);
            Assert.Contains("· Teaching check-in", home);
            Assert.Equal("GV2001", Settings.UserName);
            Assert.Equal("Tran Thi Binh", Settings.Name);
            // The subscribed topics are everyone, the user and their roles.
            // Settings.FirebaseTopics keeps the same list joined by commas, with a trailing comma.
            Assert.Equal(new[] { "all", "gv2001", "itsnvt", "staff" }, CrossFirebasePushNotification.Current.SubscribedTopics);
            Assert.Equal("all,gv2001,itsnvt,staff,", Settings.FirebaseTopics);
        }

        [Fact]
        public void StaffWithNoRoleFlagSeesOnlyTheCommonTiles()
        {
            using var phone = new Phone();
            var home = phone.SignIn("NV3001", "staff2");

            // Without role flags, eight common tiles remain and the tuition and lunch tiles are
            // gone.
            Assert.Equal(8, home.Split('\n').Count(l => l.StartsWith("- ")));
            Assert.DoesNotContain("· Tuition", home);
            Assert.DoesNotContain("· Lunch", home);
            Assert.Equal(new[] { "all", "nv3001", "staff" }, CrossFirebasePushNotification.Current.SubscribedTopics);
        }

        [Fact]
        public void StudentSignsInToTheStudentHomeAndItsMenuOffersVideo()
        {
            using var phone = new Phone();
            var home = phone.SignIn("SV1001", "student1");

            Assert.Contains("· Timetable", home);
            Assert.Contains("· Tuition information", home);
            Assert.DoesNotContain("· Approvals", home);
            Assert.Contains("students", CrossFirebasePushNotification.Current.SubscribedTopics);
            var menu = phone.Run("menu");
            Assert.StartsWith("== Nguyen Van An ==", menu);
            Assert.Contains("· Video", menu);
        }

        [Fact]
        public void AWrongPasswordOrAnEmptyFieldShowsTheFailure()
        {
            using var phone = new Phone();
            var wrong = phone.SignIn("GV2001", "wrong");
            Assert.StartsWith("== Sign in ==", wrong);
            Assert.Contains("Sign-in failed. Please try again.", wrong);

            // type with no text clears a field; with both fields empty the page shows the same
            // failure as a wrong password and stores no code.
            phone.Run("type Password");
            phone.Run("type Username");
            var empty = phone.Run("tap Sign in");
            Assert.StartsWith("== Sign in ==", empty);
            Assert.Contains("Sign-in failed. Please try again.", empty);
            Assert.Equal("", Settings.Code);
        }

        [Fact]
        public void ANextUserWhoseRoleLookupFailsKeepsTheirOwnProfile()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");
            phone.Run("menu");
            phone.Run("tap Sign out");
            phone.Run("accept");
            // A role flag stored as text makes the role service fail for this user.
            phone.Store.User("SV1001")["isFaculty"] = "no";

            phone.SignIn("SV1001", "student1");
            phone.Run("menu");
            var myQr = phone.Run("tap My QR code");

            // The QR payload names the new user and marks them as a student, so the previous staff
            // profile is not carried over when the role lookup fails.
            Assert.Contains("qr: {\"UserName\":\"SV1001\",\"IsStudent\":true,", myQr);
        }

        [Fact]
        public void AStoredSignInGoesStraightHomeOnTheNextStart()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");

            // Start relaunches the app, and the stored sign-in skips the Sign in page.
            var next = phone.Start();

            Assert.StartsWith("== CALVIRIX ==", next);
            Assert.Contains("· Approvals", next);
        }

        [Fact]
        public void SignInIsLoggedToTheServer()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");

            // The log entry records the user, the page model as tag and the sign-in check as
            // message.
            Assert.Contains(phone.Store.List("logs"), log =>
                (string)log["UserName"] == "GV2001" && (string)log["Tag"] == "LoginPageViewModel" && (string)log["Message"] == "CheckLogin");
        }
    }
}
