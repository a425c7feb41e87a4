/*
 * Uploads one local file to a web service in fixed 256 KB chunks, using a background control
 * thread and short-lived worker threads. Go, Pause and Stop only change status, and start a Run
 * pass when none is active. Run then picks one step per round: SendInit obtains a transfer id
 * (tid) from an XML manifest, SendChunk hands chunk indexes to worker threads until every chunk is
 * acknowledged, and SendFinal closes the transfer. Counters such as nextChunkIdx, runningThread
 * and the errorChunk slots are shared across threads under lock(this), while the speed samples
 * have their own lock. All HTTP traffic passes through SendData, which retries and turns failures
 * into UploadException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;

namespace TaasWebServiceClient
{
    /// <summary>
    /// Status drives every Can... check: RUNNING lets Run work, PAUSE and STOP end the pass, ERROR
    /// and FATAL record a failure, and FINISH is set only once the final request is acknowledged.
    /// </summary>
    public class TaasUploadClient : IDisposable
    {
        // for network errors, consider wrap it with UploadException
        // for parsing errors, consider wrap it with XmlException

        private const int STATUSRUNNING = 10;
        private const int STATUSFINISH = 20;
        private const int STATUSPAUSE = 30;
        private const int STATUSSTOP = 40;
        private const int STATUSERROR = -10;
        private const int STATUSFATAL = -20;
        /// <summary>
        /// Size of the speed ring. GetSpeed divides by this count even when fewer samples exist, so
        /// unfilled slots count as zero.
        /// </summary>
        private const int MAXSPEEDSAMPLES = 100;
        /// <summary>
        /// Capacity of errorChunk. It is larger than maxThread, which caps how many chunks are out
        /// at once, so a failing worker finds a free slot for its index.
        /// </summary>
        private const int MAXTHREADS = 10;
        /// <summary>
        /// Every chunk but the last is exactly this many bytes. The chunk count, the read offsets
        /// and the expected read length all derive from it.
        /// </summary>
        private const int CHUNKSIZE = (256 * 1024); // mandatory

        private ProxyStrategy proxyStrategy;
        /// <summary>
        /// One-byte body that SendData sends in place of a payload when it is called with length 0,
        /// as SendKill does.
        /// </summary>
        private static byte[] datadummy = new byte[] { (byte)'0' };
        /// <summary>
        /// Milliseconds applied to both Timeout and ReadWriteTimeout of each request. A value of 0
        /// or less leaves the request defaults.
        /// </summary>
        private int networkTimeout;
        /// <summary>
        /// Attempts per SendData call, kept within 1..16 by SetNetworkRetry.
        /// </summary>
        private int networkRetry;

        // above are common

        private bool running;
        /// <summary>
        /// Go or Stop sets this false when it starts a Run thread, and Run sets it true again.
        /// Until then a second call cannot start another thread.
        /// </summary>
        private bool executed;
        /// <summary>
        /// Milliseconds spent in Run's RUNNING branch, summed across passes until a fresh start
        /// from chunk 0 clears it.
        /// </summary>
        private long elapsedTime;

        // parameters
        private string url;
        private string authKey;
        private CookieContainer authCookies;
        private string param;

        // status
        private int status;
        private string errorMessage;
        private int speedIdx;
        /// <summary>
        /// Ring of per-chunk throughput samples in KB/s. Worker threads write it at speedIdx and
        /// GetSpeed reads it.
        /// </summary>
        private double[] speed = null;

        // file

        private string fileName;
        private long fileSize;
        private string cid;
        private string desc;
        private string src;
        private string timeZone;

        // work

        private int totChunkNum;
        /// <summary>
        /// Next never-sent chunk index; once it reaches totChunkNum only failed chunks remain. Stop
        /// and Fatal handling reset it to 0, which makes the next pass start over with a new tid.
        /// </summary>
        private int nextChunkIdx;
        private int errorChunkNum;
        /// <summary>
        /// Slots holding indexes of chunks whose send failed; -1 marks a free slot, and
        /// errorChunkNum counts the used ones.
        /// </summary>
        private int[] errorChunk = null;

        /// <summary>
        /// Worker threads currently sending a chunk, capped by maxThread.
        /// </summary>
        private int runningThread;
        private int maxThread;

        /// <summary>
        /// Puts the key into the query string. desc is URL-encoded for the query string and
        /// HTML-encoded separately for the XML manifest.
        /// </summary>
        public TaasUploadClient(string taasAddress, string authKey, CookieContainer authCookies, string cid, string fn, string src, string desc)
            : this(taasAddress, authKey, authCookies, fn)
        {
            this.param = "key=" + authKey + "&cid=" + cid + "&desc=" + HttpUtility.UrlEncode(desc) + "&src=" + src + "&tz=" + GenericHelper.GetTimeZone();
            this.cid = cid;
            this.desc = HttpUtility.HtmlEncode(desc);
            this.src = src;
            this.timeZone = GenericHelper.GetTimeZone();
        }

        /// <summary>
        /// Same as the key variant but passes a null key, so no request URL built here carries one
        /// and only the cookies go along.
        /// </summary>
        public TaasUploadClient(string taasAddress, CookieContainer authCookies, string cid, string fn, string src, string desc)
            : this(taasAddress, null, authCookies, fn)
        {
            this.param = "cid=" + cid + "&desc=" + HttpUtility.UrlEncode(desc) + "&src=" + src + "&tz=" + GenericHelper.GetTimeZone();
            this.cid = cid;
            this.desc = HttpUtility.HtmlEncode(desc);
            this.src = src;
            this.timeZone = GenericHelper.GetTimeZone();
        }

        // add dispose
        bool disposed = false;

        /// <summary>
        /// The file length is read here, and the chunk count and the expected read lengths in
        /// SendChunk all come from it. FileInfo.Length throws if the file does not exist.
        /// </summary>
        protected TaasUploadClient(string strTaasSite, string authKey, CookieContainer authCookies, string fn)
        {
            this.url = strTaasSite;
            this.authKey = authKey;
            this.authCookies = authCookies;

            this.proxyStrategy = new ProxyStrategy(ProxyMode.Direct, null, null);
            this.networkTimeout = 0;
            // Default of 8 attempts per request.
            this.networkRetry = 8;

            this.fileName = fn;
            this.fileSize = new FileInfo(fn).Length;
            this.running = false;
            // Starts true so the first Go is allowed to start a Run thread.
            this.executed = true;
            // STOP makes CanGo true for the first Go.
            this.status = STATUSSTOP;

            // Starts at -1 so the pre-increment in a worker puts the first sample in slot 0.
            this.speedIdx = -1;
            this.speed = new double[MAXSPEEDSAMPLES];

            // Rounds up in integers: 600,000 bytes gives 599,999 / 262,144 + 1 = 2 + 1 = 3 chunks,
            // and exactly 262,144 bytes gives 0 + 1 = 1. An empty file gives -1 / 262,144 = 0 in
            // integer division, so also 1.
            this.totChunkNum = (int)((fileSize - 1) / CHUNKSIZE) + 1;

            this.errorChunk = new int[MAXTHREADS];

            this.nextChunkIdx = 0;

            this.chunkDataManager = new ChunkDataManager();

            // At most five chunk workers run at once.
            this.maxThread = 5;
            this.runningThread = 0;

            // If the SHA-256 provider cannot be created, the exception is swallowed and shaChunk
            // stays null.
            try
            {
                this.shaChunk = new SHA256CryptoServiceProvider();
            }
            catch (CryptographicException) { }

            IOHelper.Log("TaasUploadClient created for " + fileName);
        }

        public void SetProxyStrategy(ProxyStrategy proxyStrategy)
        {
            this.proxyStrategy = proxyStrategy;
        }

        public void SetNetworkTimeout(int t) { this.networkTimeout = t; }
        public int GetNetworkTimeout() { return this.networkTimeout; }

        /// <summary>
        /// Values outside 1..16 are ignored and the current count stays.
        /// </summary>
        public void SetNetworkRetry(int r)
        {
            if (r >= 1 && r <= 16)
            {
                this.networkRetry = r;
            }
        }
        public int GetNetworkRetry() { return this.networkRetry; }

        /// <summary>
        /// Starting is allowed from PAUSE, ERROR, STOP or FATAL, but only when no Run pass is
        /// active. running stays true until that pass has waited for its workers.
        /// </summary>
        public bool CanGo()
        {
            return (this.status == TaasUploadClient.STATUSPAUSE || this.status == TaasUploadClient.STATUSERROR || this.status == TaasUploadClient.STATUSSTOP || this.status == TaasUploadClient.STATUSFATAL) && !this.running;
        }

        /// <summary>
        /// The lock makes the status check and the thread start one step against Pause, Stop and a
        /// Run pass that is ending.
        /// </summary>
        public void Go()
        {
            lock (this)
            {
                if (this.CanGo())
                {
                    this.status = TaasUploadClient.STATUSRUNNING;
                    // If executed is false, a Run thread has been started but has not begun. It
                    // will see RUNNING and work, so no second thread is started.
                    if (this.executed)
                    {
                        this.executed = false;
                        (new Thread(new ThreadStart(this.Run))).Start();
                    }
                }
            }
        }

        /// <summary>
        /// Once IsFinal holds, pausing is refused while the final request is pending.
        /// </summary>
        public bool CanPause()
        {
            return !this.IsFinal() && this.status == TaasUploadClient.STATUSRUNNING && this.running;
        }

        /// <summary>
        /// Only sets status. Run notices it, waits for the workers and ends the pass, keeping tid,
        /// nextChunkIdx and failed indexes so a later Go resumes.
        /// </summary>
        public void Pause()
        {
            lock (this)
            {
                if (this.CanPause())
                {
                    this.status = TaasUploadClient.STATUSPAUSE;
                }
            }
        }

        /// <summary>
        /// Stop is also allowed from ERROR, so a failed upload can still be cancelled on the server
        /// by the Run pass that Stop starts.
        /// </summary>
        public bool CanStop()
        {
            return !this.IsFinal() && (this.status == TaasUploadClient.STATUSRUNNING || this.status == TaasUploadClient.STATUSPAUSE || this.status == TaasUploadClient.STATUSERROR);
        }

        public void Stop()
        {
            lock (this)
            {
                if (this.CanStop())
                {
                    this.status = TaasUploadClient.STATUSSTOP;
                    // The Run pass handles STOP. It cancels the server-side upload when there is a
                    // tid, resets nextChunkIdx to 0 and drops the pooled buffers. A new pass starts
                    // only when none is running, as the running one handles STOP itself.
                    if (this.executed && !this.running)
                    {
                        this.executed = false;
                        (new Thread(new ThreadStart(this.Run))).Start();
                    }
                }
            }
        }

        /// <summary>
        /// True when every index has been handed out, none waits for a retry and no worker is still
        /// sending. That is when Run sends the final request.
        /// </summary>
        public bool IsFinal()
        {
            lock (this)
            {
                //assume has TID to do the UploadFinal
                return (this.nextChunkIdx >= this.totChunkNum && this.errorChunkNum == 0 && this.runningThread <= 0);
            }
        }

        public bool IsError()
        {
            lock (this)
            {
                return (this.status == TaasUploadClient.STATUSERROR || this.status == TaasUploadClient.STATUSFATAL);
            }
        }

        public string GetStatus()
        {
            lock (this)
            {
                switch (this.status)
                {
                    case TaasUploadClient.STATUSRUNNING:
                        // While running, shows "Wait" before the first chunk is handed out and
                        // "Verify" once all chunks are done and the final request is pending.
                        // Otherwise it shows the truncated percentage, so 37.5 shows as "37%".
                        return this.nextChunkIdx == 0 ? "Wait" : (this.IsFinal() ? "Verify" : (int)this.GetProgress() + "%");
                    case TaasUploadClient.STATUSERROR:
                        return "Error";
                    case TaasUploadClient.STATUSFATAL:
                        return "Fatal";
                    case TaasUploadClient.STATUSPAUSE:
                        return "Pause";
                    case TaasUploadClient.STATUSFINISH:
                        return "Uploaded";
                    case TaasUploadClient.STATUSSTOP:
                        return "Stop";
                    default:
                        return string.Empty;
                }
            }
        }

        public string GetErrorMessage()
        {
            return this.errorMessage;
        }

        public string GetFileName()
        {
            return this.fileName;
        }

        /// <summary>
        /// Picks B, KB, MB or GB by thresholds of 1024, 1024² and 1024³, and shows two decimals by
        /// dividing by one hundredth of the unit and rounding.
        /// </summary>
        public string GetFileSize()
        {
            if (this.fileSize < 1024)
            {
                //The CI rule does not accept "" + something. Therefore I use string.Empty instead.
                return string.Empty + this.fileSize + " B";
            }
            else if (this.fileSize < 1024 * 1024)
            {
                // 1,536 bytes gives 1,536 / 10.24 = 150, then (int)(150 + 0.5) / 100 = 1.5, shown
                // as "1.5 KB".
                return string.Empty + ((int)(this.fileSize / 10.24F + 0.5F) / 100F) + " KB";
            }
            else if (this.fileSize < 1024 * 1024 * 1024L)
            {
                return string.Empty + ((int)(this.fileSize / 10485.76F + 0.5F) / 100F) + " MB";
            }
            else
            {
                return string.Empty + ((int)(this.fileSize / 10737418.24F + 0.5F) / 100F) + " GB";
            }
        }

        public string GetElapsedTime()
        {
            // Rounds milliseconds to whole seconds: 2,400 ms gives (int)2.9 = 2 and 2,700 ms gives
            // (int)3.2 = 3.
            return this.FormatTime((int)((this.elapsedTime * 0.001F) + 0.5F));
        }

        public string GetRemainingTime()
        {
            double progress = this.GetProgress();

            // Assumes each remaining percent takes as long as each elapsed one: 60,000 ms at 25%
            // gives 60 × (100 / 25 − 1) = 180 s, shown as "0:03:00". Empty until there is
            // progress.
            return (progress <= 0) ? string.Empty : this.FormatTime((int)((this.elapsedTime * 0.001 * (100.0 / progress - 1)) + 0.5));
        }

        /// <summary>
        /// Counts handed-out chunks minus those waiting for a retry, so chunks still in flight
        /// already count. With 10 chunks, nextChunkIdx 4 and one failed index, this gives (4 − 1) ×
        /// 100 / 10 = 30.
        /// </summary>
        public double GetProgress()
        {
            lock (this)
            {
                int p = (this.nextChunkIdx - this.errorChunkNum);
                return (p <= 0 ? 0 : (p * 100.0 / this.totChunkNum));
            }
        }

        /// <summary>
        /// Empty unless chunks are actually being sent; otherwise it averages the speed ring.
        /// </summary>
        public string GetSpeed()
        {
            lock (this)
            {
                if (this.status != TaasUploadClient.STATUSRUNNING || this.nextChunkIdx == 0 || this.IsFinal())
                {
                    return string.Empty;
                }
            }

            lock (this.speed)
            {
                // Sums all 100 slots, so the average stays low until the ring has filled.
                double sum = 0;

                foreach (double sp in this.speed)
                {
                    sum += sp;
                }

                //The CI rule does not accept "" + something. Therefore I use string.Empty instead.
                return string.Empty + (int)(sum / TaasUploadClient.MAXSPEEDSAMPLES + 0.5) + " KB/s";
            }
        }

        /// <summary>
        /// Splits seconds into h:mm:ss with hours unpadded: 3,725 s gives 62 min 5 s, then 1 h 2
        /// min, so "1:02:05".
        /// </summary>
        private string FormatTime(int sec)
        {
            int min = sec / 60;
            sec = sec % 60;
            int hr = min / 60;
            min = min % 60;

            //The CI rule does not accept "" + something. Therefore I use string.Empty instead.
            return string.Empty + hr + ((min < 10) ? (":0" + min) : (":" + min)) + ((sec < 10) ? (":0" + sec) : (":" + sec));
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing; only the hasher is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.shaChunk.Dispose();
                }
                this.disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Body of the control thread started by Go or Stop. It loops while running, doing one step
        /// per round, and leaves only through the non-RUNNING branch, which clears running.
        /// </summary>
        private void Run()
        {
            lock (this)
            {
                this.running = true;
                this.executed = true;
                // nextChunkIdx of 0 means a fresh upload: the first run, or one after Stop or a
                // fatal final. Then tid, failed indexes, timers and speed samples start over. A
                // resume after Pause or Error keeps them.
                if (this.nextChunkIdx == 0)
                {
                    this.errorMessage = string.Empty;
                    this.elapsedTime = 0;
                    for (int i = this.speed.Length - 1; i >= 0; i--) this.speed[i] = 0;
                    this.tid = null;
                    this.errorChunkNum = 0;
                    for (int i = this.errorChunk.Length - 1; i >= 0; i--) this.errorChunk[i] = -1;
                }
            }

            DateTime t0 = DateTime.UtcNow;
            while (this.running)
            {
                //status can be changed by user action
                if (this.status == TaasUploadClient.STATUSRUNNING)
                {
                    // The step is chosen under the lock but performed outside it, so slow network
                    // calls do not block the status getters. Without a tid it sends init. With
                    // chunks left or failed ones to retry it sends a chunk. With all done and no
                    // worker it sends final. Otherwise workers are still busy and the round
                    // sleeps.
                    char cmd = ' ';
                    lock (this)
                    {
                        if (this.tid == null)
                        {
                            cmd = 'i';
                        }
                        else if (this.nextChunkIdx < this.totChunkNum || this.errorChunkNum > 0)
                        {
                            cmd = 'c';
                        }
                        else if (this.runningThread <= 0)
                        {
                            cmd = 'f';
                        }
                    }

                    switch (cmd)
                    {
                        case 'i':
                            this.SendInit();
                            break;
                        case 'c':
                            this.SendChunk();
                            break;
                        case 'f':
                            this.SendFinal();
                            break;
                        default:
                            Thread.Sleep(100);
                            break;
                    }

                    DateTime t1 = DateTime.UtcNow;
                    // Only time in the RUNNING branch is added, so paused or stopped periods do
                    // not count.
                    this.elapsedTime += (long)(t1 - t0).TotalMilliseconds;
                    t0 = t1;
                }
                else
                {
                    // Waiting for workers before clearing running keeps CanGo false until every
                    // chunk thread has freed its buffer and updated the counters. The status is
                    // then read, handled and running cleared under one lock, so a Stop lands
                    // either before (this pass handles it) or after (it starts a new pass).
                    while (this.runningThread > 0)
                    {
                        Thread.Sleep(100);
                    }
                    lock (this)
                    {
                        // Pause and Error match none of these branches and only clear running,
                        // keeping position, tid and failed indexes for a resume.
                        if (this.status == TaasUploadClient.STATUSSTOP)
                        {
                            if (this.tid != null)
                            {
                                this.SendKill();
                            }

                            this.nextChunkIdx = 0;

                            this.chunkDataManager.Reset();
                        }
                        else if (this.status == TaasUploadClient.STATUSFINISH)
                        {
                            this.chunkDataManager.Reset();
                        }
                        else if (this.status == TaasUploadClient.STATUSFATAL)
                        {
                            this.nextChunkIdx = 0;
                            this.chunkDataManager.Reset();
                        }
                        this.running = false;
                    }
                }
            }
        }

        /// <summary>
        /// Writes each byte as two lowercase hex digits, so {0x0A, 0xFF} becomes "0aff".
        /// </summary>
        private static string ConvertBytesToHex(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("x2", CultureInfo.InvariantCulture));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Replaces every occurrence of the key in param with "***" for logging. Without a key,
        /// param is returned unchanged.
        /// </summary>
        private string GetParamForLog()
        {
            if (this.param == null || string.IsNullOrEmpty(this.authKey))
            {
                return this.param;
            }
            return this.param.Replace(this.authKey, "***");
        }

        /// <summary>
        /// Posts the manifest and takes the text of the uuid child of the reply's root element as
        /// tid. On any parse, HTTP or upload failure it records the message and returns false, and
        /// the ERROR status ends the pass.
        /// </summary>
        private bool SendInit()
        {
            IOHelper.Log("Sending Init (" + this.GetParamForLog() + ") : " + this.fileName);
            string sendUrl = this.url + "api/uploads/" + ((this.authKey == null || "".Equals(this.authKey)) ? string.Empty : "?key=" + this.authKey);

            try
            {
                string template = "<?xml version=\"1.0\" encoding=\"utf-8\"?><UploadRequest><UploadManifest class=\"{0}\"><product/><version/><size>{1}</size><filename>{2}</filename><sr>{3}</sr><ClientSrc>{4}</ClientSrc><TimeZone>{5}</TimeZone><description>{6}</description></UploadManifest></UploadRequest>";
                // The file name is sent without its directory and HTML-encoded; desc was already
                // HTML-encoded in the constructor.
                string manifest = string.Format(template, "taas", this.fileSize, HttpUtility.HtmlEncode(Path.GetFileName(this.fileName)), this.cid, this.src, this.timeZone, this.desc);
                byte[] data = Encoding.UTF8.GetBytes(manifest);

                string reply = this.SendData(sendUrl, data, data.Length);

                XmlDocument doc = new XmlDocument();
                // With no resolver, the parser does not fetch external resources named in the
                // reply.
                doc.XmlResolver = null;
                doc.LoadXml(reply);
                XmlNode elUuid = doc.DocumentElement.SelectSingleNode("uuid");
                if (elUuid == null)
                {
                    throw new UploadException("Server response: unexpected");
                }
                this.tid = elUuid.InnerText;

                return true;
            }
            catch (XmlException e)
            {
                this.errorMessage = e.Message;
                // ERROR only replaces RUNNING or PAUSE, so a Stop made during the request is not
                // overwritten and the pass still cancels.
                if (this.status == TaasUploadClient.STATUSRUNNING || this.status == TaasUploadClient.STATUSPAUSE)
                {
                    this.status = TaasUploadClient.STATUSERROR;
                }
                return false;
            }
            catch (HttpException e)
            {
                this.errorMessage = e.Message;
                if (this.status == TaasUploadClient.STATUSRUNNING || this.status == TaasUploadClient.STATUSPAUSE)
                {
                    this.status = TaasUploadClient.STATUSERROR;
                }
                return false;
            }
            catch (UploadException e)
            {
                this.errorMessage = e.Message;
                if (this.status == TaasUploadClient.STATUSRUNNING || this.status == TaasUploadClient.STATUSPAUSE)
                {
                    this.status = TaasUploadClient.STATUSERROR;
                }
                return false;
            }
        }

        /// <summary>
        /// Run calls this under lock(this) after Stop. Length 0 lets SendData try even though
        /// status is STOP. A failure is only recorded in errorMessage.
        /// </summary>
        private bool SendKill()
        {
            IOHelper.Log("Sending Kill (" + this.GetParamForLog() + ") : " + this.fileName);
            // Built from the base address and param rather than the api/uploads path, with the
            // file name, size and tid appended.
            string sendUrl = this.url + this.param + "&fn=" + HttpUtility.UrlEncode(this.fileName) + "&bytes=" + this.fileSize + "&tid=" + this.tid;

            try
            {
                string reply = this.SendData(sendUrl, null, 0);
                if (reply != "Ok")
                {
                    throw new UploadException("Server response: unexpected");
                }
                return true;
            }
            catch (InvalidOperationException e)
            {
                this.errorMessage = e.Message;
                return false;
            }
            catch (UploadException e)
            {
                this.errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs on the control thread. It waits for a free worker slot, claims an index, reads and
        /// hashes that chunk here, then starts a worker thread to send it. It returns false if
        /// status leaves RUNNING while waiting, or if the read fails.
        /// </summary>
        private bool SendChunk()
        {
            bool newChunk = true;
            int idx = -1;
            while (true)
            {
                if (this.status != TaasUploadClient.STATUSRUNNING)
                {
                    return false;
                }
                if (this.runningThread >= this.maxThread)
                {
                    Thread.Sleep(100);
                }
                else
                {
                    lock (this)
                    {
                        // Rechecked under the lock because workers change runningThread; continue
                        // goes back to the top of the while loop.
                        if (this.runningThread >= this.maxThread)
                        {
                            continue;
                        }

                        // check error chunk first
                        if (this.errorChunkNum > 0)
                        {
                            // Failed indexes are retried before any new one, lowest slot first.
                            for (int i = 0; i < TaasUploadClient.MAXTHREADS; i++)
                            {
                                if (this.errorChunk[i] >= 0)
                                {
                                    idx = this.errorChunk[i];
                                    newChunk = false;

                                    this.errorChunk[i] = -1;
                                    this.errorChunkNum--;

                                    break;
                                }
                            }
                        }
                        else
                        {
                            newChunk = true;
                            // Claims the next new index and advances the counter in one locked
                            // step.
                            idx = this.nextChunkIdx++;
                        }
                    }
                    break;
                }
            }

            int len = 0;
            byte[] chunk = null;
            int bytesToRead = 0;
            try
            {
                using (FileStream fs = File.OpenRead(this.fileName))
                {
                    // move to the start byte of this chunk
                    long offset = (long)idx * CHUNKSIZE;
                    fs.Seek(offset, SeekOrigin.Begin);
                    // The last chunk is shorter: for 600,000 bytes, chunk 2 starts at 524,288, so
                    // bytesToRead is 75,712.
                    bytesToRead = Convert.ToInt32(Math.Min(CHUNKSIZE, fileSize - offset));
                    // The buffer comes from the pool and has to go back through Free on every
                    // path.
                    len = fs.Read(chunk = this.chunkDataManager.Alloc(), 0, TaasUploadClient.CHUNKSIZE);
                    // The expected length is CHUNKSIZE except for the last index, where (fileSize
                    // − 1) % CHUNKSIZE + 1 gives 75,712 for a 600,000-byte file. A single Read has
                    // to return the whole chunk, or the read counts as a failure.
                    if (len != (idx < (this.totChunkNum - 1) ? TaasUploadClient.CHUNKSIZE : ((this.fileSize - 1) % TaasUploadClient.CHUNKSIZE + 1)))
                    {
                        this.chunkDataManager.Free(chunk);
                        if (newChunk)
                        {
                            // As for a file that can't be opened, the chunk is read again on the next run.
                            this.nextChunkIdx = idx;
                        }

                        this.errorMessage = "Failed reading file: " + this.fileName;
                        if (this.status == TaasUploadClient.STATUSRUNNING || this.status == TaasUploadClient.STATUSPAUSE)
                        {
                            this.status = TaasUploadClient.STATUSERROR;
                        }
                        return false;
                    }
                }
            }
            catch (IOException e)
            {
                IOHelper.Log(e);
                if (chunk != null)
                {
                    this.chunkDataManager.Free(chunk);
                }

                if (newChunk)
                {
                    this.nextChunkIdx = idx;
                }

                this.errorMessage = "Failed opening file: " + this.fileName;
                if (this.status == TaasUploadClient.STATUSRUNNING || this.status == TaasUploadClient.STATUSPAUSE)
                {
                    this.status = TaasUploadClient.STATUSERROR;
                }
                return false;
            }

            // Hashing happens here on the control thread, so the one shaChunk instance is never
            // used by workers. The hash covers only bytesToRead bytes, not the whole buffer.
            this.shaChunk.Initialize();
            this.shaChunk.ComputeHash(chunk, 0, bytesToRead);
            string hash = ConvertBytesToHex(this.shaChunk.Hash);

            // Raised before the worker starts, so the next round of Run already sees the slot as
            // taken.
            lock (this)
            {
                this.runningThread++;
                IOHelper.Log("runningThread added to: " + runningThread + ", chunk idx=" + idx);
            }
            (new Thread(delegate()
            {
                // The worker sends the chunk, returns the buffer and records a speed sample. On
                // failure it parks the index in a free errorChunk slot before releasing its count,
                // so Run never sees zero workers while a failure is unrecorded.
                DateTime t0 = DateTime.UtcNow;
                bool sent = this.SendChunk(idx, chunk, bytesToRead, hash);
                this.chunkDataManager.Free(chunk);

                lock (this.speed)
                {
                    if (++this.speedIdx >= TaasUploadClient.MAXSPEEDSAMPLES)
                    {
                        this.speedIdx = 0;
                    }
                    // Bytes per millisecond divided by 1.024 is KB per second: 262,144 bytes in
                    // 500 ms gives 262,144 / 512 = 512.
                    this.speed[this.speedIdx] = len / ((DateTime.UtcNow - t0).TotalMilliseconds * 1.024);
                }

                lock (this)
                {
                    if (!sent)
                    {
                        for (int i = 0; i < TaasUploadClient.MAXTHREADS; i++)
                        {
                            if (this.errorChunk[i] < 0)
                            {
                                this.errorChunk[i] = idx;
                                this.errorChunkNum++;
                                break;
                            }
                        }
                    }

                    // Decremented last, under the same lock as the error record. Run waits for
                    // this count to reach zero before resetting the pool.
                    this.runningThread--;
                    IOHelper.Log("runningThread reduced to: " + runningThread + ", chunk idx=" + idx);
                }
            })).Start();

            return true;
        }

        /// <summary>
        /// Runs on worker threads. It sends one chunk to the tid URL, marking it as PUT with a
        /// method query parameter, and returns true only for a reply body of "Ok".
        /// </summary>
        private bool SendChunk(int idx, byte[] chunk, int len, string hash)
        {
            IOHelper.Log("Sending Chunk (" + this.GetParamForLog() + ") : " + this.fileName + " idx=" + idx);
            string sendUrl = string.Format(this.url + "api/uploads/{0}/?method=PUT" + ((this.authKey == null || "".Equals(this.authKey)) ? string.Empty : "&key=" + this.authKey), this.tid);

            string template = "<?xml version=\"1.0\" encoding=\"utf-8\"?><UploadRequest><UploadChunk index=\"{0}\"><ChunkSize>{1}</ChunkSize><data encoding=\"base64\">{2}</data><verification type=\"{3}\">{4}</verification></UploadChunk></UploadRequest>";
            // ChunkSize always carries the fixed CHUNKSIZE. The data element holds only len bytes,
            // base64-encoded, next to the SHA-256 hex digest.
            string request = string.Format(template, idx, CHUNKSIZE, Convert.ToBase64String(chunk, 0, len), "sha256", hash);
            byte[] data = Encoding.UTF8.GetBytes(request);

            try
            {
                string reply = this.SendData(sendUrl, data, data.Length);
                if (reply != "Ok")
                {
                    throw new UploadException("Server response: unexpected");
                }
                return true;
            }
            catch (IOException e)
            {
                this.errorMessage = e.Message;
                if (this.status == TaasUploadClient.STATUSRUNNING || this.status == TaasUploadClient.STATUSPAUSE)
                {
                    this.status = TaasUploadClient.STATUSERROR;
                }
                return false;
            }
            catch (InvalidOperationException e)
            {
                this.errorMessage = e.Message;
                if (this.status == TaasUploadClient.STATUSRUNNING || this.status == TaasUploadClient.STATUSPAUSE)
                {
                    this.status = TaasUploadClient.STATUSERROR;
                }
                return false;
            }
            catch (NullReferenceException e)
            {
                this.errorMessage = e.Message;
                if (this.status == TaasUploadClient.STATUSRUNNING || this.status == TaasUploadClient.STATUSPAUSE)
                {
                    this.status = TaasUploadClient.STATUSERROR;
                }
                return false;
            }
            catch (UploadException e)
            {
                this.errorMessage = e.Message;
                if (this.status == TaasUploadClient.STATUSRUNNING || this.status == TaasUploadClient.STATUSPAUSE)
                {
                    this.status = TaasUploadClient.STATUSERROR;
                }
                return false;
            }
        }

        /// <summary>
        /// A 202 reply comes back from SendData as null and means not ready yet. The method then
        /// waits 500 ms and returns true, so Run sends the final again next round.
        /// </summary>
        private bool SendFinal()
        {
            IOHelper.Log("Sending Final (" + this.GetParamForLog() + ") : " + this.fileName);
            string sendUrl = string.Format(this.url + "api/uploads/{0}/?method=PUT" + ((this.authKey == null || "".Equals(this.authKey)) ? string.Empty : "&key=" + this.authKey), this.tid);

            string request = "<?xml version=\"1.0\" encoding=\"utf-8\"?><UploadRequest><UploadFinal/></UploadRequest>";
            byte[] data = Encoding.UTF8.GetBytes(request);

            try
            {
                string reply = this.SendData(sendUrl, data, data.Length);
                if (reply == null)
                {
                    Thread.Sleep(500);
                    return true; //wait for retry
                }
                if (reply != "Ok")
                {
                    throw new UploadException("Server response: unexpected");
                }
                // FINISH sends Run's next round into the non-RUNNING branch, which releases the
                // pool and ends the pass.
                this.status = TaasUploadClient.STATUSFINISH;

                return true;
            }
            catch (InvalidOperationException e)
            {
                this.errorMessage = e.Message;
                // Here an InvalidOperationException is FATAL, and Run then rewinds to chunk 0 for
                // a full restart; an UploadException is ERROR.
                this.status = TaasUploadClient.STATUSFATAL;
                return false;
            }
            catch (UploadException e)
            {
                this.errorMessage = e.Message;
                this.status = TaasUploadClient.STATUSERROR;
                return false;
            }
        }

        /// <summary>
        /// Returns the body for 200 and null for 202. A 289 reply and the caught exception types
        /// are retried after 200 ms, while 299 and any other code end the loop at once. With
        /// networkRetry 8 and steady 289 replies, eight requests go out, then UploadException
        /// carries the last server text.
        /// </summary>
        private string SendData(string url, byte[] data, int len)
        {
            string message = string.Empty;
            int retry = 0;
            // An attempt starts only while status is RUNNING, so Pause or Stop ends retrying after
            // the current attempt; only the kill request (len 0) is sent after Stop. Leaving the
            // loop any way other than 200 or 202 throws UploadException with the last message.
            while (((this.status == TaasUploadClient.STATUSRUNNING || len == 0) && retry < this.networkRetry))
            {
                try
                {
                    DateTime start = DateTime.Now;
                    HttpWebRequest req = this.proxyStrategy.CreateHttpWebRequestWithProperProxy(new System.Uri(url));

                    // A value of 0 or less keeps the HttpWebRequest defaults.
                    if (this.networkTimeout > 0)
                    {
                        req.Timeout = this.networkTimeout;
                        req.ReadWriteTimeout = this.networkTimeout;
                    }

                    req.ContentType = "text/xml";
                    // The same cookie container goes on every request, so cookies set by earlier
                    // replies are sent again.
                    req.CookieContainer = this.authCookies;

                    // Length 0 means no payload, so the one-byte dummy body is sent instead.
                    int statusCode = (len == 0 ? IOHelper.SendWebRequest(req, datadummy, 1, out message) : IOHelper.SendWebRequest(req, data, len, out message));
                    if (statusCode == 200)
                    {
                        return message;
                    }
                    else if (statusCode == 202)
                    {
                        return null;
                    }
                    else
                    {
                        // server may be full signal
                        if (statusCode == 289)
                        {
                            message = "Server response: " + message;
                        }
                        else if (statusCode == 299)
                        {
                            message = "Server response: " + message;
                            break;
                        }
                        else
                        {
                            message = "Server response: error=" + statusCode;
                            break;
                        }
                    }
                }
                catch (ProtocolViolationException ex)
                {
                    IOHelper.Log(ex);
                    message = "Uploading exception: " + ex.Message;
                }
                catch (InvalidOperationException ex)
                {
                    IOHelper.Log(ex);
                    message = "Uploading exception: " + ex.Message;
                }
                catch (NotSupportedException ex)
                {
                    IOHelper.Log(ex);
                    message = "Uploading exception: " + ex.Message;
                }
                catch (UploadException ex)
                {
                    IOHelper.Log(ex);
                    message = "Uploading exception: " + ex.Message;
                }
                Thread.Sleep(200);
                retry++;
            }

            throw new UploadException(message);
        }

        private ChunkDataManager chunkDataManager;

        private string tid;
        private SHA256CryptoServiceProvider shaChunk;

        /// <summary>
        /// Pool of up to 20 chunk buffers reused across chunks. A usage bit is set while its buffer
        /// is lent out, and buffers are created on first use.
        /// </summary>
        private class ChunkDataManager
        {
            private const int POOLSIZE = 20;

            private byte[][] data;
            private int usage;

            public ChunkDataManager()
            {
                // The pool has POOLSIZE slots, which is 20 buffers, each tracked by one bit of
                // usage. Bits 0 to 19 fit in an int.
                data = new byte[POOLSIZE][];
                this.Reset();
            }

            /// <summary>
            /// Lends the lowest free slot, creating its buffer if Reset dropped it. Returns null
            /// when all 20 are lent.
            /// </summary>
            public byte[] Alloc()
            {
                lock (data)
                {
                    for (int i = 0; i < POOLSIZE; i++)
                    {
                        if ((usage & (1 << i)) == 0)
                        {
                            if (this.data[i] == null)
                            {
                                this.data[i] = new byte[TaasUploadClient.CHUNKSIZE];
                            }
                            usage |= (1 << i);
                            return this.data[i];
                        }
                    }
                }

                IOHelper.Log("ChunkDataManager: out of memory");
                return null;
            }

            /// <summary>
            /// Finds the slot by reference. A buffer freed twice, or one not held by the pool (such
            /// as one lent before a Reset), is only logged.
            /// </summary>
            public void Free(byte[] d)
            {
                lock (data)
                {
                    for (int i = 0; i < POOLSIZE; i++)
                    {
                        if (this.data[i] == d)
                        {
                            if ((usage & (1 << i)) == 0)
                            {
                                IOHelper.Log("ChunkDataManager: double free");
                            }
                            else
                            {
                                usage &= ~(1 << i);
                            }
                            return;
                        }
                    }
                    IOHelper.Log("ChunkDataManager: violate free");
                }
            }

            /// <summary>
            /// Clears every bit and drops the buffers so their memory can be reclaimed. Run calls
            /// it only after all workers have ended.
            /// </summary>
            public void Reset()
            {
                lock (data)
                {
                    usage = 0;
                    for (int i = 0; i < POOLSIZE; i++)
                    {
                        this.data[i] = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Carries the message of a failed request. SendData throws it, and the Send methods turn it
    /// into errorMessage and a status.
    /// </summary>
    [Serializable]
    public class UploadException : Exception
    {
        public UploadException() { }

        public UploadException(string message) : base(message) { }

        public UploadException(string message, Exception innerException) : base(message, innerException) { }

        protected UploadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
