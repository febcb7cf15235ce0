/*
 * Drives the student's record screens: absence report, class check-in, exam schedule, grades,
 * tuition, online classes and copies. The tests open a tile and compare the screen text, the alert
 * in phone.Driver.Alert and the lists in phone.Store. The check-in tests change the store between
 * steps to reach each refusal: they add a campus network, move a class end time or remove an
 * enrolment. AnyAddressInA1 is internal so that other test classes can reuse it.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CALVIRIX.Tests
{
    public class StudentRecordsTests
    {
        private static Phone Student(string tile) => Phone.SignedIn("SV1001", "student1", tile);

        /// <summary>Whatever the phone's address, a campus network of building A1 holds it.</summary>
        internal static JsonObject AnyAddressInA1() =>
            new JsonObject { ["CALVIRIX_IP"] = "203.0.113.10", ["subnet"] = "0.0.0.0/0", ["BLDG_CD"] = "A1" };

        [Fact]
        public void AbsenceReportListsTheTermsClassesAndOpensTheAbsencesOfOne()
        {
            using var phone = Student("Absence report");
            // The picker starts with no term chosen and lists the terms newest first.
            Assert.Contains("picker Term:   {2620 | 2610 | 2520 | 2510}", phone.Screen);
            phone.Run("pick Term 2510");

            var report = phone.Run("tap View");
            // IT001's row ends in 0, and tapping it leaves the report in place. EN101's row ends
            // in 1, and tapping it opens a detail listing one date.
            Assert.Contains("- IT001 · Introduction to IT · 01 · 0", report);
            Assert.Contains("- EN101 · English 1 · 02 · 1", report);
            Assert.Contains("Absence report", phone.Run("tap IT001"));

            var detail = phone.Run("tap EN101");
            Assert.Contains("English 1", detail);
            Assert.Contains("- 13/10/2025", detail);
        }

        [Fact]
        public void AbsenceDetailsThatCannotBeLoadedSaySo()
        {
            using var phone = Student("Absence report");
            phone.Run("pick Term 2510");
            phone.Run("tap View");
            phone.ServerDown();

            phone.Run("tap EN101");
            // A failed load shows an alert that offers only Cancel.
            Assert.Equal("alert: Alert: Failed [Cancel]", phone.Driver.Alert);
        }

        [Fact]
        public void StudentChecksInToTheClassInSessionOnceADay()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");
            // Inserting at index 0 puts this network first in the list.
            phone.Store.List("workplaceNetworks").Insert(0, AnyAddressInA1());
            Assert.Contains("Student ID: 20231001", phone.Run("tap Attendance"));
            // Submit appears only after the class info has been checked.
            Assert.DoesNotContain("[Submit attendance]", phone.Screen);
            Assert.Contains("Class: 2105", phone.Run("tap Check class info"));

            Assert.EndsWith("Attendance recorded.", phone.Run("tap Submit attendance"));
            // Assert.Single checks there is exactly one check-in and returns it. The check-in
            // holds the class and the building of the network.
            var checkIn = Assert.Single(phone.Store.List("checkIns"));
            Assert.Equal("2105", (string)checkIn["CLASS_NBR"]);
            Assert.Equal("A1", (string)checkIn["BLDG_CD"]);

            // After a restart, a second submission for the same class on the same day is refused
            // and adds no record.
            phone.Start();
            phone.Run("tap Attendance");
            phone.Run("tap Check class info");
            Assert.EndsWith("Bạn đã điểm danh lớp này hôm nay.", phone.Run("tap Submit attendance"));
            Assert.Single(phone.Store.List("checkIns"));
        }

        [Fact]
        public void ACheckInThatCannotBeSentSaysSoAndOffersTheClassInfoAgain()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");
            phone.Store.List("workplaceNetworks").Insert(0, AnyAddressInA1());
            phone.Run("tap Attendance");
            phone.Run("tap Check class info");
            phone.ServerDown();

            var failed = phone.Run("tap Submit attendance");
            Assert.EndsWith("Attendance was not recorded.", failed);
            // The failure is followed by the Check class info button, so the class can be fetched
            // again before retrying.
            Assert.Contains("[Check class info]\n", failed);
        }

        [Fact]
        public void CheckInIsRefusedOffCampusOutsideTheClassTimeAndToAClassNotTaken()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");
            var networks = phone.Store.List("workplaceNetworks");
            // With no networks stored, the page stops at the Wi-Fi message and offers no class
            // check.
            networks.Clear();
            var off = phone.Run("tap Attendance");
            Assert.EndsWith("Please connect to the campus Wi-Fi.", off);
            Assert.DoesNotContain("[Check class info]", off);

            networks.Add(AnyAddressInA1());
            phone.Start();
            phone.Run("tap Attendance");
            phone.Run("tap Check class info");
            var cls = phone.Store.List("classes").First(c => (string)c["CLASS_NBR"] == "2105");
            // An end time of 00:00 puts the class's end before now, so the submission is refused
            // as not valid.
            cls["MEETING_TIME_END"] = "00:00";
            Assert.EndsWith("Attendance is not valid.", phone.Run("tap Submit attendance"));

            cls["MEETING_TIME_END"] = "23:59";
            // With the time restored, removing the enrolment makes the submission fail, and none
            // of the attempts stored a check-in.
            phone.Store.List("enrolments").Remove(phone.Store.List("enrolments").First(e => (string)e["CLASS_NBR"] == "2105"));
            phone.Run("tap Check class info");
            Assert.EndsWith("Attendance was not recorded.", phone.Run("tap Submit attendance"));
            Assert.Empty(phone.Store.List("checkIns"));
        }

        [Fact]
        public void ExamScheduleGroupsTheExamsByTermThenCourse()
        {
            using var phone = Student("Exam schedule");
            // Terms are listed newest first, and each term opens its courses.
            Assert.Contains("[Fall 2026]\n[Spring 2026]\n[Fall 2025]", phone.Screen);
            var term = phone.Run("tap Fall 2025");
            Assert.Contains("[- IT001 - Introduction to IT ]\n[- EN101 - English 1 ]", term);

            var exam = phone.Run("tap EN101");
            Assert.Contains("Exam date\n24/12/2025\nStart time\n13:00\nDuration (min)\n120\nClass\n02\nRoom\nB2.105", exam);
        }

        [Fact]
        public void GradesChartTheTermAveragesAndBandsAndDetailEachTerm()
        {
            using var phone = Student("Grades");
            // The line chart plots one average per term. The donut chart counts subjects per grade
            // band and still lists a band with zero subjects.
            Assert.Contains("chart: LineChart 2510 3 #ff3fa45b | 2520 1.8 #ffdc0d0e", phone.Screen);
            Assert.Contains("chart: DonutChart Grade A 1 subjects #ff3fa45b | Grade B 2 subjects #ff74abe2 | Grade C 0 subjects #fff29b1d | Other grades 1 subjects #ffdc0d0e", phone.Screen);
            Assert.Contains("[Term: 2610]", phone.Screen);

            var term = phone.Run("tap Term: 2520");
            Assert.Contains("chart: BarChart EN102 7.4 #ff74abe2 | PH101 3.5 #ffdc0d0e", term);
            Assert.Contains("PH101 - Physics 1\nGrade details\n3; 4\nFinal grade\n3.5", term);
        }

        [Fact]
        public void TuitionListsEachTermNoticesWhatIsLeftAndShowsARowsNote()
        {
            using var phone = Student("Tuition information");
            // In the 2520 row, 8,000,000 against 6,000,000 leaves 2,000,000 in the last column.
            // The alert shown on opening repeats that amount.
            Assert.Contains("- 2610 · 10,500,000 · 10,500,000 · 0 · 0\n- 2520 · 8,000,000 · 6,000,000 · 0 · 2,000,000\n- 2510 · 9,500,000 · 10,000,000 · 500,000 · 0", phone.Screen);
            Assert.Equal("alert: Notification Tuition: Học phí còn phải đóng: 2,000,000 đ. Vui lòng đóng trước ngày 31/12/2026. [Close]", phone.Driver.Alert);
            // The opening alert must be dismissed before rows can be tapped.
            phone.Run("accept");

            phone.Run("tap 2520");
            Assert.Null(phone.Driver.Alert);
            phone.Run("tap 2510");
            // Row 2510 shows its note in an alert.
            Assert.Equal("alert: Thông báo: Số tiền thừa 500,000 đ đã được kết chuyển sang học kỳ sau. [Close]", phone.Driver.Alert);
        }

        [Fact]
        public void ATuitionRowWithNoNoteShowsNothingWhenTapped()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");
            // The note is cleared in the store before the tile is opened, so the page loads the
            // row without it.
            phone.Store.List("tuition").First(t => (string)t["userName"] == "SV1001" && (string)t["STRM"] == "2520")["note"] = null;
            phone.Run("tap Tuition information");
            phone.Run("accept");

            phone.Run("tap 2520");
            Assert.Null(phone.Driver.Alert);
        }

        [Fact]
        public void OnlineClassesJoinAnOpenRoomAndSayAClosedOneIsNotOpen()
        {
            using var phone = Student("Online classes");
            var subjects = phone.Run("tap Term  2610");
            Assert.Contains("[CS101 - Programming 1]\n[MA101 - Calculus 1]", subjects);

            phone.Run("tap MA101");
            // MA101's room is closed, so a message is shown instead of a link.
            Assert.Contains("The online class is not available yet.", phone.Run("tap Join the online class"));

            phone.Run("tap CS101");
            var joined = phone.Run("tap Join the online class");
            // The join link carries the user, a meeting ID made from course, term and section, and
            // a checksum whose value is not checked.
            Assert.StartsWith("open https://meet.greenvalley.example/bigbluebutton/api/join?fullName=SV1001&meetingID=CS101-2610-01&redirect=true&checksum=", joined);
            Assert.DoesNotContain("not available", joined);
        }

        [Fact]
        public void PhotocopiesListTheAccountNewestFirstUnderItsBalance()
        {
            using var phone = Student("Copies");
            // The balance sits above the entries, which are listed newest first with signed
            // amounts: 100,000 - 12,500 - 4,000 = 83,500.
            Assert.Contains("Copies\nBalance: 83,500\n- 24/09/2026 · -4,000\n- 10/09/2026 · -12,500\n- 03/09/2026 · +100,000", phone.Screen);
        }
    }
}
