/*
 * Hosts the four editor views for the selected tree node and shows one at a time, binding all of
 * them to the same selected object. A blurred axis label behind them animates when the selected
 * axis changes. The close storyboard fades and blurs the label, its Completed handler swaps in the
 * new axis name, and the open storyboard sharpens it again. Tree nodes call SelectView when
 * chosen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;


namespace StepGo
{
    /// <summary>
    /// SelectionView.xaml の相互作用ロジック
    /// </summary>
    public partial class SelectionView : UserControl , ISelectView
    {
        private Storyboard closeStoryboard = new Storyboard();
        private Storyboard openStoryboard = new Storyboard();
        /// <summary>
        /// Axis whose name the label shows; SelectView compares it by reference to decide whether
        /// to animate.
        /// </summary>
        private AxisNode activeAxisNode;

        public SelectionView()
        {
            InitializeComponent();
            // Runs before the storyboards are filled. Its null object matches the null
            // activeAxisNode, so no animation starts yet.
            this.ViewReset();
            //イベントの作成
            Duration d = new Duration(TimeSpan.FromMilliseconds(300));
            // The open animation takes the label's opacity to 0.5 and blur radius to 0.8 over 300
            // ms, and the close animation takes them to 0.2 and 8. Targets are found by x:Name in
            // this control's name scope.
            DoubleAnimation da1 = new DoubleAnimation(0.5, d);
            DoubleAnimation da2 = new DoubleAnimation(0.8, d);

            Storyboard.SetTargetProperty(da1, new PropertyPath(Control.OpacityProperty));
            Storyboard.SetTargetName(da1, "txtAxis");
            Storyboard.SetTargetProperty(da2, new PropertyPath(BlurBitmapEffect.RadiusProperty));
            Storyboard.SetTargetName(da2, "effBlur");

            openStoryboard.Children.Add(da1);
            openStoryboard.Children.Add(da2);

            DoubleAnimation d3 = new DoubleAnimation(0.2, d);
            DoubleAnimation d4 = new DoubleAnimation(8, d);

            Storyboard.SetTargetProperty(d3, new PropertyPath(Control.OpacityProperty));
            Storyboard.SetTargetName(d3, "txtAxis");
            Storyboard.SetTargetProperty(d4, new PropertyPath(BlurBitmapEffect.RadiusProperty));
            Storyboard.SetTargetName(d4, "effBlur");

            closeStoryboard.Children.Add(d3);
            closeStoryboard.Children.Add(d4);

            closeStoryboard.Completed += new System.EventHandler(closeStoryboard_Completed);

            this.Loaded += new System.Windows.RoutedEventHandler(SelectionView_Loaded);

        }


        private void closeStoryboard_Completed(object sender, EventArgs e)
        {
            if (this.activeAxisNode != null)
            {
                // Runs once the label has fully faded, so the text change is hidden; a selection
                // that is not an axis clears the text.
                this.txtAxis.Text = this.activeAxisNode.AddressName;
            }
            else
            {
                this.txtAxis.Text = "";
            }
            this.BeginStoryboard(this.openStoryboard);
        }
        private void SelectionView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The control binds to itself, while the child views get their own DataContext in
            // SetDataContext.
            this.DataContext = this;
        }

        public void SelectView(SelectSession sv, object obj)
        {
            this.graphEdit1.Visibility = System.Windows.Visibility.Collapsed;
            this.gridEdit1.Visibility = System.Windows.Visibility.Collapsed;
            this.monitor1.Visibility = System.Windows.Visibility.Collapsed;
            this.root1.Visibility = System.Windows.Visibility.Collapsed;
            // Clearing to null first makes sure the DataContext changes even when the same object
            // is selected again, since setting an equal value raises no change.
            this.SetDataContext(null);

            //一度セットして更新かける
            this.SetDataContext(obj);

            // Both storyboards are stopped so only the one begun below drives the label.
            this.openStoryboard.Stop();
            this.closeStoryboard.Stop();
            // Moving between nodes of the same axis passes the same AxisNode and skips the
            // animation. An object that is not an AxisNode is stored as null.
            if (obj != this.activeAxisNode)
            {
                this.activeAxisNode = obj as AxisNode;
                this.BeginStoryboard(this.closeStoryboard);
            }
            switch (sv)
            {
                case SelectSession.Main:
                    this.root1.Visibility = System.Windows.Visibility.Visible;
                    break;
                case SelectSession.Monitor:
                    this.monitor1.Visibility = System.Windows.Visibility.Visible;
                    break;
                case SelectSession.Parameter:
                    this.gridEdit1.Visibility = System.Windows.Visibility.Visible;
                    break;
                case SelectSession.GraphEditer:
                    this.graphEdit1.Visibility = System.Windows.Visibility.Visible;
                    break;
                // Nothing and unknown sessions leave every view collapsed.
                case SelectSession.Nothing:
                default:
                    break;
            }
        }

        private void SetDataContext(object obj)
        {
            this.graphEdit1.DataContext = obj;
            this.gridEdit1.DataContext = obj;
            this.monitor1.DataContext = obj;
            this.root1.DataContext = obj;
        }

        public void ViewReset()
        {
            this.SelectView(SelectSession.Nothing, null);
        }

        public void Update()
        {
            // Only the graph and grid editors are refreshed; the monitor and root views are not.
            this.graphEdit1.Update();
            this.gridEdit1.Update();
        }

        public System.Windows.Visibility GraphEditVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility GridEditVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility MonitorVisibility
        {
            get;
            private set;
        }

        public System.Windows.Visibility RootVisibility
        {
            get;
            private set;
        }

        public object ViewItemSorce
        {
            get;
            private set;
        }
    }
}
