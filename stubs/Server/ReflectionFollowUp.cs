// Stand-in for the college's web services: what follows a reflection ticket: its discussion, the
// staff's answers with a picture, the tickets waiting for a staff member's answer, and the ticket's
// pictures by URL.
using System.Globalization;
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class ReflectionFollowUp
    {
        private const string Separator = "$$$CALVIRIX$$$";

        public static void Map(RouteGroupBuilder api, Store store)
        {
            // USER$$$$$$CODE$$$$$$REQ_NBR: the ticket's comments, oldest first, one line each.
            api.MapGet("WS_STUDENT_REFLECTION_DISCUSSION/{key}", (string key) =>
            {
                lock (store)
                {
                    var ticket = SessionTicket(store, key);
                    if (ticket == null)
                        return Results.NotFound();
                    return ServerApp.JsonOf(Comments(ticket).Select(c =>
                        $"{Date(c["DATE"])} {store.User((string)c["OPRID"])?["name"]} ({c["OPRID"]}): {c["DESCRLONG"]}").ToList());
                }
            });

            // A comment (PhanAnhComment) of a known user on a ticket.
            api.MapPost("WS_STUDENT_REFLECTION_COMMENT_SUBMIT", (JsonObject comment) =>
            {
                var user = store.User((string)comment["OPRID"]);
                var text = ((string)comment["DESCRLONG"])?.Trim() ?? "";
                lock (store)
                {
                    var ticket = Reflection.Ticket(store, (string)comment["REQ_NBR"]);
                    if (user == null || ticket == null || text.Length == 0)
                        return ServerApp.JsonOf("fail");
                    Comments(ticket).Add(new JsonObject
                    {
                        ["OPRID"] = (string)user["userName"],
                        ["DATE"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
                        ["DESCRLONG"] = text
                    });
                }
                return ServerApp.JsonOf("Success");
            });

            // The longest answer.
            api.MapGet("WS_STUDENT_REFLECTION_ANSWER_SETTING/{key}", (string key) => store.Session(key) == null
                ? Results.Unauthorized()
                : ServerApp.JsonOf(store.Setting("reflectionAnswerMax")));

            // The tickets waiting for the user's answer, oldest first.
            api.MapGet("WS_STUDENT_REFLECTION_ANSWER/{key}", (string key) =>
            {
                var user = store.Session(key);
                if (user == null)
                    return Results.Unauthorized();
                lock (store)
                    return ServerApp.JsonOf(Reflection.Pending(store, user)
                        .OrderBy(t => (string)t["DATE"]).ThenBy(t => (string)t["REQ_NUMBER"])
                        .Select(t => Reflection.Info(store, t)).ToList());
            });

            // The answer (PhanAnhCommentImage) of a user who handles the ticket's category, to a
            // ticket not yet answered, within the longest answer; with the uploaded picture if any.
            api.MapPost("WS_STUDENT_REFLECTION_COMMENT_IMAGE_SUBMIT", (JsonObject answer) =>
            {
                var user = store.User((string)answer["OPRID"]);
                var text = ((string)answer["DESCRLONG"])?.Trim() ?? "";
                var picture = (string)answer["ATTACHSYSFILENAME"] ?? "";
                lock (store)
                {
                    var ticket = user == null ? null : Reflection.Pending(store, user)
                        .FirstOrDefault(t => (string)t["REQ_NUMBER"] == (string)answer["REQ_NBR"]);
                    if (ticket == null || text.Length == 0 || text.Length > int.Parse(store.Setting("reflectionAnswerMax")))
                        return ServerApp.JsonOf("fail");
                    ticket["ANSWER"] = text;
                    ticket["ANSWER_IMG"] = picture.Length == 0 ? new JsonArray() : new JsonArray(new JsonObject
                    {
                        ["ATTACHSYSFILENAME"] = picture,
                        ["ATTACHUSERFILE"] = (string)answer["ATTACHUSERFILE"] ?? picture
                    });
                }
                return ServerApp.JsonOf("Success");
            });

            // USER$$$$$$CODE$$$$$$REQ_NBR: the URLs of the ticket's pictures, each followed by
            // $$$CALVIRIX$$$ and 0 for the student's, 1 for the answer's.
            api.MapGet("WS_STUDENT_REFLECTION_MEDIA_CUSTOM/{key}", (string key, HttpRequest request) =>
            {
                var path = (request.PathBase + request.Path).Value;
                var files = $"{request.Scheme}://{request.Host}{path.Substring(0, path.IndexOf("/WS_STUDENT_REFLECTION_MEDIA_CUSTOM/") + 1)}ReflectionFiles/";
                IEnumerable<string> Pictures(JsonNode list, string flag) => (list as JsonArray ?? new JsonArray())
                    .Select(p => files + Uri.EscapeDataString((string)p["ATTACHSYSFILENAME"]) + Separator + flag);
                lock (store)
                {
                    var ticket = SessionTicket(store, key);
                    if (ticket == null)
                        return Results.NotFound();
                    return ServerApp.JsonOf(Pictures(ticket["CALVIRIX_PHANANH_IMG"], "0").Concat(Pictures(ticket["ANSWER_IMG"], "1")).ToList());
                }
            });
        }

        /// <summary>The ticket of a "USER$$$$$$CODE$$$$$$REQ_NBR" key when the code is the user's, else null.</summary>
        private static JsonObject SessionTicket(Store store, string key)
        {
            var parts = key.Split("$$$$$$");
            return store.Session(key) != null && parts.Length > 2 ? Reflection.Ticket(store, parts[2].Trim()) : null;
        }

        /// <summary>A comment's time, stored yyyy-MM-dd HH:mm, as dd/MM/yyyy HH:mm.</summary>
        private static string Date(JsonNode stored) =>
            DateTime.ParseExact((string)stored, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture).ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);

        private static JsonArray Comments(JsonObject ticket) =>
            ticket["COMMENTS"] as JsonArray ?? (JsonArray)(ticket["COMMENTS"] = new JsonArray());
    }
}
