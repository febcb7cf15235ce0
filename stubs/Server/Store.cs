// Stand-in for the college's web services: its data, read from data.json at start and changed in
// memory by what the app posts.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace CALVIRIX.Server
{
    public sealed class Store
    {
        private Store(JsonObject root)
        {
            Root = root;
        }

        /// <summary>The whole data; lock the store while changing it.</summary>
        public JsonObject Root { get; }

        public static Store Load(string path) => new Store(JsonNode.Parse(File.ReadAllText(path)).AsObject());

        public string Setting(string name) => (string)Root["settings"][name];

        public JsonArray List(string name) => Root[name] as JsonArray ?? (JsonArray)(Root[name] = new JsonArray());

        public JsonObject User(string userName) =>
            List("users").OfType<JsonObject>().FirstOrDefault(u =>
                string.Equals((string)u["userName"], userName?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The session code that a sign-in gives the user: derived from the user and the server's
        /// key, so it holds for as long as the key does.
        /// </summary>
        public string CodeOf(JsonObject user)
        {
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Setting("sessionKey")));
            var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(((string)user["userName"]).ToUpperInvariant()));
            return Convert.ToHexString(hash, 0, 5);
        }

        /// <summary>
        /// The user of a UserHash (user name, e-mail, hash) when the e-mail is that user's and the
        /// hash is the app's HMAC of it under the shared secret key, else null.
        /// </summary>
        public JsonObject HashedUser(JsonObject userHash)
        {
            var user = User((string)userHash?["UserName"]);
            var email = (string)userHash?["Email"] ?? "";
            if (user == null || !email.StartsWith((string)user["userName"] + "@", StringComparison.OrdinalIgnoreCase))
                return null;
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Setting("secretKey")));
            var hash = Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(email))).ToLowerInvariant();
            return hash == (string)userHash["Hash"] ? user : null;
        }

        /// <summary>The user of a "USER{separator}CODE" key when the code is that user's, else null.</summary>
        public JsonObject Session(string key, string separator = "$$$$$$")
        {
            var parts = (key ?? "").Split(separator);
            if (parts.Length < 2)
                return null;
            var user = User(parts[0]);
            return user != null && CodeOf(user) == parts[1] ? user : null;
        }
    }
}
