/*
 * Runs a staged self-update in a WPF window: the constructor reads the paths, URL and proxy
 * options from the command-line arguments and starts DoUpdate on an STA worker thread. DoUpdate
 * walks the UpdateProgress stages through UpdateProcess, which backs up the install folder,
 * downloads the package with WebClient and expands it through the Windows shell. It then either
 * copies the package over the install folder or leaves that to a batch file it launches. Each
 * finished stage is posted to the progress list through the Dispatcher, because the worker thread
 * cannot touch the controls. A full run exits the process; a failed stage stops the loop and shows
 * Retry and Cancel, and Retry restores the last backup before running all stages again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Threading;

namespace ZalbeNor
{
    /// <summary>
    /// UpdateUI.xaml 的交互逻辑
    /// </summary>
    public sealed partial class UpdateUI : Window
    {
        /// <summary>
        /// Process name of the application being updated; IsAppGone waits on processes with this
        /// name, and the window title shows it.
        /// </summary>
        private string strAppName = null;
        private string strURL = null;
        private string strDownloadPath = null;
        /// <summary>
        /// Full path of the downloaded package. DownloadPackage fills it during the Download stage
        /// and the Expand stage reads it, so it stays null until Download succeeds.
        /// </summary>
        private string strZipFile = null;
        private string strExpandPath = null;
        private string strBackupPath = null;
        /// <summary>
        /// Folder actually created by the latest BackupCurrent call, which may carry a numeric
        /// suffix; BtnRetry_Click copies it back over strCurPath.
        /// </summary>
        private string strLastBackupPath = null;
        private string strCurPath = null;
        /// <summary>
        /// Set only when more than six arguments are given and the last one equals Debug, ignoring
        /// case; DoUpdate then traces every argument.
        /// </summary>
        private bool isDebug = false;
        private string[] strArgs = null;   
        /// <summary>
        /// Chooses how DownloadPackage configures the WebClient proxy; it stays IeSetting unless a
        /// proxy= argument says otherwise.
        /// </summary>
        private ProxyType proxyType = ProxyType.IeSetting;
        /// <summary>
        /// Assigned only for ProxyType.UserSetting, from the text after proxy=.
        /// </summary>
        private Uri proxyServer = null;

        /// <summary>
        /// Win32 lookup of a top-level window. CheckLaunchingStatus passes a null class name, so
        /// only the window title is matched, and a zero handle means no such window exists.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string className, string appName);
        
        public UpdateUI(string[] args)
        {
            InitializeComponent();
            // With no arguments the window only shows a missing-parameters title and no update
            // thread is started. Any non-empty array is then read up to index 5, so at least six
            // arguments are expected.
            if (args.Length == 0)
            {
                Title = ZalbeNor.Properties.Resources.Title_MissParameters;
                return;
            }
            else
            {
                Title = string.Format(CultureInfo.InvariantCulture, 
                    ZalbeNor.Properties.Resources.Title_IndicateUpdate, 
                    args[0]);
            }
            strAppName = args[0];                                           //Scout
            // Fixed positions: 1 is the package URL, 2 the download folder, 3 the expand folder, 4
            // the base backup folder and 5 the install folder being updated.
            strURL = args[1];
            strDownloadPath = args[2];  
            strExpandPath = args[3];
            strBackupPath = args[4];
            strCurPath = args[5];
            // proxy setting
            if (args.Length > 6)
            {
                // if none of the four proper arguments is figured out, 
                // proxy type default value is IeSetting
                // isDebug value is default as false
                if (args[6].StartsWith("proxy=", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Example: proxy=none gives NoProxy and proxy=IESetting gives IeSetting. Any
                    // other non-empty value is parsed by the Uri constructor as a user proxy, and
                    // an empty value keeps the default.
                    string proxyString = args[6].Substring("proxy=".Length);
                    if (!string.IsNullOrEmpty(proxyString))
                    {
                        if (proxyString.Equals("none", StringComparison.InvariantCultureIgnoreCase))
                        {
                            proxyType = ProxyType.NoProxy;
                        }
                        else if (proxyString.Equals("IESetting", StringComparison.InvariantCultureIgnoreCase))
                        {
                            proxyType = ProxyType.IeSetting;
                        }
                        else
                        {
                            proxyType = ProxyType.UserSetting;
                            // The Uri constructor throws on text it cannot parse, and that happens
                            // here in the constructor, before the worker thread is started.
                            proxyServer = new Uri(proxyString);
                        }
                    }
                } 

                isDebug = args[args.Length - 1].Equals("Debug", StringComparison.InvariantCultureIgnoreCase);
            }

            strArgs = args;
            // The update runs off the UI thread so the window keeps handling input.
            // SetApartmentState must come before Start, since a thread's apartment cannot change
            // once it runs; the Shell32 COM objects created in UnzipPackage live in this STA
            // apartment.
            Thread thread = new Thread(new ThreadStart(DoUpdate));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }    
        
        /// <summary>
        /// Expands a zip through the Windows shell: the zip file and the target folder are opened
        /// as shell namespaces and every item is copied with CopyHere. The result only reports
        /// whether the target folder existed or could be created.
        /// </summary>
        public bool UnzipPackage(string fileName, string pathUnzip)
        {
            // The shell namespace lookup needs a full path, so a relative package name is resolved
            // against the current directory first.
            fileName = new FileInfo(fileName).FullName;
            DirectoryInfo dirInfo = new DirectoryInfo(pathUnzip);
            try
            {
                if (!dirInfo.Exists)
                {
                    dirInfo = Directory.CreateDirectory(pathUnzip);
                }
            }
            catch (IOException e)
            { 
                Trace.WriteLine(e.Message);
                return false;
            }
            Shell32.Shell shellClass = new Shell32.ShellClass();
            Shell32.Folder srcFolder = shellClass.NameSpace(fileName);
            Shell32.Folder destFolder = shellClass.NameSpace(dirInfo.FullName);
            foreach (Shell32.FolderItem item in srcFolder.Items())
            {
                // The second argument 0 passes no CopyHere option flags.
                destFolder.CopyHere(item, 0);
            }

            // Polls the file count under the target every half second until two readings match or
            // ten extra polls have run, so the wait lasts about 0.5 to 5.5 seconds. Example:
            // counts of 40, then 55, then 55 end the loop after one pass, whose trace reports 0
            // seconds.
            int fileNum = 0;
            int waitTime = 0;
            fileNum = dirInfo.GetFiles("*.*", SearchOption.AllDirectories).Length;
            Thread.Sleep(500);
            while (fileNum != dirInfo.GetFiles("*.*", SearchOption.AllDirectories).Length && waitTime < 10)
            {
                fileNum = dirInfo.GetFiles("*.*", SearchOption.AllDirectories).Length;
                Trace.WriteLine("Destination Folder " + dirInfo.FullName + " has total files: " + fileNum);
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, 
                    "Waiting for Shell32 to run: {0} seconds.", 
                    waitTime * 0.5));
                Thread.Sleep(500);
                waitTime++;     
            }

            return true;
        }
        
        /// <summary>
        /// Recursive copy of all files and subfolders that overwrites existing files. Unlike
        /// CopyDir it skips no folders and rethrows the first IOException after logging it, so one
        /// failed file aborts the rest of the copy and the caller sees the exception.
        /// </summary>
        public void CopyDirectory(DirectoryInfo source, DirectoryInfo destination)
        {
            if (!destination.Exists)
            {
                destination.Create();
            }

            FileInfo[] files = source.GetFiles();
            foreach (FileInfo file in files)
            {
                try
                {
                    file.CopyTo(Path.Combine(destination.FullName, file.Name), true);
                }
                catch (IOException e)
                {
                    Trace.WriteLine(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "\"{0}\",\"{1}\",\"{2}\"",
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    System.DateTime.Now,
                    e.Message));
                    throw;
                }
                
            }

            DirectoryInfo[] dirs = source.GetDirectories();
            foreach (DirectoryInfo dir in dirs)
            {
                string destinationDir = Path.Combine(destination.FullName, dir.Name);
                CopyDirectory(dir, new DirectoryInfo(destinationDir));
            }
        }
        
        /// <summary>
        /// Recursive copy used for backup and restore. A file that fails with IOException is logged
        /// and skipped. When isSkip is true, subfolders whose names contain download, backup,
        /// report, tmp or log in any case are left out. An IOException raised outside the per-file
        /// copy ends this level after logging, and nothing is reported to the caller.
        /// </summary>
        public void CopyDir(DirectoryInfo source, DirectoryInfo destination, bool isSkip)
        {
            App.UpdateLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, "Enter");
            try
            {
                if (!destination.Exists)
                {
                    destination.Create();
                }
                FileInfo[] files = source.GetFiles();
                foreach (FileInfo file in files)
                {
                    try
                    {
                        file.CopyTo(Path.Combine(destination.FullName, file.Name), true);
                    }
                    catch (IOException e)
                    {
                        Trace.WriteLine(
                         string.Format(
                         CultureInfo.InvariantCulture,
                         "\"{0}\",\"{1}\",\"{2}\"",
                         System.Reflection.MethodBase.GetCurrentMethod().Name,
                         System.DateTime.Now,
                         e.Message));
                        continue;
                    }
                }

                DirectoryInfo[] dirs = source.GetDirectories();
                foreach (DirectoryInfo dir in dirs)
                {
                    // Matching is by substring, so Logs and also Catalog contain LOG and are
                    // skipped. Each nested call passes true, so the filter applies at every depth.
                    if (isSkip)
                    {
                        if (dir.Name.ToUpper(CultureInfo.InvariantCulture).Contains("download".ToUpper(CultureInfo.InvariantCulture)))
                        {
                            continue;
                        }
                        
                        if (dir.Name.ToUpper(CultureInfo.InvariantCulture).Contains("backup".ToUpper(CultureInfo.InvariantCulture)))
                        {
                            continue;
                        }

                        if (dir.Name.ToUpper(CultureInfo.InvariantCulture).Contains("report".ToUpper(CultureInfo.InvariantCulture)))
                        {
                            continue;
                        }

                        if (dir.Name.ToUpper(CultureInfo.InvariantCulture).Contains("tmp".ToUpper(CultureInfo.InvariantCulture)))
                        {
                            continue;
                        }

                        if (dir.Name.ToUpper(CultureInfo.InvariantCulture).Contains("log".ToUpper(CultureInfo.InvariantCulture)))
                        {
                            continue;
                        }
                    }
                    string destinationDir = Path.Combine(destination.FullName, dir.Name);
                    CopyDir(dir, new DirectoryInfo(destinationDir), true);
                }
            }
            catch (IOException e)
            {
                App.UpdateLogger(
                  System.Reflection.MethodBase.GetCurrentMethod().Name,
                  "Exception: " + e.Message);
            }
            App.UpdateLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exit");
        }

        /// <summary>
        /// Worker-thread body: runs the stages in order and stops at the first one that returns
        /// false.
        /// </summary>
        private void DoUpdate()
        {
            if (isDebug)
            {
                foreach (string strArg in strArgs)
                {
                    Trace.WriteLine(strArg);
                }
            }
            bool ok = false;
            // The enum is stepped with ++, so every UpdateProgress value whose number lies between
            // Backup and Launching runs, in numeric order.
            for (UpdateProgress progress = UpdateProgress.Backup; progress <= UpdateProgress.Launching; progress++)
            {
                // text is declared inside the loop, so each queued delegate captures its own
                // message rather than the last one.
                string text = string.Empty;
                ok = UpdateProcess(progress,out text);
                if (!ok)
                {
                    break;
                }
                // Controls belong to the UI thread, so the checked entry is added through the
                // Dispatcher; BeginInvoke queues the change without waiting for it.
                Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        CheckBox c = new CheckBox();
                        c.Content = text;
                        c.IsChecked = true;
                        lvProgress.Items.Add(c);                        
                    }));
                Thread.Sleep(500);
            }

            if (ok)
            {
                // On success the process ends after two seconds. The trace listeners are flushed
                // and closed first, because Environment.Exit ends every thread, the UI thread
                // included.
                Thread.Sleep(2000);
                Trace.Flush();
                Trace.Close();
                Environment.Exit(0);
            }
            else
            {

                // On failure the worker thread ends and the window stays open with the status
                // label and the Retry and Cancel buttons shown.
                Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        lbStatus.Visibility = btnRetry.Visibility = btnCancel.Visibility = Visibility.Visible;
                    }));                
            }
        }

        /// <summary>
        /// Runs one stage and turns its result into two things: the localized text shown in the
        /// list, and a trace line of quoted method name, time and result. Every stage's text is set
        /// from a resource string after the switch.
        /// </summary>
        private bool UpdateProcess(UpdateProgress updateItem,out string text)
        {
            bool ok = false;
            string batchFile = string.Empty;
            
            switch (updateItem)
            {
                case UpdateProgress.Backup:
                    ok = BackupCurrent(strBackupPath, strCurPath);
                    break;
                case UpdateProgress.Download:
                    ok = DownloadPackage(strURL, strDownloadPath, out strZipFile);
                    break;
                case UpdateProgress.Expand:
                    ok = UnzipPackage(strZipFile, strExpandPath);
                    break;
                case UpdateProgress.Copy:
                    // When the expanded package contains an xsupdate.bat, the copy is left to that
                    // batch file and this stage counts as passed. Otherwise the files are copied
                    // directly once the application has exited.
                    batchFile = BatchCheck(strExpandPath);
                    ok = batchFile != null ? true : CopyDir(strAppName, strExpandPath, strCurPath);
                    break;
                case UpdateProgress.Launching:
                    // The batch file is searched for again and started with the paths if found.
                    // Either way, success then depends on a window with the expected title
                    // appearing within the wait in CheckLaunchingStatus.
                    batchFile = BatchCheck(strExpandPath);
                    Trace.WriteLine("Before Batch");
                    ok = batchFile != null ? BatchWork(batchFile, strExpandPath, strCurPath) : true;
                    Trace.WriteLine("After Batch");
                    if (ok)
                    {
                        ok = CheckLaunchingStatus(lvProgress);
                    }
                    break;
                default:
                    text = "Unknown operation";
                    ok = false;
                    break;
            }
          
            // The resource format receives the stage's localized name as argument 0, while the
            // trace line uses the enum name with a fixed Ok or Failed suffix.
            string retString = ok ? ZalbeNor.Properties.Resources.UpdateProcessOk : ZalbeNor.Properties.Resources.UpdateProcessFailed;
            string traceString = ok ? "{0} Ok" : "{0} Failed";
            text = string.Format(CultureInfo.InvariantCulture, 
                retString, 
                updateItem.ToLocalizedString());
            Trace.WriteLine(
            string.Format(
            CultureInfo.InvariantCulture,
            "\"{0}\",\"{1}\",\"{2}\"",
            System.Reflection.MethodBase.GetCurrentMethod().Name,
            System.DateTime.Now,
            string.Format(CultureInfo.InvariantCulture, traceString, updateItem.ToString())));
            return ok;
        }
               
        /// <summary>
        /// Waits for the updated application's window. About once per second it rewrites the last
        /// list entry as unchecked with a growing row of dots, then looks for a top-level window
        /// whose title equals the title resource.
        /// </summary>
        private bool CheckLaunchingStatus(ListView progressList)
        {
            bool ok = false;
            int cycle = 0;
            App.UpdateLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, "Enter");
            // Launching's own entry is added only after this method returns, so the entry
            // rewritten here is the one that is last when the method starts.
            int curItem = progressList.Items.Count - 1;
            // One dot is appended after every third check, so 120 checks add 40 dots to the
            // starting one.
            string upstat = ".";

            // cycle++ compares before incrementing, so the body runs at most 120 times, roughly
            // two minutes given the one-second sleep.
            while (!ok && cycle++ < 120)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "cycle: " + cycle.ToString(CultureInfo.InvariantCulture)));
                Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    CheckBox c = (CheckBox)progressList.Items[curItem];
                    c.IsChecked = false;
                    c.Content = UpdateProgress.Launching.ToLocalizedString() + upstat;
                }));                              
                if (cycle % 3 == 0)
                { 
                    upstat += '.';
                }
                Thread.Sleep(1000);
                ok = (FindWindow(null, ZalbeNor.Properties.Resources.Title_Scout) != IntPtr.Zero);              
            }
            // The entry is checked again only on success; on timeout it stays unchecked and false
            // is returned.
            if (ok)
            {
                Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                delegate()
                {
                    CheckBox c = (CheckBox)progressList.Items[curItem];
                    c.IsChecked = true;
                }));              
            }

            App.UpdateLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exit");

            return ok;
        }

        /// <summary>
        /// Copy stage without a batch file: waits for processes named appName to exit, then copies
        /// the whole expanded folder over the install folder with CopyDirectory. An IOException
        /// from that copy becomes false.
        /// </summary>
        private bool CopyDir(string appName, string sourcePath, string destinationPath)
        {
            System.Diagnostics.Trace.WriteLine(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "\"{0}\",\"{1}\",\"{2}\"",
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    System.DateTime.Now,
                    "Enter"));
            DirectoryInfo sourceDir = new DirectoryInfo(sourcePath);
            DirectoryInfo destinationDir = new DirectoryInfo(destinationPath);
            bool ok = false;
            if (IsAppGone(appName))
            {
                try
                {
                    CopyDirectory(sourceDir, destinationDir);
                    System.Diagnostics.Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "\"{0}\",\"{1}\",\"{2}\"",
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    System.DateTime.Now,
                    "Done"));
                    ok = true;
                }
                catch (IOException e)
                {
                    Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "\"{0}\",\"{1}\",\"{2}\"",
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    System.DateTime.Now,
                    e.Message));

                    ok = false;
                }
            }
            else
            {
                ok = false;
            }
            Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "\"{0}\",\"{1}\",\"{2}\"",
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    System.DateTime.Now,
                    "Sucessful"));
            return ok;            
        }

        /// <summary>
        /// Returns the full path of the first .bat file at any depth under updatePath whose name
        /// ends with xsupdate.bat, ignoring case, or null when there is none; other batch files are
        /// only traced.
        /// </summary>
        private string BatchCheck(string updatePath)
        {
            string[] batchFiles = Directory.GetFiles(updatePath, @"*.bat", SearchOption.AllDirectories);
            foreach (string batchFile in batchFiles) 
            {
                Trace.WriteLine(batchFile);
            }

            if (batchFiles == null)
            {
                return null;
            }
            
            if (batchFiles.Length == 0)
            {
                return null;
            }
            if (batchFiles.Length >= 1)
            {
                return Array.Find(batchFiles, xsupdate => xsupdate.EndsWith("xsupdate.bat", StringComparison.OrdinalIgnoreCase));             
            }

            return null;
            
        }

        /// <summary>
        /// Starts the batch file without a window and does not wait for it to finish, so a true
        /// result only means the process was started.
        /// </summary>
        private bool BatchWork(string batchFile, string updatePath, string curPath)
        {
            Trace.WriteLine("*****************************************");
            Trace.WriteLine(
                  string.Format(
                  CultureInfo.InvariantCulture,
                  "\"{0}\",\"{1}\",\"{2}\"",
                  System.Reflection.MethodBase.GetCurrentMethod().Name,
                  System.DateTime.Now,
                  "Enter"));
            Trace.WriteLine(
                  string.Format(
                  CultureInfo.InvariantCulture,
                  "\"{0}\",\"{1}\",\"{2}\"",
                  System.Reflection.MethodBase.GetCurrentMethod().Name,
                  System.DateTime.Now,
                  batchFile));
            Process procAppBatch = new Process();
            procAppBatch.StartInfo.FileName = batchFile;

            // The two candidate install folders are built on the root of the Program Files drive,
            // one under the x86 folder name and one under the plain name.
            string programFile1 = 
                Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)), @"Program Files (x86)\Obrotro\Scout");
            string programFile2 = 
                Path.Combine(Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)), @"Program Files\Obrotro\Scout");

            Trace.WriteLine("Program file1 = " + programFile1);
            Trace.WriteLine("Program file2 = " + programFile2);
            Trace.WriteLine("Current path = " + Environment.CurrentDirectory);

            // Counts as an installer-based install when the current directory is a substring of
            // either candidate path. For example, a current directory equal to the plain Program
            // Files candidate matches.
            bool isMsiInstal =
                programFile1.Contains(Environment.CurrentDirectory) ||
                programFile2.Contains(Environment.CurrentDirectory);

            Trace.WriteLine("isMsiInstal = " + isMsiInstal.ToString(CultureInfo.InvariantCulture));

            // The batch receives four quoted arguments: the expand folder, the install folder, the
            // expand folder's parent, and then the expand folder again or an empty string.
            // Example: with C:\U\pkg and C:\App and no installer match, the line is "C:\U\pkg"
            // "C:\App" "C:\U" "".
            string appCmd = string.Format(CultureInfo.InvariantCulture, 
                " \"{0}\" \"{1}\" \"{2}\" \"{3}\"",
                updatePath, curPath, Path.GetDirectoryName(updatePath), 
                isMsiInstal ? updatePath : string.Empty);

            Trace.WriteLine(
                string.Format(
                CultureInfo.InvariantCulture,
                "\"{0}\",\"{1}\",\"{2}\"",
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                System.DateTime.Now,
                appCmd)); 

            procAppBatch.StartInfo.Arguments = appCmd;
            procAppBatch.StartInfo.CreateNoWindow = true; 
            procAppBatch.StartInfo.UseShellExecute = false;
            procAppBatch.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;

            try
            {
                procAppBatch.Start();                
                Trace.WriteLine(
                   string.Format(
                   CultureInfo.InvariantCulture,
                   "\"{0}\",\"{1}\",\"{2}\"",
                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                   System.DateTime.Now,
                   batchFile + " launching"));
                return true;
            }
            catch (InvalidOperationException e)
            {
                Trace.WriteLine(
                   string.Format(
                   CultureInfo.InvariantCulture,
                   "\"{0}\",\"{1}\",\"{2}\"",
                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                   System.DateTime.Now,
                   e.Message));
                return false;
            }
        }
        
        /// <summary>
        /// Downloads the package into downloadPath, naming the file after the last '/' segment of
        /// the URL. It returns the full path through strFileName, which the Expand stage reads.
        /// </summary>
        private bool DownloadPackage(string pathURL, string downloadPath, out string strFileName)
        {
            Trace.WriteLine(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        "\"{0}\",\"{1}\",\"{2}\"",
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        System.DateTime.Now,
                        "Enter"));
            
            WebClient httpDownload = new WebClient();
            // NoProxy clears the proxy, and IeSetting keeps the default system proxy and gives it
            // the logged-on user's network credentials. UserSetting installs the parsed proxy URI
            // with the same credentials.
            switch (proxyType)
            {
                case ProxyType.NoProxy:
                    httpDownload.Proxy = null;
                    break;
                case ProxyType.IeSetting:
                    httpDownload.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                    break;
                case ProxyType.UserSetting:
                    httpDownload.Proxy = new WebProxy(proxyServer);
                    httpDownload.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                    break;
                default:
                    break;
            }

            try
            {
                if (!Directory.Exists(downloadPath))
                {
                    Directory.CreateDirectory(downloadPath);
                }
            }
            catch (IOException e)
            {
                strFileName = null;
                Trace.WriteLine(
                   string.Format(
                   CultureInfo.InvariantCulture,
                   "\"{0}\",\"{1}\",\"{2}\"",
                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                   System.DateTime.Now,
                   e.Message));
                return false;
            }
            string[] fileList = pathURL.Split('/');
            try
            {       
                strFileName = downloadPath + "\\" + fileList[fileList.Length - 1];
                // The download is synchronous and blocks the worker thread; only WebException is
                // turned into false.
                httpDownload.DownloadFile(strURL, strFileName);
                Trace.WriteLine(
                       string.Format(
                       CultureInfo.InvariantCulture,
                       "\"{0}\",\"{1}\",\"{2}\"",
                       System.Reflection.MethodBase.GetCurrentMethod().Name,
                       System.DateTime.Now,
                       "Exit"));
                return true;
            }
            catch (WebException e)
            { 
                strFileName = null;
                Trace.WriteLine(
                   string.Format(
                   CultureInfo.InvariantCulture,
                   "\"{0}\",\"{1}\",\"{2}\"",
                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                   System.DateTime.Now,
                   e.Message));
                return false;
            }
        }

        /// <summary>
        /// Copies the current install folder into a fresh backup folder. Top-level files are copied
        /// directly, and each subfolder goes through CopyDir with folder skipping on.
        /// </summary>
        private bool BackupCurrent(string backupPath, string currentPath)
        {
            Trace.WriteLine(
                   string.Format(
                   CultureInfo.InvariantCulture,
                   "\"{0}\",\"{1}\",\"{2}\"",
                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                   System.DateTime.Now,
                   "Enter"));
            string tmpBackup = backupPath;
            int backupPostfix = 0;

            // Picks the first unused name: if backupPath exists, backupPath0 is tried, then
            // backupPath1, and so on. For example, with backupPath and backupPath0 both present,
            // the backup goes to backupPath1.
            while (Directory.Exists(tmpBackup))
            {
                tmpBackup = backupPath + backupPostfix.ToString(CultureInfo.InvariantCulture);
                backupPostfix++;
            }
            // Recorded before copying begins, so it is set even when this method returns false.
            strLastBackupPath = tmpBackup;
            try
            {
                Directory.CreateDirectory(tmpBackup);
                DirectoryInfo destinationPath = new DirectoryInfo(currentPath);
                FileInfo[] currentFiles = destinationPath.GetFiles();
                DirectoryInfo currentDestinationPath = new DirectoryInfo(tmpBackup);
                foreach (FileInfo file in currentFiles)
                {
                    file.CopyTo(Path.Combine(currentDestinationPath.FullName, file.Name), true);
                }

                DirectoryInfo[] dirs = destinationPath.GetDirectories();
                foreach (DirectoryInfo dir in dirs)
                {
                    string destinationDir = Path.Combine(tmpBackup, dir.Name);
                    // Skips a subfolder that holds the backup folder itself. With backup target
                    // C:\App\Bk\B, the subfolder C:\App\Bk maps to C:\App\Bk\B\Bk, which contains
                    // C:\App\Bk, so that subfolder is not copied into itself.
                    if (destinationDir.Contains(dir.FullName)) 
                    {
                        continue;
                    }
                    DirectoryInfo destinationDirs = new DirectoryInfo(destinationDir);
                    CopyDir(dir, destinationDirs, true);
                }                 
            }
            catch (IOException e)
            {
                Trace.WriteLine(
                   string.Format(
                   CultureInfo.InvariantCulture,
                   "\"{0}\",\"{1}\",\"{2}\"",
                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                   System.DateTime.Now,
                   e.Message));
                return false;
            }
            catch (NullReferenceException e)
            {
                Trace.WriteLine(
                  string.Format(
                  CultureInfo.InvariantCulture,
                  "\"{0}\",\"{1}\",\"{2}\"",
                  System.Reflection.MethodBase.GetCurrentMethod().Name,
                  System.DateTime.Now,
                  e.Message));
                return false;
            }

            Trace.WriteLine(
                   string.Format(
                   CultureInfo.InvariantCulture,
                   "\"{0}\",\"{1}\",\"{2}\"",
                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                   System.DateTime.Now,
                   "Exit"));

            return true;
        }

        /// <summary>
        /// Returns true at once when no process has this name. Otherwise it waits up to ten seconds
        /// for each process in turn, so three running copies can take up to thirty seconds, and it
        /// returns false as soon as one is still running.
        /// </summary>
        private bool IsAppGone(string appname)
        {
            Trace.WriteLine(
                   string.Format(
                   CultureInfo.InvariantCulture,
                   "\"{0}\",\"{1}\",\"{2}\"",
                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                   System.DateTime.Now,
                   "Enter"));
            Process[] myProcess;
            myProcess = Process.GetProcessesByName(appname);
            if (myProcess.Length == 0)
            {
                return true;
            }

            foreach (Process p in myProcess)
            {
                Trace.WriteLine(
                string.Format(
                CultureInfo.InvariantCulture,
                "\"{0}\",\"{1}\",\"{2}\"",
                System.Reflection.MethodBase.GetCurrentMethod().Name,
                System.DateTime.Now,
                p.ProcessName + " enumerate"));
            }

            foreach (Process p in myProcess)
            {
                if (p.WaitForExit(10000) == false)
                {
                    Trace.WriteLine(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    "\"{0}\",\"{1}\",\"{2}\"",
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    System.DateTime.Now,
                    p.ProcessName + " failed to stop"));
                    return false;
                }
            }

            Trace.WriteLine(
                   string.Format(
                   CultureInfo.InvariantCulture,
                   "\"{0}\",\"{1}\",\"{2}\"",
                   System.Reflection.MethodBase.GetCurrentMethod().Name,
                   System.DateTime.Now,
                   "Exit"));
            return true;
        }
        
        /// <summary>
        /// Hides the failure controls, clears the list and copies the last backup back over the
        /// install folder with CopyDir, which leaves out folders with the filtered names. It then
        /// starts DoUpdate on a new STA thread, beginning with a new Backup stage. The restore runs
        /// on the UI thread, so the window does not respond until it finishes.
        /// </summary>
        private void BtnRetry_Click(object sender, RoutedEventArgs e)
        {
            App.UpdateLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, "Enter");

            lbStatus.Visibility = btnRetry.Visibility = btnCancel.Visibility = Visibility.Hidden;

            lvProgress.Items.Clear();

            CopyDir(new DirectoryInfo(strLastBackupPath), new DirectoryInfo(strCurPath),true);

            Thread thread = new Thread(new ThreadStart(DoUpdate));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            App.UpdateLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exit");
             
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            App.UpdateLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, "Enter");
            // Setting DialogResult closes a window shown with ShowDialog and returns true to its
            // caller.
            this.DialogResult = true;
            App.UpdateLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, "Exit");
        }

    }
}
