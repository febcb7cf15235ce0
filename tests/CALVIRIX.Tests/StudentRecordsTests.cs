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

        [Fact]
        public void StudentChecksInToTheClassInSessionOnceADay()
        {
            using var phone = Student("Attendance");
            Assert.Contains("Student ID: 20231001", phone.Screen);
            Assert.DoesNotContain("[Submit attendance]", phone.Screen);
            Assert.Contains("Class: 2001", phone.Run("tap Check class info"));

            Assert.EndsWith("Attendance recorded.", phone.Run("tap Submit attendance"));
            var checkIn = Assert.Single(phone.Store.List("checkIns"));
            Assert.Equal("2001", (string)checkIn["CLASS_NBR"]);
            Assert.Equal("A1", (string)checkIn["BLDG_CD"]);

            phone.Start();
            phone.Run("tap Attendance");
            phone.Run("tap Check class info");
            Assert.EndsWith("Bạn đã điểm danh lớp này hôm nay.", phone.Run("tap Submit attendance"));
            Assert.Single(phone.Store.List("checkIns"));
        }

        [Fact]
        public void CheckInIsRefusedOffCampusOutsideTheClassTimeAndToAClassNotTaken()
        {
            using var phone = new Phone();
            phone.SignIn("SV1001", "student1");
            var networks = phone.Store.List("campusNetworks");
            var campus = networks[0];
            networks.Clear();
            var off = phone.Run("tap Attendance");
            Assert.EndsWith("Please connect to the campus Wi-Fi.", off);
            Assert.DoesNotContain("[Check class info]", off);

            networks.Add(campus.DeepClone());
            phone.Start();
            phone.Run("tap Attendance");
            phone.Run("tap Check class info");
            var cls = phone.Store.List("classes")[4];
            cls["MEETING_TIME_END"] = "00:00";
            Assert.EndsWith("Attendance is not valid.", phone.Run("tap Submit attendance"));

            cls["MEETING_TIME_END"] = "23:59";
            phone.Store.List("enrolments").RemoveAt(4);
            phone.Run("tap Check class info");
            Assert.EndsWith("Attendance was not recorded.", phone.Run("tap Submit attendance"));
            Assert.Empty(phone.Store.List("checkIns"));
        }

        [Fact]
        public void ExamScheduleGroupsTheExamsByTermThenCourse()
        {
            using var phone = Student("Exam schedule");
            Assert.Contains("[Học kỳ 1 năm học 2025-2026]\n[Học kỳ 2 năm học 2024-2025]\n[Học kỳ 1 năm học 2024-2025]", phone.Screen);
            var term = phone.Run("tap Học kỳ 1 năm học 2024-2025");
            Assert.Contains("[- CS101 - Introduction to Programming ]\n[- MA101 - Calculus 1 ]", term);

            var exam = phone.Run("tap MA101");
            Assert.Contains("Exam date\n08/01/2025\nStart time\n13:00\nDuration (min)\n120\nClass\n02\nRoom\nB2.105", exam);
        }

        [Fact]
        public void GradesChartTheTermAveragesAndBandsAndDetailEachTerm()
        {
            using var phone = Student("Grades");
            Assert.Contains("chart: LineChart 2410 2.86 #ff3fa45b | 2420 1.8 #ffdc0d0e", phone.Screen);
            Assert.Contains("chart: DonutChart Grade A 1 subjects #ff3fa45b | Grade B 2 subjects #ff74abe2 | Grade C 0 subjects #fff29b1d | Other grades 1 subjects #ffdc0d0e", phone.Screen);
            Assert.Contains("[Term: 2510]", phone.Screen);

            var term = phone.Run("tap Term: 2420");
            Assert.Contains("chart: BarChart CS102 7.4 #ff74abe2 | EN101 3.5 #ffdc0d0e", term);
            Assert.Contains("EN101 - English for IT\nGrade details\n3; 4\nFinal grade\n3.5", term);
        }

        [Fact]
        public void TuitionListsEachTermNoticesWhatIsLeftAndShowsARowsNote()
        {
            using var phone = Student("Tuition information");
            Assert.Contains("- 2510 · 10,500,000 · 4,000,000 · 0 · 6,500,000\n- 2420 · 8,000,000 · 8,000,000 · 0 · 0\n- 2410 · 9,500,000 · 10,000,000 · 500,000 · 0", phone.Screen);
            Assert.Equal("alert: Notification Tuition: Học phí còn phải đóng: 6,500,000 đ. Hạn đóng học phí: 15/10. [Close]", phone.Driver.Alert);
            phone.Run("accept");

            phone.Run("tap 2420");
            Assert.Null(phone.Driver.Alert);
            phone.Run("tap 2410");
            Assert.Equal("alert: Thông báo: Số tiền thừa 500,000 đ đã được kết chuyển sang học kỳ sau. [Close]", phone.Driver.Alert);
        }

        [Fact]
        public void OnlineClassesJoinAnOpenRoomAndSayAClosedOneIsNotOpen()
        {
            using var phone = Student("Online classes");
            var subjects = phone.Run("tap Term  2510");
            Assert.Contains("[CS201 - Databases]\n[CS202 - Computer Networks]", subjects);

            phone.Run("tap CS202");
            Assert.Contains("The online class is not available yet.", phone.Run("tap Join the online class"));

            phone.Run("tap CS201");
            var joined = phone.Run("tap Join the online class");
            Assert.StartsWith("open https://meet.greenvalley.example/bigbluebutton/api/join?fullName=SV1001&meetingID=CS201-2510-01&redirect=true&checksum=", joined);
            Assert.DoesNotContain("not available", joined);
        }

        [Fact]
        public void PhotocopiesListTheAccountNewestFirstUnderItsBalance()
        {
            using var phone = Student("Copies");
            Assert.Contains("Copies\nBalance: 83,500\n- 24/09/2025 · -4,000\n- 10/09/2025 · -12,500\n- 03/09/2025 · +100,000", phone.Screen);
        }
    }
}
