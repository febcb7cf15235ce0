// Stand-in for the college's web services: the event calendar and its QR check-in, the policy
// documents, the videos and the gifts collected by QR code.
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class Events
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            // The events that have not ended yet. An event's start is given as days from today and
            // a time of day, so the seed's calendar stays current.
            api.MapGet("erp/Events", () => ServerApp.JsonOf(store.List("events").OfType<JsonObject>()
                .Where(e => End(e) > DateTime.Now)
                .Select(e => new
                {
                    Title = (string)e["title"], Image = (string)e["image"], StartTimeString = Start(e), StartDate = Start(e),
                    Location = (string)e["location"], Link = (string)e["link"]
                })));

            // The check-in of the signed-in user to an event, while it runs; a message in Vietnamese.
            api.MapPost("WS_EVENT_QR", (JsonObject body) =>
            {
                var user = store.Session($"{body["UserName"]}$$$$$${body["Code"]}");
                if (user == null)
                    return Results.Unauthorized();
                var ev = store.List("events").OfType<JsonObject>().FirstOrDefault(e => (string)e["eventId"] == ((string)body["EventId"])?.Trim());
                if (ev == null)
                    return ServerApp.JsonOf("Không tìm thấy sự kiện");
                if (DateTime.Now < Start(ev) || DateTime.Now > End(ev))
                    return ServerApp.JsonOf("Ngoài thời gian diễn ra sự kiện");
                lock (store)
                    store.List("eventCheckins").Add(new JsonObject
                    {
                        ["eventId"] = (string)ev["eventId"], ["userName"] = (string)user["userName"],
                        ["descr"] = (string)body["Descr"], ["time"] = DateTime.Now
                    });
                return ServerApp.JsonOf("Điểm danh thành công");
            });

            // The policy documents of a user type, to a signed-in user: key USER$$$$$$CODE$$$$$$TYPE.
            api.MapGet("PageLet/{key}", (string key) =>
            {
                var parts = key.Split("$$$$$$");
                if (store.Session(key) == null || parts.Length < 3)
                    return Results.Unauthorized();
                return ServerApp.JsonOf(store.List("policies").OfType<JsonObject>().Where(p => (string)p["userType"] == parts[2]));
            });

            api.MapGet("Videos", () => ServerApp.JsonOf(store.List("videos")));

            // A gift of the seed's list, given once to a user whose hash is right: its code, or "".
            api.MapPost("GiftCheckin", (JsonObject body) =>
            {
                var user = store.HashedUser(new JsonObject
                {
                    ["UserName"] = (string)body["UserName"], ["Email"] = $"{body["UserName"]}@{store.Setting("mailDomain")}",
                    ["Hash"] = (string)body["Hash"]
                });
                if (user == null)
                    return Results.Unauthorized();
                bool Same(JsonNode a, JsonNode b, string name) => ServerApp.Same(a[name], b[name]);
                bool IsGift(JsonObject g) => Same(g, body, "Campus") && Same(g, body, "Type") && Same(g, body, "Target");
                lock (store)
                {
                    var gift = store.List("gifts").OfType<JsonObject>().FirstOrDefault(IsGift);
                    var given = store.List("giftCheckins").OfType<JsonObject>().Where(IsGift).ToList();
                    if (gift == null || given.Any(g => Same(g, user, "userName")))
                        return ServerApp.JsonOf("");
                    var code = $"{gift["Type"]}-{given.Count + 1:D4}";
                    store.List("giftCheckins").Add(new JsonObject
                    {
                        ["Campus"] = (string)gift["Campus"], ["Type"] = (string)gift["Type"], ["Target"] = (string)gift["Target"],
                        ["userName"] = (string)user["userName"], ["createdBy"] = (string)body["CreatedBy"],
                        ["createdFrom"] = (string)body["CreatedFrom"], ["code"] = code, ["time"] = DateTime.Now
                    });
                    return ServerApp.JsonOf(code);
                }
            });
        }

        private static DateTime Start(JsonObject e) =>
            DateTime.Today.AddDays((int)e["day"]).Add(TimeSpan.Parse((string)e["at"]));

        private static DateTime End(JsonObject e) => Start(e).AddHours((double)e["hours"]);
    }
}
