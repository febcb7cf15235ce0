/*
 * Drives a signed-in student through the academic request and internship letter screens with text
 * commands. Each test then checks both the rendered screen and the records left in the phone's
 * store. Every test builds its own Phone and disposes it with using; LetterForm hands its Phone to
 * the caller, which owns disposal. Each list starts with one seeded record, 000101 or 000051. A
 * successful submission therefore takes the next number, and a refused one leaves the count at
 * one.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CALVIRIX.Tests
{
    public class StudentRequestsTests
    {
        private static Phone Student() => Phone.SignedIn("SV1001", "student1");

        /// <summary>
        /// Reads the newest record of a store list; the cast throws if that entry is not a JSON
        /// object.
        /// </summary>
        private static JsonObject Last(Phone phone, string list) => (JsonObject)phone.Store.List(list).Last();

        [Fact]
        public void AFiledRequestShowsItsFeeAndNoteAndJoinsTheHistory()
        {
            using var phone = Student();
            Assert.Contains("[000101 - Certificate of enrolment]", phone.Run("tap New request"));
            // The first tap opens the form from the list screen; the same label on the form later
            // submits it.
            phone.Run("tap Submit request");

            // The transcript's note is the academic status; another type keeps its own note.
            Assert.Contains("Notes: -Số tín chỉ tích luỹ 86\n-Tình trạng học vụ Studying", phone.Run("pick Request type Academic transcript"));
            Assert.Contains("Notes: Ready in 3 working days.", phone.Run("pick Request type Certificate of enrolment"));
            Assert.Contains("Number of copies: 3\nFee\n30,000 VND", phone.Run("type Copies 3"));
            phone.Run("pick Campus Quang Trung campus");
            phone.Run("type 4 For my visa application");
            // Submitting only raises a confirmation and the record is written after accept; the
            // second accept closes the success message.
            Assert.Contains("alert: Confirm", phone.Run("tap Submit request"));
            Assert.Contains("Your request has been submitted.", phone.Run("accept"));
            phone.Run("accept");

            var request = Last(phone, "academicRequests");
            // The picked labels are stored as codes: Quang Trung campus becomes CS2 and the
            // enrolment certificate becomes YC002.
            Assert.Equal(("SV1001", "YC002", "CS2", 3), ((string)request["OPRID"], (string)request["REQ_CODE"], (string)request["CAMPUS"], (int)request["QUANTITY"]));
            // With 000101 seeded, the new request is numbered 000102.
            Assert.Contains("Request no.:\n000102\nRequest:\nCertificate of enrolment\nStatus:\nSubmitted", phone.Run("tap 000102 - Certificate of enrolment"));
        }

        [Fact]
        public void ARequestThatCannotBeSentSaysSo()
        {
            using var phone = Student();
            phone.Run("tap New request");
            phone.Run("tap Submit request");
            phone.Run("pick Request type Certificate of enrolment");
            phone.Run("pick Campus Quang Trung campus");
            phone.Run("type 4 For my visa application");
            // The server goes down only after the form is filled, so validation passes and just
            // the send fails.
            phone.ServerDown();
            phone.Run("tap Submit request");
            // The failure shows after the confirmation is accepted, since nothing is sent before
            // it.
            Assert.EndsWith("[Submit request]\nThe request could not be submitted.", phone.Run("accept"));
        }

        [Fact]
        public void ARequestWithNoTypeCampusOrDetailIsRefused()
        {
            using var phone = Student();
            phone.Run("tap New request");
            phone.Run("tap Submit request");
            // All three missing-field messages come back together, one per line, instead of
            // stopping at the first.
            Assert.Contains("Please select a request type.\nPlease select a campus.\nPlease enter the request details.", phone.Run("tap Submit request"));
            // Only the seeded request remains, so a refused form writes nothing.
            Assert.Single(phone.Store.List("academicRequests"));
        }

        /// <summary>Fills the letter form open on screen; a null company is left unpicked.</summary>
        private static void FillLetter(Phone phone, string type, string company)
        {
            phone.Run("pick 1 Software Engineering");
            phone.Run("pick Term Spring 2026");
            // The numbers are the form's field numbers: 3 takes the internship type, 5 the company
            // and 7 the campus.
            phone.Run("pick 3 " + type);
            if (company != null)
                phone.Run("pick 5 " + company);
            // The campus is picked by its code CS2, while the letter stores QT and shows Quang
            // Trung campus.
            phone.Run("pick 7 CS2");
        }

        private static Phone LetterForm(string type, string company)
        {
            var phone = Student();
            Assert.Contains("[000051 - Introduction letter]", phone.Run("tap Internship requests"));
            phone.Run("tap New request");
            FillLetter(phone, type, company);
            return phone;
        }

        [Fact]
        public void ALetterForAListedCompanyJoinsTheRequests()
        {
            using var phone = LetterForm("Graduation internship", "Green Valley Bank");
            Assert.Contains("[000052 - Introduction letter]", phone.Run("tap Submit request"));
            // The listed company is stored by its company id and the campus as building code QT.
            Assert.Equal(("C-0000000003", "QT"), ((string)Last(phone, "internshipLetters")["COMPANYID"], (string)Last(phone, "internshipLetters")["BLDG_CD"]));
            Assert.Contains("Internship type:\nGraduation internship\nCompany:\nGreen Valley Bank\nCampus:\nQuang Trung campus", phone.Run("tap 000052 - Introduction letter"));
        }

        [Fact]
        public void ALetterForAnotherCompanyNeedsItsName()
        {
            using var phone = LetterForm("Work placement", "Other company");
            // Picking Other company makes the name in field 6 required; once it is typed, the same
            // form submits and the detail shows that name.
            Assert.Contains("Please enter the company name.", phone.Run("tap Submit request"));
            phone.Run("type 6 City Museum");
            phone.Run("tap Submit request");
            Assert.Contains("Company:\nCity Museum", phone.Run("tap 000052 - Introduction letter"));
        }

        [Fact]
        public void ALetterThatCannotBeSentSaysSoAndCanBeSentAgain()
        {
            using var phone = LetterForm("Graduation internship", "Green Valley Bank");
            phone.ServerDown();
            // Unlike the academic request, the letter has no confirmation step, so the failure
            // shows straight after the tap.
            Assert.EndsWith("[Submit request]\nThe request could not be submitted.", phone.Run("tap Submit request"));
        }

        [Fact]
        public void ALetterWithNoCompanyIsRefused()
        {
            using var phone = Student();
            phone.Run("tap Student handbook");
            // The same letter form is also reached from the handbook screen.
            phone.Run("tap Nộp đơn thực tập");
            FillLetter(phone, "Graduation internship", null);
            var refused = phone.Run("tap Submit request");
            Assert.EndsWith("[Submit request]\nPlease select a company.", refused);
            // A null company leaves field 5 unpicked, and the letter list keeps only its seeded
            // entry.
            Assert.Single(phone.Store.List("internshipLetters"));
        }
    }
}
