using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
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

        /// <summary>
        /// The Monday of next week, at midnight: the first Monday after today.
        /// </summary>
        public static DateTime GetNextMonday()
        {
            var days = ((int)DayOfWeek.Monday - (int)DateTime.Today.DayOfWeek + 7) % 7;
            return DateTime.Today.AddDays(days == 0 ? 7 : days);
        }

        /// <summary>
        /// The device's address on its network: the first IPv4 address of a Wi-Fi or Ethernet
        /// interface, else "0.0.0.0".
        /// </summary>
        public static string LocalIpAddress()
        {
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Wireless80211 &&
                    networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet &&
                    !networkInterface.Name.StartsWith("wlan") && !networkInterface.Name.StartsWith("eth"))
                    continue;
                foreach (var ip in networkInterface.GetIPProperties().UnicastAddresses)
                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        return ip.Address.ToString();
            }
            return "0.0.0.0";
        }
    }
}
