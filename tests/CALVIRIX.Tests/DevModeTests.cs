/*
 * Tests for the API TEST switch on the sign-in page. SignedOut signs an account in and then out,
 * so the sign-in page shows again for that account, and only a dev account gets the switch.
 * Accepting the confirmation signs in against the test API, seen in the static
 * Constant.Path.WS_ROLE and Settings.DevMode. Cancelling stays on the sign-in page with no busy
 * text and Settings.Code still empty.
 */
using CALVIRIX.Helpers;
using Xunit;

namespace CALVIRIX.Tests
{
    public class DevModeTests
    {
        private static Phone SignedOut(string user, string password)
        {
            var phone = new Phone();
            phone.SignIn(user, password);
            phone.Run("menu");
            phone.Run("tap Sign out");
            phone.Run("accept");
            return phone;
        }

        [Fact]
        public void ADevAccountConfirmingApiTestUsesTheTestApi()
        {
            using var phone = SignedOut("DEV4001", "dev1");
            Assert.Contains("switch API TEST: off", phone.Screen);
            phone.Run("check API TEST");
            phone.Run("type Password dev1");

            Assert.EndsWith("alert: Confirm: Do you want to access API TEST [Accept] [Cancel]", phone.Run("tap Sign in"));
            phone.Run("accept");
            // The dev account's greeting card comes first.
            var home = phone.Run("back");

            Assert.Contains("DEV MODE", home);
            Assert.Contains("#FFEF7C00 · Timekeeping", home);
            Assert.Contains("/apitest/", Constant.Path.WS_ROLE);
            Assert.Equal("true", Settings.DevMode);
        }

        [Fact]
        public void DecliningApiTestStaysOnTheSignInPage()
        {
            using var phone = SignedOut("DEV4001", "dev1");
            phone.Run("check API TEST");
            phone.Run("type Password dev1");
            phone.Run("tap Sign in");

            var login = phone.Run("cancel");

            Assert.StartsWith("== Sign in ==", login);
            Assert.DoesNotContain("working...", login);
            Assert.Equal("", Settings.Code);
        }

        [Fact]
        public void OtherAccountsHaveNoDevSwitch()
        {
            using var phone = SignedOut("NV3001", "staff2");

            Assert.DoesNotContain("API TEST", phone.Screen);
        }
    }
}
