// Stand-in for the college's web services: staff absence. The leave balances, the requests, the
// absence types and the holidays; a new request waits for the user's approver, whose decision
// sets its status and, for approved annual ("NP") or sick ("NO") leave, lowers the balance.
using System.Globalization;
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class Absence
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            // The user's balances and requests, the absence types and the holidays.
            api.MapGet("WS_ABSENSE_REQUEST/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                var userName = (string)user["userName"];
                lock (store)
                    return ServerApp.JsonOf(new JsonObject
                    {
                        ["RemainingLeave"] = Data(store)["balances"][userName]?.DeepClone() ?? new JsonObject(),
                        ["AbsenseRequestHistory"] = new JsonArray(Requests(store).OfType<JsonObject>()
                            .Where(r => (string)r["OPRID"] == userName).Select(r => r.DeepClone()).ToArray()),
                        ["AbsenseTypes"] = Data(store)["types"].DeepClone(),
                        ["Holidays"] = Data(store)["holidays"].DeepClone()
                    });
            });

            // "true" once stored as submitted, "duplicate" when it overlaps a request that was not
            // denied, "false" for a wrong user, code, type, name, reason or range.
            api.MapPost("WS_ABSENSE_REQUEST", (JsonObject absence) =>
            {
                var user = store.Session((string)absence["OPRID"] + "$$$$$$" + (string)absence["CODE"]);
                if (user == null)
                    return ServerApp.Text("false");
                var userName = (string)user["userName"];
                var start = Date(absence["StartDate"]);
                var end = Date(absence["EndDate"]);
                lock (store)
                {
                    var type = Data(store)["types"].AsObject().Select(t => t.Value)
                        .FirstOrDefault(t => (string)t["ABS_TYPE_OPTN"] == (string)absence["ABS_TYPE_OPTN"]);
                    var pinTake = type?["PinTakes"][(string)absence["PIN_NUM"] ?? ""];
                    var reason = type?["AbsenseReasons"][(string)absence["ABSENCE_REASON"] ?? ""];
                    if (pinTake == null || reason == null || end < start)
                        return ServerApp.Text("false");
                    var requests = Requests(store);
                    if (requests.OfType<JsonObject>().Any(r => (string)r["OPRID"] == userName && (string)r["WF_STATUS"] != "D"
                        && Date(r["BGN_DT"]) <= end && start <= Date(r["END_DT"])))
                        return ServerApp.Text("duplicate");
                    requests.Add(new JsonObject
                    {
                        ["TRANSACTION_NBR"] = requests.Select(r => (int)r["TRANSACTION_NBR"]).DefaultIfEmpty().Max() + 1,
                        ["OPRID"] = userName,
                        ["APPROVER"] = (string)Data(store)["approvers"][userName],
                        ["EMP_NAME"] = (string)user["name"],
                        ["BGN_DT"] = start.ToString("s"),
                        ["END_DT"] = end.ToString("s"),
                        ["PIN_TAKE_NUM_DESCR"] = (string)pinTake["DESCR"],
                        ["ABSENCE_REASON"] = (string)reason["ABSENCE_REASON"],
                        ["ABSENCE_REASON_DESCR"] = (string)reason["DESCR"],
                        ["DURATION_ABS"] = Days(store, start, end, (string)absence["PartialDays"]) * 8,
                        ["WF_STATUS"] = "S",
                        ["EMP_COMMENTS"] = (string)absence["RequesterComments"],
                        ["COMMENTS"] = ""
                    });
                    return ServerApp.Text("true");
                }
            });

            // The submitted requests waiting for this approver, each with the approver and code
            // that the decision is then sent with.
            api.MapGet("WS_ABSENSE_APPROVAL/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                lock (store)
                    return ServerApp.JsonOf(new JsonArray(Requests(store).OfType<JsonObject>()
                        .Where(r => (string)r["APPROVER"] == (string)user["userName"] && (string)r["WF_STATUS"] == "S")
                        .Select(r =>
                        {
                            var approval = r.DeepClone().AsObject();
                            approval["OPRID"] = (string)user["userName"];
                            approval["CODE"] = key.Split("$$$$$$")[1];
                            return (JsonNode)approval;
                        }).ToArray()));
            });

            // "true" once the approver's decision is stored: ACTION "A" approves, anything else
            // denies; "false" for a wrong approver or code, or a request not waiting for them.
            api.MapPost("WS_ABSENSE_APPROVAL", (JsonObject approval) =>
            {
                var user = store.Session((string)approval["OPRID"] + "$$$$$$" + (string)approval["CODE"]);
                if (user == null)
                    return ServerApp.Text("false");
                lock (store)
                {
                    var request = Requests(store).OfType<JsonObject>().FirstOrDefault(r =>
                        (int)r["TRANSACTION_NBR"] == (int?)approval["TRANSACTION_NBR"]
                        && (string)r["APPROVER"] == (string)user["userName"] && (string)r["WF_STATUS"] == "S");
                    if (request == null)
                        return ServerApp.Text("false");
                    var approved = (string)approval["ACTION"] == "A";
                    request["WF_STATUS"] = approved ? "A" : "D";
                    request["COMMENTS"] = (string)approval["COMMENTS"] ?? "";
                    request["ACTION_DT"] = (string)approval["ACTION_DT"];
                    var balance = Data(store)["balances"][(string)request["OPRID"]]?.AsObject();
                    var reason = (string)request["ABSENCE_REASON"];
                    if (approved && balance != null && balance[reason] != null)
                        balance[reason] = (double)balance[reason] - (double)request["DURATION_ABS"] / 8;
                    return ServerApp.Text("true");
                }
            });
        }

        private static JsonObject Data(Store store) => store.Root["absence"].AsObject();

        private static JsonArray Requests(Store store) => Data(store)["requests"].AsArray();

        private static DateTime Date(JsonNode value) =>
            DateTimeOffset.Parse((string)value, CultureInfo.InvariantCulture).DateTime.Date;

        /// <summary>
        /// The working days from start to end, weekends and holidays left out, less the partial
        /// days: half of each day for "A", half a day for "S" or "E", a day for "B" (half on one day).
        /// </summary>
        private static double Days(Store store, DateTime start, DateTime end, string partialDays)
        {
            var holidays = Data(store)["holidays"].AsArray().Select(Date).ToHashSet();
            double days = 0;
            for (var day = start; day <= end; day = day.AddDays(1))
                if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday && !holidays.Contains(day))
                    days++;
            switch (partialDays)
            {
                case "A": return days / 2;
                case "S":
                case "E": return days - 0.5;
                case "B": return days - (start == end ? 0.5 : 1);
                default: return days;
            }
        }
    }
}
