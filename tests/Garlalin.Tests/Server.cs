using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using Garlalin.Connect;
using Garlalin.Data;
using Xunit;

// HttpAPIUrls.ROOT, Login.loginInfo and the settings store are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garlalin.Tests
{
    /// <summary>
    /// Starts the replacement server once on a free port and points the app at it; the settings
    /// store starts empty.
    /// </summary>
    public static class Server
    {
        public static readonly string Root;

        static Server()
        {
            Root = "http://127.0.0.1:" + FreePort() + "/symbian/";
            new GroupBuyServer.GroupBuyServer(new Uri(Root).Port).Start();
            HttpAPIUrls.ROOT = Root;
        }

        [ModuleInitializer]
        internal static void EmptySettings()
        {
            File.Delete(Path.Combine(AppContext.BaseDirectory, "ApplicationSettings.txt"));
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Starts a DataDownload off xunit's synchronization context and waits for its completed
        /// event; gives its data.
        /// </summary>
        public static object Download(Action<DataDownload> start)
        {
            TaskCompletionSource<object> done = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            DataDownload dataDownload = new DataDownload();
            dataDownload.OnDataDownloadCompleted += (sender, e) => done.TrySetResult(e.data);
            Task.Run(() => start(dataDownload));
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)), "the download did not complete");
            return done.Task.Result;
        }

        public static Login LogIn()
        {
            Login login = (Login)Download(d => d.Login("zhang@example.com", "123456"));
            Assert.Equal(1, login.succ);
            return login;
        }
    }
}
