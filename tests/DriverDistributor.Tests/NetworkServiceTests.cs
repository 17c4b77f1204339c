using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DriverDistributor.Common.Messages;
using DriverDistributor.Common.Services;
using DriverDistributor.Localization;
using GalaSoft.MvvmLight.Messaging;
using Meziantou.Framework.Win32;
using Xunit;

namespace DriverDistributor.Tests
{
    [Collection("Messenger")]
    public class NetworkServiceTests
    {
        /// <summary>
        /// A proxy on 127.0.0.1 that answers 407 until a request carries alice's password, and 200
        /// then. A TcpListener, since HttpListener refuses requests for other hosts.
        /// </summary>
        private static readonly TcpListener Proxy = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// The .test name never resolves, so requests to it can only succeed through the proxy,
        /// which answers itself without forwarding.
        /// </summary>
        private const string Server = "http://printers.test/drivers";

        static NetworkServiceTests()
        {
            // Started before the variables are set, so the port the system picked can go into
            // http_proxy.
            Proxy.Start();
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)Proxy.LocalEndpoint).Port);
            Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1");
            // Serves one connection at a time, forever; it reads the request headers up to the
            // first blank line and never reads a body.
            Task.Run(async () =>
            {
                var allowed = "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("alice:pw"));
                while (true)
                {
                    using (var client = await Proxy.AcceptTcpClientAsync())
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var authorized = false;
                        for (var line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                        {
                            // Any header line equal to the expected Basic credential authorizes
                            // the request; anything else gets the 407 challenge.
                            authorized |= line == allowed;
                        }
                        var answer = authorized ? "HTTP/1.1 200 OK\r\n" : "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"test\"\r\n";
                        // An empty body with Connection: close tells the client the answer is
                        // complete and the socket will not be reused.
                        var bytes = Encoding.ASCII.GetBytes(answer + "Content-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            });
        }

        [Fact]
        public async Task ReachesAServerThatAnswersDirectly()
        {
            var listener = new HttpListener();
            var url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            try
            {
                // A 404 still counts as reaching the server, so the handler gets no proxy.
                var served = listener.GetContextAsync().ContinueWith(t => { t.Result.Response.StatusCode = 404; t.Result.Response.Close(); });
                // Drops any handler left by an earlier test, so this one probes afresh.
                NetworkService.TryResetProxy();

                var handler = await NetworkService.GetHttpClientHandler(url);
                await served;
                Assert.Null(handler.Proxy);
                // The handler is cached: a second call returns the same instance.
                Assert.Same(handler, await NetworkService.GetHttpClientHandler(url));
                Assert.True(NetworkService.TryResetProxy());
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public async Task KeepsWorkingProxyCredentialsAndDropsRefusedOnes()
        {
            string popup = null;
            Messenger.Default.Register<PopupMessage>(this, m => popup = m.Message);
            try
            {
                // No stored login: the prompt answers none, so the plain handler is used again.
                NetworkService.TryResetProxy();
                Assert.Null((await NetworkService.GetHttpClientHandler(Server)).Proxy);

                // A stored login with the wrong password: the proxy refuses it, so a popup reports
                // it, the credential is deleted and the plain handler is used.
                CredentialManager.WriteCredential("DriverDistributor", "alice", "wrong", CredentialPersistence.LocalMachine);
                Assert.True(NetworkService.TryResetProxy());
                Assert.Null((await NetworkService.GetHttpClientHandler(Server)).Proxy);
                Assert.Equal(Resource.INVALID_PROXY_LOGIN, popup);
                Assert.Null(CredentialManager.ReadCredential("DriverDistributor"));

                CredentialManager.WriteCredential("DriverDistributor", "alice", "pw", CredentialPersistence.LocalMachine);
                Assert.True(NetworkService.TryResetProxy());
                // The right password reaches the unresolvable server through the proxy.
                using (var client = await NetworkService.GetHttpClient(Server))
                {
                    Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(Server)).StatusCode);
                }
                // Disposing a client leaves the kept handler usable for the next one.
                using (var client = await NetworkService.GetHttpClient(Server))
                {
                    Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(Server)).StatusCode);
                }
                // The kept handler carries a WebProxy holding the stored user's credentials.
                var proxy = (WebProxy)(await NetworkService.GetHttpClientHandler(Server)).Proxy;
                Assert.Equal("alice", ((NetworkCredential)proxy.Credentials).UserName);
                // With working credentials kept, TryResetProxy returns false.
                Assert.False(NetworkService.TryResetProxy());
            }
            finally
            {
                // Unregisters the popup handler, so later tests on the shared messenger do not
                // write to this instance.
                Messenger.Default.Unregister(this);
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read and then released for
            // HttpListener to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
