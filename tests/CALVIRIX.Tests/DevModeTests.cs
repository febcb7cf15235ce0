using CALVIRIX.Helpers;
using Xunit;

namespace CALVIRIX.Tests
{
    public class DevModeTests
    {
        private static Phone SignedOutDeveloper()
        {
            var phone = new Phone();
            phone.SignIn("DEV4001", "dev1");
            phone.Run("menu");
            phone.Run("tap Sign out");
            phone.Run("accept");
            return phone;
        }

        [Fact]
        public void ADevAccountConfirmingApiTestUsesTheTestApi()
        {
            using var phone = SignedOutDeveloper();
            Assert.Contains("switch API TEST: off", phone.Screen);
            phone.Run("check API TEST");
            phone.Run("type Password dev1");

            Assert.EndsWith("alert: Confirm: Do you want to access API TEST [Accept] [Cancel]", phone.Run("tap Sign in"));
            var home = phone.Run("accept");

            Assert.Contains("DEV MODE", home);
            Assert.Contains("#FFEF7C00 · Timekeeping", home);
            Assert.Contains("/apitest/", Constant.Path.WS_ROLE);
            Assert.Equal("true", Settings.DevMode);
        }

        [Fact]
        public void DecliningApiTestStaysOnTheSignInPage()
        {
            using var phone = SignedOutDeveloper();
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
            using var phone = new Phone();
            phone.SignIn("NV3001", "staff2");
            phone.Run("menu");
            phone.Run("tap Sign out");

            Assert.DoesNotContain("API TEST", phone.Run("accept"));
        }
    }
}
