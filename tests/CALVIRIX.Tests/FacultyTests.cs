/*
 * Tests for the faculty tiles. GV2001 sees the dean's pages, and NV3001 has no role. Each test
 * opens a tile through the Phone harness and matches the rendered lists, counts and sums against
 * the seeded data.
 */
using System.Text.Json.Nodes;
using Xunit;

namespace CALVIRIX.Tests
{
    public class FacultyTests
    {
        [Fact]
        public void ClassManagementListsTheTermsClassesAndAClassesStudents()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");

            var terms = phone.Run("tap Class management");
            Assert.Contains("100201 - Tran Thi Binh\n[Term: 2610 - 2 Classes]\n[Term: 2520 - 1 Class]", terms);
            // A term entry opens its classes, each with its enrolled count.
            Assert.Contains("[- Databases - 2102 Enrolled: 2\n]", phone.Run("tap Term: 2610 - 2 Classes"));

            // The class is tapped by its label; its roster lists each student's number, name,
            // units taken, email and program.
            var roster = phone.Run("tap - Programming 1 - 2101 Enrolled: 3");
            Assert.Contains("20231001\nNguyen Van An\nUnits taken\n86\nEmail\n> sv1001@student.greenvalley.example\nProgram\nSoftware Engineering\n20231002\nVo Thi Lan", roster);
            Assert.Contains("20241006\nNgo Thi Quynh", roster);
        }

        [Fact]
        public void FeedbackReportAveragesTheLecturersAnswersPerClassAndQuestion()
        {
            using var phone = new Phone();
            var answers = phone.Store.List("feedbackAnswers");
            // One more level-3 answer for GV2001's class IT2601 in term 2610 is added before
            // sign-in, so the report's averages include it.
            answers.Add(new JsonObject { ["term"] = "2610", ["class"] = "IT2601", ["student"] = "SV1001", ["lecturer"] = "GV2001", ["subject"] = "IT101", ["question"] = "Q01", ["level"] = "3" });
            phone.SignIn("GV2001", "staff1");

            var report = phone.Run("tap Feedback report");

            Assert.Contains("- Fall 2026, IT2601: The lecturer explains the lessons clearly · 4.00/5\n- Fall 2026, IT2601: The lecturer answers the students' questions · 4.00/5\n- Fall 2026, IT2601: The subject's content is useful · 4.50/5", report);
            Assert.DoesNotContain("EN2603", report);
            Assert.DoesNotContain("proposal", report);
        }

        [Fact]
        public void StudentStatisticsCountTheDeansFacultyPerIntakeYearWithATotal()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");

            var years = phone.Run("tap Student statistics");
            // The total comes first, then the intake years, newest first.
            Assert.Contains("Student statistics\n[ Total ]\n[Year 2024 (IT)]\n[Year 2023 (IT)]\n[Year 2022 (IT)]\n[Year 2021 (IT)]", years);
            // Year 2021 counts 0 studying, 1 graduated and 1 dropped out, a total of 2. The total
            // row sums every year: 4 + 1 + 2 = 7.
            Assert.Contains("[Year 2021 (IT)]\nStudying\n0\nGraduated\n1\nDropped out\n1\nTotal\n2", phone.Run("tap Year 2021 (IT)"));
            Assert.Contains("[ Total ]\nStudying\n4\nGraduated\n1\nDropped out\n2\nTotal\n7", phone.Run("tap Total"));
        }

        [Fact]
        public void TuitionSumsTheDeansFacultyForItsLatestTermBilled()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1");

            var tuition = phone.Run("tap Tuition");

            // Not yet paid is total minus paid: 41,000,000 − 25,500,000 = 15,500,000.
            Assert.Contains("FACULTY: INFORMATION TECHNOLOGY\n  Term: Fall 2026  \n- Total tuition: 41,000,000\n- Paid: 25,500,000\n- Students enrolled: 4\n- Students not yet paid: 2\n- Tuition not yet paid: 15,500,000", tuition);
        }

        [Fact]
        public void ShowingAllIconsOpensEveryTileToStaffWithNoRoleWhoFindNothingThere()
        {
            using var phone = Phone.SignedIn("NV3001", "staff2");
            Assert.DoesNotContain("· Tuition", phone.Run("show"));

            phone.Run("tap Settings");
            // Box 1 is the switch that shows all icons. Once on, every tile is on the home page,
            // even for NV3001.
            Assert.Contains("[1] switch Settings: on", phone.Run("check 1"));
            var home = phone.Run("back");
            foreach (var tile in new[] { "Approvals", "Class management", "Feedback report", "Student statistics", "Tuition" })
                Assert.Contains("· " + tile, home);

            // The tiles open, but their pages hold only the dean-only or no-data message.
            Assert.Contains("Tuition\nThis information is for deans only.", phone.Run("tap Tuition"));
            phone.Run("back");
            Assert.Contains("Student statistics\nThis information is for deans only.", phone.Run("tap Student statistics"));
            phone.Run("back");
            Assert.Contains("Class management\nNo data.", phone.Run("tap Class management"));
        }
    }
}
