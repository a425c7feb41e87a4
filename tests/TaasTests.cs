/*
 * Integration tests for the upload web service client. Each test gets a new folder and a server on
 * a free loopback port, built in the constructor and disposed with the folder afterwards, since
 * xUnit makes an instance per test. Tests log in for cookies or a key, then drive an upload client
 * through Go, Pause and Stop, polling status and progress until it settles. At the end they
 * compare the stored file byte for byte with the source.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using TaasWebServiceClient;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The upload client against the TaasServer stand-in, started in-process on a free port of 127.0.0.1.
    /// </summary>
    public class TaasTests : IDisposable
    {
        /// <summary>
        /// It contains &amp; and =, which separate fields in form and query strings.
        /// </summary>
        const string Password = "pa&ss=word";
        readonly string folder = MonoRun.NewFolder(), site;
        readonly TaasServer.Server server;

        public TaasTests()
        {
            // Port 0 lets the system pick a free port; the probe is stopped at once so the server
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new TaasServer.Server(port, "alice", Password, Path.Combine(folder, "store"));
            site = "http://127.0.0.1:" + port + "/";
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(folder, true);
        }

        TaasUserInfo LogIn()
        {
            return new TaasUserInfo(site, "alice", Password, null);
        }

        /// <summary>
        /// Seeding Random with the length makes the content repeatable for each size, and the size
        /// in the name gives each its own file.
        /// </summary>
        string MakeFile(int length)
        {
            byte[] data = new byte[length];
            new Random(length).NextBytes(data);
            string file = Path.Combine(folder, "upload" + length + ".bin");
            File.WriteAllBytes(file, data);
            return file;
        }

        /// <summary>
        /// Polls every millisecond and fails the test after one minute instead of hanging.
        /// </summary>
        static void WaitFor(Func<bool> condition)
        {
            DateTime until = DateTime.UtcNow.AddMinutes(1);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < until, "timed out");
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Finds the stored copy anywhere under the store by file name; null before anything is
        /// stored.
        /// </summary>
        string Stored(string file)
        {
            string store = Path.Combine(folder, "store");
            return Directory.Exists(store) ? Directory.GetFiles(store, Path.GetFileName(file), SearchOption.AllDirectories).SingleOrDefault() : null;
        }

        /// <summary>
        /// Starts or resumes the upload and waits for the final status before comparing bytes.
        /// </summary>
        void UploadWhole(TaasUploadClient upload, string file)
        {
            upload.Go();
            WaitFor(() => upload.GetStatus() == "Uploaded");
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Stored(file)));
        }

        [Fact]
        public void LogInSendsUserAndPasswordAndKeepsTheCookie()
        {
            // A successful login keeps exactly one cookie.
            Assert.Equal(1, LogIn().GetAuthCookies().Count);
            // A wrong password makes the constructor throw, with the server's reply body as the
            // message.
            UploadException e = Assert.Throws<UploadException>(() => new TaasUserInfo(site, "alice", "wrong", null));
            Assert.Equal("{ \"result\": \"Wrong user or password\" }", e.Message);
        }

        [Fact]
        public void LegalTermsAreReadAndAgreed()
        {
            TaasUserInfo user = LogIn();
            string msg;
            Assert.Equal(200, user.GetLegalTerm("json", out msg));
            Assert.Contains("\"version\": 3", msg);
            Assert.Equal(200, user.GetLegalAgreed("json", out msg));
            Assert.Equal("{ \"version\": 0 }", msg);
            // Agreeing to version 3 is then reported back, here asked for as XML.
            Assert.Equal(200, user.SetLegalAgreed(true, 3, "json", out msg));
            user.GetLegalAgreed("xml", out msg);
            Assert.Contains("<version>3</version>", msg);
            // Agreeing to a version the server does not know gives 400, with the reply in text
            // format.
            Assert.Equal(400, user.SetLegalAgreed(true, 2, "text", out msg));
            Assert.Equal("result: Unknown version\n", msg);
        }

        [Fact]
        public void KeysAreCreatedAndListed()
        {
            TaasUserInfo user = LogIn();
            string first, second, list;
            Assert.Equal(200, user.CreateKey("first", out first));
            user.CreateKey("second", out second);
            user.GetKey(out list);
            // The list returns the created keys in creation order, each as CreateKey returned it.
            Assert.Equal("{ \"keys\": [" + first + ", " + second + "] }", list);

            // Through the user's proxy: a listener that takes the request and answers it. A loopback
            // site would bypass any proxy, so the site is named by 0.0.0.0.
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            user.TaasSiteAddress = "http://0.0.0.0:1/";
            user.SetProxyStrategy(new ProxyStrategy(ProxyMode.User, "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port + "/", null));
            string requestLine = null;
            // The answer runs on a background thread because GetKey blocks until a reply arrives;
            // the thread reads the request line, skips headers and sends a fixed reply.
            Thread answer = new Thread(() =>
            {
                using (TcpClient client = proxy.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    requestLine = reader.ReadLine();
                    // Headers end at the blank line; any body is left unread.
                    while (reader.ReadLine() != "") { }
                    byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 7\r\nConnection: close\r\n\r\nproxied");
                    client.GetStream().Write(reply, 0, reply.Length);
                }
            }) { IsBackground = true };
            answer.Start();
            user.GetKey(out list);
            answer.Join();
            proxy.Stop();
            // A proxied request line carries the absolute URI, which shows the request went
            // through the proxy.
            Assert.Equal("POST http://0.0.0.0:1/upload/key/get/ HTTP/1.1", requestLine);
            Assert.Equal("proxied", list);
        }

        [Fact]
        public void WorkspaceUsageCountsTheUploadedBytes()
        {
            TaasUserInfo user = LogIn();
            string file = MakeFile(1000), res;
            UploadWhole(new TaasUploadClient(site, user.GetAuthCookies(), "1", file, "tests", "usage"), file);
            user.GetWorkspaceUsage(out res);
            // One 1000-byte upload counts as one upload and 1000 used bytes.
            Assert.Equal("{ \"uploads\": 1, \"used\": 1000 }", res);
        }

        [Fact]
        public void UploadWithAKeySendsSeveralChunksThatArriveWhole()
        {
            string key;
            LogIn().CreateKey("tests", out key);
            // Keeps only the key value from the JSON reply.
            key = Regex.Match(key, "\"key\": \"(\\w+)\"").Groups[1].Value;
            // A name with "&" goes into the manifest as text.
            string file = Path.Combine(folder, "a & b.bin");
            // Three 256 KiB blocks and 5 more bytes, so the size does not end on a block boundary.
            File.Move(MakeFile(3 * 256 * 1024 + 5), file);
            // No cookies: the key alone lets the upload in.
            TaasUploadClient upload = new TaasUploadClient(site, key, new CookieContainer(), "1", file, "tests", "a & b");
            upload.Go();
            string status;
            // Every status seen on the way must be Wait, a percentage or Verify; polling without
            // sleep catches short-lived states.
            while ((status = upload.GetStatus()) != "Uploaded")
            {
                Assert.Matches("^(Wait|[0-9]+%|Verify)$", status);
            }
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Stored(file)));
        }

        [Fact]
        public void PauseHaltsTheUploadAndGoFinishesIt()
        {
            string file = MakeFile(12 * 256 * 1024);
            TaasUploadClient upload = new TaasUploadClient(site, LogIn().GetAuthCookies(), "1", file, "tests", "pause");
            upload.Go();
            // Pausing once a percentage shows means the transfer is under way.
            WaitFor(() => upload.GetStatus().EndsWith("%"));
            upload.Pause();
            // CanGo turning true marks that the client has halted.
            WaitFor(upload.CanGo);
            // A chunk cut off by the pause is queued for resending, and marks the upload Error.
            Assert.Contains(upload.GetStatus(), new[] { "Pause", "Error" });
            Assert.True(upload.GetProgress() < 100);
            // Nothing is stored until the upload completes.
            Assert.Null(Stored(file));
            // Go resumes the same client, and the result must still arrive whole.
            UploadWhole(upload, file);
        }

        [Fact]
        public void AChunkReadShortIsReadAgainOnGo()
        {
            string file = MakeFile(3 * 256 * 1024);
            byte[] whole = File.ReadAllBytes(file);
            TaasUploadClient upload = new TaasUploadClient(site, LogIn().GetAuthCookies(), "1", file, "tests", "short");
            // The file is cut to two blocks and 5 bytes after the client was created, so the
            // client reads fewer bytes than it expects.
            File.WriteAllBytes(file, whole.Take(2 * 256 * 1024 + 5).ToArray());
            upload.Go();
            WaitFor(upload.CanGo);
            // The short read ends the pass with Error.
            Assert.Equal("Error", upload.GetStatus());
            // Restoring the file lets Go read the chunk again and finish.
            File.WriteAllBytes(file, whole);
            UploadWhole(upload, file);
        }

        /// <summary>
        /// Three rounds of Go and Stop on one client, each Stop given a Pause pauseFirst ms before it
        /// unless pauseFirst is negative, then a whole upload. A Stop that a pass misses, or that
        /// leaves a second pass running, shows in a later round.
        /// </summary>
        void StopAndStartAgain(int pauseFirst)
        {
            string file = MakeFile(24 * 256 * 1024), usage;
            TaasUserInfo user = LogIn();
            TaasUploadClient upload = new TaasUploadClient(site, user.GetAuthCookies(), "1", file, "tests", "stop");
            for (int round = 0; round < 3; round++)
            {
                upload.Go();
                // Waiting for over 10 percent makes the Stop land mid-upload.
                WaitFor(() => upload.GetProgress() > 10);
                if (pauseFirst >= 0)
                {
                    upload.Pause();
                    Thread.Sleep(pauseFirst);
                }
                upload.Stop();
                WaitFor(upload.CanGo);
                Assert.Equal("Stop", upload.GetStatus());
                // Stop sets progress back to 0.
                Assert.Equal(0, upload.GetProgress());
                Assert.Null(Stored(file));
                // The server's upload is cancelled too.
                user.GetWorkspaceUsage(out usage);
                Assert.Equal("{ \"uploads\": 0, \"used\": 0 }", usage);
            }
            UploadWhole(upload, file);
        }

        [Fact]
        public void StopCancelsTheUploadAndGoStartsAgain()
        {
            StopAndStartAgain(-1);
        }

        [Fact]
        public void StopSoonAfterPauseIsNotLost()
        {
            StopAndStartAgain(50);
        }

        [Fact]
        public void StatusTextsTellStopErrorAndSize()
        {
            // An empty cookie container and no key, so the server refuses the upload.
            TaasUploadClient upload = new TaasUploadClient(site, new CookieContainer(), "1", MakeFile(1536), "tests", "not logged in");
            Assert.Equal("Stop", upload.GetStatus());
            // 1536 bytes shows as 1.5 KB, so sizes are divided by 1024.
            Assert.Equal("1.5 KB", upload.GetFileSize());
            upload.Go();
            WaitFor(upload.CanGo);
            Assert.Equal("Error", upload.GetStatus());
            // The error message carries the status the server answered with.
            Assert.Equal("Server response: error=401", upload.GetErrorMessage());
        }
    }
}
