// Stand-in for the college's web services: the core. It loads data.json, serves every area below
// the API base and the test API base alike, and answers from that data and the request.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class ServerApp
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            PropertyNameCaseInsensitive = true
        };

        public static WebApplication Build(string[] args, string dataPath = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var store = Store.Load(dataPath ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            foreach (var api in new[] { "api", "apitest" })
            {
                var group = app.MapGroup(api);
                Account.Map(group, store);
                Events.Map(group, store);
                Absence.Map(group, store);
                Support.Map(group, store);
                HomeExtras.Map(group, store);
                TimeKeeping.Map(group, store);
                Schedule.Map(group, store);
                Handbook.Map(group, store);
                Reflection.Map(group, store);
                ReflectionFollowUp.Map(group, store);
                Feedback.Map(group, store);
                Planner.Map(group, store);
                StudentRequests.Map(group, store);
                Faculty.Map(group, store);
                Canteen.Map(group, store);
                StudentRecords.Map(group, store);
            }
            return app;
        }

        /// <summary>A JSON answer, with text such as "thành công" sent as it is.</summary>
        public static IResult JsonOf(object value) =>
            Results.Text(JsonSerializer.Serialize(value, Json), "application/json; charset=utf-8");

        /// <summary>A plain text answer.</summary>
        public static IResult Text(string value) => Results.Text(value, "text/plain; charset=utf-8");

        /// <summary>Two codes or names alike but for case.</summary>
        public static bool Same(JsonNode a, JsonNode b) =>
            string.Equals((string)a, (string)b, StringComparison.OrdinalIgnoreCase);

        /// <summary>An amount of money as the app shows it: 1,234,500.</summary>
        public static string Money(long amount) => amount.ToString("#,##0", CultureInfo.InvariantCulture);
    }
}
