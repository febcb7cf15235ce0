// Stand-in for the college's web services: a student's records. Terms, classes and absences,
// the Wi-Fi check-in to a class in session, exams, grades, tuition, online class rooms and
// photocopy use, from the terms, classes, enrolments, tuition and photocopies of data.json.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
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
                    : ServerApp.JsonOf(store.List("terms").Select(t => (string)t["code"]).OrderByDescending(t => t)));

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

            // "studentId$$$$$$name".
            api.MapGet("WS_PERSONALDATA/{key}", (string key) =>
            {
                var user = store.Session(key);
                return user == null ? Results.Unauthorized() : ServerApp.JsonOf((string)user["empId"] + Separator + (string)user["name"]);
            });

            // user$$$$$$code$$$$$$publicIP$$$$$$localIP: the building whose network the phone is on
            // (the college's networks that time keeping uses), "" off campus.
            api.MapGet("WS_CHECKIP/{key}", (string key) =>
            {
                var parts = key.Split(Separator);
                return store.Session(key) == null || parts.Length != 4
                    ? Results.Unauthorized()
                    : ServerApp.JsonOf(TimeKeeping.Building(store, parts[2], parts[3]));
            });

            // user$$$$$$code$$$$$$building: the classes of the current term in session there now.
            api.MapGet("WS_CHECKATTEND/{key}", (string key) =>
            {
                var parts = key.Split(Separator);
                if (store.Session(key) == null || parts.Length != 3)
                    return Results.Unauthorized();
                var now = DateTime.Now;
                return ServerApp.JsonOf(store.List("classes").OfType<JsonObject>()
                    .Where(c => InSession(store, c, parts[2], now))
                    .Select(c => new
                    {
                        STRM = (string)c["STRM"],
                        CLASS_NBR = (string)c["CLASS_NBR"],
                        MEETING_DT = now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture),
                        MEETING_TIME_START = (string)c["MEETING_TIME_START"],
                        MEETING_TIME_END = (string)c["MEETING_TIME_END"]
                    }));
            });

            // user$$$$$$code$$$$$$term$$$$$$class$$$$$$wifi$$$$$$ip$$$$$$building: checks the student in.
            api.MapGet("WS_SUBMITATTEND_WS_LOGDVCGET/{key}", (string key) =>
            {
                var parts = key.Split(Separator);
                var user = store.Session(key);
                if (user == null || parts.Length != 7)
                    return Results.Unauthorized();
                var now = DateTime.Now;
                var cls = ClassOf(store, parts[3]);
                if (cls == null || (string)cls["STRM"] != parts[2] || !InSession(store, cls, parts[6], now))
                    return ServerApp.JsonOf("Điểm danh không hợp lệ.");
                if (!Enrolments(store, user).Any(e => e.Class == cls))
                    return ServerApp.JsonOf("Điểm danh không thành công.");
                lock (store)
                {
                    var checkIns = store.List("checkIns");
                    var today = now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                    if (checkIns.OfType<JsonObject>().Any(c =>
                            (string)c["userName"] == (string)user["userName"] && (string)c["CLASS_NBR"] == parts[3] && (string)c["date"] == today))
                        return ServerApp.JsonOf("Bạn đã điểm danh lớp này hôm nay.");
                    checkIns.Add(new JsonObject
                    {
                        ["userName"] = (string)user["userName"], ["STRM"] = parts[2], ["CLASS_NBR"] = parts[3],
                        ["date"] = today, ["time"] = now.ToString("HH:mm", CultureInfo.InvariantCulture), ["wifi"] = parts[4], ["ip"] = parts[5], ["BLDG_CD"] = parts[6]
                    });
                }
                return ServerApp.JsonOf("Điểm danh thành công.");
            });

            // user$$$$$$0000$$$$$$code: the student's grades, terms in order, each row with its term's
            // grade point average weighted by the classes' units (0 while the term has no grade).
            api.MapGet("WS_GRD/{key}", (string key) =>
            {
                var parts = key.Split(Separator);
                var user = parts.Length == 3 ? store.Session(parts[0] + Separator + parts[2]) : null;
                if (user == null)
                    return Results.Unauthorized();
                return ServerApp.JsonOf(Enrolments(store, user).GroupBy(e => (string)e.Class["STRM"]).OrderBy(t => t.Key).SelectMany(term =>
                {
                    var graded = term.Where(e => GradePoint((string)e.Enrolment["grade"]) != null).ToList();
                    var units = graded.Sum(e => (int)e.Class["units"]);
                    var average = units == 0 ? 0 : Math.Round(graded.Sum(e => GradePoint((string)e.Enrolment["grade"]).Value * (int)e.Class["units"]) / units, 2);
                    return term.Select(e => new
                    {
                        STRM = term.Key,
                        AVG = average,
                        Subject = (string)e.Class["SUBJECT"],
                        Descr = (string)e.Class["DESCR"],
                        Descr1 = (string)e.Enrolment["scores"],
                        Grade = (string)e.Enrolment["grade"]
                    });
                }));
            });

            // The student's tuition per term, amounts as shown; a row's note may hold #AMT.
            api.MapGet("WS_TUIV3/{key}", (string key) =>
            {
                var user = store.Session(key);
                return user == null ? Results.Unauthorized() : ServerApp.JsonOf(Tuition(store, user).Select(t => new
                {
                    Emplid = (string)user["empId"],
                    Strm = t.Strm,
                    SoTienPhaiDong = ServerApp.Money(t.Charged),
                    SoTienDaDong = ServerApp.Money(t.Paid),
                    KetChuyenHoanTra = ServerApp.Money(t.Carried),
                    SoTienConLai = ServerApp.Money(t.Left),
                    GhiChu = t.Note
                }));
            });

            // The tuition notice, with what is left to pay, to a student who has something left.
            api.MapGet("WS_POPUP_TUITION/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var left = Tuition(store, user).Sum(t => t.Left);
                return ServerApp.JsonOf(new { Text = left == 0 ? "" : store.Setting("tuitionNotice").Replace("#AMT", ServerApp.Money(left)) });
            });

            // The student's subjects that have an online room; null when there are none.
            api.MapGet("WS_CLASSLISTBBB/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var rooms = Enrolments(store, user).Where(e => e.Class["online"] != null).Select(e => new
                {
                    CALVIRIX_TERM = (string)e.Class["STRM"],
                    CALVIRIX_SUBJECT = (string)e.Class["SUBJECT"] + " - " + (string)e.Class["DESCR"],
                    CALVIRIX_BBB_STATUS = (bool)e.Class["online"]["open"] ? "true" : "false",
                    CALVIRIX_SERVERNAME = (string)e.Class["online"]["server"],
                    CALVIRIX_MEETINGID = (string)e.Class["online"]["meetingId"],
                    CALVIRIX_SECRET = (string)e.Class["online"]["secret"]
                }).ToList();
                return ServerApp.JsonOf(rooms.Count == 0 ? null : rooms);
            });

            // user$$$$$$code&Servername=..&MeetingID=..&Fullname=..&Secret=..: the address that joins
            // an open room of the student's, "<url>$$CALVIRIX$$<meeting id>", else "false".
            api.MapGet("WS_JOINROOMBBB/{key}", (string key) =>
            {
                var parts = key.Split('&');
                var user = store.Session(parts[0]);
                if (user == null)
                    return Results.Unauthorized();
                var query = parts.Skip(1).Select(p => p.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
                string Query(string name) => query.TryGetValue(name, out var value) ? value : null;
                var room = Enrolments(store, user).Select(e => e.Class["online"]).FirstOrDefault(r => r != null &&
                    (string)r["server"] == Query("Servername") && (string)r["meetingId"] == Query("MeetingID") && (string)r["secret"] == Query("Secret"));
                if (room == null || !(bool)room["open"])
                    return ServerApp.JsonOf("false");
                // A room server's join call, signed with the room's secret.
                var join = $"fullName={Uri.EscapeDataString(Query("Fullname") ?? "")}&meetingID={Uri.EscapeDataString((string)room["meetingId"])}&redirect=true";
                var checksum = Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes("join" + join + (string)room["secret"])));
                return ServerApp.JsonOf($"https://{room["server"]}/bigbluebutton/api/join?{join}&checksum={checksum}$$CALVIRIX$${room["meetingId"]}");
            });

            // The student's photocopy account, newest first: top-ups and copies as signed amounts.
            api.MapGet("WS_PHOTOCOPY/{key}", (string key) =>
            {
                var user = store.Session(key);
                return user == null ? Results.Unauthorized() : ServerApp.JsonOf(store.List("photocopies").OfType<JsonObject>()
                    .Where(p => (string)p["userName"] == (string)user["userName"])
                    .Select(p => (Date: DateTime.ParseExact((string)p["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture), Amount: (long)p["amount"]))
                    .OrderByDescending(p => p.Date)
                    .Select(p => new { DateUsed = p.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), p.Amount }));
            });

            // The exams of the student's classes.
            api.MapGet("WS_LICHTHI/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                return ServerApp.JsonOf(Enrolments(store, user).Where(e => e.Class["exam"] != null).Select(e => new
                {
                    STRM = (string)e.Class["STRM"],
                    DESCR_TERM = (string)store.List("terms").First(t => (string)t["code"] == (string)e.Class["STRM"])["description"],
                    CALVIRIX_CRSE_CODE = (string)e.Class["SUBJECT"],
                    COURSE_TITLE_LONG = (string)e.Class["DESCR"],
                    EXAM_DT = (string)e.Class["exam"]["EXAM_DT"],
                    CALVIRIX_START_TIME = (string)e.Class["exam"]["START_TIME"],
                    CONTACT_MINUTES = (int)e.Class["exam"]["CONTACT_MINUTES"],
                    CLASS_SECTION = (string)e.Class["CLASS_SECTION"],
                    DESCR_ROOM = (string)e.Class["exam"]["ROOM"]
                }));
            });
        }

        /// <summary>The student's tuition per term, newest first: charged, paid, the excess carried over
        /// and what is left to pay.</summary>
        private static IEnumerable<(string Strm, long Charged, long Paid, long Carried, long Left, string Note)> Tuition(Store store, JsonObject user) =>
            from t in store.List("tuition").OfType<JsonObject>()
            where (string)t["userName"] == (string)user["userName"]
            orderby (string)t["STRM"] descending
            let charged = (long)t["charged"]
            let paid = (long)t["paid"]
            select ((string)t["STRM"], charged, paid, Math.Max(0, paid - charged), Math.Max(0, charged - paid), (string)t["note"]);


        /// <summary>
        /// The grade point (0-4) of a final grade on the 0-10 scale; null while there is none.
        /// </summary>
        private static double? GradePoint(string grade) =>
            !double.TryParse(grade, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? null
            : value >= 8.5 ? 4 : value >= 7 ? 3 : value >= 5.5 ? 2 : value >= 4 ? 1 : 0;

        /// <summary>A class of the current term that meets in the building at this time.</summary>
        private static bool InSession(Store store, JsonObject cls, string building, DateTime now)
        {
            var time = now.ToString("HH:mm", CultureInfo.InvariantCulture);
            return (string)cls["STRM"] == store.Setting("currentTerm") && (string)cls["BLDG_CD"] == building &&
                string.CompareOrdinal((string)cls["MEETING_TIME_START"], time) <= 0 &&
                string.CompareOrdinal(time, (string)cls["MEETING_TIME_END"]) <= 0;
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
