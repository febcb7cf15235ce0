using System.Security.Cryptography;
using System.Text;

namespace CALVIRIX.Helpers
{
    public static class Util
    {
        /// <summary>
        /// The HMAC-SHA256 of the text under the key, as lower-case hex. The services check a
        /// user's e-mail with it.
        /// </summary>
        public static string GenerateHashKey(string text, string key)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? string.Empty)))
            {
                var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                var sb = new StringBuilder();
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
