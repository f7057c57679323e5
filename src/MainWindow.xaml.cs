/*
 * The start of the program: creates the serial adapter, monitor manager, undo manager and
 * parameter file, shows the scanned or opened axes in the tree and runs each job on the adapter's
 * thread. Whatever a job hands back reaches the UI through the Dispatcher.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls.Ribbon;

namespace StepGo
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Serial adapter whose Works queue runs every scan and per-axis job; UpdatePortState reads
        /// its IsOpen, so it must be created before the first call to UpdatePortState.
        /// </summary>
        private CommAdapter comm;
        /// <summary>
        /// Receives one UndoParameter for each ParameterUpdate raised by the lines installed
        /// through SetLines.
        /// </summary>
        private UndoManager undo = new UndoManager();
        private ParameterFile parameterFile = new ParameterFile();
        /// <summary>
        /// Current axis tree; it starts empty and is replaced only through SetLines, which is also
        /// where its ParameterUpdate event gets hooked.
        /// </summary>
        private StepLines lines = new StepLines();

        public MainWindow()
        {
            // The views subscribe to this manager while the XAML below loads.
            MonitorManager = new MonitorManager();
            InitializeComponent();
            DataContext = this;

            comm = new CommAdapter();
            comm.Comming += Comm_Comming;

            portList.ItemsSource = SerialPort.GetPortNames();
            // Preselects the first port name, which Connect_Click later reads through
            // SelectedItem.
            portList.SelectedIndex = 0;
            treeView.ItemsSource = lines;
            UpdatePortState();
        }

        public MonitorManager MonitorManager { get; private set; }

        private void UpdatePortState()
        {
            // Scanning, axis jobs and monitoring all need an open port, so these controls follow
            // IsOpen; this runs again after every connect attempt.
            scanButton.IsEnabled = comm.IsOpen;
            axisGroup.IsEnabled = comm.IsOpen;
            monitorToggle.IsEnabled = comm.IsOpen;
        }

        private void SetLines(StepLines sl)
        {
            lines = sl;
            // Undo is hooked on each instance as it is installed, so edits in a tree shown after a
            // scan or a file open are recorded.
            lines.ParameterUpdate += e => undo.InsManeger(new UndoParameter(e));
            treeView.ItemsSource = lines;
            selectionView.ViewReset();
        }

        private void ShowMessage(string txt, string title, MessageBoxImage img)
        {
            notification.ShowMessage(txt, title, null, null, null, img);
            notification.SetupClose();
        }

        private void Comm_Comming(CommAdapter.AdapterCommEventArgs e)
        {
            // BeginInvoke returns at once, so the adapter does not wait for the UI to finish.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // An exception wins over text, and text wins over traffic; only when neither is
                // set does the status line show the exchange as "sent > received".
                if (e.Exception != null)
                {
                    ShowMessage(e.Exception.Message, Properties.Resources.Warning, MessageBoxImage.Error);
                }
                else if (e.Text != null)
                {
                    ShowMessage(e.Text, Properties.Resources.Info, MessageBoxImage.Information);
                }
                else
                {
                    statusText.Text = e.SendText + " > " + e.RecvText;
                }
            }));
        }

        private void Work_ProgressChanged(SerialProcWorkArgs a)
        {
            Dispatcher.BeginInvoke(new Action(() => progressBar.Value = a.Progress));
        }

        private void Work_Completed(SerialProcWorkArgs a)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                progressBar.Value = a.Progress;
                // An error takes precedence, a result of any type other than StepLines is ignored,
                // and the selection view is refreshed in every case, even after a failed job.
                if (a.Exception != null)
                {
                    ShowMessage(a.Exception.Message, Properties.Resources.Warning, MessageBoxImage.Error);
                }
                else if (a.Result is StepLines)
                {
                    SetLines((StepLines)a.Result);
                }
                selectionView.Update();
            }));
        }

        #region Home

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            // Closing first lets the same button move to another port; UpdatePortState then
            // reflects comm.IsOpen after the attempt.
            if (comm.IsOpen)
            {
                comm.Close();
            }
            comm.Open(portList.SelectedItem as string);
            UpdatePortState();
        }

        private void Scan_Click(object sender, RoutedEventArgs e)
        {
            // Scanning runs on the adapter like any other job; a StepLines result replaces the
            // tree in Work_Completed.
            comm.Works.Enqueue(new SerialProcWork(CommHelper.DecisionModels, Work_ProgressChanged, Work_Completed));
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // A null path is passed on to parameterFile.Open, while the recent-file items pass
            // their stored path.
            OpenFile(null);
        }

        private void OpenFile(string path)
        {
            // The current lines go along to Open; the tree is replaced only when a non-null
            // instance other than the current one comes back, so null or the same object leaves
            // everything unchanged.
            StepLines sl = parameterFile.Open(lines, path);
            if (sl != null && sl != lines)
            {
                SetLines(sl);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            parameterFile.Save(lines);
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            parameterFile.SaveAs(lines);
        }

        private void SaveAsCsv_Click(object sender, RoutedEventArgs e)
        {
            parameterFile.SaveAsCsv(lines);
        }

        private void RecentMenu_DropDownOpened(object sender, EventArgs e)
        {
            // The menu is rebuilt on every opening from ParameterFile.RecentFiles, skipping null
            // and empty slots.
            recentMenu.Items.Clear();
            foreach (string path in ParameterFile.RecentFiles)
            {
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }
                var item = new RibbonMenuItem();
                item.Header = path;
                // The foreach variable is a new one on each pass, so every item opens its own
                // path.
                item.Click += (s, a) => OpenFile(path);
                recentMenu.Items.Add(item);
            }
        }

        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless UndoManager reports something to undo; after undoing, the
            // selection view is refreshed.
            if (undo.IsUndo)
            {
                undo.Undo();
                selectionView.Update();
            }
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new AboutDlg();
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void ProfileUpdate_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new ProfileUpdate();
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        #endregion Home

        #region Individual

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Items that are not MyTreeNode are ignored; the node fills in SelectionArgs, and its
            // SelectRebbon choice switches the ribbon tab, while any other value leaves the tab as
            // it is.
            var node = e.NewValue as MyTreeNode;
            if (node == null)
            {
                return;
            }
            var sa = new SelectionArgs(selectionView);
            node.OnSelecting(sa);
            switch (sa.SelectRebbon)
            {
                case SelectRebbon.Home:
                    homeTab.IsSelected = true;
                    break;
                case SelectRebbon.Individual:
                    individualTab.IsSelected = true;
                    break;
            }
        }

        /// <summary>
        /// The axis of the selected tree node, or null.
        /// </summary>
        private AxisNode SelectedAxis()
        {
            // Tries each node kind that carries an axis; the selected node decides which axis
            // every Individual job acts on.
            object node = treeView.SelectedItem;
            if (node is AxisNode)
            {
                return (AxisNode)node;
            }
            if (node is PrameterEditNode)
            {
                return ((PrameterEditNode)node).AxisNode;
            }
            if (node is MonitorNode)
            {
                return ((MonitorNode)node).AxisNode;
            }
            if (node is GraphNode)
            {
                return ((GraphNode)node).AxisNode;
            }
            return null;
        }

        private void RunOnAxis(Action<SerialProcCtrler, AxisNode> job)
        {
            // The axis is resolved on the UI thread at click time and captured in the closure, so
            // the job uses it even if the selection changes before the queue reaches it; with no
            // axis, nothing is queued and no message is shown.
            AxisNode an = SelectedAxis();
            if (an == null)
            {
                return;
            }
            comm.Works.Enqueue(new SerialProcWork(c => job(c, an), Work_ProgressChanged, Work_Completed));
        }

        private void Read_Click(object sender, RoutedEventArgs e)
        {
            // These five handlers differ only in the CommHelper method they pass to RunOnAxis.
            RunOnAxis(CommHelper.ReadParameter);
        }

        private void Write_Click(object sender, RoutedEventArgs e)
        {
            RunOnAxis(CommHelper.WriteParameter);
        }

        private void Compare_Click(object sender, RoutedEventArgs e)
        {
            RunOnAxis(CommHelper.DiffParameter);
        }

        private void Store_Click(object sender, RoutedEventArgs e)
        {
            RunOnAxis(CommHelper.ParamaterWrite);
        }

        private void Initialize_Click(object sender, RoutedEventArgs e)
        {
            RunOnAxis(CommHelper.ParamaterInit);
        }

        #endregion Individual
    }
}
