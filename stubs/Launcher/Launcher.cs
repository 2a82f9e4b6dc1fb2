// Stand-in for the phone's launcher: points the app at the replacement server, starts the head's
// MainActivity as Android starts the MainLauncher activity, and drives the screen.
using System;
using System.Net.Sockets;
using Android.StandIn;
using NORTALIX.Droid;

namespace NORTALIX.Launcher
{
    public static class Launcher
    {
        static Microsoft.AspNetCore.Builder.WebApplication server;

        /// <summary>
        /// The app's URLs point at the given server (NORTALIX_SERVER), keeping each URL's path;
        /// with none, the replacement server starts here on 127.0.0.1.
        /// </summary>
        public static string Configure(string serverUrl = null)
        {
            serverUrl = serverUrl ?? Environment.GetEnvironmentVariable("NORTALIX_SERVER");
            if (string.IsNullOrEmpty(serverUrl))
            {
                server?.StopAsync().Wait();
                server = Server.ServerHost.Start("http://127.0.0.1:" + FreePort());
                serverUrl = Server.ServerHost.Address(server);
            }
            PointAt(serverUrl);
            return serverUrl;
        }

        static int FreePort()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void PointAt(string serverUrl)
        {
            var root = new Uri(serverUrl);
            string Local(string url) => new Uri(root, new Uri(url).PathAndQuery).ToString();
            Settings.BaseURL = Local(Settings.BaseURL);
            Settings.BaseWebURL = Local(Settings.BaseWebURL);
            Settings.SafetyURL = Local(Settings.SafetyURL);
            Settings.HereUrl = Local(Settings.HereUrl);
        }

        /// <summary>
        /// Taps the app's icon: MainActivity is created and started on the UI thread.
        /// </summary>
        public static MainActivity Start()
        {
            return ActivityHost.Launch<MainActivity>();
        }
    }
}
