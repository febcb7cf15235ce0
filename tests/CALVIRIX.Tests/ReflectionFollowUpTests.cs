/*
 * Tests the follow-up on reflection tickets: students comment on a ticket, staff answer one with
 * an optional picture, and either side views the attached pictures. Ticket finds a ticket in the
 * server Store's "reflections" list by its number; tests read stored fields after actions and edit
 * tickets before sign-in to set up pictures. Failures come from ServerMoved(true), which makes
 * each request answer 404, or from ServerDown; ServerMoved(false) restores the path so the same
 * form can be sent again. Picture files are written to the temp folder and deleted in finally
 * blocks, and the server's stored pictures live under Reflection.Uploads.Value.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using CALVIRIX.Server;
using Xunit;

namespace CALVIRIX.Tests
{
    public class ReflectionFollowUpTests
    {
        /// <summary>
        /// First throws if no ticket has that number.
        /// </summary>
        private static JsonObject Ticket(Phone phone, string number) =>
            phone.Store.List("reflections").OfType<JsonObject>().First(t => (string)t["REQ_NUMBER"] == number);

        [Fact]
        public void AStudentCommentsOnATicketAndAnEmptyCommentIsRefused()
        {
            // The taps open the reflections list, its second page and the ticket, leaving the
            // ticket's screen showing.
            using var phone = Phone.SignedIn("SV1001", "student1", "Student reflections", "2", "Exam schedule conflict");
            var thread = phone.Run("tap Discussion");
            Assert.Contains("Exam schedule conflict - 21/09/2026\n" +
                "22/09/2026 08:30 Nguyen Van An (SV1001): Which room is the afternoon exam in?\n" +
                "22/09/2026 10:05 Tran Thi Binh (GV2001): Room A2-301, at 13:30.\n", thread);

            // An empty comment is refused, and the ticket still has its two stored comments.
            Assert.Contains("Please enter your comment.", phone.Run("tap Submit"));
            Assert.Equal(2, ((JsonArray)Ticket(phone, "PA000002")["COMMENTS"]).Count);

            phone.Run("type Discussion Is the room accessible?");
            var sent = phone.Run("tap Submit");
            // The new line starts with today's date; the time is not compared because it depends
            // on the clock.
            Assert.Contains($"{DateTime.Now:dd/MM/yyyy} ", sent);
            Assert.Contains(" Nguyen Van An (SV1001): Is the room accessible?\n", sent);
            Assert.Contains("Your comment has been sent.", sent);
            Assert.DoesNotContain("Please enter your comment.", sent);
            // The comment is added as the third entry, after the two that were there.
            Assert.Equal("Is the room accessible?", (string)Ticket(phone, "PA000002")["COMMENTS"][2]["DESCRLONG"]);
        }

        [Fact]
        public void ACommentThatFailsToSendSaysSoAndCanBeSentAgain()
        {
            using var phone = Phone.SignedIn("SV1001", "student1", "Student reflections", "2", "Exam schedule conflict", "Discussion");
            phone.Run("type Discussion Is the room accessible?");
            // The service answers 404.
            phone.ServerMoved(true);
            var failed = phone.Run("tap Submit");
            // The typed text stays in the field, so the next Submit can send it again.
            Assert.Contains("[Submit]\nYour comment could not be sent.", failed);

            phone.ServerMoved(false);
            Assert.Contains("Your comment has been sent.", phone.Run("tap Submit"));
            // Only one comment is added across the failed send and the one that worked.
            Assert.Equal(3, ((JsonArray)Ticket(phone, "PA000002")["COMMENTS"]).Count);
        }

        [Fact]
        public void AnAnswerThatFailsToSendSaysSoAndAPictureCancelledIsNotSent()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1", "Student reflections", "Reply to reflections", "Air conditioning");
            var picture = Path.Combine(Path.GetTempPath(), $"fixed-{Guid.NewGuid():N}.png");
            // One picture has eight bytes of content and the other is empty.
            var empty = Path.Combine(Path.GetTempPath(), $"empty-{Guid.NewGuid():N}.png");
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47, 4, 5, 6, 7 });
            File.WriteAllBytes(empty, new byte[0]);
            try
            {
                phone.Run("type Answer The air conditioning was repaired.");
                // The server refuses the empty picture.
                phone.Run($"photo {empty}");
                // After a "photo" command, tapping Select image takes that file as the picture.
                phone.Run("tap Select image");
                phone.Run("tap Answer");
                // Accepting the failure alert returns to the form with a retry button in place of
                // the answer button.
                Assert.Contains("[Select image]\n[Sending failed. Tap to retry.]\n", phone.Run("accept"));

                phone.Run($"photo {picture}");
                phone.Run("tap Select image");
                // Tapping Select image again shows an empty image, so no picture goes with the
                // retries below; the empty ANSWER_IMG at the end shows this.
                Assert.Contains("image: \n[Select image]", phone.Run("tap Select image"));
                // The service answers 404.
                phone.ServerMoved(true);
                phone.Run("tap Sending failed. Tap to retry.");
                Assert.Contains("[Select image]\n[Sending failed. Tap to retry.]\n", phone.Run("accept"));
                // The failed retry stores no answer.
                Assert.Null(Ticket(phone, "PA000006")["ANSWER"]);

                phone.ServerMoved(false);
                phone.Run("tap Sending failed. Tap to retry.");
                // A successful retry removes the ticket from the list of tickets waiting for an
                // answer.
                Assert.DoesNotContain("Air conditioning", phone.Run("accept"));
                Assert.Equal("The air conditioning was repaired.", (string)Ticket(phone, "PA000006")["ANSWER"]);
                Assert.Empty((JsonArray)Ticket(phone, "PA000006")["ANSWER_IMG"]);
            }
            finally
            {
                File.Delete(picture);
                File.Delete(empty);
            }
        }

        [Fact]
        public void TicketsToAnswerThatFailToLoadAskToTryAgain()
        {
            using var phone = Phone.SignedIn("GV2001", "staff1", "Student reflections");
            phone.ServerDown();
            var failed = phone.Run("tap Reply to reflections");
            Assert.Contains("Please try again.", failed);
            Assert.DoesNotContain("Loading...", failed);
        }

        [Fact]
        public void StaffAnswerATicketWithAPictureAndTheStudentSeesItAnswered()
        {
            using var phone = new Phone();
            var picture = Path.Combine(Path.GetTempPath(), $"fixed-{Guid.NewGuid():N}.png");
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47, 4, 5, 6, 7 });
            try
            {
                phone.SignIn("GV2001", "staff1");
                phone.Run("tap Student reflections");
                var waiting = phone.Run("tap Reply to reflections");
                Assert.Contains("[Air conditioning in A1-101 - 16/10/2026]\n[Canteen opening hours - 27/10/2026]\n" +
                    "[Internship credit - 09/11/2026]", waiting);
                Assert.DoesNotContain("Tuition receipt missing", waiting);

                phone.Run("tap Air conditioning");
                // An empty answer is refused with an alert and nothing is stored.
                Assert.EndsWith("alert: Notification: Please enter your answer. [OK]", phone.Run("tap Answer"));
                phone.Run("accept");
                Assert.Null(Ticket(phone, "PA000006")["ANSWER"]);

                phone.Run("type Answer The air conditioning was repaired.");
                phone.Run($"photo {picture}");
                // The preview shows the eight bytes of the picked file.
                Assert.Contains("image: StreamImageSource 8 bytes", phone.Run("tap Select image"));
                phone.Run("tap Answer");
                var left = phone.Run("accept");
                Assert.DoesNotContain("Air conditioning", left);
                Assert.Contains("[Canteen opening hours - 27/10/2026]", left);
                var ticket = Ticket(phone, "PA000006");
                Assert.Equal("The air conditioning was repaired.", (string)ticket["ANSWER"]);
                // The file saved under the upload folder, named by ATTACHSYSFILENAME, must hold
                // exactly the bytes that were picked.
                var stored = Path.Combine(Reflection.Uploads.Value, (string)ticket["ANSWER_IMG"][0]["ATTACHSYSFILENAME"]);
                Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(stored));
                phone.Run("back");
                phone.Run("menu");
                phone.Run("tap Sign out");
                // Signing out and back in as the student uses the same server Store, so the staff
                // answer is visible.
                phone.Run("accept");

                phone.SignIn("SV1001", "student1");
                phone.Run("tap Student reflections");
                var answered = phone.Run("tap Air conditioning");
                Assert.Contains("Status: Đã trả lời\nAnswer: The air conditioning was repaired.", answered);
                // The answered ticket offers a satisfaction choice, not yet switched on.
                Assert.Contains("switch Very satisfied: off", answered);
            }
            finally
            {
                File.Delete(picture);
            }
        }

        [Fact]
        public void ATicketsPicturesShowTheStudentsBeforeTheReplies()
        {
            using var phone = new Phone();
            // Writes a zero-filled file of the given size into the upload folder and returns its
            // name. The sizes 12 and 30 tell the two picture sections apart in the output.
            string Stored(string name, int size)
            {
                File.WriteAllBytes(Path.Combine(Reflection.Uploads.Value, name), new byte[size]);
                return name;
            }
            // Builds a one-picture array whose stored name and user name are the same.
            JsonArray Pictures(string name) => new JsonArray(new JsonObject { ["ATTACHSYSFILENAME"] = name, ["ATTACHUSERFILE"] = name });
            var ticket = Ticket(phone, "PA000001");
            ticket["ANSWER_IMG"] = Pictures(Stored($"{Guid.NewGuid():N}.png", 30));
            ticket["CALVIRIX_PHANANH_IMG"] = Pictures(Stored($"{Guid.NewGuid():N}.jpg", 12));
            phone.SignIn("SV1001", "student1");
            phone.Run("tap Student reflections");
            phone.Run("tap 2");
            phone.Run("tap Broken projector");
            // The student's 12-byte picture comes before the 30-byte reply picture, even though
            // the reply picture was set first.
            Assert.Contains("Broken projector in B2-204 - 14/09/2026\n" +
                "Student's pictures\nimage: StreamImageSource 12 bytes\n" +
                "CALVIRIX reply pictures\nimage: StreamImageSource 30 bytes", phone.Run("tap Attached pictures"));

            phone.Run("back");
            phone.Run("tap Exam schedule conflict");
            // A ticket with no pictures shows a placeholder instead of the two sections.
            Assert.Contains("No picture", phone.Run("tap Attached pictures"));
        }

        [Fact]
        public void PicturesThatFailToLoadAskToTryAgain()
        {
            using var phone = new Phone();
            // The name points to no file in the upload folder.
            var lost = new JsonObject { ["ATTACHSYSFILENAME"] = $"{Guid.NewGuid():N}.png", ["ATTACHUSERFILE"] = "lost.png" };
            Ticket(phone, "PA000001")["CALVIRIX_PHANANH_IMG"] = new JsonArray(lost);
            phone.SignIn("SV1001", "student1");
            phone.Run("tap Student reflections");
            phone.Run("tap 2");
            phone.Run("tap Broken projector");
            // The picture's file is not on the server.
            Assert.EndsWith("Broken projector in B2-204 - 14/09/2026\nStudent's pictures\nPlease try again.", phone.Run("tap Attached pictures"));

            phone.Run("back");
            phone.ServerDown();
            // With the server stopped, the page has no ticket title and ends with the retry
            // message.
            Assert.EndsWith("== CALVIRIX ==\nAttached pictures\nPlease try again.", phone.Run("tap Attached pictures"));
        }
    }
}
