// Stand-in for the college's web services: course feedback and the academic advisor survey. The
// student's classes open for feedback, their questions and the answers given (one row a question,
// with the class and the lecturer, so that a lecturer's answers can be counted); the student's
// advisor, the survey's greeting, questions and status, and its answers.
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class Feedback
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            // The student's classes of the feedback term that have no answers yet.
            api.MapGet("WS_CLASSLIST1/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                lock (store)
                    return ServerApp.JsonOf(OpenClasses(store, user).Select(c => new
                    {
                        CALVIRIX_FB_TERM = (string)c["term"],
                        CALVIRIX_CLASS_NUMBER = (string)c["class"],
                        CALVIRIX_STUDENT_ID = (string)user["empId"],
                        CALVIRIX_SUBJECT_ID = (string)c["subjectId"],
                        CALVIRIX_SUBJECT = (string)c["subject"],
                        CALVIRIX_FACULTY_ID = (string)c["lecturer"],
                        CALVIRIX_FACULTY_NAME = (string)store.User((string)c["lecturer"])?["name"]
                    }).ToList());
            });

            api.MapGet("WS_FEEDBACK_QUESTION/{key}", (string key) =>
                store.Session(key) == null ? Results.Unauthorized() : ServerApp.JsonOf(store.List("feedbackQuestions")));

            // A TraLoiFeedback1 for one of the user's open classes; the proposal is the answer of
            // the comment question.
            api.MapPost("WS_SAVEFEEDBACK/{key}", (string key, JsonObject body) =>
            {
                var user = store.Session(key);
                if (user == null || !ServerApp.Same(body["CALVIRIX_OPRID"], user["userName"]))
                    return Results.Unauthorized();
                var questions = store.List("feedbackQuestions").OfType<JsonObject>()
                    .Select(q => ((string)q["CALVIRIX_Q_ID"], (string)q["CALVIRIX_FB_ANS_LEVEL"])).ToList();
                var rows = Answers(questions.Where(q => q.Item2 != "0"), body["DanhSachChiTietTraLoi1"]);
                if (rows == null)
                    return Results.BadRequest();
                var comment = questions.FirstOrDefault(q => q.Item2 == "0").Item1;
                if (comment != null)
                    rows.Add((comment, (string)body["CALVIRIX_PROPOSE"] ?? ""));
                lock (store)
                {
                    var open = OpenClasses(store, user).FirstOrDefault(c => (string)c["class"] == (string)body["CALVIRIX_CLASS_NUMBER"]);
                    if (open == null || (string)open["term"] != (string)body["CALVIRIX_FB_TERM"])
                        return Results.NotFound();
                    foreach (var (question, level) in rows)
                        store.List("feedbackAnswers").Add(new JsonObject
                        {
                            ["term"] = (string)open["term"], ["class"] = (string)open["class"], ["student"] = (string)user["userName"],
                            ["lecturer"] = (string)open["lecturer"], ["subject"] = (string)open["subjectId"],
                            ["question"] = question, ["level"] = level
                        });
                }
                return ServerApp.Text("true");
            });

            // The survey's period, and "Y" once the student has answered it; no period without an
            // advisor.
            api.MapGet("WS_ADVISOR_INFO/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var period = Advisor(store, user) == null ? null : (string)Survey(store)["period"];
                lock (store)
                    return ServerApp.JsonOf(new
                    {
                        PERIOD_ID = period,
                        CALVIRIX_HOANTAT = period == null ? null : Done(store, user, period) ? "Y" : "N"
                    });
            });

            // The title and the greeting, with the names of the student and the advisor.
            api.MapGet("WS_ADVISOR_LOICHAO/{key}", (string key) =>
            {
                var user = store.Session(key);
                var advisor = Advisor(store, user);
                if (advisor == null)
                    return Results.NotFound();
                var survey = Survey(store);
                string Greet(string text) =>
                    text.Replace("{student}", (string)user["name"]).Replace("{advisor}", (string)advisor["name"]);
                return ServerApp.JsonOf(new
                {
                    CALVIRIX_TIEUDE_EN = (string)survey["titleEn"],
                    CALVIRIX_LOICHAO_ENG = Greet((string)survey["greetingEn"]),
                    CALVIRIX_TIEUDEKHAOSAT = (string)survey["title"],
                    CALVIRIX_LOICHAO = Greet((string)survey["greeting"])
                });
            });

            api.MapGet("WS_ADVISOR/{key}", (string key) =>
            {
                var user = store.Session(key);
                var advisor = Advisor(store, user);
                if (advisor == null)
                    return Results.NotFound();
                var survey = Survey(store);
                return ServerApp.JsonOf(new
                {
                    ADVISOR_ID = (string)advisor["userName"],
                    NAME_DISPLAY = (string)advisor["name"],
                    PERIOD_ID = (string)survey["period"],
                    LsDetail = survey["questions"],
                    LsDetailOpen = survey["openQuestions"]
                });
            });

            // A TraLoiFeedbackCVHT of the open period, for the student's advisor, answered once.
            api.MapPost("WS_SAVECVHT", (JsonObject body) =>
            {
                var user = store.Session($"{body["OPRID"]}$$$$$${body["CODE"]}");
                var advisor = Advisor(store, user);
                var survey = Survey(store);
                var period = (string)survey["period"];
                if (advisor == null || (string)body["ADVISOR_ID"] != (string)advisor["userName"] || (string)body["PERIOD_ID"] != period)
                    return Results.Unauthorized();
                var rows = Answers(survey["questions"].AsArray().Select(q =>
                    ((string)q["QUESTION_CODE"], (string)q["CALVIRIX_FB_ANS_LEVEL"])), body["lsChiTiet"]);
                var open = survey["openQuestions"].AsArray().Select(q => (string)q["QUESTION_CODE"]).ToHashSet();
                var comments = (body["lsChiTietOpen"] as JsonArray ?? new JsonArray()).Select(a =>
                    ((string)a["CALVIRIX_Q_ID"], (string)a["CALVIRIX_FB_ANS_LEVEL"] ?? "")).ToList();
                if (rows == null || comments.Any(c => !open.Contains(c.Item1)))
                    return Results.BadRequest();
                lock (store)
                {
                    if (Done(store, user, period))
                        return Results.Conflict();
                    foreach (var (question, level) in rows.Concat(comments))
                        store.List("advisorAnswers").Add(new JsonObject
                        {
                            ["period"] = period, ["student"] = (string)user["userName"], ["advisor"] = (string)advisor["userName"],
                            ["question"] = question, ["level"] = level
                        });
                }
                return ServerApp.Text("true");
            });
        }

        private static IEnumerable<JsonObject> OpenClasses(Store store, JsonObject user) =>
            store.List("feedbackClasses").OfType<JsonObject>().Where(c =>
                (string)c["term"] == (string)store.Root["feedbackTerm"] && ServerApp.Same(c["student"], user["userName"]) &&
                !store.List("feedbackAnswers").OfType<JsonObject>().Any(a =>
                    (string)a["term"] == (string)c["term"] && (string)a["class"] == (string)c["class"] && ServerApp.Same(a["student"], user["userName"])));

        /// <summary>The user's advisor, a user of data.json; null for no user or no advisor.</summary>
        private static JsonObject Advisor(Store store, JsonObject user) =>
            user == null ? null : store.User((string)store.List("advisors").OfType<JsonObject>()
                .FirstOrDefault(a => ServerApp.Same(a["student"], user["userName"]))?["advisor"]);

        private static JsonObject Survey(Store store) => store.Root["advisorSurvey"].AsObject();

        private static bool Done(Store store, JsonObject user, string period) =>
            store.List("advisorAnswers").OfType<JsonObject>().Any(a => (string)a["period"] == period && ServerApp.Same(a["student"], user["userName"]));

        /// <summary>
        /// The posted answers ({CALVIRIX_Q_ID, CALVIRIX_FB_ANS_LEVEL}) as rows, when each choice
        /// question (id, number of levels) has exactly one level in its range; else null.
        /// </summary>
        private static List<(string, string)> Answers(IEnumerable<(string Id, string Levels)> questions, JsonNode posted)
        {
            var levels = questions.ToDictionary(q => q.Id, q => int.Parse(q.Levels));
            var rows = (posted as JsonArray ?? new JsonArray()).Select(a => ((string)a["CALVIRIX_Q_ID"], (string)a["CALVIRIX_FB_ANS_LEVEL"])).ToList();
            var valid = rows.Count == levels.Count && rows.Select(r => r.Item1).Distinct().Count() == rows.Count &&
                rows.All(r => levels.TryGetValue(r.Item1 ?? "", out var n) && int.TryParse(r.Item2, out var level) && level >= 1 && level <= n);
            return valid ? rows : null;
        }
    }
}
