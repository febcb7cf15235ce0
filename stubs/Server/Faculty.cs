// Stand-in for the college's web services: the faculty and dean screens. A lecturer's class rosters
// (the students of each of their classes) and the results of the feedback students gave on their
// classes; for a dean, the students of their faculty counted per intake year and status, and the
// faculty's tuition of the latest term billed.
using System.Globalization;
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class Faculty
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            // The lecturer and their classes, each with its students; no class gives EMPLID_GV "".
            api.MapGet("WS_CLASS_ROSTER/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var classes = Rows(store, "facultyClasses", "userName", user).Select(c =>
                {
                    var students = (c["students"] as JsonArray ?? new JsonArray()).Select(s => Student(store, (string)s)).Where(s => s != null).ToList();
                    return new
                    {
                        STRM = (string)c["STRM"], SUBJECT = (string)c["CALVIRIX_SUBJECT_NAME"], CLASS_NBR = (string)c["CLASS_NBR"],
                        ENROL_NBR = students.Count.ToString(CultureInfo.InvariantCulture),
                        STUDENT_INFO_L = students.Select(s => new
                        {
                            EMPLID = Of(store, s, "EMPLID"), NAME = Of(store, s, "NAME"), UNT_TAKEN = Academic(store, s, "academicStatus")?["credits"]?.ToString(),
                            EMAIL_ADDR = (string)s["EMAIL_ADDR"], DESCRLONG = string.Join(", ", (Academic(store, s, "academicPlans") as JsonArray ?? new JsonArray()).Select(p => (string)p))
                        })
                    };
                }).ToList();
                return ServerApp.JsonOf(new
                {
                    EMPLID_GV = classes.Count == 0 ? "" : (string)user["empId"], NAME_GV = classes.Count == 0 ? "" : (string)user["name"], CLASS_INF = classes
                });
            });

            // The average level of each choice question, per class of the lecturer, newest term first.
            api.MapGet("WS_FEEDBACK/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var questions = store.List("feedbackQuestions").OfType<JsonObject>().Where(q => (string)q["CALVIRIX_FB_ANS_LEVEL"] != "0").ToList();
                lock (store)
                    return ServerApp.JsonOf(Rows(store, "feedbackAnswers", "lecturer", user).GroupBy(a => ((string)a["term"], (string)a["class"]))
                        .OrderByDescending(g => g.Key.Item1).ThenBy(g => g.Key.Item2)
                        .SelectMany(g => questions.Select(q => (q, levels: g.Where(a => (string)a["question"] == (string)q["CALVIRIX_Q_ID"]).Select(a => int.Parse((string)a["level"])).ToList()))
                            .Where(r => r.levels.Count > 0)
                            .Select(r => new
                            {
                                DescrStr = $"{TermName(store, g.Key.Item1)}, {g.Key.Item2}: {r.q["CALVIRIX_Q_EN_NAME"]}",
                                Result = $"{r.levels.Average().ToString("0.00", CultureInfo.InvariantCulture)}/{r.q["CALVIRIX_FB_ANS_LEVEL"]}"
                            })).ToList());
            });

            // The dean's faculty's students per intake year: studying, graduated and dropped out.
            api.MapGet("WS_THONGKE_SV/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                string Count(IEnumerable<JsonObject> students, string status) =>
                    students.Count(s => (string)Academic(store, s, "academicStatus")?["status"] == status).ToString(CultureInfo.InvariantCulture);
                return ServerApp.JsonOf(Faculties(store, user).SelectMany(f => FacultyStudents(store, f)
                    .GroupBy(s => (string)s["intake"]).OrderBy(g => g.Key).Select(g => new
                    {
                        ACAD_GROUP = (string)f["ACAD_GROUP"], NAM = g.Key,
                        DANG_HOC = Count(g, "Studying"), TOT_NGHIEP = Count(g, "Graduated"), NGHI_HOC = Count(g, "Dropped out")
                    })));
            });

            // USER$$$$$$0000$$$$$$CODE$$$$$$LANG: each faculty of the dean, its latest term billed, the
            // tuition billed and paid.
            api.MapGet("WS_TUITION_ACADGROUP/{key}", (string key) => Tuition(store, key, (f, term, rows) => new
            {
                MAKHOA = (string)f["ACAD_GROUP"], TENKHOA = (string)f["name"], HOCKY = TermName(store, term),
                TONGTIEN = ServerApp.Money(rows.Sum(t => (long)t["charged"])), DADONG = ServerApp.Money(rows.Sum(t => (long)t["paid"]))
            }));

            // USER$$$$$$0000$$$$$$CODE: of that term, the students billed, those who owe and what they owe.
            api.MapGet("WS_TUITION_ACADGROUPNOFEE/{key}", (string key) => Tuition(store, key, (f, term, rows) =>
            {
                var owing = rows.Where(t => (long)t["paid"] < (long)t["charged"]).ToList();
                return new
                {
                    TONGSVDK = rows.Select(t => (string)t["userName"]).Distinct().Count().ToString(CultureInfo.InvariantCulture),
                    TONGSVNOFEE = owing.Select(t => (string)t["userName"]).Distinct().Count().ToString(CultureInfo.InvariantCulture),
                    TONGTIEN = ServerApp.Money(owing.Sum(t => (long)t["charged"] - (long)t["paid"]))
                };
            }));
        }

        /// <summary>What each faculty the user is dean of gives for its latest term billed.</summary>
        private static IResult Tuition<T>(Store store, string key, Func<JsonObject, string, List<JsonObject>, T> answer)
        {
            var parts = key.Split("$$$$$$");
            var user = parts.Length < 3 ? null : store.Session(parts[0] + "$$$$$$" + parts[2]);
            if (user == null)
                return Results.Unauthorized();
            return ServerApp.JsonOf(Faculties(store, user).Select(f =>
            {
                var students = FacultyStudents(store, f).Select(s => (string)s["userName"]).ToHashSet(StringComparer.OrdinalIgnoreCase);
                var rows = store.List("tuition").OfType<JsonObject>().Where(t => students.Contains((string)t["userName"])).ToList();
                var term = rows.Select(t => (string)t["STRM"]).DefaultIfEmpty("").Max();
                return answer(f, term, rows.Where(t => (string)t["STRM"] == term).ToList());
            }).ToList());
        }

        private static IEnumerable<JsonObject> Rows(Store store, string list, string field, JsonObject user) =>
            store.List(list).OfType<JsonObject>().Where(r => string.Equals((string)r[field], (string)user["userName"], StringComparison.OrdinalIgnoreCase));

        private static IEnumerable<JsonObject> Faculties(Store store, JsonObject user) => Rows(store, "faculties", "dean", user);

        private static IEnumerable<JsonObject> FacultyStudents(Store store, JsonObject faculty) =>
            store.List("students").OfType<JsonObject>().Where(s => (string)s["ACAD_GROUP"] == (string)faculty["ACAD_GROUP"]);

        internal static JsonObject Student(Store store, string userName) =>
            store.List("students").OfType<JsonObject>().FirstOrDefault(s => string.Equals((string)s["userName"], userName, StringComparison.OrdinalIgnoreCase));

        /// <summary>The student's ID or name: a student who signs in has them in their user.</summary>
        internal static string Of(Store store, JsonObject student, string field) =>
            (string)student[field] ?? (string)store.User((string)student["userName"])?[field == "EMPLID" ? "empId" : "name"];

        /// <summary>The student's entry in a table of data.json keyed by user (academic status or plans).</summary>
        private static JsonNode Academic(Store store, JsonObject student, string table) => store.Root[table]?[(string)student["userName"]];

        private static string TermName(Store store, string term) =>
            (string)store.List("terms").OfType<JsonObject>().FirstOrDefault(t => (string)t["code"] == term)?["description"] ?? term;

    }
}
