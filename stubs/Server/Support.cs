// Stand-in for the college's web services: the help desk's support tickets. A ticket's incidents
// go to the departments that handle them; a supporter of that department and campus takes the
// ticket and marks their part done; the ticket is done once every incident's department is.
using System.Globalization;
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class Support
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            api.MapGet("hs/Incidents", () => ServerApp.JsonOf(store.List("incidents")));

            // The class the lecturer teaches at this hour of this weekday, in a term that holds
            // today (the teaching rows of the schedules), else none.
            api.MapGet("hs/ClassInfo", (string userName) =>
            {
                var now = DateTime.Now;
                var (date, time) = (now.ToString("yyyy-MM-dd"), now.ToString("HH:mm"));
                var terms = store.List("terms").Where(t =>
                    string.CompareOrdinal((string)t["from"], date) <= 0 && string.CompareOrdinal(date, (string)t["to"]) <= 0).Select(t => (string)t["code"]);
                var lesson = store.List("schedules").OfType<JsonObject>().FirstOrDefault(r => (string)r["kind"] == "teaching" &&
                    string.Equals((string)r["userName"], userName, StringComparison.OrdinalIgnoreCase) &&
                    (string)r["day"] == now.DayOfWeek.ToString() && terms.Contains((string)r["term"]) &&
                    string.CompareOrdinal((string)r["startTime"], time) <= 0 && string.CompareOrdinal(time, (string)r["endTime"]) < 0);
                return lesson == null ? Results.NotFound() : ServerApp.JsonOf(new
                {
                    BLDG_CD = (string)lesson["BLDG_CD"],
                    ROOM = (string)lesson["ROOM"],
                    GIOVAO = (string)lesson["startTime"],
                    GIORA = (string)lesson["endTime"]
                });
            });

            api.MapPost("hs/SP_Request", (JsonObject request) =>
            {
                var user = store.User((string)request["UserName"]);
                var ids = (request["Issues"] as JsonArray ?? new JsonArray()).Select(i => (int?)i["Id"]).ToList();
                var issues = store.List("incidents").Where(i => ids.Contains((int?)i["Id"])).Select(i => i.DeepClone()).ToArray();
                if (user == null || string.IsNullOrWhiteSpace((string)request["Campus"]) ||
                    string.IsNullOrWhiteSpace((string)request["RoomNo"]) || issues.Length == 0)
                    return ServerApp.JsonOf(false);
                lock (store)
                {
                    var tickets = store.List("tickets");
                    tickets.Add(new JsonObject
                    {
                        ["TicketId"] = tickets.Select(t => (int)t["TicketId"]).DefaultIfEmpty().Max() + 1,
                        ["UserName"] = (string)user["userName"],
                        ["CreatedBy"] = (string)request["CreatedBy"],
                        ["CreatedFrom"] = (string)request["CreatedFrom"],
                        ["DateLog"] = DateTime.Now.ToString("s"),
                        ["Campus"] = ((string)request["Campus"]).Trim().ToUpperInvariant(),
                        ["RoomNo"] = ((string)request["RoomNo"]).Trim().ToUpperInvariant(),
                        ["TimeRange"] = (string)request["TimeRange"],
                        ["Note"] = (string)request["Note"],
                        ["Issues"] = new JsonArray(issues),
                        ["UpdatedContent"] = new JsonArray()
                    });
                }
                return ServerApp.JsonOf(true);
            });

            // The tickets logged between the two days, on the campus, for the department and by
            // the creator that the report names (an empty filter takes all), to a known user.
            api.MapPost("hs/SP_Report", (JsonObject report) =>
            {
                if (store.User((string)report["UserName"]) == null)
                    return Results.Unauthorized();
                string Filter(string name) => ((string)report[name])?.Trim() ?? "";
                var from = Date(report["FromDate"]).Date;
                var to = Date(report["ToDate"]).Date;
                lock (store)
                    return ServerApp.JsonOf(store.List("tickets").OfType<JsonObject>().Where(t =>
                        Date(t["DateLog"]).Date >= from && Date(t["DateLog"]).Date <= to &&
                        (Filter("OnCampus") == "" || string.Equals((string)t["Campus"], Filter("OnCampus"), StringComparison.OrdinalIgnoreCase)) &&
                        (Filter("OnUser") == "" || string.Equals((string)t["UserName"], Filter("OnUser"), StringComparison.OrdinalIgnoreCase)) &&
                        (Filter("OnDeptId") == "" || t["Issues"].AsArray().Any(i => string.Equals((string)i["DeptID"], Filter("OnDeptId"), StringComparison.OrdinalIgnoreCase))))
                        .Select(Response).ToList());
            });

            api.MapGet("hs/SP_Ticket/{id:int}", (int id) =>
            {
                lock (store)
                {
                    var ticket = Ticket(store, id);
                    return ticket == null ? Results.NotFound() : ServerApp.JsonOf(Response(ticket));
                }
            });

            // A supporter of a department and campus that the ticket needs, and that no one has
            // taken yet, takes the ticket.
            api.MapPost("hs/SP_Assign", (JsonObject assign) =>
            {
                lock (store)
                {
                    var ticket = Ticket(store, (int?)assign["TicketId"]);
                    var supporter = store.List("supporters").OfType<JsonObject>().FirstOrDefault(s =>
                        string.Equals((string)s["CALVIRIX_OPRID"], (string)assign["UserName"], StringComparison.OrdinalIgnoreCase));
                    if (ticket == null || supporter == null ||
                        !string.Equals((string)supporter["CALVIRIX_BLDG_CD"], (string)ticket["Campus"], StringComparison.OrdinalIgnoreCase) ||
                        !ticket["Issues"].AsArray().Any(i => Dept(supporter) == (string)i["DeptID"]) ||
                        ticket["UpdatedContent"].AsArray().Any(u => Dept(u["Supporter"]) == Dept(supporter)))
                        return ServerApp.JsonOf(false);
                    ticket["UpdatedContent"].AsArray().Add(new JsonObject { ["Supporter"] = supporter.DeepClone(), ["Status"] = "inprogress" });
                    return ServerApp.JsonOf(true);
                }
            });

            // The supporter who took the ticket marks their department's part done.
            api.MapPost("hs/SP_Done", (JsonObject done) =>
            {
                lock (store)
                {
                    var update = Ticket(store, (int?)done["TicketId"])?["UpdatedContent"].AsArray().FirstOrDefault(u =>
                        string.Equals((string)u["Supporter"]["CALVIRIX_OPRID"], (string)done["UserName"], StringComparison.OrdinalIgnoreCase) &&
                        (string)u["Status"] != "done");
                    if (update == null)
                        return ServerApp.JsonOf(false);
                    update["Status"] = "done";
                    return ServerApp.JsonOf(true);
                }
            });
        }

        private static JsonObject Ticket(Store store, int? id) =>
            store.List("tickets").OfType<JsonObject>().FirstOrDefault(t => (int)t["TicketId"] == id);

        /// <summary>The department of a supporter: the first three letters of its DeptID.</summary>
        private static string Dept(JsonNode supporter) => ((string)supporter["DeptID"])?[..3].ToUpperInvariant();

        private static DateTime Date(JsonNode value) => DateTime.Parse((string)value, CultureInfo.InvariantCulture);

        /// <summary>The ticket with its times as the app shows them and whether each incident is done; a
        /// ticket that no one has taken may come with no update list (null).</summary>
        private static JsonObject Response(JsonObject ticket)
        {
            var answer = ticket.DeepClone().AsObject();
            var updates = ticket["UpdatedContent"]?.AsArray() ?? new JsonArray();
            foreach (var issue in answer["Issues"].AsArray())
                issue["IsDone"] = updates.Any(u => Dept(u["Supporter"]) == (string)issue["DeptID"] && (string)u["Status"] == "done");
            var done = answer["Issues"].AsArray().All(i => (bool)i["IsDone"]);
            var logged = Date(ticket["DateLog"]);
            answer["DateRegString"] = logged.ToString("dd-MM-yyyy");
            answer["TimeLogString"] = logged.ToString("HH:mm");
            answer["IsDone"] = done;
            answer["IsInProgress"] = !done;
            return answer;
        }
    }
}
