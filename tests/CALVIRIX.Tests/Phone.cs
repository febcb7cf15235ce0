using System;
using System.IO;
using System.Linq;
using CALVIRIX.Helpers;
using CALVIRIX.Host;
using CALVIRIX.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Plugin.FirebasePushNotification;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALVIRIX.Tests
{
    /// <summary>
    /// A new phone with the app installed, and the college's server stand-in on a free port: the
    /// app starts through the host's driver with no stored settings.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly WebApplication _server;
        private readonly string _data = Directory.CreateTempSubdirectory("calvirix-").FullName;

        public Phone()
        {
            _server = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _server.StartAsync().GetAwaiter().GetResult();
            Store = _server.Services.GetRequiredService<Store>();
            ServerMoved(false);
            Environment.SetEnvironmentVariable("CALVIRIX_DATA", _data);
            Constant.Path.ReBuildMode(false);
            CrossFirebasePushNotification.Current.UnsubscribeAll();
            Start();
        }

        public Store Store { get; }

        public Driver Driver { get; private set; }

        /// <summary>What the last command left on screen.</summary>
        public string Screen { get; private set; }

        /// <summary>Starts the app again, as after the phone closed it, or as from a notification.</summary>
        public string Start(string notification = null)
        {
            Driver?.Dispose();
            Driver = new Driver();
            return Screen = Driver.Start(false, notification);
        }

        public string Run(string line) => Screen = Driver.Run(line);

        /// <summary>The server stops answering, as when the phone loses the network.</summary>
        public void ServerDown() => _server.StopAsync().GetAwaiter().GetResult();

        /// <summary>The app's requests go to a path the server does not serve, so each is answered 404; false sets them back.</summary>
        public void ServerMoved(bool moved) =>
            Environment.SetEnvironmentVariable("CALVIRIX_SERVER", _server.Urls.First() + (moved ? "/moved/" : "/"));

        /// <summary>A new phone signed in as the user, on the screen that the taps then lead to.</summary>
        public static Phone SignedIn(string user, string password, params string[] taps)
        {
            var phone = new Phone();
            phone.SignIn(user, password);
            foreach (var tap in taps)
                phone.Run("tap " + tap);
            return phone;
        }

        public string SignIn(string user, string password)
        {
            Run($"type Username {user}");
            Run($"type Password {password}");
            return Run("tap Sign in");
        }

        /// <summary>Ends the test; an exception that escaped the app (a crash on a phone) fails it.</summary>
        public void Dispose()
        {
            Driver.Dispose();
            Assert.Empty(Driver.Crashes);
            _server.StopAsync().GetAwaiter().GetResult();
            // Disposed too, so that its configuration file watchers (inotify instances) are let go.
            _server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            Directory.Delete(_data, true);
        }
    }
}
