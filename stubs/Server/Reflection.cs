// Stand-in for the college's web services: the students' reflection tickets: their categories and
// length limits, the list with its filters, new tickets with their pictures (uploaded as files that
// it serves back), and the authors' ratings of the answers.
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.StaticFiles;

namespace CALVIRIX.Server
{
    public static class Reflection
    {
        public const string Answered = "Đã trả lời";
        public const string NotAnswered = "Chưa trả lời";
        public const string InProgress = "Đang xử lý";
        public const string Overdue = "Trễ hạn";

        /// <summary>The folder of the uploaded pictures, one for the server's run.</summary>
        public static readonly Lazy<string> Uploads = new Lazy<string>(() =>
        {
            var folder = Directory.CreateTempSubdirectory("calvirix-uploads-").FullName;
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(folder, true);
            return folder;
        });

        public static void Map(RouteGroupBuilder api, Store store)
        {
            // The categories as "CODE-description".
            api.MapGet("WS_STUDENT_REFLECTION_CATEGORY/{key}", (string key) => store.Session(key) == null
                ? Results.Unauthorized()
                : ServerApp.JsonOf(store.List("reflectionCategories").Select(c => $"{c["code"]}-{c["name"]}")));

            // The longest title and content, as "title$$$CALVIRIX$$$content".
            api.MapGet("WS_STUDENT_REFLECTION_SETTING/{key}", (string key) => store.Session(key) == null
                ? Results.Unauthorized()
                : ServerApp.JsonOf($"{store.Setting("reflectionTitleMax")}$$$CALVIRIX$$${store.Setting("reflectionContentMax")}"));

            // USER$$$$$$CODE$$$$$$OPTION[$$$$$$VALUE[$$$$$$VALUE]]: the tickets the option picks, newest first.
            api.MapGet("WS_STUDENT_REFLECTION/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var parts = key.Split("$$$$$$");
                string Value(int index) => parts.Length > index ? parts[index].Trim() : "";
                lock (store)
                    return ServerApp.JsonOf(Filter(store, user, Value(2), Value(3), Value(4))
                        .OrderByDescending(t => (string)t["DATE"]).ThenByDescending(t => (string)t["REQ_NUMBER"])
                        .Select(t => Info(store, t)).ToList());
            });

            // The count of tickets not answered in the categories that the user answers.
            api.MapGet("WS_STUDENT_REFLECTION_ANSWER_QUANTITY/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                lock (store)
                    return ServerApp.JsonOf(Pending(store, user).Count().ToString(CultureInfo.InvariantCulture));
            });

            // Stores the picture under a new name and gives that name, or "fail".
            api.MapPost("WS_STUDENT_REFLECTION_UPLOAD", async (HttpRequest request) =>
            {
                var file = request.HasFormContentType ? (await request.ReadFormAsync()).Files.GetFile("file") : null;
                if (file == null || file.Length == 0)
                    return ServerApp.JsonOf("fail");
                var name = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName.Trim('"'));
                await using (var stream = File.Create(Path.Combine(Uploads.Value, name)))
                    await file.CopyToAsync(stream);
                return ServerApp.JsonOf(name);
            });

            // An uploaded picture.
            api.MapGet("ReflectionFiles/{name}", (string name) =>
            {
                var path = Path.Combine(Uploads.Value, Path.GetFileName(name));
                if (!File.Exists(path))
                    return Results.NotFound();
                if (!new FileExtensionContentTypeProvider().TryGetContentType(path, out var type))
                    type = "application/octet-stream";
                return Results.File(path, type);
            });

            // A new ticket (PhanAnh) of a known user, in a known category, with a title and content
            // within the limits.
            api.MapPost("WS_STUDENT_REFLECTION_SUBMIT", (JsonObject ticket) =>
            {
                var user = store.User((string)ticket["OPRID"]);
                var title = ((string)ticket["CALVIRIX_TITLE"])?.Trim() ?? "";
                var content = ((string)ticket["DESCRLONG"])?.Trim() ?? "";
                if (user == null || Category(store, (string)ticket["PHANANH_TYPE"]) == null ||
                    title.Length == 0 || title.Length > int.Parse(store.Setting("reflectionTitleMax")) ||
                    content.Length == 0 || content.Length > int.Parse(store.Setting("reflectionContentMax")))
                    return ServerApp.JsonOf("fail");
                lock (store)
                {
                    var tickets = store.List("reflections");
                    var number = tickets.Select(t => int.Parse(((string)t["REQ_NUMBER"]).Substring(2))).DefaultIfEmpty().Max() + 1;
                    tickets.Add(new JsonObject
                    {
                        ["REQ_NUMBER"] = $"PA{number:D6}",
                        ["OPRID"] = (string)user["userName"],
                        ["PHANANH_TYPE"] = (string)ticket["PHANANH_TYPE"],
                        ["CALVIRIX_TITLE"] = title,
                        ["DESCRLONG"] = content,
                        ["DATE"] = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        ["CALVIRIX_PHANANH_IMG"] = ticket["CALVIRIX_PHANANH_IMG"]?.DeepClone() ?? new JsonArray()
                    });
                }
                return ServerApp.JsonOf("Success");
            });

            // The author's rating (PhanAnhHaiLong) of an answered ticket.
            api.MapPost("WS_STUDENT_REFLECTION_EVALUATION_SUBMIT", (JsonObject rating) =>
            {
                lock (store)
                {
                    var ticket = Ticket(store, (string)rating["REQ_NBR"]);
                    if (ticket == null || !ServerApp.Same(ticket["OPRID"], rating["OPRID"]) || !IsAnswered(ticket))
                        return ServerApp.JsonOf("fail");
                    ticket["CALVIRIX_HAILONG"] = (short)rating["CALVIRIX_HAILONG"];
                }
                return ServerApp.JsonOf("Success");
            });
        }

        public static JsonObject Ticket(Store store, string number) =>
            store.List("reflections").OfType<JsonObject>().FirstOrDefault(t => (string)t["REQ_NUMBER"] == number);

        public static JsonObject Category(Store store, string code) =>
            store.List("reflectionCategories").OfType<JsonObject>().FirstOrDefault(c => (string)c["code"] == code);

        public static bool IsAnswered(JsonObject ticket) => !string.IsNullOrEmpty((string)ticket["ANSWER"]);

        /// <summary>The tickets not answered in the categories that list the user among their handlers.</summary>
        public static IEnumerable<JsonObject> Pending(Store store, JsonObject user) =>
            store.List("reflections").OfType<JsonObject>().Where(t => !IsAnswered(t) &&
                (Category(store, (string)t["PHANANH_TYPE"])?["handlers"] as JsonArray ?? new JsonArray())
                    .Any(h => ServerApp.Same(h, user["userName"])));

        /// <summary>The ticket as the app's InfoReflection.</summary>
        public static JsonObject Info(Store store, JsonObject ticket)
        {
            var date = Date((string)ticket["DATE"]).Value;
            var overdue = date.AddDays(int.Parse(store.Setting("reflectionAnswerDays"))) < DateTime.Today;
            return new JsonObject
            {
                ["REQ_NUMBER"] = (string)ticket["REQ_NUMBER"],
                ["OPRID"] = (string)ticket["OPRID"],
                ["NAME"] = Student(store, (string)ticket["OPRID"], "NAME"),
                ["REFLECTION_TITLE"] = (string)ticket["CALVIRIX_TITLE"],
                ["REFLECTION_DATE"] = date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture),
                ["REFLECTION_CATEGORY"] = (string)Category(store, (string)ticket["PHANANH_TYPE"])?["name"],
                ["REFLECTION_CONTENT"] = (string)ticket["DESCRLONG"],
                ["REFLECTION_STATUS"] = IsAnswered(ticket) ? Answered : NotAnswered,
                ["REFLECTION_STATUS_EXPIRE"] = IsAnswered(ticket) ? null : overdue ? Overdue : InProgress,
                ["REFLECTION_ANSWER"] = (string)ticket["ANSWER"],
                ["CALVIRIX_HAILONG"] = ticket["CALVIRIX_HAILONG"]?.DeepClone()
            };
        }

        /// <summary>
        /// The tickets of an option: 0 the user's, 1 all, 2 answered, 3 not answered, 4 of a category,
        /// 5 with the text in the title or content, 6 of a day, 7 from a day to a day, 8 of a student by
        /// user name or ID, 9 of a student by name, 10 overdue.
        /// </summary>
        private static IEnumerable<JsonObject> Filter(Store store, JsonObject user, string option, string value, string to)
        {
            var tickets = store.List("reflections").OfType<JsonObject>();
            string Author(JsonObject ticket, string field) => Student(store, (string)ticket["OPRID"], field);
            bool Has(JsonNode text) => ((string)text ?? "").Contains(value, StringComparison.OrdinalIgnoreCase);
            switch (option)
            {
                case "0": return tickets.Where(t => ServerApp.Same(t["OPRID"], user["userName"]));
                case "1": return tickets;
                case "2": return tickets.Where(IsAnswered);
                case "3": return tickets.Where(t => !IsAnswered(t));
                case "4": return tickets.Where(t => (string)t["PHANANH_TYPE"] == value);
                case "5": return tickets.Where(t => Has(t["CALVIRIX_TITLE"]) || Has(t["DESCRLONG"]));
                case "6": return tickets.Where(t => Date((string)t["DATE"]) == Date(value));
                case "7": return tickets.Where(t => Date((string)t["DATE"]) >= Date(value) && Date((string)t["DATE"]) <= Date(to));
                case "8": return tickets.Where(t => ServerApp.Same(t["OPRID"], value) || Author(t, "EMPLID") == value);
                case "9": return tickets.Where(t => value.Length > 0 && Has(Author(t, "NAME")));
                case "10": return tickets.Where(t => (string)Info(store, t)["REFLECTION_STATUS_EXPIRE"] == Overdue);
                default: return Enumerable.Empty<JsonObject>();
            }
        }

        /// <summary>The ID (EMPLID) or NAME of a student of data.json's students.</summary>
        private static string Student(Store store, string userName, string field) =>
            Faculty.Student(store, userName) is JsonObject student ? Faculty.Of(store, student, field) : null;

        /// <summary>A day written yyyy-M-d (zero padding or not), else null.</summary>
        private static DateTime? Date(string text) =>
            DateTime.TryParseExact(text, "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;
    }
}
