/*
 * Shows live monitor status for the axis node in the DataContext. On each interval tick of the
 * main window's monitor manager, unless paused, it queues one serial read of the node's monitors
 * and shows the node's last update text when the read finishes. The message strip collapses or
 * expands with the manager's enabled state, and a button opens the same node in a separate
 * MonitorWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace StepGo.View
{
    /// <summary>
    /// Monitor.xaml の相互作用ロジック
    /// </summary>
    public partial class Monitor : UserControl
    {
        /// <summary>
        /// True while a queued read has not finished. Ticks that arrive meanwhile are dropped
        /// instead of stacking more reads.
        /// </summary>
        bool isMonitoring;

        public Monitor()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(Monitor_DataContextChanged);
			
			try{
            // Any exception while subscribing is caught and ignored, and without a MainWindow no
            // events are attached.
            var mw = Application.Current.MainWindow as MainWindow;
            if (mw == null)
            {
                return;
            }
            mw.MonitorManager.IntervalEvent += new Action<DateTime>(MonitorManager_IntervalEvent);
            mw.MonitorManager.ChangeEnable += new Action<bool>(MonitorManager_ChangeEnable);
			}catch{
				
			}

            this.Loaded += new RoutedEventHandler(Monitor_Loaded);
            this.Unloaded += new RoutedEventHandler(Monitor_Unloaded);
        }

        void Monitor_Loaded(object sender, RoutedEventArgs e)
        {
            var mw = Application.Current.MainWindow as MainWindow;
            if (mw == null)
            {
                return;
            }

            // Unloaded releases the handlers; a view loaded again takes them back, once.
            mw.MonitorManager.IntervalEvent -= MonitorManager_IntervalEvent;
            mw.MonitorManager.IntervalEvent += MonitorManager_IntervalEvent;
            mw.MonitorManager.ChangeEnable -= MonitorManager_ChangeEnable;
            mw.MonitorManager.ChangeEnable += MonitorManager_ChangeEnable;

            // Applies the current enabled state on load, so the strip is right before the first
            // change event.
            MonitorManager_ChangeEnable(mw.MonitorManager.Enable);
        }

        void Monitor_Unloaded(object sender, RoutedEventArgs e)
        {
            var mw = Application.Current.MainWindow as MainWindow;
            if (mw == null)
            {
                return;
            }
            mw.MonitorManager.IntervalEvent -= MonitorManager_IntervalEvent;
            mw.MonitorManager.ChangeEnable -= MonitorManager_ChangeEnable;
        }

        void MonitorManager_ChangeEnable(bool obj)
        {
            var duration = new Duration(TimeSpan.FromMilliseconds(100));
            DoubleAnimation doubleanimation;
            // When enabled, the message strip collapses to 0 height over 100 ms. When disabled, it
            // expands back to the 40 set in the layout.
            if (obj)
            {
                doubleanimation = new DoubleAnimation(0, duration);
            }
            else
            {
                doubleanimation = new DoubleAnimation(40, duration);
            }

            monMessage.BeginAnimation(StackPanel.HeightProperty, doubleanimation);
        }

        public AxisNode AxisNode { get; private set; }

        void Monitor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var axisNode = e.NewValue as AxisNode;
            this.AxisNode = axisNode;
        }

        void MonitorManager_IntervalEvent(DateTime dt)
        {
            // IsChecked is a nullable bool, so both the checked and the indeterminate states count
            // as paused.
            if (btnPause.IsChecked == false)
            {
                if (this.AxisNode != null)
                {
                    if (!isMonitoring)
                    {
                        isMonitoring = true;

                        CommAdapter.Current.Works.Enqueue(new SerialProcWork((c) =>
                        {
                            CommHelper.ReadMoniter(c, AxisNode, dt);
                        }, (a) =>
                        {
                            // The label is a UI element, so it is set through the Dispatcher.
                            // AxisNode is checked again because the DataContext may have changed
                            // by the time this runs.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (this.AxisNode != null)
                                {
                                    this.txtLastUpdateMonitors.Text = this.AxisNode.LastUpdateText;
                                }
                            }));
                            isMonitoring = false;
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Opens a non-modal window for the same axis node, and each click opens another one.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var win = new MonitorWindow();
            win.AxisNode = this.AxisNode;
            win.Show();
        }




        public Visibility OutWindowVisibility
        {
            set
            {
                this.btnOutWindow.Visibility = value;
            }
            get
            {
                return this.btnOutWindow.Visibility;
            }
        }
    }
}
