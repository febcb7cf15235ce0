// Stand-in for the college's web services: the canteen. Staff register for lunch by day and
// campus, check in at the canteen by its QR code (or a manager checks them in) and rate the lunch
// they had; a registration can be moved or cancelled until the edit window closes. Managers see
// every registration and rating. Each user is proven by the hash of their e-mail.
using System.Globalization;
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class Canteen
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            // The campuses whose canteen serves lunch, to a signed-in user.
            api.MapGet("hs/FoodConfig", (string userName, string code) =>
                store.Session($"{userName}$$$$$${code}") == null ? Results.Unauthorized() : ServerApp.JsonOf(store.List("foodConfig")));

            api.MapPost("hs/FoodToday", (JsonObject userHash) =>
            {
                lock (store)
                {
                    var today = Find(store, store.HashedUser(userHash), DateTime.Today);
                    return today == null ? Results.NotFound() : ServerApp.JsonOf(Response(today));
                }
            });

            api.MapPost("hs/FoodHistory", (bool withCancelled, JsonObject userHash) =>
            {
                var user = store.HashedUser(userHash);
                if (user == null)
                    return Results.Unauthorized();
                lock (store)
                    return ServerApp.JsonOf(Registrations(store).Where(r => ServerApp.Same(r["UserName"], user["userName"]) &&
                        (withCancelled || !Cancelled(r))).Select(Response).ToList());
            });

            // Registers each day of a user whose hash is right, at a campus of the canteen, from
            // today on, unless the day is taken; answers the days refused.
            api.MapPost("hs/FoodRegister", (JsonArray days) =>
            {
                var refused = new List<string>();
                lock (store)
                    foreach (var day in days.OfType<JsonObject>())
                    {
                        var user = Hashed(store, day);
                        var date = Day(day["DateReg"]);
                        var taken = user == null ? null : Registrations(store).FirstOrDefault(r =>
                            ServerApp.Same(r["UserName"], user["userName"]) && Day(r["DateReg"]) == date);
                        if (user == null || date < DateTime.Today || Config(store, (string)day["Campus"]) == null ||
                            (taken != null && !Cancelled(taken)))
                        {
                            refused.Add(date.ToString("dd-MM-yyyy"));
                            continue;
                        }
                        store.List("foodRegistrations").Remove(taken);
                        store.List("foodRegistrations").Add(new JsonObject
                        {
                            ["UserName"] = (string)user["userName"], ["DateReg"] = date.ToString("yyyy-MM-dd"),
                            ["Campus"] = ((string)day["Campus"]).ToUpperInvariant(), ["Status"] = "register", ["RatePoint"] = "", ["IsCancel"] = "0"
                        });
                    }
                return ServerApp.JsonOf(refused);
            });

            // The user checked in rates that lunch once, 1 to 5; answers the point kept.
            api.MapPost("hs/FoodRate", (JsonObject rate) =>
            {
                lock (store)
                {
                    var registration = Find(store, Hashed(store, rate), Day(rate["DateReg"]));
                    var point = (string)rate["RatePoint"];
                    if (registration == null || (string)registration["Status"] != "checkin" ||
                        !string.IsNullOrEmpty((string)registration["RatePoint"]) || !new[] { "1", "2", "3", "4", "5" }.Contains(point))
                        return ServerApp.JsonOf("");
                    registration["RatePoint"] = point;
                    registration["RateNote"] = (string)rate["RateNote"];
                    return ServerApp.JsonOf(point);
                }
            });

            // Cancels a registration, or moves it to another campus of the canteen, while the
            // edit window is open; answers the day cancelled or the campus.
            api.MapPost("hs/FoodEdit", (JsonObject edit) =>
            {
                lock (store)
                {
                    var registration = Find(store, Hashed(store, edit), Day(edit["DateReg"]));
                    if (registration == null || !Editable(store, Day(registration["DateReg"])))
                        return ServerApp.JsonOf("");
                    if ((bool?)edit["IsCancel"] == true)
                    {
                        registration["IsCancel"] = "1";
                        registration["ResonCancel"] = (string)edit["ResonCancel"];
                        return ServerApp.JsonOf((string)Response(registration)["DateRegString"]);
                    }
                    var campus = Config(store, (string)edit["Campus"]);
                    if (campus == null)
                        return ServerApp.JsonOf("");
                    registration["Campus"] = (string)campus["Building"];
                    return ServerApp.JsonOf((string)campus["Building"]);
                }
            });

            // The registrations in force of every user from FromDate (else today) to ToDate, by
            // day, to a canteen manager.
            api.MapPost("hs/FoodReport", (JsonObject request) =>
            {
                if (!Manager(store, request["UserName"]))
                    return Results.Unauthorized();
                var from = request["FromDate"] == null ? DateTime.Today : Day(request["FromDate"]);
                var to = request["ToDate"] == null ? DateTime.MaxValue : Day(request["ToDate"]);
                lock (store)
                    return ServerApp.JsonOf(Registrations(store).Where(r => !Cancelled(r) && Day(r["DateReg"]) >= from && Day(r["DateReg"]) <= to)
                        .OrderBy(r => Day(r["DateReg"])).ThenBy(r => (string)r["UserName"]).Select(Response).ToList());
            });

            // The rated lunches of a campus, newest first, to a canteen manager.
            api.MapPost("hs/FoodReportRate", (JsonObject request) =>
            {
                if (!Manager(store, request["UserName"]))
                    return Results.Unauthorized();
                lock (store)
                    return ServerApp.JsonOf(Registrations(store).Where(r => !Cancelled(r) && ServerApp.Same(r["Campus"], request["OnCampus"]) &&
                        !string.IsNullOrEmpty((string)r["RatePoint"])).OrderByDescending(r => Day(r["DateReg"])).Select(Response).ToList());
            });

            // Checks in the user whose hash is right, by themselves or by a canteen manager, to
            // today's lunch at the campus they registered for; answers the check-in code, or "".
            api.MapPost("FoodCheckin", (JsonObject checkIn) =>
            {
                var user = Hashed(store, checkIn);
                if (user == null || !(ServerApp.Same(checkIn["CheckInBy"], user["userName"]) || Manager(store, checkIn["CheckInBy"])))
                    return ServerApp.JsonOf("");
                lock (store)
                {
                    var registration = Find(store, user, DateTime.Today);
                    if (registration == null || !ServerApp.Same(registration["Campus"], checkIn["CampusCheckIn"]) || (string)registration["Status"] == "checkin")
                        return ServerApp.JsonOf("");
                    var served = Registrations(store).Count(r => Day(r["DateReg"]) == DateTime.Today &&
                        ServerApp.Same(r["Campus"], registration["Campus"]) && (string)r["Status"] == "checkin");
                    var code = $"{registration["Campus"]}-{served + 1:D4}";
                    registration["Status"] = "checkin";
                    registration["Code"] = code;
                    registration["CheckInBy"] = ((string)checkIn["CheckInBy"]).ToUpperInvariant();
                    return ServerApp.JsonOf(code);
                }
            });
        }

        /// <summary>
        /// Every registration. The seed gives its days from today ("day"); they become dates on
        /// first use.
        /// </summary>
        private static IEnumerable<JsonObject> Registrations(Store store)
        {
            var registrations = store.List("foodRegistrations").OfType<JsonObject>().ToList();
            foreach (var seed in registrations.Where(r => r["day"] != null))
            {
                seed["DateReg"] = DateTime.Today.AddDays((int)seed["day"]).ToString("yyyy-MM-dd");
                seed.Remove("day");
            }
            return registrations;
        }

        /// <summary>The user's registration in force (not cancelled) of that day, else null.</summary>
        private static JsonObject Find(Store store, JsonObject user, DateTime date) => user == null ? null :
            Registrations(store).FirstOrDefault(r => ServerApp.Same(r["UserName"], user["userName"]) && Day(r["DateReg"]) == date && !Cancelled(r));

        /// <summary>The user of a user name and the hash of their e-mail at the college's domain.</summary>
        private static JsonObject Hashed(Store store, JsonNode body) => store.HashedUser(new JsonObject
        {
            ["UserName"] = (string)body["UserName"], ["Email"] = $"{body["UserName"]}@{store.Setting("mailDomain")}",
            ["Hash"] = (string)body["Hash"]
        });

        private static bool Manager(Store store, JsonNode userName) => (bool?)store.User((string)userName)?["isManageFood"] == true;

        private static JsonObject Config(Store store, string campus) =>
            store.List("foodConfig").OfType<JsonObject>().FirstOrDefault(c => ServerApp.Same(c["Building"], campus));

        /// <summary>
        /// A registration can be changed until hour EditHour of the day EditDay + 1 days before it.
        /// </summary>
        private static bool Editable(Store store, DateTime date)
        {
            var config = store.List("foodConfig").First();
            var last = DateTime.Today.AddDays((int)config["EditDay"] + 1);
            return date > last || (date == last && DateTime.Now.Hour < (int)config["EditHour"]);
        }

        private static bool Cancelled(JsonNode registration) => (string)registration["IsCancel"] == "1";

        private static DateTime Day(JsonNode value) => DateTime.Parse((string)value, CultureInfo.InvariantCulture).Date;

        /// <summary>A registration as the app reads it.</summary>
        private static JsonObject Response(JsonObject registration)
        {
            var answer = registration.DeepClone().AsObject();
            answer["DateRegString"] = Day(registration["DateReg"]).ToString("dd-MM-yyyy");
            answer["IsCheckIn"] = (string)registration["Status"] == "checkin";
            answer["IsShowIconCancel"] = Cancelled(registration);
            return answer;
        }
    }
}
