// Stand-in for the college's web services: a student's records. Terms, classes and absences,
// the Wi-Fi check-in to a class in session, exams, grades, tuition, online class rooms and
// photocopy use, all from the student's enrolments in data.json.
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class StudentRecords
    {
        private const string Separator = "$$$$$$";

        public static void Map(RouteGroupBuilder api, Store store)
        {
            // Every term of the college, newest first.
            api.MapGet("WS_STRM/{key}", (string key) =>
                store.Session(key) == null
                    ? Results.Unauthorized()
                    : ServerApp.JsonOf(store.List("terms").Select(t => (string)t["STRM"])));

            // user$$$$$$term$$$$$$code: the student's classes of the term with their absences.
            api.MapGet("WS_ATTENDANCE/{key}", (string key) =>
            {
                var parts = key.Split(Separator);
                var user = parts.Length == 3 ? store.Session(parts[0] + Separator + parts[2]) : null;
                if (user == null)
                    return Results.Unauthorized();
                return ServerApp.JsonOf(Enrolments(store, user).Where(e => (string)e.Class["STRM"] == parts[1]).Select(e => new
                {
                    SUBJECT = (string)e.Class["SUBJECT"],
                    DESCR = (string)e.Class["DESCR"],
                    CLASS_SECTION = (string)e.Class["CLASS_SECTION"],
                    NOABS = e.Enrolment["absences"].AsArray().Count.ToString(),
                    STRM = (string)e.Class["STRM"],
                    CLASS_NBR = (string)e.Class["CLASS_NBR"]
                }));
            });

            // user$$$$$$term$$$$$$class: the times the student missed the class.
            api.MapGet("WS_ABS/{key}", (string key) =>
            {
                var parts = key.Split(Separator);
                var user = store.User(parts[0]);
                var enrolment = user == null || parts.Length != 3 ? null : Enrolments(store, user)
                    .Where(e => (string)e.Class["STRM"] == parts[1] && (string)e.Class["CLASS_NBR"] == parts[2])
                    .Select(e => e.Enrolment).FirstOrDefault();
                return enrolment == null
                    ? Results.NotFound()
                    : ServerApp.JsonOf(enrolment["absences"].AsArray().Select(a => (string)a));
            });
        }

        /// <summary>The student's enrolments, each with its class.</summary>
        private static IEnumerable<(JsonObject Enrolment, JsonObject Class)> Enrolments(Store store, JsonObject user) =>
            from enrolment in store.List("enrolments").OfType<JsonObject>()
            where (string)enrolment["userName"] == (string)user["userName"]
            let cls = ClassOf(store, (string)enrolment["CLASS_NBR"])
            where cls != null
            select (enrolment, cls);

        private static JsonObject ClassOf(Store store, string classNbr) =>
            store.List("classes").OfType<JsonObject>().FirstOrDefault(c => (string)c["CLASS_NBR"] == classNbr);
    }
}
