// Stand-in for the college's web services: the extras of the home pages: the contacts, the user's
// announcements, the home page's popup, the forbidden app versions, the greeting cards with their
// dynamic values, and the pre-names (F or M).
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class HomeExtras
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            JsonNode Of(string table, string key) => store.Root[table]?[key];

            // Every contact, to anyone: the sign-in page's Help shows them too.
            api.MapGet("hs/Contacts", () => ServerApp.JsonOf(store.List("contacts")));

            // The user's announcements; a user with none gets an empty list.
            api.MapGet("WS_NOTIFICATION_LIST/{key}", (string key) =>
            {
                var user = store.Session(key);
                return user == null ? Results.Unauthorized()
                    : ServerApp.JsonOf(Of("notifications", (string)user["userName"]) ?? new JsonArray());
            });

            // The popup of the user, else the one for all ("all"), else null.
            api.MapGet("WS_POPUP_NV/{key}", (string key) =>
            {
                var user = store.Session(key);
                return user == null ? Results.Unauthorized()
                    : ServerApp.JsonOf(Of("popups", (string)user["userName"]) ?? Of("popups", "all"));
            });

            // The app versions that may no longer be used, for staff ("GV") or students ("SV").
            api.MapGet("Version_fobidden/{userType}", (string userType) =>
                ServerApp.JsonOf(Of("forbiddenVersions", userType) ?? new JsonArray()));

            // The greeting cards for the user type, to the user that the hash proves. Each names the
            // URL of its dynamic value below this API, where {OPRID} stands for the user.
            api.MapPost("hs/MyNotify", (string userType, JsonObject userHash, HttpRequest request) =>
            {
                if (store.HashedUser(userHash) == null)
                    return Results.Unauthorized();
                var path = (request.PathBase + request.Path).Value;
                var root = $"{request.Scheme}://{request.Host}{path.Substring(0, path.IndexOf("/hs/") + 1)}";
                return ServerApp.JsonOf(store.List("myNotify").OfType<JsonObject>()
                    .Where(n => (string)n["userType"] == userType)
                    .Select(n => new { Id = (int)n["Id"], DynamicUrl = root + (string)n["DynamicUrl"], IdTemplate = (int)n["IdTemplate"] }));
            });

            // A greeting card's dynamic value for the user: empty when the user has none.
            api.MapGet("Dynamic/{name}/{oprid}", (string name, string oprid) =>
                ServerApp.Text((string)store.Root["dynamicValues"]?[name]?[oprid.ToUpperInvariant()] ?? ""));

            // A greeting card's template, to the user that the hash proves.
            api.MapPost("hs/Template", (string id, JsonObject userHash) =>
            {
                if (store.HashedUser(userHash) == null)
                    return Results.Unauthorized();
                var template = Of("notifyTemplates", id);
                return template == null ? Results.NotFound() : ServerApp.JsonOf(template);
            });

            // "F" (Ms) or "M" (Mr) for the user, as plain text.
            api.MapGet("PreName/{oprid}", (string oprid) =>
            {
                var preName = (string)Of("preNames", oprid.ToUpperInvariant());
                return preName == null ? Results.NotFound() : ServerApp.Text(preName);
            });
        }
    }
}
