using Xunit;

namespace CALVIRIX.Tests
{
    public class StudentRecordsTests
    {
        private static Phone Student(string tile)
        {
            var phone = new Phone();
            phone.SignIn("SV1001", "student1");
            phone.Run("tap " + tile);
            return phone;
        }

        [Fact]
        public void AbsenceReportListsTheTermsClassesAndOpensTheAbsencesOfOne()
        {
            using var phone = Student("Absence report");
            Assert.Contains("picker Term:   {2520 | 2510 | 2420 | 2410}", phone.Screen);
            phone.Run("pick Term 2410");

            var report = phone.Run("tap View");
            Assert.Contains("- CS101 · Introduction to Programming · 01 · 0", report);
            Assert.Contains("- MA101 · Calculus 1 · 02 · 1", report);
            Assert.Contains("Absence report", phone.Run("tap CS101"));

            var detail = phone.Run("tap MA101");
            Assert.Contains("Calculus 1", detail);
            Assert.Contains("- 14/10/2024", detail);
        }
    }
}
