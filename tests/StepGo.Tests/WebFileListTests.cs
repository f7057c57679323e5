/*
 * Runs WebFileList against a real HTTP server: StubServer starts Python's http.server over the
 * stubs folder on a free loopback port, xUnit's IClassFixture gives one instance to every test in
 * WebFileListTests and disposes it after them, and each test lists a folder under BaseUrl and
 * compares the entries' text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace StepGo.Tests
{
    // Serves stubs/ with Python's http.server on a free local port while the tests run.
    public sealed class StubServer : IDisposable
    {
        private readonly Process process;

        public StubServer()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until a parent holds stubs.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            int port = FreePort();
            var info = new ProcessStartInfo("python3",
                string.Format("-m http.server {0} --bind 127.0.0.1 --directory \"{1}\"", port, Path.Combine(dir, "stubs")));
            info.UseShellExecute = false;
            // Both streams are redirected and read asynchronously so the server's log output is
            // drained as it arrives.
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            process = Process.Start(info);
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            BaseUrl = string.Format("http://127.0.0.1:{0}/appupdate/stepgo/", port);

            // Polls the port every 100 ms, up to about ten seconds, until the server accepts a
            // connection; the constructor returns either way.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public string BaseUrl { get; private set; }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port, whose number is read and released for the
            // server or, in the last test, left with no listener.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    public class WebFileListTests : IClassFixture<StubServer>
    {
        private readonly StubServer server;

        public WebFileListTests(StubServer server)
        {
            this.server = server;
        }

        private string[] List(string path)
        {
            return new WebFileList(server.BaseUrl + path).PathList.Select(p => p.ToString()).ToArray();
        }

        [Fact]
        public void AppFolderListsTheVersionFolders()
        {
            // Folder entries end with a slash.
            Assert.Equal(new[] { "1_0_0_2/" }, List("app/"));
        }

        [Fact]
        public void ProfileFolderListsFoldersThenTheProfileFiles()
        {
            Assert.Equal(new[] { "Stepper/" }, List("profile/"));
            Assert.Equal(new[] { "v100.config", "v100.en-US.csv" }, List("profile/Stepper/SD20/Example/"));
        }

        [Fact]
        public void UnreachableAddressThrows()
        {
            // Nothing listens on a freshly picked port, so the constructor itself fails with
            // WebException.
            Assert.Throws<WebException>(() => new WebFileList(string.Format("http://127.0.0.1:{0}/", StubServer.FreePort())));
        }
    }
}
