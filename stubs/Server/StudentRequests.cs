// Stand-in for the college's web services: a student's academic-service requests (types with
// their fee, campuses, the academic status) and internship introduction letters (plans, terms,
// internship types of a term, companies of a type).
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public static class StudentRequests
    {
        private const string Failed = "Gửi yêu cầu không thành công";
        private const string Succeeded = "Gửi yêu cầu thành công";
        private const string OtherCompany = "Z-9999999999";

        public static void Map(RouteGroupBuilder api, Store store)
        {
            // Keys are "USER$$$$$$CODE$$$$$$LAST": the language, or the term or type looked up.
            void Get(string route, Func<JsonObject, string, object> answer) =>
                api.MapGet(route + "/{key}", (string key) =>
                {
                    var user = store.Session(key);
                    if (user == null)
                        return Results.Unauthorized();
                    lock (store)
                        return ServerApp.JsonOf(answer(user, key.Split("$$$$$$").ElementAtOrDefault(2)));
                });
            IEnumerable<JsonObject> Rows(string list) => store.List(list).OfType<JsonObject>();
            JsonObject Find(string list, string field, string value) =>
                Rows(list).FirstOrDefault(r => (string)r[field] == value);
            JsonArray OfStudent(JsonObject user, string map) => store.Root[map]?[(string)user["userName"]] as JsonArray;
            IEnumerable<JsonObject> Companies(string type) =>
                Rows("internshipCompanies").Where(c => c["TYPES"].AsArray().Any(t => (string)t == type));

            Get("WS_STUDENT_REQ_CAMPUS", (user, lang) => store.List("campuses"));
            Get("WS_STUDENT_TGT_CAMPUS", (user, lang) => store.List("campuses"));
            Get("WS_STUDENT_REQ_TYPE", (user, lang) => store.List("requestTypes"));

            // "credits#status", the student's academic status.
            api.MapGet("WS_STATUS_HOCVU/{key}", (string key) =>
            {
                var user = store.Session(key);
                var status = user == null ? null : store.Root["academicStatus"]?[(string)user["userName"]];
                return status == null ? Results.NotFound() : ServerApp.JsonOf($"{status["credits"]}#{status["status"]}");
            });

            Get("WS_STUDENT_REQ_HISTORY", (user, lang) =>
                Rows("academicRequests").Where(r => (string)r["OPRID"] == (string)user["userName"]).Select(r => new
                {
                    EMPLID = (string)user["empId"],
                    REQ_NBR = (string)r["REQ_NBR"],
                    REQ_NAME = (string)Find("requestTypes", "REQ_CODE", (string)r["REQ_CODE"])?["REQ_NAME"],
                    STATUS = (string)r["STATUS"],
                    CAMPUS = (string)Find("campuses", "CAMPUS", (string)r["CAMPUS"])?["DESCR"],
                    NGAYKIEMTRA = (string)r["NGAYKIEMTRA"],
                    NGAYHENTRA = (string)r["NGAYHENTRA"]
                }).ToList());

            // Stores a request of a known type for a known campus, as submitted and not yet checked.
            api.MapPost("WS_STUDENT_REQ_ADDNEW", (JsonObject request) =>
            {
                var user = store.Session((string)request["ID"]);
                lock (store)
                {
                    if (user == null || Find("requestTypes", "REQ_CODE", (string)request["REQ_CODE"]) == null ||
                        Find("campuses", "CAMPUS", (string)request["CAMPUS"]) == null)
                        return ServerApp.Text(Failed);
                    request.Remove("ID");
                    request["OPRID"] = (string)user["userName"];
                    request["REQ_NBR"] = Next("academicRequests");
                    request["STATUS"] = "Submitted";
                    store.List("academicRequests").Add(request);
                }
                return ServerApp.Text(Succeeded);
            });

            Get("WS_TGT_ACADPLAN", (user, lang) => OfStudent(user, "academicPlans") ?? new JsonArray());
            Get("WS_TGT_STRM", (user, lang) => store.List("internshipTerms"));
            Get("WS_TGT_HTTT", (user, strm) =>
                Rows("internshipTypes").Where(t => (string)t["STRM"] == strm).Select(t => new { HTTT_TYPE = (string)t["HTTT_TYPE"] }).ToList());
            Get("WS_TGT_COMPANY", (user, type) => Companies(type).Select(c => new { ID = (string)c["ID"], COMPANY_NAME = (string)c["COMPANY_NAME"] }).ToList());

            Get("WS_TGT", (user, lang) =>
                Rows("internshipLetters").Where(r => (string)r["OPRID"] == (string)user["userName"]).Select(r => new
                {
                    REQ_NBR = (string)r["REQ_NBR"],
                    STRM = (string)r["STRM"],
                    TT_TYPE = (string)r["CALVIRIX_HTTT"],
                    COMPANYNAME = (string)r["COMPANYID"] == OtherCompany ? (string)r["DESCR254"]
                        : (string)Find("internshipCompanies", "ID", (string)r["COMPANYID"])?["COMPANY_NAME"],
                    CAMPUS = (string)Find("campuses", "BLDG_CD", (string)r["BLDG_CD"])?["DESCR"],
                    NGAYYEUCAU = (string)r["NGAYYEUCAU"],
                    NGAYKIEMTRA = (string)r["NGAYKIEMTRA"],
                    STATUS = (string)r["STATUS"]
                }).ToList());

            // Stores a letter request whose term, type and company go together; the other company
            // needs its name.
            api.MapPost("WS_TGT_ADDNEW", (JsonObject letter) =>
            {
                var user = store.Session((string)letter["ID"]);
                var company = (string)letter["COMPANYID"];
                lock (store)
                {
                    if (user == null ||
                        !(OfStudent(user, "academicPlans")?.Any(p => (string)p == (string)letter["ACAD_PLAN"]) ?? false) ||
                        !Rows("internshipTypes").Any(t => (string)t["STRM"] == (string)letter["STRM"] && (string)t["HTTT_TYPE"] == (string)letter["CALVIRIX_HTTT"]) ||
                        !Companies((string)letter["CALVIRIX_HTTT"]).Any(c => (string)c["ID"] == company) ||
                        (company == OtherCompany && string.IsNullOrWhiteSpace((string)letter["DESCR254"])) ||
                        Find("campuses", "BLDG_CD", (string)letter["BLDG_CD"]) == null)
                        return ServerApp.Text(Failed);
                    letter.Remove("ID");
                    letter["OPRID"] = (string)user["userName"];
                    letter["REQ_NBR"] = Next("internshipLetters");
                    letter["NGAYYEUCAU"] = DateTime.Today.ToString("dd/MM/yyyy");
                    letter["NGAYKIEMTRA"] = "";
                    letter["STATUS"] = "Submitted";
                    store.List("internshipLetters").Add(letter);
                }
                return ServerApp.Text(Succeeded);
            });

            // The number after the highest of the list, six digits.
            string Next(string list) =>
                (Rows(list).Select(r => int.Parse((string)r["REQ_NBR"])).DefaultIfEmpty(0).Max() + 1).ToString("D6");
        }
    }
}
