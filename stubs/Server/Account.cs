// Stand-in for the college's web services: sign-in, roles, logging, dev accounts and the help
// desk's support staff.
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class Account
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            // "true" and the session code, as a JSON string, for a right password posted in the form.
            api.MapPost("WS_AUTHENTICATE", async (HttpRequest request) =>
            {
                var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
                string u = form["u"], p = form["p"];
                var user = store.User(u);
                var right = user != null && !string.IsNullOrEmpty(p) && (string)user["password"] == p;
                return ServerApp.JsonOf(right ? "true" + store.CodeOf(user) : "false");
            });

            // The role as a JSON string: "STD" for a student, "EMP" for staff.
            api.MapGet("WS_ROLE/{key}", (string key) =>
            {
                var user = store.Session(key);
                return user == null ? Results.Unauthorized() : ServerApp.JsonOf((string)user["role"]);
            });

            // isFaculty#isDean#isApproved#empId#name#isManageFood#isConsumeFood#viewReportSupport
            api.MapGet("EmpRole/{key}", (string key) =>
            {
                var user = store.Session(key, "$$CALVIRIX$$");
                if (user == null)
                    return Results.Unauthorized();
                string Flag(string name) => (bool?)user[name] == true ? "true" : "false";
                return ServerApp.Text(string.Join("#", Flag("isFaculty"), Flag("isDean"), Flag("isApproved"),
                    (string)user["empId"], (string)user["name"], Flag("isManageFood"), Flag("isConsumeFood"),
                    Flag("viewReportSupport")));
            });

            api.MapGet("LogLevel", () => ServerApp.Text(store.Setting("logLevel")));

            api.MapPost("Log", (JsonObject log) =>
            {
                lock (store)
                    store.List("logs").Add(log);
                return Results.Ok();
            });

            // The dev accounts, to a caller that gives the web-service code.
            api.MapGet("WS_DEV_ACCOUNTS/{key}", (string key) =>
            {
                var parts = key.Split("$$$$$$");
                if (parts.Length < 2 || parts[1] != store.Setting("wsCode"))
                    return Results.Unauthorized();
                return ServerApp.JsonOf(store.List("devAccounts"));
            });

            // The support staff, of one campus and department when these are given.
            api.MapGet("hs/Supporters", (string bldgCd, string deptId) =>
                ServerApp.JsonOf(store.List("supporters").OfType<JsonObject>().Where(s =>
                    (string.IsNullOrEmpty(bldgCd) || string.Equals((string)s["CALVIRIX_BLDG_CD"], bldgCd, StringComparison.OrdinalIgnoreCase)) &&
                    (string.IsNullOrEmpty(deptId) || ((string)s["DeptID"]).StartsWith(deptId, StringComparison.OrdinalIgnoreCase)))));
        }
    }
}
