// Stand-in for the college's web services: schedules. A schedule row of data.json (a staff member's
// work, a lecturer's teaching, a student's class) comes back weekly on its day through its term;
// each answer lists those dates with the row's times, name and colour, in order.
using System.Globalization;
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class Schedule
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            api.MapGet("WS_WEEKLY_SCHEDULE/{key}", (string key) => Items(store, key, "work", null));

            api.MapGet("WS_TEACHING/{key}", (string key) => Items(store, key, "teaching", null));

            // USER$$$$$$CODE$$$$$$TERM: the student's classes of that term.
            api.MapGet("WS_SCHEDULINGBYTERM/{key}", (string key) =>
            {
                var parts = key.Split("$$$$$$");
                return parts.Length < 3 ? Results.NotFound() : Items(store, key, "class", parts[2]);
            });

            // The terms in which the student has classes, as "code--description".
            api.MapGet("WS_SCHEDULING_TERMLIST/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var codes = Rows(store, user, "class").Select(r => (string)r["term"]).ToHashSet();
                return ServerApp.JsonOf(store.List("terms").OfType<JsonObject>()
                    .Where(t => codes.Contains((string)t["code"]))
                    .Select(t => $"{t["code"]}--{t["description"]}"));
            });
        }

        private static IEnumerable<JsonObject> Rows(Store store, JsonObject user, string kind) =>
            store.List("schedules").OfType<JsonObject>().Where(r => (string)r["kind"] == kind &&
                string.Equals((string)r["userName"], (string)user["userName"], StringComparison.OrdinalIgnoreCase));

        /// <summary>The user's rows of that kind (of one term, when given), one item a date.</summary>
        private static IResult Items(Store store, string key, string kind, string term)
        {
            var user = store.Session(key);
            if (user == null)
                return Results.Unauthorized();
            var terms = store.List("terms").OfType<JsonObject>().ToDictionary(t => (string)t["code"]);
            var items = new List<(DateTime Date, JsonObject Row)>();
            foreach (var row in Rows(store, user, kind).Where(r => term == null || (string)r["term"] == term))
            {
                var range = terms[(string)row["term"]];
                var day = Enum.Parse<DayOfWeek>((string)row["day"]);
                var last = DateTime.Parse((string)range["to"], CultureInfo.InvariantCulture);
                for (var date = DateTime.Parse((string)range["from"], CultureInfo.InvariantCulture); date <= last; date = date.AddDays(1))
                    if (date.DayOfWeek == day)
                        items.Add((date, row));
            }
            return ServerApp.JsonOf(items.OrderBy(i => i.Date).ThenBy(i => (string)i.Row["startTime"]).Select(i => new
            {
                year = i.Date.Year,
                month = i.Date.Month,
                dayOfMonth = i.Date.Day,
                name = (string)i.Row["name"],
                startTime = (string)i.Row["startTime"],
                endTime = (string)i.Row["endTime"],
                color = (string)i.Row["color"]
            }));
        }
    }
}
