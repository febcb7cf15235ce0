// Stand-in for Xamarin.Essentials: the app's version, the launcher and the network state of the
// phone that stubs/Host plays.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        /// <summary>The version name the Android head ships with.</summary>
        public static string VersionString => "1.0";
    }

    public static class Launcher
    {
        /// <summary>The phone hands the URI to another app; the host listens here.</summary>
        public static event Action<Uri> Opened;

        public static Task OpenAsync(Uri uri)
        {
            Opened?.Invoke(uri);
            return Task.CompletedTask;
        }
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>The host's phone is always online: it reaches the college's server stand-in.</summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    /// <summary>Named by a `using static`; no member of it is called.</summary>
    public static class Permissions
    {
    }
}
