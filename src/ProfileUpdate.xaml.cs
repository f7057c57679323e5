/*
 * Downloads missing profile files from a fixed web directory into AxisNode.ProfilePathBase, with a
 * progress window. The Update command starts a BackgroundWorker, and the command is disabled while
 * the worker is busy. DounloadProfile walks the remote listing recursively, creating folders and
 * fetching only files that do not exist locally. Maximum, Value and Message are refreshed through
 * BindingUpdate, and completion re-queries the commands so Update becomes available again.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows.Input;
using System.Net;
using System.IO;

namespace StepGo
{
    /// <summary>
    /// ProfileUpdate.xaml の相互作用ロジック
    /// </summary>
    public partial class ProfileUpdate : System.Windows.Window, INotifyPropertyChanged
    {
        #region actions commands
        #region ここからプロファイル更新ための処理
        public static readonly ICommand UpdateCommand = new RoutedCommand();

        public static readonly ICommand CloseCommand = new RoutedCommand();
        #endregion ここからプロファイル更新ための処理
        #endregion actions commands

        private BackgroundWorker backgroundWorker;

        private const string baseUrl = "http://www.vendor.example/appupdate/stepgo/profile/";

        public ProfileUpdate()
        {
            InitializeComponent();
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            Loaded += new System.Windows.RoutedEventHandler(ProfileUpdate_Loaded);
        }

        void ProfileUpdate_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The window binds to its own properties.
            DataContext = this;
        }

        private void ReportProgressin(int cnt)
        {
            // Each directory level overwrites Maximum with its own entry count rather than adding
            // to it.
            Maximum = cnt;
            backgroundWorker.ReportProgress(0);
        }

        private void ReportProgressinEnd()
        {
            // Value grows by one each time a directory listing is finished.
            Value++;
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Message = StepGo.Properties.Resources.UpdateStart;
            BindingUpdate();
            System.Threading.Thread.Sleep(500);//ユーザーへのボタンが押されたことを知らせるための待ち時間

            try
            {
                // Any failure in the recursive download stops the whole update and shows the error
                // message instead of the finish message.
                DounloadProfile("");
            }
            catch
            {
                Message = StepGo.Properties.Resources.UpdateError;
                BindingUpdate();//error
                return;
            }
            Message = StepGo.Properties.Resources.UpdateExit;
            BindingUpdate();
        }

        private void DounloadProfile(string p)
        {
            // The empty prefix "" stands for the root of the remote profile directory. Deeper
            // calls pass the relative folder path.
            WebFileList wfl = new WebFileList(baseUrl + p);
            Message = p;
            ReportProgressin(wfl.PathList.Count);
            foreach (StringBuilder s in wfl.PathList)
            {
                // StringBuilder.Replace changes s itself, so the trailing-separator test, the
                // recursive prefix and the download URL below all see backslashes.
                string path = AxisNode.ProfilePathBase + p + s.Replace('/', '\\');
                // Entries that would resolve outside the profile folder are skipped.
                if (!IsUnderProfileBase(path)) continue;
                if (s[s.Length - 1] == '\\')
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    DounloadProfile(p + s);
                    continue;
                }
                else
                {
                    WebClient wc = new System.Net.WebClient();
                    // Existing local files are never overwritten, so changed remote files are not
                    // fetched again.
                    if (!File.Exists(path))
                    {
                        wc.DownloadFile(baseUrl + p + s, path);
                    }
                    continue;
                }
            }
            ReportProgressinEnd();
        }

        private static bool IsUnderProfileBase(string path)
        {
            string baseDir = AxisNode.ProfilePathBase;
            // Both paths are made absolute and the base gets a trailing separator, so "C:\P" does
            // not also match "C:\Profile". The comparison ignores case.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root += Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This makes WPF re-run CanExecuteUpdateCommand so Update is enabled again.
            CommandManager.InvalidateRequerySuggested();
        }

        void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            BindingUpdate();
        }

        private void BindingUpdate()
        {
            NotifyPropertyChanged("Maximum");
            NotifyPropertyChanged("Value");
            NotifyPropertyChanged("Message");
        }

        public bool Exec
        {
            get
            {
                return true;
            }
        }

        private void ExecutedUpdateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            Maximum = 0;
            Value = 0;
            BindingUpdate();
            backgroundWorker.RunWorkerAsync();
        }

        private void CanExecuteUpdateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (backgroundWorker == null) return;
            // The button stays disabled while a download is running.
            e.CanExecute = !backgroundWorker.IsBusy;
        }

        int maximum = 1;
        public int Maximum
        {
            get
            {
                // When no download is running, Maximum is reported as 1.
                if (backgroundWorker.IsBusy)
                {
                    return maximum;
                }
                return 1;
            }
            private set
            {
                maximum = value;
            }
        }

        public int Value { get; private set; }
        public string Message { get; private set; }

        private void ExecutedCloseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}
