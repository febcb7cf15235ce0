// Stand-in for the college's web services: time keeping (the staff's punches, from the workplace
// network only) and the lecturers' teaching check-in, class by class.
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class TimeKeeping
    {
        private const string Separator = "$$$$$$";
        private const string Joiner = "$$CALVIRIX$$";
        private const string Stamp = "yyyy-MM-dd HH:mm:ss";
        private const string Day = "dd/MM/yyyy";

        public static void Map(RouteGroupBuilder api, Store store)
        {
            // EMPLID$$$$$$NAME$$$$$$DEPT$$$$$$CALVIRIX_TIMES$$$$$$ALLOW_MUL_TIMES, as a JSON string.
            api.MapGet("WS_PERSONALDATA_CHAMCONG/{key}", (string key) =>
            {
                var user = store.Session(key);
                var staff = Rows(store, "timeKeepingStaff", user).FirstOrDefault();
                return staff == null ? Results.NotFound() : ServerApp.JsonOf(string.Join(Separator, (string)user["empId"],
                    (string)user["name"], (string)staff["dept"], (string)staff["CALVIRIX_TIMES"], (string)staff["ALLOW_MUL_TIMES"]));
            });

            // Today's first check-in and last check-out, "in[$$CALVIRIX$$out]"; TIMEIN4 adds how many
            // of each ("in_n[$$CALVIRIX$$out_m]"). No check-in yet is 1900-01-01.
            api.MapGet("WS_CHAMCONG_TIMEIN/{key}", (string key) => Today(store, key, false));
            api.MapGet("WS_CHAMCONG_TIMEIN4/{key}", (string key) => Today(store, key, true));

            // A device with no IPv4 address on Wi-Fi or Ethernet is noted.
            api.MapGet("WS_LOGIPFAIL/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                lock (store)
                    store.List("ipFailures").Add(new JsonObject { ["userName"] = (string)user["userName"], ["ip"] = key.Split(Separator).Last(), ["time"] = DateTime.Now.ToString(Stamp, CultureInfo.InvariantCulture) });
                return Results.Ok();
            });

            // USER$$$$$$CODE$$$$$$WORKPLACE_IP$$$$$$DEVICE_IP: the building whose network the device
            // is on, as a JSON string; "" off the workplace network.
            api.MapGet("WS_CHECKVALID_CHAMCONG/{key}", (string key) =>
            {
                var parts = key.Split(Separator);
                return store.Session(key) == null || parts.Length < 4 ? Results.Unauthorized() : ServerApp.JsonOf(Building(store, parts[2], parts[3]));
            });

            // A punch (the app's TimeKeepingModel), "true" once kept; its building comes from the
            // device's address, and a device off the workplace network gets "false".
            api.MapPost("WS_CHAMCONG_INSERT/{key}", (string key, JsonObject punch) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var building = Building(store, (string)punch["CALVIRIX_IP"], (string)punch["CALVIRIX_SUBIP"]);
                var inOut = (string)punch["CALVIRIX_INOUT"];
                if (building == "" || (inOut != "I" && inOut != "O") || !DateTimeOffset.TryParse((string)punch["CALVIRIX_ATTENDANCE_TIME"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
                    return ServerApp.JsonOf("false");
                lock (store)
                    store.List("punches").Add(new JsonObject
                    {
                        ["userName"] = (string)user["userName"], ["time"] = time.DateTime.ToString(Stamp, CultureInfo.InvariantCulture), ["inOut"] = inOut, ["BLDG_CD"] = building
                    });
                return ServerApp.JsonOf("true");
            });

            // Every punch of the user, oldest first: the day, the time and I or O.
            api.MapGet("WS_CHAMCONG_HISTORY/{key}", (string key) =>
            {
                var user = store.Session(key, Joiner);
                return user == null ? Results.Unauthorized() : ServerApp.JsonOf(Punches(store, user).Select(p => new
                {
                    DateString = Time(p).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), DateTimeString = Time(p).ToString("HH:mm", CultureInfo.InvariantCulture), TypeInOut = (string)p["inOut"]
                }));
            });

            // The lecturer's classes of this term, the latest one they teach in.
            api.MapGet("WS_FACULTYTIMER_CLASS1/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var classes = Rows(store, "facultyClasses", user).ToList();
                var term = classes.Select(c => (string)c["STRM"]).Max();
                return ServerApp.JsonOf(classes.Where(c => (string)c["STRM"] == term).Select(c => new
                {
                    STRM = (string)c["STRM"], STRM_DESCR = (string)c["STRM_DESCR"], NAME = (string)user["name"], CALVIRIX_SUBJECT_NAME = (string)c["CALVIRIX_SUBJECT_NAME"],
                    HINH_THUC_DAY = (string)c["HINH_THUC_DAY"], CLASS_NBR = (string)c["CLASS_NBR"], CLASS_SECTION = (string)c["CLASS_SECTION"]
                }));
            });

            // Every class of the lecturer, a row per class per term, terms ascending.
            api.MapGet("WS_FACULTYTIMER_TERM/{key}", (string key) =>
            {
                var user = store.Session(key);
                return user == null ? Results.Unauthorized() : ServerApp.JsonOf(Rows(store, "facultyClasses", user).OrderBy(c => (string)c["STRM"]).Select(c => new
                {
                    STRM = (string)c["STRM"], STRM_DESCR = (string)c["STRM_DESCR"], CLASS_NBR = (string)c["CLASS_NBR"], CLASS_SECTION = (string)c["CLASS_SECTION"],
                    CALVIRIX_SUBJECT_NAME = (string)c["CALVIRIX_SUBJECT_NAME"], CALVIRIX_FACULTY_NAME = (string)user["name"]
                }));
            });

            // USER$$$$$$CODE$$$$$$STRM$$$$$$CLASS_NBR: the sessions of that class.
            api.MapGet("WS_FACULTYTIMER_HISTORY/{key}", (string key) =>
            {
                var user = store.Session(key);
                var parts = key.Split(Separator);
                return user == null || parts.Length < 4 ? Results.Unauthorized() : ServerApp.JsonOf(Sessions(store, user, parts[2], parts[3]));
            });

            // USER$$$$$$CODE$$$$$$STRM$$$$$$CLASS_NBR$$$$$$I|O$$$$$$WORKPLACE_IP$$$$$$DEVICE_IP: checks in
            // to a new session of the class today, or out of today's open one; "true" once kept.
            api.MapGet("WS_FACULTYTIMER_SUBMIT/{key}", (string key) =>
            {
                var user = store.Session(key);
                var parts = key.Split(Separator);
                if (user == null || parts.Length < 7)
                    return Results.Unauthorized();
                var taught = Rows(store, "facultyClasses", user).Any(c => (string)c["STRM"] == parts[2] && (string)c["CLASS_NBR"] == parts[3]);
                var now = DateTime.Now;
                lock (store)
                {
                    var today = Sessions(store, user, parts[2], parts[3]).FirstOrDefault(s => (string)s["CLASS_ATTEND_DT"] == now.ToString(Day, CultureInfo.InvariantCulture));
                    if (!taught || Building(store, parts[5], parts[6]) == "")
                        return ServerApp.JsonOf("false");
                    if (parts[4] == "I" && today == null)
                        store.List("teachingSessions").Add(new JsonObject
                        {
                            ["userName"] = (string)user["userName"], ["STRM"] = parts[2], ["CLASS_NBR"] = parts[3], ["CLASS_ATTEND_DT"] = now.ToString(Day, CultureInfo.InvariantCulture),
                            ["CALVIRIX_GIOBD_GVDD"] = now.ToString("HH:mm", CultureInfo.InvariantCulture), ["CALVIRIX_GIOKT_GVDD"] = "", ["CALVIRIX_SOTIET_GVDD"] = "", ["CALVIRIX_SOTIET_PDT_DC"] = ""
                        });
                    else if (parts[4] == "O" && today != null && (string)today["CALVIRIX_GIOKT_GVDD"] == "")
                    {
                        // The hours taught run from check-in to check-out; the training office adjusts them later.
                        var begin = DateTime.ParseExact((string)today["CALVIRIX_GIOBD_GVDD"], "HH:mm", CultureInfo.InvariantCulture);
                        today["CALVIRIX_GIOKT_GVDD"] = now.ToString("HH:mm", CultureInfo.InvariantCulture);
                        today["CALVIRIX_SOTIET_GVDD"] = Math.Max(0, (now.TimeOfDay - begin.TimeOfDay).TotalHours).ToString("0.0", CultureInfo.InvariantCulture);
                    }
                    else
                        return ServerApp.JsonOf("false");
                }
                return ServerApp.JsonOf("true");
            });
        }

        /// <summary>
        /// The building code of the workplace network that holds the device's address, when the app
        /// names the workplace's address too; "" for any other address.
        /// </summary>
        internal static string Building(Store store, string workplaceIp, string deviceIp)
        {
            var network = IPAddress.TryParse(deviceIp, out var address)
                ? store.List("workplaceNetworks").OfType<JsonObject>().FirstOrDefault(n => (string)n["CALVIRIX_IP"] == workplaceIp &&
                    IPNetwork.TryParse((string)n["subnet"], out var subnet) && subnet.Contains(address))
                : null;
            return (string)network?["BLDG_CD"] ?? "";
        }

        private static IEnumerable<JsonObject> Rows(Store store, string list, JsonObject user) =>
            user == null ? Enumerable.Empty<JsonObject>() : store.List(list).OfType<JsonObject>().Where(r => (string)r["userName"] == (string)user["userName"]);

        private static IEnumerable<JsonObject> Punches(Store store, JsonObject user) => Rows(store, "punches", user).OrderBy(Time);

        private static DateTime Time(JsonObject punch) => DateTime.ParseExact((string)punch["time"], Stamp, CultureInfo.InvariantCulture);

        private static IEnumerable<JsonObject> Sessions(Store store, JsonObject user, string term, string classNbr) =>
            Rows(store, "teachingSessions", user).Where(s => (string)s["STRM"] == term && (string)s["CLASS_NBR"] == classNbr).ToList();

        private static IResult Today(Store store, string key, bool counted)
        {
            var user = store.Session(key, Joiner);
            if (user == null)
                return Results.Unauthorized();
            var today = Punches(store, user).Where(p => Time(p).Date == DateTime.Today).ToList();
            var ins = today.Where(p => (string)p["inOut"] == "I").ToList();
            var outs = today.Where(p => (string)p["inOut"] == "O").ToList();
            var text = (ins.Count > 0 ? Time(ins[0]).ToString(Stamp, CultureInfo.InvariantCulture) : "1900-01-01 00:00:00") + (counted ? "_" + ins.Count : "");
            if (outs.Count > 0)
                text += Joiner + Time(outs[^1]).ToString(Stamp, CultureInfo.InvariantCulture) + (counted ? "_" + outs.Count : "");
            return ServerApp.JsonOf(text);
        }
    }
}
