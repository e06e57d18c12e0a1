/*
 * Tests MyCheckUpdate and MyFile against a local python3 update server and against short-lived
 * listeners. Each test instance creates its own temp folder, points TEMP at it, and starts the
 * server. It then reads the server's port from the third word of the server's first output line.
 * The versions passed to the server decide the answers: the tests expect 2.0 to get no, 0.9 to get
 * end and 1.0 to get yes. Dispose kills the server and deletes the folder, so every test runs
 * against a fresh server and folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CheckUpdate;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs CheckUpdate against the update server stand-in (stubs/update_server.py), started here on
    /// a free port of 127.0.0.1, with TEMP set to a folder of this test.
    /// </summary>
    public class CheckUpdateTests : IDisposable
    {
        /// <summary>
        /// Found once, by walking up from the test binary's folder to the first ancestor that holds
        /// a stubs directory.
        /// </summary>
        private static readonly string stubs = FindStubs();
        /// <summary>
        /// A new GUID for each test instance keeps the folders of separate tests apart.
        /// </summary>
        private readonly string temp = Path.Combine(Path.GetTempPath(), "checkupdate-" + Guid.NewGuid().ToString("N"));
        private readonly Process server;
        private readonly string url;

        public CheckUpdateTests()
        {
            Directory.CreateDirectory(temp);
            // Set before the server starts, so both this process and the child see it; the log
            // file read in a later test is expected in this folder.
            Environment.SetEnvironmentVariable("TEMP", temp);
            ProcessStartInfo start = new ProcessStartInfo("python3", "\"" + Path.Combine(stubs, "update_server.py") + "\" 0 2.0 http://127.0.0.1/AutoUpdate.zip 0.9");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            server = Process.Start(start);
            // Blocks until the server prints its first line, then takes the third space-separated
            // word as the port.
            url = "http://127.0.0.1:" + server.StandardOutput.ReadLine().Split(' ')[2] + "/";
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            Directory.Delete(temp, true);
        }

        private static string FindStubs()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs");
        }

        /// <summary>
        /// Every test passes the same second, fourth, fifth and sixth arguments; only the version,
        /// the exe name and the URL vary.
        /// </summary>
        private MyCheckUpdate.ckend Check(MyCheckUpdate check, string version, string exeName, string at)
        {
            // The short name's base64 holds a '+', and the path a space.
            return check.CheckUp(version, "00-1A-2B-3C-4D-5E", exeName, "MYAPP~1.EXE", "/opt/my app", "en", at);
        }

        [Fact]
        public void OldVersionGetsTheUpdateAndRunUpStartsTheUpdater()
        {
            MyCheckUpdate check = new MyCheckUpdate();
            string argsFile = Path.Combine(temp, "updater-args.txt");
            // The test later reads the updater's arguments from this file.
            Environment.SetEnvironmentVariable("UPDATER_ARGS_FILE", argsFile);

            Assert.Equal(MyCheckUpdate.ckend.yes, Check(check, "1.0", "AutoUp", url));
            // RunUp follows a yes answer from the same instance, and the arguments checked below
            // combine that answer with CheckUp's parameters.
            Assert.True(check.RunUp(Path.Combine(stubs, "updater")));

            // Polls up to 100 times at 100 ms, about 10 s, for the file to appear, then waits 200
            // ms more so the updater can finish writing it.
            for (int i = 0; i < 100 && !File.Exists(argsFile); i++) Thread.Sleep(100);
            Thread.Sleep(200);
            string[] args = File.ReadAllLines(argsFile);
            // Expected order: the archive URL from the server, then the short name, path and
            // language given to CheckUp, then the host's startup folder. The path must arrive as
            // one argument despite its space.
            Assert.Equal(new[] { "http://127.0.0.1/AutoUpdate.zip", "MYAPP~1.EXE", "/opt/my app", "en", System.Windows.Forms.Application.StartupPath }, args);
        }

        [Fact]
        public void CheckUpAnswersNoEndIngAndNoWhenNothingListensOrTheAnswerIsNotBase64()
        {
            MyCheckUpdate check = new MyCheckUpdate();
            // 2.0 gets no, and RunUp after a no returns false.
            Assert.Equal(MyCheckUpdate.ckend.no, Check(check, "2.0", "AutoUp", url));
            Assert.False(check.RunUp(Path.Combine(stubs, "updater")));
            // 0.9 gets end.
            Assert.Equal(MyCheckUpdate.ckend.end, Check(check, "0.9", "AutoUp", url));
            // A third call to the same server in this process still gets its answer.
            Assert.Equal(MyCheckUpdate.ckend.yes, Check(new MyCheckUpdate(), "1.0", "AutoUp", url));

            // A process with the updater's name is already running.
            string sleeper = Path.Combine(temp, "upsleeper");
            File.Copy("/bin/sleep", sleeper);
            // A renamed copy of sleep runs for 30 s. Passing upsleeper.exe as the exe name is
            // expected to match it, although the running process has no extension.
            Process running = Process.Start(sleeper, "30");
            try
            {
                Assert.Equal(MyCheckUpdate.ckend.ing, Check(check, "1.0", "upsleeper.exe", url));
            }
            finally
            {
                // Killed in finally, so a failed assertion does not leave it running.
                running.Kill();
            }

            // A port of this machine that nothing listens at.
            TcpListener unused = new TcpListener(IPAddress.Loopback, 0);
            unused.Start();
            int port = ((IPEndPoint)unused.LocalEndpoint).Port;
            unused.Stop();
            Assert.Equal(MyCheckUpdate.ckend.no, Check(check, "1.0", "AutoUp", "http://127.0.0.1:" + port + "/"));
            // The failed connection is expected to write an entry containing "Source : " to
            // mjuplogs.txt in the TEMP folder.
            Assert.Contains("Source : ", File.ReadAllText(Path.Combine(temp, "mjuplogs.txt")));

            // A server that answers with a page that is not base64, and a success status.
            using (HttpListener page = new HttpListener())
            {
                // Reuses the now-free port for a listener that answers exactly once.
                page.Prefixes.Add("http://127.0.0.1:" + port + "/");
                page.Start();
                // Handles a single request: reads the request body to its end, then sends HTML
                // with the default success status.
                page.BeginGetContext(result =>
                {
                    HttpListenerContext context = page.EndGetContext(result);
                    new StreamReader(context.Request.InputStream).ReadToEnd();
                    byte[] body = System.Text.Encoding.ASCII.GetBytes("<html>Service busy</html>");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }, null);
                // A success status with a body that is not base64 still gets no.
                Assert.Equal(MyCheckUpdate.ckend.no, Check(check, "1.0", "AutoUp", "http://127.0.0.1:" + port + "/"));
            }
        }

        [Fact]
        public void FileHelpersCopyWriteAndSave()
        {
            MyFile file = new MyFile();
            string from = Path.Combine(temp, "from");
            // mkdir creates the nested sub folder and its missing parent in one call.
            Assert.True(file.mkdir(Path.Combine(from, "sub")));
            File.WriteAllText(Path.Combine(from, "a.txt"), "top");
            File.WriteAllText(Path.Combine(from, "sub", "b.txt"), "inner");

            string to = Path.Combine(temp, "to");
            // The copy also reaches files in subfolders.
            file.CopyDir(from, to);
            Assert.Equal("top", File.ReadAllText(Path.Combine(to, "a.txt")));
            Assert.Equal("inner", File.ReadAllText(Path.Combine(to, "sub", "b.txt")));

            string log = Path.Combine(temp, "log.txt");
            // The last argument chooses overwrite: true starts the file anew and false appends.
            // Each write becomes its own line, as the expected arrays show.
            file.WriteFile(log, "one", true);
            file.WriteFile(log, "two", false);
            Assert.Equal(new[] { "one", "two" }, File.ReadAllLines(log));
            file.WriteFile(log, "anew", true);
            Assert.Equal(new[] { "anew" }, File.ReadAllLines(log));

            string saved = Path.Combine(temp, "saved.bin");
            // Bytes of 0 and above 127 must come back unchanged.
            file.SaveStreamToFile(new MemoryStream(new byte[] { 0, 200, 7 }), saved);
            Assert.Equal(new byte[] { 0, 200, 7 }, File.ReadAllBytes(saved));
        }

        [Fact]
        public void MydebugShowsItsText()
        {
            // CloseMessageBoxes runs the call, closes the message boxes it shows and returns their
            // texts; mydebug is expected to show one box with its text after a fixed prefix.
            Assert.Equal(new[] { "MyDebugStr: port open" }, TestSupport.CloseMessageBoxes(() => new MyCheckUpdate().mydebug("port open")));
        }
    }
}
