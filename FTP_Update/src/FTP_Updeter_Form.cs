/*
 * Mirrors a remote FTP tree into a local updates folder on a BackgroundWorker started by the
 * Update button, fetching each remote file whose counterpart under the executable's folder is
 * missing or not newer. The worker first walks the tree with FTPSummation to total the sizes that
 * need fetching, then walks it again with FTPUpdate, which downloads files with up to five
 * attempts each and recurses into subdirectories. Both walks list the server through
 * ListDirectoryDetail, which builds the request URI from Hostname and a normalised path. Progress
 * passes through the shared fields _operationStage, currentfile, currentSize and totalSize, which
 * the ProgressChanged handler reads on the UI thread. A successful pass ends by creating an
 * update_complete.end marker in the updates folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using FTP_Update;
using System.Net;
using System.Threading;
using SCADATools;
using ZenroRel;
using DalreVia;

namespace FTP_Update
{
    public partial class FTP_Updeter_Form : Form
    {
        public string Username;
        public string Password;

        /// <summary>
        /// Typed view of the application object; button3_Click reads the updates folder from its
        /// DirectoryManager under the key UpdatesDir.
        /// </summary>
        private CSCADAApp App
        {
            get { return (CSCADAApp)CWinApp.App; }
        }

        /// <summary>
        /// Root of every FTP URI built here; absolute request paths starting with / are appended
        /// directly to it.
        /// </summary>
        public string Hostname
        {
            get { return "ftp://ftp.update-server.example"; }
            set { _hostname = value; }
        }

        private string _hostname = "";
        private string _lastDirectory = "";
        private string sRootDirectory;
        private string _currentDirectory = "/";
        /// <summary>
        /// The getter always ends in a slash, so a file name can be appended directly: "/data"
        /// reads back as "/data/", and Download turns "a.dll" into "/data/a.dll".
        /// </summary>
        public string CurrentDirectory
        {
            get { return _currentDirectory + (_currentDirectory.EndsWith("/") ? "" : "/"); }
            set
            {
                // Only absolute paths are accepted, so the value can be joined straight onto
                // Hostname.
                if (!value.StartsWith("/"))
                {
                    throw new ApplicationException("Папко должна начинаться с /");
                }

                _currentDirectory = value;
            }

        }

        /// <summary>
        /// Kept as floats so the stage 2 ratio in bkgndWorker_ProgressChanged is computed in
        /// floating point; totalSize is set by FTPSummation before any download, currentSize grows
        /// after each downloaded file.
        /// </summary>
        private float currentSize = 0;
        private float totalSize = 0;
        /// <summary>
        /// Non-null while a run is active; button3_Click ignores clicks until the completion
        /// handler clears it.
        /// </summary>
        BackgroundWorker bkgndWorker = null;

        string UpdateDir = null;
        /// <summary>
        /// FTP path of the most recently downloaded file, shown in the status label during stage 2.
        /// </summary>
        string currentfile = "";
        /// <summary>
        /// Selects the status text in bkgndWorker_ProgressChanged: 0 while sizes are summed, 2
        /// while downloading, 3 on success, 4 when FTPUpdate reports failure.
        /// </summary>
        int _operationStage = 0;
        public FTP_Updeter_Form()
        {
            // The local tree compared against the server is the folder holding the running
            // executable, taken by cutting the path at its last separator: C:\App\prog.exe gives
            // C:\App.
            int lastSeparator = Application.ExecutablePath.LastIndexOf(Path.DirectorySeparatorChar);
            sRootDirectory = Application.ExecutablePath.Substring(0, lastSeparator);
            InitializeComponent();
        }

        /// <summary>
        /// Login attached to every request by GetRequest.
        /// </summary>
        private System.Net.ICredentials GetCredentials()
        {
            return new NetworkCredential("update@update-server.example", "<password>");
        }

        /// <summary>
        /// Returns null when request creation throws, for example on a malformed URI, so a caller
        /// must check the result before using it.
        /// </summary>
        private FtpWebRequest GetRequest(string URI)
        {
            //create the request
            try
            {
                FtpWebRequest result = (FtpWebRequest)FtpWebRequest.Create(URI);
                result.Credentials = GetCredentials();
                // Without keep-alive the control connection is closed after each request, so every
                // listing and download logs in afresh.
                result.KeepAlive = false;
                return result;
            }
            catch
            {
            }
            return null;
        }


        private bool CheckAuthFields()
        {
            return true;
        }


        /// <summary>
        /// Guarantees a leading slash: "a/b" becomes "/a/b", while "/a" is unchanged.
        /// </summary>
        private string AdjustDir(string path)
        {
            return ((path.StartsWith("/")) ? "" : "/") + path;
        }


        /// <summary>
        /// Guarantees a trailing slash: "" becomes "/", "dir" becomes "dir/".
        /// </summary>
        private string FinalDir(string path)
        {
            return path + (path.EndsWith("/") ? "" : "/");
        }


        /// <summary>
        /// Builds the full URI for a listing and records the path in _lastDirectory, which
        /// ListDirectoryDetail hands to FTPdirectory as the base of the listed entries; an empty
        /// argument means CurrentDirectory, any other must be absolute.
        /// </summary>
        private string GetDirectory(string directory)
        {
            string URI;
            if (directory == "")
            {
                //this is a relative directory from what we are at now.
                URI = this.Hostname + this.CurrentDirectory;
                _lastDirectory = CurrentDirectory;
            }
            else
            {
                if (!directory.StartsWith("/"))
                {
                    throw new ApplicationException("Папко должно начинаться с /");
                }
                URI = this.Hostname + directory;
                _lastDirectory = directory;
            }

            return URI;
        }


        /// <summary>
        /// Reads the whole response body as text; any failure in connecting or reading yields null
        /// instead of an exception, which ListDirectoryDetail passes on as a null listing.
        /// </summary>
        private string GetStringResponse(FtpWebRequest ftp)
        {
            //Get the result, streaming to a string
            string result = "";
            try
            {
                using (FtpWebResponse response = (FtpWebResponse)ftp.GetResponse())
                {
                    using (Stream datastream = response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(datastream))
                        {
                            result = sr.ReadToEnd();
                            sr.Close();
                        }
                        datastream.Close();
                    }
                    response.Close();
                }
            }
            catch 
            {
                result = null;
            }



            return result;
        }


        public FTPdirectory ListDirectoryDetail(string directory)
        {
            // The argument is normalised to /dir/ form first, "" becoming "/" and "sub" becoming
            // "/sub/", so GetDirectory always takes its absolute branch here.
            FtpWebRequest ftp = GetRequest(GetDirectory(AdjustDir(FinalDir(directory))));

            if (ftp != null)
            {
                //Set request to do simple list
                ftp.Method = WebRequestMethods.Ftp.ListDirectoryDetails;

                string str = GetStringResponse(ftp);
                //replace CRLF to CR, remove last instance
                if (str == null) return null;
                // Listing lines arrive CRLF-separated; collapsing them to CR and trimming the
                // trailing CR leaves a CR-separated string with no empty last entry.
                str = str.Replace("\r\n", "\r").TrimEnd('\r');

                return new FTPdirectory(str, _lastDirectory);
            }
            return null;
        }

        /// <summary>
        /// Every Download overload ends in the string and FileInfo version below.
        /// </summary>
        public bool Download(string sourceFilename, string localFilename, bool PermitOverwrite)
        {
            FileInfo fi = new FileInfo(localFilename);
            return Download(sourceFilename, fi, PermitOverwrite);
        }


        public bool Download(FTPfileInfo file, string localFilename, bool PermitOverwrite)
        {
            return Download(file.FullName, localFilename, PermitOverwrite);
        }


        public bool Download(FTPfileInfo file, FileInfo localFI, bool PermitOverwrite)
        {
            return Download(file.FullName, localFI, PermitOverwrite);
        }


        /// <summary>
        /// Rejects an existing target unless overwriting is allowed, and a blank name. A name
        /// containing / is taken as a path from the server root, otherwise relative to
        /// CurrentDirectory: "sub/a.dll" gives "/sub/a.dll", "a.dll" under "/" gives "/a.dll". Only
        /// true is returned; failures surface as exceptions.
        /// </summary>
        public bool Download(string sourceFilename, FileInfo targetFI, bool PermitOverwrite)
        {
            if (targetFI.Exists && (!PermitOverwrite))
            {
                throw new ApplicationException("Файл уже существует!");
            }

            if (sourceFilename.Trim() == "")
            {
                throw new ApplicationException("Файл не найден!");
            }

            string URI;
            if (sourceFilename.Contains("/"))
            {
                URI = AdjustDir(sourceFilename);
            }
            else
            {
                URI = this.CurrentDirectory + sourceFilename;
            }

            var ftp = GetRequest(Hostname + URI);

            //Set request to download a file in binary mode
            ftp.Method = WebRequestMethods.Ftp.DownloadFile;
            ftp.UseBinary = true;

            
            // GetResponse throws on FTP errors such as a missing file, before the local file is
            // created, so an existing target is left untouched in that case.
            using(FtpWebResponse response = (FtpWebResponse)ftp.GetResponse())
            {
                using (Stream datastream = response.GetResponseStream())
                {
                    //Create a file stream to hold the file
                    using (FileStream fs = targetFI.Create())
                    {
                        try
                        {
                            // Copies in 2048-byte chunks until Read returns 0, which marks the end
                            // of the stream.
                            byte[] buffer = new byte[2048];
                            int read = 0;
                            do
                            {
                                read = datastream.Read(buffer, 0, buffer.Length);
                                fs.Write(buffer, 0, read);
                            }
                            while (!(read == 0));

                            datastream.Close();
                            fs.Flush();
                            fs.Close();
                        }
                        catch (Exception ex)
                        {
                            // On a copy failure the partial file is closed and deleted so no
                            // truncated file remains, the error is shown, and the exception is
                            // rethrown to the caller's retry loop.
                            fs.Close();
                            targetFI.Delete();
                            MessageBox.Show(ex.ToString());
                            throw;
                        }
                    }
                    datastream.Close();
                }
                response.Close();
            }

            return true;
        }

        /// <summary>
        /// Returns null when the listing failed but an empty list for an empty directory; FTPUpdate
        /// and FTPSummation rely on that difference.
        /// </summary>
        public List<FTPDfileInfo> GetFiles(string directory) //Файлы на сервере
        {
            List<FTPDfileInfo> files = new List<FTPDfileInfo>();
            FTPdirectory list = ListDirectoryDetail(directory);
                if (list != null){
                    list = list.GetFiles("");
                    foreach (FTPfileInfo dInfo in list)
                    {
                        // FullName is kept whole here; the callers strip the parent path later to
                        // get a bare name.
                        FTPDfileInfo file = new FTPDfileInfo(dInfo.FullName, dInfo.FileDateTime, dInfo.Size);
                        files.Add(file);
                    }
                }
                else return null;
            return files;
        }


        /// <summary>
        /// Same contract as GetFiles but for subdirectories, with the . and .. entries dropped so
        /// the recursive walks never revisit the current or parent folder.
        /// </summary>
        public List<FTPDfileInfo> GetDirectories(string directory)
        {
            List<FTPDfileInfo> Dirs = new List<FTPDfileInfo>();
            FTPdirectory list = ListDirectoryDetail(directory);

            if (list != null)
            {
                //get only directories
                list = list.GetDirectories();

                string dataname;
                foreach (FTPfileInfo dInfo in list)
                {
                    dataname = dInfo.FullName;
                    // Strips the requested path so the self and parent entries can be recognised:
                    // with directory "/sub" and FullName "/sub/..", "/.." remains.
                    dataname = dataname.Remove(0, directory.Length);
                    if (dataname == "/.") continue;
                    if (dataname == "/..") continue;

                    FTPDfileInfo file = new FTPDfileInfo(dInfo.FullName, dInfo.FileDateTime, dInfo.Size);
                    Dirs.Add(file);
                }
            }
            else return null;

            return Dirs;
        }

        /// <summary>
        /// Recursive download pass: ftp is a server path without trailing slash ("" for the root),
        /// main_dir the installed copy compared against, update_dir where files are written.
        /// Returns false as soon as a listing fails or a file fails all attempts, which unwinds
        /// every enclosing level; true once the whole subtree is done.
        /// </summary>
        private bool FTPUpdate(string ftp, string main_dir, string update_dir, BackgroundWorker bw)
        {
            List<FTPDfileInfo> FTP_Files = GetFiles(ftp);
            List<FTPDfileInfo> FTP_Dirs = GetDirectories(ftp);

            if ((FTP_Files == null) || (FTP_Dirs == null)) return false;


            for (int i = 0; i < FTP_Dirs.Count; i++)
            {
                // Turns server paths into bare names by removing the parent path plus its
                // separator: with ftp "/sub", "/sub/a.dll" loses five characters from index 0 and
                // becomes "a.dll"; at the root ftp is "" and only the leading slash goes.
                FTP_Dirs[i].DataName = FTP_Dirs[i].DataName.Remove(FTP_Dirs[i].DataName.IndexOf(ftp), ftp.Length + 1);
            }

            for (int i = 0; i < FTP_Files.Count; i++)
            {
                FTP_Files[i].DataName = FTP_Files[i].DataName.Remove(FTP_Files[i].DataName.IndexOf(ftp), ftp.Length + 1);
            }

            string[] MainDirFilesNames = Directory.GetFiles(main_dir);
            string[] MainDirDirectories = Directory.GetDirectories(main_dir);
            for (int i = 0; i < MainDirDirectories.Length; i++)
            {
                // Local paths are reduced to names the same way, C:\App\bin under C:\App giving
                // bin, so both sides can be matched by name.
                MainDirDirectories[i] = MainDirDirectories[i].Remove(MainDirDirectories[i].IndexOf(main_dir), main_dir.Length + 1);
            }
            for (int i = 0; i < MainDirFilesNames.Length; i++)
            {
                MainDirFilesNames[i] = MainDirFilesNames[i].Remove(MainDirFilesNames[i].IndexOf(main_dir), main_dir.Length + 1);
            }

            for (int i = 0; i < FTP_Files.Count; i++)
            {
                string ftp_file_source = ftp + "/" + FTP_Files[i].DataName;
                string main_dir_file_source = main_dir + Path.DirectorySeparatorChar + FTP_Files[i].DataName;
                string update_dir_file_source = update_dir + Path.DirectorySeparatorChar + FTP_Files[i].DataName;

                // Matching ignores case; when a local file matches, its spelling is used for both
                // local paths, so the download takes the local file's casing.
                int i_f = GetFileIndex(FTP_Files[i].DataName, MainDirFilesNames);
                if (i_f >= 0)
                {
                    main_dir_file_source = main_dir + Path.DirectorySeparatorChar + MainDirFilesNames[i_f];
                    update_dir_file_source = update_dir + Path.DirectorySeparatorChar + MainDirFilesNames[i_f];
                }

                // Skips a file whose local creation time is later than the server time; a missing
                // local file reads as DateTime(0), which is never later than anything, so it is
                // always fetched.
                if (FileVersion(main_dir_file_source) > FTP_Files[i].DataTimeCreate) continue;
                bool bResult = true;
                // Up to five attempts; any exception from Download, including the rethrown copy
                // error, counts as a failed try, and bResult holds the outcome of the last one.
                for (int j = 0; j < 5; j++)
                {
                    try
                    {
                        Download(ftp_file_source, update_dir_file_source, true);
                    }
                    catch (Exception)
                    {
                        bResult = false;
                        continue;
                    }
                    bResult = true;
                    break;
                }
                // The shared progress fields are updated before ReportProgress so the UI handler
                // shows this file and the new running total.
                if (bResult)
                {
                    currentfile = ftp_file_source;
                    currentSize += FTP_Files[i].Size;
                    bw.ReportProgress(0);
                }
                else return false;
            }

            // Subdirectories follow the files of this level; a missing folder is created under
            // both update_dir and main_dir before recursing, because the next level calls
            // Directory.GetFiles on main_dir, which throws for a folder that does not exist.
            for (int i = 0; i < FTP_Dirs.Count; i++)
            {
                string main_dir_dir_source = main_dir + Path.DirectorySeparatorChar + FTP_Dirs[i].DataName;
                string ftp_dir_source = ftp + "/" + FTP_Dirs[i].DataName;
                string update_dir_dir_source = update_dir + Path.DirectorySeparatorChar + FTP_Dirs[i].DataName;

                int i_d = GetDirectoryIndex(FTP_Dirs[i].DataName, MainDirDirectories);

                if (i_d >= 0)
                {
                    update_dir_dir_source = update_dir + Path.DirectorySeparatorChar + MainDirDirectories[i_d];
                    main_dir_dir_source = main_dir + Path.DirectorySeparatorChar + MainDirDirectories[i_d];
                }

                if (!Directory.Exists(update_dir_dir_source)) Directory.CreateDirectory(update_dir_dir_source);
                if (!Directory.Exists(main_dir_dir_source)) Directory.CreateDirectory(main_dir_dir_source);
                if (!FTPUpdate(ftp_dir_source, main_dir_dir_source, update_dir_dir_source, bw))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Dry run of the same walk that adds the sizes of files needing download to size and
        /// returns the new total. Unlike FTPUpdate it skips files whose local time equals the
        /// server time as well, and a failed listing or empty folder just returns size unchanged.
        /// </summary>
        private float FTPSummation(string ftp, string main_dir, float size)
        {
            List<FTPDfileInfo> FTP_Files = GetFiles(ftp);
            List<FTPDfileInfo> FTP_Dirs = GetDirectories(ftp);

            // A failed listing adds nothing here and raises no error; FTPUpdate returns false for
            // the same listing later.
            if ((FTP_Files == null) || (FTP_Dirs == null) || ((FTP_Files.Count == 0) && (FTP_Dirs.Count == 0))) return size;


            for (int i = 0; i < FTP_Dirs.Count; i++)
            {
                FTP_Dirs[i].DataName = FTP_Dirs[i].DataName.Remove(FTP_Dirs[i].DataName.IndexOf(ftp), ftp.Length + 1);
            }

            for (int i = 0; i < FTP_Files.Count; i++)
            {
                FTP_Files[i].DataName = FTP_Files[i].DataName.Remove(FTP_Files[i].DataName.IndexOf(ftp), ftp.Length + 1);
            }

            string[] MainDirFilesNames = Directory.GetFiles(main_dir);
            string[] MainDirDirectories = Directory.GetDirectories(main_dir);
            for (int i = 0; i < MainDirDirectories.Length; i++)
            {
                MainDirDirectories[i] = MainDirDirectories[i].Remove(MainDirDirectories[i].IndexOf(main_dir), main_dir.Length + 1);
            }
            for (int i = 0; i < MainDirFilesNames.Length; i++)
            {
                MainDirFilesNames[i] = MainDirFilesNames[i].Remove(MainDirFilesNames[i].IndexOf(main_dir), main_dir.Length + 1);
            }

            for (int i = 0; i < FTP_Files.Count; i++)
            {
                string main_dir_file_source = main_dir + Path.DirectorySeparatorChar + FTP_Files[i].DataName;


                int i_f = GetFileIndex(FTP_Files[i].DataName, MainDirFilesNames);
                if (i_f >= 0)
                {
                    main_dir_file_source = main_dir + Path.DirectorySeparatorChar + MainDirFilesNames[i_f];
                }

                if (FileVersion(main_dir_file_source) >= FTP_Files[i].DataTimeCreate) continue;
                try
                {
                    size += FTP_Files[i].Size;
                }
                catch
                {
                }
            }

            for (int i = 0; i < FTP_Dirs.Count; i++)
            {
                string main_dir_dir_source = main_dir + Path.DirectorySeparatorChar + FTP_Dirs[i].DataName;
                string ftp_dir_source = ftp + "/" + FTP_Dirs[i].DataName;


                int i_d = GetDirectoryIndex(FTP_Dirs[i].DataName, MainDirDirectories);

                if (i_d >= 0)
                {
                    main_dir_dir_source = main_dir + Path.DirectorySeparatorChar + MainDirDirectories[i_d];
                }

                // Missing local folders are created so the recursive call can enumerate them,
                // which means this counting pass already changes main_dir.
                if (!Directory.Exists(main_dir_dir_source)) Directory.CreateDirectory(main_dir_dir_source);
                size = FTPSummation(ftp_dir_source, main_dir_dir_source, size);
            }
            return size;
        }

        /// <summary>
        /// Creation time serves as the local version stamp; a missing file maps to DateTime(0), the
        /// earliest possible value.
        /// </summary>
        static DateTime FileVersion(string file)
        {
            if (!File.Exists(file)) return new DateTime(0);
            else return File.GetCreationTime(file);
        }

        /// <summary>
        /// Case-insensitive linear search returning the index of the first matching name, or -1
        /// when none matches or the array is null.
        /// </summary>
        static int GetFileIndex(string fileName, string[] fnames)
        {
            if (fnames != null)
            {
                for (int i = 0; i < fnames.Length; i++)
                {
                    if (fnames[i].ToLower() == fileName.ToLower()) return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same search as GetFileIndex, applied to directory names.
        /// </summary>
        static int GetDirectoryIndex(string directoryName, string[] Dirs)
        {
            if (Dirs != null)
            {
                for (int i = 0; i < Dirs.Length; i++)
                {
                    if (Dirs[i].ToLower() == directoryName.ToLower()) return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Starts a run only when none is active: resets the progress display and counters, reads
        /// the updates folder, wires the worker's handlers and starts it.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (bkgndWorker == null)
            {
                progressBar1.Value = 0;
                currentSize = 0;
                label10.Text = "0 %";
                label10.Update();
                _operationStage = 0;
                UpdateDir = (App.DirectoryManager.Get("UpdatesDir"));

                bkgndWorker = new BackgroundWorker();
                bkgndWorker.DoWork += new DoWorkEventHandler(bkgndWorker_DoWork);
                bkgndWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bkgndWorker_RunWorkerCompleted);
                bkgndWorker.ProgressChanged += new ProgressChangedEventHandler(bkgndWorker_ProgressChanged);
                bkgndWorker.WorkerReportsProgress = true;
                bkgndWorker.WorkerSupportsCancellation = true;

                bkgndWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on the UI thread; the percentage argument is ignored and the display depends on
        /// _operationStage. In stage 2 the percentage comes from the shared totals: currentSize 512
        /// of totalSize 2048 gives (int)(0.25 * 100) = 25.
        /// </summary>
        private void bkgndWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            switch (_operationStage)
            {
                case 0: OperationLabel2.Text = CLanguageSupport._G("CalculatingDownloadSize");
                    break;
                case 1: OperationLabel2.Text = CLanguageSupport._G("UpdateStarted");
                    break;
                case 2: 
                    OperationLabel2.Text = CLanguageSupport._G("FTPFile") + ": " + currentfile;
                    progressBar1.Value = (int)((currentSize / totalSize) * 100);
                    label10.Text = progressBar1.Value.ToString()+" %";
                    label10.Update();
                    break;
                case 3: OperationLabel2.Text = CLanguageSupport._G("UpdateComplete");
                    break;
                case 4: OperationLabel2.Text = CLanguageSupport._G("NoFTPConnection");
                    break;
                default:
                    break;
            }
            OperationLabel2.Update();
        }

        /// <summary>
        /// Clears bkgndWorker so the button can start another run; an exception thrown inside
        /// Downloading arrives here as e.Error and is shown in the status label.
        /// </summary>
        private void bkgndWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bkgndWorker = null;
            if (e.Error != null) // There was an error during the operation.
            {
                OperationLabel2.Text = CLanguageSupport._G("ErrorText") + ": " + e.Error.Message;
                return;
            }
                
            if (e.Cancelled == true)
            {
                return; // The operation was canceled.
            }
            
        }


        private void bkgndWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            // Runs on a thread-pool thread; only the progress and completion handlers touch the
            // controls.
            BackgroundWorker worker = sender as BackgroundWorker; // Used for cancellation and progress
            Downloading(worker, e);
        }

        // The code that actually does the work
        private void Downloading(BackgroundWorker worker, DoWorkEventArgs e)
        {


            // Honours a cancellation requested before any work begins.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // Stage 0 shows the size-calculation message while FTPSummation walks the tree; its
            // total becomes the denominator of the stage 2 percentage.
            _operationStage = 0;
            worker.ReportProgress(0);
            totalSize = FTPSummation("", sRootDirectory, 0);
            
            // The stage is set before FTPUpdate so every ReportProgress it makes shows a file name
            // and percentage.
            _operationStage = 2;
            bool res = FTPUpdate("", sRootDirectory, UpdateDir, worker);
            if (res)
            {
                // The empty marker is created only after a fully successful pass, so its presence
                // marks the updates folder as a complete set.
                File.Create(UpdateDir + Path.DirectorySeparatorChar + "update_complete.end").Close();
                Thread.Sleep(2000);
                _operationStage = 3;
                worker.ReportProgress(0);
            }
            else
            {
                _operationStage = 4;
                worker.ReportProgress(0);
            }


             worker.CancelAsync();
             worker.Dispose();
             bkgndWorker = null;
        }
    }
    /// <summary>
    /// Mutable record of one server entry: DataName starts as the full server path and FTPUpdate
    /// and FTPSummation rewrite it in place to a bare name, DataTimeCreate is the server time
    /// compared with local creation times, and Size is added to the progress totals.
    /// </summary>
    public class FTPDfileInfo
    {
        private string _dataname;
        private DateTime _datatimecreate;
        private Int64 _size;

        public string DataName { get { return _dataname; } set { _dataname = value; } }
        public DateTime DataTimeCreate { get { return _datatimecreate; } set { _datatimecreate = value; } }
        public Int64 Size { get { return _size; } set { _size = value; } }

        public FTPDfileInfo()
        {
        }

        public FTPDfileInfo(string dataname, DateTime datatimecreate, Int64 size)
        {
            _dataname = dataname;
            _datatimecreate = datatimecreate;
            _size = size;
        }
    }
}
