/*
 * About dialog that shows the running executable's version, saves a chosen view level and checks
 * for updates. The Update command starts a BackgroundWorker that compares the current file version
 * with every version folder listed at the update address and keeps the highest in the shared
 * version field. The completion handler turns that field into a status message, switches between
 * the check and download controls, and raises the change notifications itself. The download button
 * then opens the installer for the version found.
 */
using StepGo.Properties;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace StepGo {
	/// <summary>
	/// Interaction logic for AboutDlg.xaml
	/// </summary>
	public partial class AboutDlg : System.Windows.Window, INotifyPropertyChanged {

		public static readonly DependencyProperty FileVersionInfoProperty =
		 DependencyProperty.Register("FileVersionInfo", typeof(FileVersionInfo), typeof(AboutDlg), new UIPropertyMetadata(null));
		public static readonly ICommand UpdateCommand = new RoutedCommand();
		const string baseUrl = "https://updates.example/appupdate/stepgo/app/";

		private BackgroundWorker backgroundWorker;
		private string version;

		/// <summary>
		/// Four-part version whose text form separates the parts with underscores, which is how the
		/// listed update folders are parsed.
		/// </summary>
		public class ver{
			/// <summary>
			/// Compares parts from n0 to n3 and the first unequal part decides; equal versions give
			/// false for both &gt; and &lt;.
			/// </summary>
			public static bool operator>(ver z,ver w){
				if (z.n0 != w.n0) {
					return z.n0 > w.n0;
				}
				if (z.n1 != w.n1) {
					return z.n1 > w.n1;
				}
				if (z.n2 != w.n2) {
					return z.n2 > w.n2;
				}
				if (z.n3 != w.n3) {
					return z.n3 > w.n3;
				}
				return false;
			}
			public static bool operator<(ver z,ver w){
				if (z.n0 != w.n0) {
					return z.n0 < w.n0;
				}
				if (z.n1 != w.n1) {
					return z.n1 < w.n1;
				}
				if (z.n2 != w.n2) {
					return z.n2 < w.n2;
				}
				if (z.n3 != w.n3) {
					return z.n3 < w.n3;
				}
				return false;
			}
			public ver(){
				
			}
			/// <summary>
			/// A part that is missing or fails to parse stays 0, and parsing stops there: "1_2_x_4"
			/// and "1_2" both give 1.2.0.0.
			/// </summary>
			public ver(string txt){
				string[] lst = txt.Split ('_');
				n0 = 0;
				n1 = 0;
				n2 = 0;
				n3 = 0;
				try {
					n0 = Convert.ToInt32 (lst [0]);
					n1 = Convert.ToInt32 (lst [1]);
					n2 = Convert.ToInt32 (lst [2]);
					n3 = Convert.ToInt32 (lst [3]);
				} catch {
				}
			}
			public int n0 {get;private set;}
			public int n1 {get;private set;}
			public int n2 {get;private set;}
			public int n3 {get;private set;}
			public override string ToString()
			{
				return string.Format ("{0}.{1}.{2}.{3}",n0,n1,n2,n3);
			}

		}

		string pass = "";
		/// <summary>
		/// DataContext is the dialog itself, so the XAML binds straight to its properties; the
		/// version is read from the file named by the first command-line argument.
		/// </summary>
		public AboutDlg() {
			InitializeComponent();
			CheckVisibility = Visibility.Visible;
			DounloadVisibility = Visibility.Collapsed;
			this.DataContext = this;
			FileVersionInfo = FileVersionInfo.GetVersionInfo(Environment.GetCommandLineArgs()[0]);
			combViewLevel.SelectedValue = Settings.Default.ViewLevel;
		}

		public FileVersionInfo FileVersionInfo {
			get { return (FileVersionInfo)this.GetValue(FileVersionInfoProperty); }
			set { this.SetValue(FileVersionInfoProperty, value); }
		}

		/// <summary>
		/// Handles the Click event of the Button control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void Button_OK(object sender, RoutedEventArgs e)
		{
			Settings.Default.ViewLevel = (ViewLevel)combViewLevel.SelectedValue;
			Settings.Default.Save ();
			Close();
		}

		/// <summary>
		/// Handles the KeyDown event of the Window control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			// Each key's enum name is appended, and the check compares everything typed since the
			// dialog opened, so M, I, D, A, N, O typed first reveal the view level selector.
			pass += e.Key;
			if(pass.ToUpper() == "MIDANO"){
				combViewLevel.Visibility = Visibility.Visible;
			}
		}

		private void ExecutedUpdateCommand(object sender, ExecutedRoutedEventArgs e) {
			backgroundWorker = new BackgroundWorker();
			backgroundWorker.DoWork += backgroundWorker_DoWork;
			backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
			backgroundWorker.RunWorkerAsync(FileVersionInfo.FileVersion);
		}

		/// <summary>
		/// Keeps the command disabled while a check runs, so only one worker is busy at a time.
		/// </summary>
		private void CanExecuteUpdateCommand(object sender, CanExecuteRoutedEventArgs e) {
			if (backgroundWorker == null) {
				e.CanExecute = true;
			} else {
				e.CanExecute = !backgroundWorker.IsBusy;
			}
		}

		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e) {
			version = "";
			ver now = new ver(((string)e.Argument).Replace('.','_'));
			try{
				foreach(var path in new WebFileList(baseUrl).PathList){
					// Drops the last character of each listed path before parsing; only a strictly
					// higher version replaces now, so with no newer entry the result is the
					// current version.
					var wk = new ver(path.ToString().Substring(0,path.Length - 1));
					if(wk > now)
						now = wk;
				}
				version = now.ToString();
			}catch{
				version = "error";
			}
		}

		/// <summary>
		/// The comparison with FileVersion is textual: version is rebuilt as n0.n1.n2.n3, so it
		/// matches when FileVersion is four plain dotted integers.
		/// </summary>
		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			if (version == "error") {
				VersionCheck = global::StepGo.Properties.Resources.UpdateError;
				CheckVisibility = Visibility.Visible;
				DounloadVisibility = Visibility.Collapsed;
			} else if (version == FileVersionInfo.FileVersion) {
				VersionCheck = global::StepGo.Properties.Resources.AppUpdateLatestVersion;
				CheckVisibility = Visibility.Visible;
				DounloadVisibility = Visibility.Collapsed;
			} else {
				VersionCheck = string.Format(global::StepGo.Properties.Resources.AppUpdateAvailable,version);
				CheckVisibility = Visibility.Collapsed;
				DounloadVisibility = Visibility.Visible;
			}
			// The three properties are plain auto-properties, so bindings see new values only
			// through these notifications; InvalidateRequerySuggested then lets the Update command
			// be re-enabled.
			NotifyPropertyChanged("VersionCheck");
			NotifyPropertyChanged("CheckVisibility");
			NotifyPropertyChanged("DounloadVisibility");
			CommandManager.InvalidateRequerySuggested();
		}


		public string VersionCheck {
			get;
			private set;
		}

		public Visibility CheckVisibility {
			get;
			private set;
		}

		public Visibility DounloadVisibility {
			get;
			private set;
		}

		/// <summary>
		/// プロパティ変更通知
		/// </summary>
		/// <param name="info">The info.</param>
		public event PropertyChangedEventHandler PropertyChanged;
		protected void NotifyPropertyChanged(String info) {
			if(PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Turns the dots back into underscores to rebuild the folder name, then appends the
			// installer file name.
			Process.Start(baseUrl + version.Replace('.','_') + "\\Setup.msi");
		}
	}
}
