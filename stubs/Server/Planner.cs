// Stand-in for the college's web services: the study planner. A student's plan (planners in
// data.json) places courses of the catalogue (plannerCatalogue) in the terms of `terms`, or in no
// term; moving courses and adding courses from the catalogue change it.
using System.Globalization;
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class Planner
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            // The term codes: each term can be planned, and each has its unit limits.
            foreach (var route in new[] { "WS_STUDENT_PLANNER_TERM", "WS_STUDENT_PLANNER_SESSION" })
                api.MapGet(route + "/{key}", (string key) => store.Session(key) == null ? Results.Unauthorized()
                    : ServerApp.JsonOf(Terms(store).Select(t => (string)t["code"])));

            // The term that has not ended today (the first such), else the last one, as a JSON string.
            api.MapGet("WS_STUDENT_PLANNER_CURRENT_TERM/{key}", (string key) =>
            {
                if (store.Session(key) == null)
                    return Results.Unauthorized();
                var today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                var terms = Terms(store).ToList();
                var current = terms.FirstOrDefault(t => string.CompareOrdinal((string)t["to"], today) >= 0) ?? terms.Last();
                return ServerApp.JsonOf((string)current["code"]);
            });

            // The student's academic career, "" for a user with no plan.
            api.MapGet("WS_STUDENT_PLANNER_ACAD_CAREER/{key}", (string key) =>
            {
                var user = store.Session(key);
                return user == null ? Results.Unauthorized() : ServerApp.JsonOf((string)Plan(store, user)?["acadCareer"] ?? "");
            });

            // USER$$$$$$CODE$$$$$$LANG: each term with its planned courses, then the courses in no
            // term (code "").
            api.MapGet("WS_STUDENT_PLANNER/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var items = Items(Plan(store, user));
                var courses = Catalogue(store).ToDictionary(c => (string)c["CourseId"]);
                object Term(string strm, string description) => new
                {
                    Strm = strm,
                    Description = description,
                    CourseList = items.Where(i => (string)i["STRM"] == strm).Select(i =>
                    {
                        var course = courses[(string)i["CRSE_ID"]];
                        var code = (string)course["CourseCode"];
                        return new
                        {
                            CourseId = (string)i["CRSE_ID"],
                            CourseCode = code,
                            Title = (string)course["Title"],
                            Subject = code.Split(' ')[0],
                            UnitTaken = (string)course["UnitTaken"],
                            Saa_Plnr_Seq = (string)i["SAA_PLNR_SEQ"],
                            Saa_Plnr_Crse_Seq = (string)i["SAA_PLNR_CRSE_SEQ"]
                        };
                    })
                };
                return ServerApp.JsonOf(new
                {
                    Term = Terms(store).Select(t => Term((string)t["code"], (string)t["description"])).Append(Term("", ""))
                });
            });

            // USER$$$$$$CODE$$$$$$LANG: the catalogue's courses not yet in the plan, by section.
            api.MapGet("WS_STUDENT_PLANNER_SUBJECT/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var planned = Items(Plan(store, user)).Select(i => (string)i["CRSE_ID"]).ToHashSet();
                return ServerApp.JsonOf(store.List("plannerCatalogue").OfType<JsonObject>().ToDictionary(
                    s => (string)s["section"],
                    s => s["courses"].AsArray().Where(c => !planned.Contains((string)c["CourseId"]))));
            });

            // The highest course sequence of the plan, as a JSON string.
            api.MapGet("WS_STUDENT_PLANNER_MAX_SEQ/{key}", (string key) =>
            {
                var user = store.Session(key);
                return user == null ? Results.Unauthorized() : ServerApp.JsonOf(Items(Plan(store, user))
                    .Select(i => int.Parse((string)i["SAA_PLNR_CRSE_SEQ"])).DefaultIfEmpty(0).Max().ToString());
            });

            // Moves planned courses, each named by its course and sequences, to a term (" " for
            // none); one that is not in the plan refuses the whole move.
            api.MapPost("WS_STUDENT_PLANNER_UPDATE_TERM", (JsonObject body) =>
            {
                var plan = PlanOf(store, body);
                if (plan == null)
                    return Results.Unauthorized();
                lock (store)
                {
                    var moves = Posted(body).Select(p => (Item: Items(plan).FirstOrDefault(i =>
                        (string)i["CRSE_ID"] == (string)p["CRSE_ID"] && (string)i["SAA_PLNR_SEQ"] == (string)p["SAA_PLNR_SEQ"] &&
                        (string)i["SAA_PLNR_CRSE_SEQ"] == (string)p["SAA_PLNR_CRSE_SEQ"]), Strm: ((string)p["STRM"] ?? "").Trim())).ToList();
                    if (moves.Any(m => m.Item == null))
                        return Results.BadRequest();
                    foreach (var (item, strm) in moves)
                        item["STRM"] = strm;
                }
                return Results.Ok();
            });

            // Adds courses of the catalogue to the plan, in no term; an unknown course refuses all.
            api.MapPost("WS_STUDENT_PLANNER_INSERT_SUBJECT", (JsonObject body) =>
            {
                var plan = PlanOf(store, body);
                if (plan == null)
                    return Results.Unauthorized();
                var known = Catalogue(store).Select(c => (string)c["CourseId"]).ToHashSet();
                var added = Posted(body).ToList();
                if (added.Any(p => !known.Contains((string)p["CRSE_ID"])))
                    return Results.BadRequest();
                lock (store)
                    foreach (var p in added)
                        plan["courses"].AsArray().Add(new JsonObject
                        {
                            ["CRSE_ID"] = (string)p["CRSE_ID"],
                            ["STRM"] = "",
                            ["SAA_PLNR_SEQ"] = (string)p["SAA_PLNR_SEQ"],
                            ["SAA_PLNR_CRSE_SEQ"] = (string)p["SAA_PLNR_CRSE_SEQ"]
                        });
                return Results.Ok();
            });
        }

        private static IEnumerable<JsonObject> Terms(Store store) => store.List("terms").OfType<JsonObject>();

        private static IEnumerable<JsonObject> Catalogue(Store store) =>
            store.List("plannerCatalogue").OfType<JsonObject>().SelectMany(s => s["courses"].AsArray().OfType<JsonObject>());

        private static JsonObject Plan(Store store, JsonObject user) =>
            store.List("planners").OfType<JsonObject>().FirstOrDefault(p =>
                string.Equals((string)p["userName"], (string)user["userName"], StringComparison.OrdinalIgnoreCase));

        private static IEnumerable<JsonObject> Items(JsonObject plan) =>
            plan?["courses"].AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();

        /// <summary>The plan of the posting user (OPRID and CODE), null for a wrong one.</summary>
        private static JsonObject PlanOf(Store store, JsonObject body)
        {
            var user = store.Session($"{body["OPRID"]}$$$$$${body["CODE"]}");
            return user == null ? null : Plan(store, user);
        }

        /// <summary>The planner items of a posted body, from each of its term entries.</summary>
        private static IEnumerable<JsonObject> Posted(JsonObject body) =>
            (body["List_SSS_CRSPLN_TERM"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .SelectMany(t => (t["List_SSS_CRSPLN_ITEM"] as JsonArray ?? new JsonArray()).OfType<JsonObject>());
    }
}
