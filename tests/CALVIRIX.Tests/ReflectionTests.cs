/*
 * Drives the reflections feature end to end through a scripted Phone. Each test signs in, sends
 * text commands with Run, asserts on the screen text that comes back, and then checks the server's
 * stored records through phone.Store. The tests cover listing, paging and filters, rating an
 * answer, sending a ticket with or without a picture, and how failures are shown. BrokenChair
 * fills the send form but does not submit it, so each test can first attach a picture or make the
 * service fail.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Xunit;

namespace CALVIRIX.Tests
{
    public class ReflectionTests
    {
        /// <summary>
        /// The third argument opens the Student reflections tile, so every test using this helper
        /// starts on the reflection list.
        /// </summary>
        private static Phone SignedIn(string user, string password) => Phone.SignedIn(user, password, "Student reflections");

        /// <summary>The send page, filled in for a broken chair.</summary>
        private static void BrokenChair(Phone phone)
        {
            phone.Run("tap Send a reflection");
            // The category is picked as code, dash, label; the stored ticket keeps only the code,
            // as the FAC check in AStudentSendsATicketWithAPicture shows.
            phone.Run("pick Category FAC-Facilities");
            phone.Run("type Title Broken chair");
            phone.Run("type Content A chair in B2-101 is broken.");
        }

        /// <summary>
        /// Reads the stored list directly, so it shows what the server kept rather than what the
        /// app displays. First throws when no ticket has the number, which fails the test.
        /// </summary>
        private static JsonNode Ticket(Phone phone, string number) =>
            phone.Store.List("reflections").First(t => (string)t["REQ_NUMBER"] == number);

        [Fact]
        public void AStudentListsTicketsTenToAPageAndFiltersThem()
        {
            // The first page holds ten tickets, so the older ones appear only after tapping page
            // 2.
            using var phone = SignedIn("SV1001", "student1");
            Assert.Contains("[Refund request - 23/11/2026]", phone.Screen);
            Assert.DoesNotContain("Exam schedule conflict", phone.Screen);
            // The last two tickets on page 2 come right before the pager line.
            Assert.Contains("[Exam schedule conflict - 21/09/2026]\n[Broken projector in B2-204 - 14/09/2026]\nPage", phone.Run("tap 2"));

            var mine = phone.Run("tap My reflections");
            // Every list row ends with its date in brackets, so counting lines that end in /2026]
            // counts tickets. Six belong to this student, and another student's refund request
            // drops out.
            Assert.Equal(6, mine.Split('\n').Count(l => l.EndsWith("/2026]")));
            Assert.DoesNotContain("Refund request", mine);

            // The category filter narrows My reflections further, to four tickets.
            var academics = phone.Run("pick Category ACA-Academics");
            Assert.Equal(4, academics.Split('\n').Count(l => l.EndsWith("/2026]")));
            Assert.Contains("[Course registration error - 09/10/2026]", academics);

            // Typing only fills the box, and the search runs on enter. The upper-case PROJECTOR
            // still finds the title written in lower case.
            phone.Run("type Search PROJECTOR");
            var found = phone.Run("enter Search");
            Assert.Equal(1, found.Split('\n').Count(l => l.EndsWith("/2026]")));
            var item = phone.Run("tap Broken projector");
            // The detail shows the category label rather than its code, and the student's ID
            // together with their name.
            Assert.Contains("Category: Facilities\nStudent: SV1001 - Nguyen Van An\n", item);
            Assert.Contains("Status: Đã trả lời\nAnswer: The projector was replaced on 18/09.", item);
            // An existing rating shows as its switch turned on.
            Assert.Contains("switch Very satisfied: on", item);
        }

        [Fact]
        public void AStudentRatesTheAnswerToTheirTicket()
        {
            using var phone = SignedIn("SV1001", "student1");
            // The ticket PA000002 is on page 2.
            phone.Run("tap 2");
            var item = phone.Run("tap Exam schedule conflict");
            Assert.Contains("switch Satisfied: off", item);

            // Checking a switch sends the rating at once and confirms it with an alert, which must
            // be accepted before the next command.
            Assert.EndsWith("alert: Notification: Thank you for your rating. [OK]", phone.Run("check Satisfied"));
            phone.Run("accept");
            // The rating is stored as a number in CALVIRIX_HAILONG: 1 for Satisfied here, and 2
            // for Very satisfied below.
            Assert.Equal(1, (short)Ticket(phone, "PA000002")["CALVIRIX_HAILONG"]);

            // Choosing the other level replaces the stored value and turns the first switch off,
            // so only one switch is on at a time.
            phone.Run("tap Very satisfied");
            var rated = phone.Run("accept");
            Assert.Equal(2, (short)Ticket(phone, "PA000002")["CALVIRIX_HAILONG"]);
            Assert.Contains("switch Satisfied: off", rated);
            Assert.Contains("switch Very satisfied: on", rated);

            // Another student's answered ticket offers no rating.
            phone.Run("tap 1");
            Assert.DoesNotContain("switch", phone.Run("tap Library Wi-Fi is slow"));
        }

        [Fact]
        public void ARatingThatFailsToSendSaysSo()
        {
            using var phone = SignedIn("SV1001", "student1");
            phone.Run("tap 2");
            phone.Run("tap Exam schedule conflict");
            // The service answers 404.
            phone.ServerMoved(true);
            // The failure alert differs from the success one.
            Assert.EndsWith("alert: Notification: Your rating could not be sent. [OK]", phone.Run("check Satisfied"));
            phone.Run("accept");
            // Assert.Null holds because the JsonObject indexer yields null when the property is
            // missing or null, so nothing was stored.
            Assert.Null(Ticket(phone, "PA000002")["CALVIRIX_HAILONG"]);
        }

        [Fact]
        public void StaffFilterByStudentAndByDates()
        {
            using var phone = SignedIn("GV2001", "staff1");
            // Staff get a reply list instead, with no button to send a reflection.
            Assert.Contains("[Reply to reflections]", phone.Screen);
            Assert.DoesNotContain("[Send a reflection]", phone.Screen);

            // By student shows the Student ID and Full name boxes, and each one is applied on
            // enter.
            phone.Run("check By student");
            phone.Run("type Student ID 20231002");
            Assert.Equal(6, phone.Run("enter Student ID").Split('\n').Count(l => l.EndsWith("/2026]")));
            // Entering while Full name is still empty gives No data., so an empty name does not
            // match every ticket.
            Assert.Contains("No data.", phone.Run("enter Full name"));
            // A partial name in lower case still finds the ticket whose student name matches.
            phone.Run("type Full name nguyen van");
            var byName = phone.Run("enter Full name");
            Assert.Contains("[Broken projector in B2-204 - 14/09/2026]", byName);
            Assert.DoesNotContain("Refund request", byName);

            // With By date checked, each date change refilters the list at once, without enter.
            phone.Run("check By date");
            phone.Run("date From 2026-10-01");
            var range = phone.Run("date To 2026-10-31");
            Assert.Equal(5, range.Split('\n').Count(l => l.EndsWith("/2026]")));
            Assert.DoesNotContain("Grade not updated", range);
            // From now falls after the To set above, yet exactly one ticket is listed: the one
            // dated on the From day. Assert.Single also returns that line for the equality check.
            var day = phone.Run("date From 2026-11-09");
            Assert.Equal("[Internship credit - 09/11/2026]", Assert.Single(day.Split('\n'), l => l.EndsWith("/2026]")));
        }

        [Fact]
        public void AStudentSendsATicketWithAPicture()
        {
            using var phone = SignedIn("SV1001", "student1");
            // A unique temporary name keeps runs from colliding, and the finally block deletes the
            // file even when an assertion fails.
            var picture = Path.Combine(Path.GetTempPath(), $"chair-{Guid.NewGuid():N}.png");
            // The content is a few fixed bytes; the end of the test only needs the server to
            // return the same bytes.
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            try
            {
                BrokenChair(phone);
                // photo queues the file for the next image pick. Tapping Select image takes it,
                // and the preview then shows a stream image source.
                phone.Run($"photo {picture}");
                Assert.Contains("image: StreamImageSource", phone.Run("tap Select image"));

                var list = phone.Run("tap Submit");
                // The new ticket heads the list with today's date, ahead of the ticket that was
                // newest before.
                Assert.Contains($"[Broken chair - {DateTime.Today:dd/MM/yyyy}]\n[Refund request", list);
                // Twelve tickets exist beforehand, so the new one is numbered PA000013.
                var ticket = Ticket(phone, "PA000013");
                Assert.Equal("SV1001", (string)ticket["OPRID"]);
                Assert.Equal("FAC", (string)ticket["PHANANH_TYPE"]);
                // The stored attachment name keeps the .png extension and is used to fetch the
                // file back.
                var name = (string)ticket["CALVIRIX_PHANANH_IMG"][0]["ATTACHSYSFILENAME"];
                Assert.EndsWith(".png", name);
                using var client = new HttpClient();
                // CALVIRIX_SERVER is read as a base address ending in a slash, because the api
                // path is appended straight after it. .Result blocks until the download ends.
                var served = client.GetByteArrayAsync($"{Environment.GetEnvironmentVariable("CALVIRIX_SERVER")}api/ReflectionFiles/{name}").Result;
                Assert.Equal(File.ReadAllBytes(picture), served);
            }
            finally
            {
                File.Delete(picture);
            }
        }

        [Fact]
        public void APicturePickedThenCancelledIsNotSent()
        {
            using var phone = SignedIn("SV1001", "student1");
            var picture = Path.Combine(Path.GetTempPath(), $"chair-{Guid.NewGuid():N}.png");
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            try
            {
                BrokenChair(phone);
                phone.Run($"photo {picture}");
                phone.Run("tap Select image");
                // A second tap on Select image, with no new photo queued, leaves the preview
                // empty.
                Assert.Contains("image: \n", phone.Run("tap Select image"));

                Assert.Contains($"[Broken chair - {DateTime.Today:dd/MM/yyyy}]", phone.Run("tap Submit"));
                // The cast shows the image field is still an array, only empty, so the cancelled
                // picture was not sent.
                Assert.Empty((JsonArray)Ticket(phone, "PA000013")["CALVIRIX_PHANANH_IMG"]);
            }
            finally
            {
                File.Delete(picture);
            }
        }

        [Fact]
        public void ATicketThatFailsToSendSaysSoAndCanBeSentAgain()
        {
            using var phone = SignedIn("SV1001", "student1");
            // Two files: an empty one the server refuses, and a small picture it accepts.
            var empty = Path.Combine(Path.GetTempPath(), $"empty-{Guid.NewGuid():N}.png");
            var picture = Path.Combine(Path.GetTempPath(), $"chair-{Guid.NewGuid():N}.png");
            File.WriteAllBytes(empty, new byte[0]);
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            try
            {
                BrokenChair(phone);
                // The service answers 404.
                phone.ServerMoved(true);
                // On failure the form stays open with its buttons and gains an error line, so the
                // typed fields can be sent again.
                Assert.EndsWith("[Select image]\n[Submit]\nYour reflection could not be sent.", phone.Run("tap Submit"));
                phone.ServerMoved(false);

                // The server refuses the empty picture.
                phone.Run($"photo {empty}");
                phone.Run("tap Select image");
                Assert.EndsWith("[Select image]\n[Submit]\nYour reflection could not be sent.", phone.Run("tap Submit"));
                // The count is still twelve, so the refused send stored nothing, not even a ticket
                // without its picture.
                Assert.Equal(12, phone.Store.List("reflections").Count);

                // Queuing the good picture and selecting it replaces the empty one before the
                // third try.
                phone.Run($"photo {picture}");
                phone.Run("tap Select image");
                Assert.Contains($"[Broken chair - {DateTime.Today:dd/MM/yyyy}]", phone.Run("tap Submit"));
                Assert.NotEmpty((JsonArray)Ticket(phone, "PA000013")["CALVIRIX_PHANANH_IMG"]);
            }
            finally
            {
                File.Delete(empty);
                File.Delete(picture);
            }
        }

        [Fact]
        public void AListThatFailsToLoadAsksToTryAgain()
        {
            using var phone = SignedIn("SV1001", "student1");
            // The service answers 404.
            phone.ServerMoved(true);
            var failed = phone.Run("tap My reflections");
            // A failed load clears the loading text and shows no rows, only the request to try
            // again.
            Assert.Contains("Please try again.", failed);
            Assert.DoesNotContain("Loading...", failed);
            Assert.DoesNotContain("/2026]", failed);
            phone.ServerMoved(false);
            // Once the service answers again, switching to Not answered loads normally, so the
            // failure state does not stick.
            Assert.Contains("[Refund request - 23/11/2026]", phone.Run("tap Not answered"));

            // ServerDown is a different failure from the 404 above, and the list reacts to it the
            // same way.
            phone.ServerDown();
            failed = phone.Run("tap My reflections");
            Assert.Contains("Please try again.", failed);
            Assert.DoesNotContain("Loading...", failed);
            Assert.DoesNotContain("/2026]", failed);
        }

        [Fact]
        public void ATicketWithNoTitleIsRefused()
        {
            using var phone = SignedIn("SV1001", "student1");
            phone.Run("tap Send a reflection");
            phone.Run("pick Category ACA-Academics");
            phone.Run("type Content The lab is always locked.");
            // Content is filled and Title is not, so only the title message appears. The page
            // stays on the form, and the count of twelve shows nothing was stored.
            var refused = phone.Run("tap Submit");
            Assert.Contains("Please enter a title.", refused);
            Assert.DoesNotContain("Please enter the content.", refused);
            Assert.Contains("== Send a reflection ==", refused);
            Assert.Equal(12, phone.Store.List("reflections").Count);
        }
    }
}
