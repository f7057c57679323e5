/*
 * Builds a layered graph editor for one axis. When the DataContext becomes a GraphEditerA, each of
 * its layers at or above the current view level gets a graph layer control stacked on the shared
 * baseplate and a toggle button in the top strip. Clicking a toggle makes that layer the active
 * one, raises it above the others and fills the side grid with its parameters. The Controls list,
 * keyed by layer name, is the state that the click, Update and resize handlers all walk. After
 * each monitor interval ends, the optional monitor value named by the editor is taken from the
 * axis node and fed to the baseplate to rescale the graph.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using static StepGo.GraphNode;
using StepGo.View.GraphLayer;

namespace StepGo.View
{
    /// <summary>
    /// GraphEdit.xaml の相互作用ロジック
    /// </summary>
    public partial class GraphEdit : UserControl
    {
        /// <summary>
        /// Axis whose data the layers draw. It is taken from the GraphEditerA on each DataContext
        /// change and also used for monitor reads.
        /// </summary>
        public AxisNode AxisNode { get; private set; }

        public GraphEditerMakeer GraphEditer
        {
            get;
            set;
        }
        /// <summary>
        /// Layer controls keyed by layer name. SortedList.Add throws on a repeated key, so names
        /// within one editor must be unique, and iteration runs in name order.
        /// </summary>
        public SortedList<string, StepGo.View.GraphLayer.IGraphLayer> Controls { get; set; }

        public GraphEdit()
        {
            InitializeComponent();
            Controls = new SortedList<string, StepGo.View.GraphLayer.IGraphLayer>();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(GraphEdit_DataContextChanged);

            try
            {
                // Subscribes to the end of each monitor interval on the main window's manager.
                // Without a MainWindow the handler is never attached, and any exception thrown
                // here is caught and ignored.
                var mw = Application.Current.MainWindow as MainWindow;
                if (mw == null)
                {
                    return;
                }
                mw.MonitorManager.IntervalEventExit += new Action<DateTime>(MonitorManager_IntervalEventExit);
            }
            catch
            {

            }
            this.Loaded += new RoutedEventHandler(GraphEdit_Loaded);
            this.Unloaded += new RoutedEventHandler(GraphEdit_Unloaded);
        }

        // Unloaded releases the interval handler; a view loaded again takes it back, once.
        void GraphEdit_Loaded(object sender, RoutedEventArgs e)
        {
            var mw = Application.Current.MainWindow as MainWindow;
            if (mw == null)
            {
                return;
            }
            mw.MonitorManager.IntervalEventExit -= MonitorManager_IntervalEventExit;
            mw.MonitorManager.IntervalEventExit += MonitorManager_IntervalEventExit;
        }

        void GraphEdit_Unloaded(object sender, RoutedEventArgs e)
        {
            var mw = Application.Current.MainWindow as MainWindow;
            if (mw == null)
            {
                return;
            }
            mw.MonitorManager.IntervalEventExit -= MonitorManager_IntervalEventExit;
        }

        //// アナログモニタ取得まで呼ばれないと拡大縮小の数値が合わない
        void MonitorManager_IntervalEventExit(DateTime dt)
        {
            // There is nothing to scale until a DataContext change has supplied an editor.
            if (GraphEditer == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(GraphEditer.OptionMoniter))
            {
                //使用の際のみ追加
                if (this.AxisNode == null)
                {
                    return;
                }
                // Queues a monitor read only when the node's last monitor update is not from this
                // tick. For example, if the Monitor view already read the node for the same dt, no
                // second read is pushed.
                if (AxisNode.LastUpdateMonitors != dt)
                {
                    CommAdapter.Current.Works.Enqueue(new SerialProcWork((c) =>
                    {
                        CommHelper.ReadMoniter(c, AxisNode, dt);
                    }));
                }
                // Takes the value the node holds right now. The read above only goes into the
                // serial work queue, so this may still be an earlier reading.
                DriverData dd = this.AxisNode.GetData(
                   GraphEditer.OptionMoniter);

                graphLayerBaseplate.OptionMoniter = true;
                //グラフスケールのみ更新			
                graphLayerBaseplate.UpdateOptionMoniter(dd.Value);
            }
            else
            {
                // Without an option monitor name, the baseplate's option monitor display is
                // switched off on every tick.
                graphLayerBaseplate.OptionMoniter = false;
            }
        }

        /// <summary>
        /// Rebuilds everything from the new DataContext. Old layers are removed and the baseplate
        /// is reset before the new value is checked, so a null or non-GraphEditerA context leaves
        /// an empty editor.
        /// </summary>
        private void GraphEdit_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            selectLayer.Children.Clear();
            graphLayerBaseplate.ClearControls(Controls.Values);
            Controls.Clear();

            graphLayerBaseplate.Setup(this);

            if (e.NewValue == null)
                return;

            var xe = e.NewValue as GraphEditerA;
            if (xe == null)
            {
                return;
            }
            GraphEditer = xe.GraphEditerMakeer;
            this.AxisNode = xe.AxisNode;

            foreach (var s in GraphEditer.Layer)
            {
                // Only layers whose ViewLevel is at or above the current setting are built, as in
                // AxisNode.IsCreateViewLevel. With a setting of 1, layers of level 1 and 2 are shown.
                if (s.ViewLevel < Properties.Settings.Default.ViewLevel)
                    continue;

                UserControl control = null;

                switch (s.GraphType)
                {
                    case GraphType.ConnectedStraight:
                        control = new GraphLayerConnectedStraight();
                        break;
                    case GraphType.Threshold:
                        control = new GraphLayerThreshold();
                        break;
                    case GraphType.LogHiBand:
                        control = new GraphLayerLogHiBand();
                        break;
                }
                // Graph types other than the three handled leave control null and get no button or
                // layer.
                if (control != null)
                {
                    control.HorizontalAlignment = HorizontalAlignment.Stretch;
                    control.VerticalAlignment = VerticalAlignment.Stretch;
                    var chart = (control as StepGo.View.GraphLayer.IGraphLayer);

                    // Each layer is given the baseplate's shared LayerAttributes array.
                    chart.Setup(this.AxisNode, s, this.graphLayerBaseplate.LayerAttributes);

                    var btn = makeToggleButton(s, chart.DrawBrush);
                    selectLayer.Children.Add(btn);
                    Controls.Add(s.Name, chart);
                    graphLayerBaseplate.AddControls(control);
                    // Each layer is drawn once, then left inactive, so no layer is active until
                    // its toggle is clicked.
                    chart.Update();
                    chart.Deactive();
                }
            }
        }

        /// <summary>
        /// The button content is a 5 by 16 swatch in the layer's brush followed by its localized
        /// name. The layer data kept in DataContext is how tb_Click finds the matching layer.
        /// </summary>
        private ToggleButton makeToggleButton(GraphLayerData s, Brush br)
        {
            var tb = new ToggleButton();
            var sp = new StackPanel();

            tb.Margin = new Thickness(2, 2, 2, 2);
            sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

            var back = new StackPanel();
            back.Height = 16;
            back.Width = 5;
            back.Background = br;
            sp.Children.Add(back);

            var text = new TextBlock();
            text.Text = s.LocalizationName;
            text.Margin = new Thickness(5, 0, 0, 0);
            sp.Children.Add(text);
            tb.DataContext = s;
            tb.Content = sp;
            tb.Click += new RoutedEventHandler(tb_Click);
            return tb;
        }

        void tb_Click(object sender, RoutedEventArgs e)
        {
            // Unchecks every other toggle so that at most one layer button stays checked, as in a
            // radio group.
            foreach (var c in selectLayer.Children)
            {
                var tb = c as ToggleButton;
                if (tb == null)
                    continue;
                if (sender != tb)
                    tb.IsChecked = false;
            }

            var o = sender as ToggleButton;
            if (o == null)
                return;
            var data = o.DataContext as GraphLayerData;

            // The grid is cleared first so that it stays empty if no layer name matches.
            parameterDataGrid.ItemsSource = null;
            foreach (var ch in Controls.Values)
            {
                ch.Update();
                if (ch.GraphLayerData.Name == data.Name)
                {
                    // Z-index 4 for the chosen layer against 2 for the rest draws it above them on
                    // the baseplate. It also becomes ActiveChart, so a later Update keeps it
                    // active.
                    Panel.SetZIndex(ch as UserControl, 4);
                    ch.Active();
                    graphLayerBaseplate.ActiveChart = ch;
                    parameterDataGrid.ItemsSource = ch.GetParameterList();
                }
                else
                {
                    ch.Deactive();
                    Panel.SetZIndex(ch as UserControl, 2);
                }
            }
        }

        /// <summary>
        /// Redraws every layer and reapplies active or inactive state from the baseplate's
        /// ActiveChart, so only the layer chosen last stays active.
        /// </summary>
        public void Update()
        {
            foreach (var r in Controls.Values)
            {
                r.Update();
                if (graphLayerBaseplate.ActiveChart == r)
                {
                    r.Active();
                }
                else
                {
                    r.Deactive();
                }
            }
        }

        /// <summary>
        /// Redraws every layer when the baseplate is resized, so each one is drawn for the new
        /// size.
        /// </summary>
        private void graphLayerBaseplate_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            foreach (var r in Controls.Values)
            {
                // The double cast keeps only the layers that are also UserControls.
                var layer = r as UserControl as IGraphLayer;
                if (layer != null)
                {
                    layer.Update();
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
