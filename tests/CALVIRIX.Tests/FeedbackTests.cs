/*
 * Drives the signed-in student SV1001 through the course feedback form and the academic advisor
 * survey with text commands, and checks both the screen text and the rows the server keeps. Each
 * test builds a fresh Phone whose Store is the server's own, so tests can read "feedbackAnswers"
 * and "advisorAnswers" right after Submit, or empty "feedbackClasses" before the list is opened.
 * Failure cases call ServerDown only after the form is filled, so Submit is the first request that
 * finds the server stopped.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CALVIRIX.Tests
{
    public class FeedbackTests
    {
        /// <summary>
        /// Keeps only SV1001's rows from the stored answers; OfType drops any entry that is not a
        /// JSON object, so an empty array means nothing was stored for this student.
        /// </summary>
        private static JsonObject[] AnswersOfSV1001(Phone phone) =>
            phone.Store.List("feedbackAnswers").OfType<JsonObject>().Where(a => (string)a["student"] == "SV1001").ToArray();

        private static Phone Student() => Phone.SignedIn("SV1001", "student1");

        /// <summary>Opens English 3's form and answers its first and third question.</summary>
        private static void AnswerAllButTheSecond(Phone phone)
        {
            // "tap" opens a question and "check" picks its level. A later check replaces an
            // earlier one: question 1 is checked 4 and then 2, and the first test expects Q01=2 to
            // be stored.
            phone.Run("tap Course feedback");
            phone.Run("tap English 3");
            phone.Run("tap 1. The lecturer explains");
            phone.Run("check 4");
            phone.Run("check 2");
            phone.Run("tap 3. The subject's content");
            // Question 3's level is chosen by tapping it instead of checking it, and is stored as
            // Q03=5.
            phone.Run("tap 5");
        }

        [Fact]
        public void TheCourseAnswersAreKeptForTheLecturerAndTheClassLeavesTheList()
        {
            using var phone = Student();
            AnswerAllButTheSecond(phone);
            phone.Run("tap 2. The lecturer answers");
            phone.Run("check 3");
            phone.Run("tap 4. Your proposal");
            phone.Run("type Your answer More speaking practice");

            // A successful Submit returns to the course list: the class just answered leaves it
            // and the other class stays.
            var list = phone.Run("tap Submit");
            Assert.Contains("- Subject: · Programming 1 · Lecturer: · Tran Thi Binh", list);
            Assert.DoesNotContain("English 3", list);
            var answers = AnswersOfSV1001(phone);
            // Term, class and lecturer are joined with slashes so that one comparison checks all
            // three fields of every row.
            Assert.All(answers, a => Assert.Equal("2610/EN2603/NV3001", $"{a["term"]}/{a["class"]}/{a["lecturer"]}"));
            // The free-text question 4 keeps its typed text in the same "level" field that holds
            // the numeric answers.
            Assert.Equal(new[] { "Q01=2", "Q02=3", "Q03=5", "Q04=More speaking practice" },
                answers.Select(a => $"{a["question"]}={a["level"]}"));
        }

        [Fact]
        public void AnUnansweredCourseQuestionIsNamedAndNothingIsSent()
        {
            using var phone = Student();
            AnswerAllButTheSecond(phone);
            // Only question 2 is unanswered, so its code is the only one after the heading line.
            Assert.Contains("Please answer these questions:\nQ02", phone.Run("tap Submit"));
            // Validation stops the send, so the server stores no rows at all.
            Assert.Empty(AnswersOfSV1001(phone));
        }

        [Fact]
        public void WithNoClassOpenTheNotificationShows()
        {
            using var phone = Student();
            // Emptying the server's class list before the screen opens makes the app receive no
            // classes.
            phone.Store.List("feedbackClasses").Clear();
            Assert.Contains("There are no courses to give feedback on right now.", phone.Run("tap Course feedback"));
        }

        [Fact]
        public void TheAdvisorSurveyGreetsSendsTheAnswersAndThenThanks()
        {
            using var phone = Student();
            Assert.Contains("Academic advisor survey, Fall 2026\nDear Nguyen Van An, please tell us how your academic advisor Tran Thi Binh",
                phone.Run("tap Academic advisor survey"));
            Assert.Contains("Advisor:\nTran Thi Binh", phone.Run("tap Start survey"));
            phone.Run("tap 1. My advisor is easy to reach");
            phone.Run("tap 4");
            phone.Run("tap 2. My advisor helps me");
            phone.Run("check 5");

            // A03 is never answered, yet Submit succeeds and stores it with an empty level. Unlike
            // the course form, the advisor survey does not require every question.
            var done = phone.Run("tap Submit");
            Assert.Contains("Thank you for completing the survey.", done);
            // The thank-you screen no longer offers the start button.
            Assert.DoesNotContain("[Start survey]", done);
            Assert.Equal(new[] { "A01=4", "A02=5", "A03=" }, phone.Store.List("advisorAnswers").OfType<JsonObject>()
                .Where(a => (string)a["advisor"] == "GV2001").Select(a => $"{a["question"]}={a["level"]}"));
        }

        [Fact]
        public void AnswersThatCannotBeSentSayItAndSubmitComesBack()
        {
            using var phone = Student();
            phone.Run("tap Academic advisor survey");
            phone.Run("tap Start survey");
            phone.Run("tap 1. My advisor is easy to reach");
            phone.Run("tap 4");
            phone.Run("tap 2. My advisor helps me");
            phone.Run("check 5");
            // The server stops after the answers are chosen, so only the Submit request fails; the
            // form stays with its Submit button above the error message.
            phone.ServerDown();

            Assert.Contains("[Submit]\nYour answers could not be sent.", phone.Run("tap Submit"));
        }

        [Fact]
        public void TheSurveyStartsAgainAfterComingBack()
        {
            using var phone = Student();
            phone.Run("tap Academic advisor survey");
            phone.Run("tap Start survey");
            // After going back, Start survey opens the advisor header again instead of staying
            // where the form was left.
            phone.Run("back");
            Assert.Contains("Advisor:\nTran Thi Binh", phone.Run("tap Start survey"));
        }

        [Fact]
        public void TheQualityRatingLeadsToTheSurveyPage()
        {
            using var phone = Student();
            phone.Run("tap Quality rating");
            Assert.Contains("Survey questions", phone.Run("tap Start survey"));
        }
    }
}
