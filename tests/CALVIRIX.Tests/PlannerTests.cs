/*
 * Drives the student planner for SV1001 through moving courses between terms and adding courses
 * from the subject catalogue, and checks the first record in the server Store's "planners" list.
 * The planner starts with nine courses, and an empty STRM means a course is unassigned. Failure
 * paths stop the server, or null a stored sequence, and then check the alert. They also check that
 * accepting the alert returns to a form that keeps its choices, so the action can be tried again.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace CALVIRIX.Tests
{
    public class PlannerTests
    {
        /// <summary>SV1001 on the planner: 12 units in 2610, 9 in 2620, MATH 201 and IT 203 unassigned.</summary>
        private static Phone Planner() => Phone.SignedIn("SV1001", "student1", "Student planner");

        /// <summary>
        /// Single throws if the course id is missing or appears twice, so a wrong id fails the test
        /// at once.
        /// </summary>
        private static string Term(Phone phone, string courseId) =>
            (string)phone.Store.List("planners")[0]["courses"].AsArray().Single(c => (string)c["CRSE_ID"] == courseId)["STRM"];

        [Fact]
        public void AMovedCourseShowsInItsNewTerm()
        {
            using var phone = Planner();
            phone.Run("tap Unassigned");
            phone.Run("check IT 203 Computer networks (3)");
            phone.Run("pick Term 2620");

            var moved = phone.Run("tap Move");
            // Term 2620 had 9 units; moving the 3-unit IT 203 there gives 12, and Unassigned falls
            // from 6 to 3.
            Assert.Contains("[2620 - Spring 2027 (Units taken: 12)]\n[Unassigned (Units taken: 3)]", moved);
            Assert.Equal("2620", Term(phone, "200203"));
            Assert.Contains("IT 203 Computer networks (3)", phone.Run("tap 2620"));
        }

        [Fact]
        public void AMovePastTheUnitLimitIsRefused()
        {
            using var phone = Planner();
            phone.Run("tap Unassigned");
            phone.Run("check MATH 201 Statistics (3)");
            phone.Run("check IT 203 Computer networks (3)");
            phone.Run("pick Term 2620");

            // Moving both 3-unit courses would take 2620 from 9 to 15 units. That is refused,
            // while 12 was accepted above, so IT 203 stays unassigned.
            Assert.EndsWith("alert: Warning: This change is outside the unit limits for the term. [OK]", phone.Run("tap Move"));
            phone.Run("accept");
            Assert.Equal("", Term(phone, "200203"));
        }

        [Fact]
        public void AMoveWithNothingSelectedIsRefused()
        {
            using var phone = Planner();
            phone.Run("tap Unassigned");
            phone.Run("pick Term 2620");

            Assert.EndsWith("alert: Warning: Please select the courses and the term to move them to. [OK]", phone.Run("tap Move"));
            phone.Run("accept");
            // Nothing was checked, so the course keeps its empty term.
            Assert.Equal("", Term(phone, "100202"));
        }

        [Fact]
        public void AMoveThatCannotBeSentIsShownAndCanBeTriedAgain()
        {
            using var phone = Planner();
            phone.Run("tap Unassigned");
            phone.Run("check IT 203 Computer networks (3)");
            phone.Run("pick Term 2620");
            phone.ServerDown();

            Assert.EndsWith("alert: Warning: Update failed. [OK]", phone.Run("tap Move"));
            // After the alert the course is still switched on and the picker still holds 2620, so
            // Move can be tapped again; the picker lists every term plus Unassigned.
            Assert.Contains("[2] switch IT 203 Computer networks (3): on\n[3] picker Term: 2620  {2510 | 2520 | 2610 | 2620 | Unassigned}\n[Move]",
                phone.Run("accept"));
        }

        [Fact]
        public void TwoCoursesAddedFromTheCatalogueAreUnassigned()
        {
            using var phone = Planner();
            phone.Run("tap Browse subjects");
            phone.Run("tap Information technology");
            var last = phone.Run("tap Next");
            // On the catalogue's last page Next is disabled, while First and Previous stay active.
            Assert.Contains("IT 306\nHuman-computer interaction\n[1] switch Human-computer interaction: off\n[First]\n[Previous]\n[Next] (off)", last);
            Assert.Contains("IT 204", phone.Run("tap Previous"));
            phone.Run("check Cloud computing");
            phone.Run("check Artificial intelligence");

            var planner = phone.Run("tap Add");
            Assert.Contains("[Unassigned (Units taken: 12)]", planner);
            // The first nine courses were there before, so Skip(9) takes the two new ones. They
            // are numbered 10 and 11, after the last stored sequence, and Unassigned grows from 6
            // to 12 units.
            var added = phone.Store.List("planners")[0]["courses"].AsArray().Skip(9).ToList();
            Assert.Equal(new[] { "200304:10", "200305:11" }, added.Select(c => $"{c["CRSE_ID"]}:{c["SAA_PLNR_CRSE_SEQ"]}"));
            Assert.Contains("IT 305 Artificial intelligence (3)", phone.Run("tap Unassigned"));
        }

        [Fact]
        public void AnAddThatCannotBeSentIsShownAndCanBeTriedAgain()
        {
            using var phone = Planner();
            phone.Run("tap Browse subjects");
            phone.Run("tap Information technology");
            phone.Run("check Cloud computing");
            phone.ServerDown();

            Assert.EndsWith("alert: Warning: Update failed. [OK]", phone.Run("tap Add"));
            Assert.Contains("[7] switch Cloud computing: on", phone.Run("accept"));
            Assert.Contains("[Next]\n[Last]\n[Add]", phone.Screen);
        }

        [Fact]
        public void AnAddIsRefusedWhenTheLastSequenceCannotBeRead()
        {
            using var phone = Planner();
            // Index 8 is the ninth and last course. Without its sequence the next number cannot be
            // worked out, so the add fails and the count stays at nine.
            phone.Store.List("planners")[0]["courses"][8]["SAA_PLNR_CRSE_SEQ"] = null;
            phone.Run("tap Browse subjects");
            phone.Run("tap Information technology");
            phone.Run("check Cloud computing");

            Assert.EndsWith("alert: Warning: Update failed. [OK]", phone.Run("tap Add"));
            phone.Run("accept");
            Assert.Equal(9, phone.Store.List("planners")[0]["courses"].AsArray().Count);
        }

        [Fact]
        public void ThePlannerSaysWhenItCannotBeLoaded()
        {
            using var phone = Phone.SignedIn("SV1001", "student1");
            phone.ServerDown();
            var planner = phone.Run("tap Student planner");
            Assert.Contains("Failed", planner);
            // The loading text is replaced by the failure message rather than left on screen.
            Assert.DoesNotContain("Loading...", planner);
        }

        [Fact]
        public void TheCatalogueSaysWhenItCannotBeLoaded()
        {
            using var phone = Planner();
            phone.ServerDown();
            var catalogue = phone.Run("tap Browse subjects");
            Assert.Contains("Failed", catalogue);
            Assert.DoesNotContain("Loading...", catalogue);
        }

        [Fact]
        public void AddingWithNothingSelectedShowsItsAlert()
        {
            using var phone = Planner();
            phone.Run("tap Browse subjects");
            phone.Run("tap General education");

            // Nothing in General education is checked, so the add is refused before any request is
            // made.
            Assert.EndsWith("alert: Warning: Please select at least one course to add. [OK]", phone.Run("tap Add"));
            phone.Run("accept");
            Assert.Equal(9, phone.Store.List("planners")[0]["courses"].AsArray().Count);
        }
    }
}
