// Stand-in for the college's web services: the student handbook's links, the clubs, and the
// booking of rooms (buildings, time slots and the bookings made).
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class Handbook
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            // Each list, to a signed-in user ("USER$$$$$$CODE").
            foreach (var (route, list) in new[] { ("HandBookLink", "handbookLinks"), ("ClubList", "clubs"),
                         ("RoomLocation", "roomLocations"), ("TimeRange", "timeRange") })
                api.MapGet(route + "/{key}", (string key) =>
                    store.Session(key) == null ? Results.Unauthorized() : ServerApp.JsonOf(store.List(list)));

            // Stores a booking of the user's; a building already booked that day at an overlapping
            // time is refused.
            api.MapPost("BookRoom", (JsonObject booking) =>
            {
                if (store.Session($"{booking["OPRID"]}$$$$$${booking["CODE"]}") == null)
                    return Results.Unauthorized();
                if (!TimeSpan.TryParse((string)booking["MEETING_TIME_START"], out var start) ||
                    !TimeSpan.TryParse((string)booking["MEETING_TIME_END"], out var end))
                    return Results.BadRequest();
                lock (store)
                {
                    var taken = store.List("roomBookings").OfType<JsonObject>().Any(b =>
                        (string)b["BLDG_CD"] == (string)booking["BLDG_CD"] &&
                        (string)b["DATE_FROM"] == (string)booking["DATE_FROM"] &&
                        TimeSpan.Parse((string)b["MEETING_TIME_START"]) < end &&
                        start < TimeSpan.Parse((string)b["MEETING_TIME_END"]));
                    if (taken)
                        return Results.Conflict();
                    store.List("roomBookings").Add(booking);
                }
                return Results.Ok();
            });
        }
    }
}
