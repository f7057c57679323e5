/*
 * A WPF chart baseplate that draws two axes with arrowheads, dashed ruler lines at X values 1, 10,
 * 100 and 1000, an optional speed-monitor line and a mouse coordinate tooltip. Every position is
 * derived from the current size of grdLine, so a resize or EndUpdate re-lays out the labels and
 * refreshes each line through DrawHelper.LineBindingUpdate. Mouse input on grdLine is passed on to
 * whichever IGraphLayer is set as ActiveChart, and chart layers are added to or removed from the
 * same grid. Setup must run before AxisNode is read, because GraphEdit stays null until then.
 */
namespace StepGo.View.GraphLayer
{
    using StepGo.Properties;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public partial class GraphLayerBaseplate : UserControl
    {
        /// <summary>
        /// While true, Update returns at once; only EndUpdate clears it, and it then runs a single
        /// Update.
        /// </summary>
        private bool beginUpdate;
        private bool optionMoniter;

        public GraphLayerBaseplate()
        {
            InitializeComponent();
            // Rule1X to Rule1000X fall back to an offset of 0 if this public property is later set
            // to null.
            LayerAttributes = new GraphLayerAttributes(this);
            Loaded += GraphLayerBaseplate_Loaded;
        }

        private void GraphLayerBaseplate_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF measures dash lengths in stroke thicknesses, so each ruler line alternates a
            // dash and a gap of two thicknesses.
            linBaseRule1.StrokeDashArray = new DoubleCollection { 2, 2 };
            linBaseRule10.StrokeDashArray = new DoubleCollection { 2, 2 };
            linBaseRule100.StrokeDashArray = new DoubleCollection { 2, 2 };
            linBaseRule1000.StrokeDashArray = new DoubleCollection { 2, 2 };
            // The control is its own DataContext, so bindings in the markup read the geometry
            // properties below.
            DataContext = this;
        }

        public GraphLayerAttributes LayerAttributes { get; set; }

        public int Speed { get; private set; }

        public void Setup(GraphEdit ge)
        {
            GraphEdit = ge;
        }

        public GraphEdit GraphEdit { get; private set; }

        /// <summary>
        /// Reading this before Setup throws, since GraphEdit is still null.
        /// </summary>
        public AxisNode AxisNode => GraphEdit.AxisNode;

        /// <summary>
        /// Resizing moves everything, because BaseY, DrawRight and DrawBottom are computed from
        /// ActualHeight and ActualWidth.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e) => Update();

        private void Update()
        {
            if (beginUpdate)
            {
                return;
            }

            // Any exception while placing labels is swallowed, and the line refresh below still
            // runs.
            try
            {
                // With ActualHeight 300, BaseY is 275, so the speed label's top margin is 275 and
                // the ruler labels sit at 276, 2 pixels right of their lines.
                txtRealSpeed.Margin = new Thickness(OptionMoniterX + 5d, BaseY, 0, 0);
                texBaseRule1.Margin = new Thickness(Rule1X + 2d, BaseY + 1d, 0, 0);
                texBaseRule10.Margin = new Thickness(Rule10X + 2d, BaseY + 1d, 0, 0);
                texBaseRule100.Margin = new Thickness(Rule100X + 2d, BaseY + 1d, 0, 0);
                texBaseRule1000.Margin = new Thickness(Rule1000X + 2d, BaseY + 1d, 0, 0);
            }
            catch
            {
            }

            DrawHelper.LineBindingUpdate(linBaseX);
            DrawHelper.LineBindingUpdate(linBaseY);

            DrawHelper.LineBindingUpdate(linBaseXArrow0);
            DrawHelper.LineBindingUpdate(linBaseXArrow1);
            DrawHelper.LineBindingUpdate(linBaseYArrow0);
            DrawHelper.LineBindingUpdate(linBaseYArrow1);

            DrawHelper.LineBindingUpdate(linSpeed);
            DrawHelper.LineBindingUpdate(linBaseRule1);
            DrawHelper.LineBindingUpdate(linBaseRule10);
            DrawHelper.LineBindingUpdate(linBaseRule100);
            DrawHelper.LineBindingUpdate(linBaseRule1000);
        }

        public void BeginUpdate() => beginUpdate = true;

        public void EndUpdate()
        {
            beginUpdate = false;
            Update();
        }

        public IGraphLayer ActiveChart { get; set; }

        private void grdLine_MouseMove(object sender, MouseEventArgs e)
        {
            if (ActiveChart == null)
            {
                return;
            }

            // The chart handles the move first, and the tooltip is then updated.
            ActiveChart.MouseMove(e);

            Point p = e.GetPosition(grdLine);
            txtMouse.Margin = new Thickness(p.X + 20d, p.Y + 20d, 0d, 0d);
            // Converts the pointer back to chart values: X is measured from the origin at BaseX, Y
            // uses the active chart's MaxValue, and both are truncated to int by the cast.
            txtMouse.Text = string.Format("{0} ,{1}", (int)LayerAttributes.recalcLineX(p.X - LayerAttributes.BaseX), (int)LayerAttributes.recalcLineY(p.Y, ActiveChart.MaxValue));

            Duration duration = new Duration(TimeSpan.FromMilliseconds(200d));
            // Each move restarts a 200 ms fade to 0.4 opacity; MouseLeave fades the tooltip to 0.
            txtMouse.BeginAnimation(OpacityProperty, new DoubleAnimation(0.4, duration));
        }

        private void grdLine_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ActiveChart == null)
            {
                return;
            }

            ActiveChart.MouseUp(e);
        }

        private void grdLine_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ActiveChart == null)
            {
                return;
            }

            ActiveChart.MouseDown(e);
        }

        private void grdLine_MouseLeave(object sender, MouseEventArgs e)
        {
            Duration duration = new Duration(TimeSpan.FromMilliseconds(200d));
            // The tooltip hides even when no chart is active.
            txtMouse.BeginAnimation(OpacityProperty, new DoubleAnimation(0d, duration));

            if (ActiveChart == null)
            {
                return;
            }

            ActiveChart.MouseLeave(e);
        }

        /// <summary>
        /// The origin sits a fixed 25 pixels from the left edge.
        /// </summary>
        public double BaseX => 25d;

        /// <summary>
        /// The X axis is 25 pixels above the grid's bottom edge.
        /// </summary>
        public double BaseY => grdLine.ActualHeight - 25d;

        #region animationMonitor
        public int OptionMoniterValue { get; private set; }

        public double OptionMoniterX { get; private set; }

        #endregion

        public double LineDrawTop => DrawTop;

        public double LineDrawLeft => BaseX;

        public double LineDrawBottom => BaseY;

        public double LineDrawRight => DrawRight;

        /// <summary>
        /// With ActualWidth 400, DrawRight is 395, so LineWidth is 395 - 25 = 370.
        /// </summary>
        public double LineWidth => LineDrawRight - LineDrawLeft;

        public double LineHeight => LineDrawBottom - LineDrawTop;

        public double DrawTop => 5d;

        public double DrawLeft => 5d;

        public double DrawBottom => grdLine.ActualHeight - 5d;

        public double DrawRight => grdLine.ActualWidth - 5d;

        /// <summary>
        /// Arrowhead points for the X axis lie 10 pixels inside the right drawing edge, and the
        /// Y-axis points lie 10 pixels below DrawTop, each 5 pixels either side of its axis.
        /// </summary>
        public double ArrowX => LineDrawRight - 10d;

        public double ArrowXY0 => BaseY - 5d;

        public double ArrowXY1 => BaseY + 5d;

        public double ArrowY => DrawTop + 10d;

        public double ArrowYX0 => BaseX - 5d;

        public double ArrowYX1 => BaseX + 5d;

        /// <summary>
        /// Each ruler's pixel position is the origin plus calcLineX of its fixed value.
        /// </summary>
        public double Rule1X => BaseX + (LayerAttributes == null ? 0 : LayerAttributes.calcLineX(1));

        public double Rule10X => BaseX + (LayerAttributes == null ? 0 : LayerAttributes.calcLineX(10));

        public double Rule100X => BaseX + (LayerAttributes == null ? 0 : LayerAttributes.calcLineX(100));

        public double Rule1000X => BaseX + (LayerAttributes == null ? 0 : LayerAttributes.calcLineX(1000));

        #region 文字
        private Size TxtValueSize
        {
            get
            {
                // Measures the localized Value resource string in txtValue's font, size, direction
                // and brush.
                FormattedText formattedText = new FormattedText(Properties.Resources.Value, CultureInfo.CurrentCulture, txtValue.FlowDirection, new Typeface(txtValue.FontFamily.Source), txtValue.FontSize, txtValue.Foreground);
                return new Size(formattedText.Width, formattedText.Height);
            }
        }

        public double TxtValueCenterX
        {
            get { return 0; }
        }

        public double TxtValueCenterY
        {
            get { return 0; }
        }

        public double TxtValueWidth
        {
            get { return TxtValueSize.Width + 5d; }
        }

        public double TxtValueHeight
        {
            get { return TxtValueSize.Height + 5d; }
        }

        /// <summary>
        /// A text height of 16 gives TxtValueHeight 21, so the offset is -21 - 10 = -31.
        /// </summary>
        public double TxtValueTranslateTransform
        {
            get { return -(TxtValueHeight) - 10; }
        }
        #endregion

        internal void AddControls(UserControl uc)
        {
            grdLine.Children.Add(uc);
        }

        /// <summary>
        /// Removes each listed layer from grdLine; the list itself is left unchanged.
        /// </summary>
        internal void ClearControls(IList<IGraphLayer> iList)
        {
            foreach (IGraphLayer item in iList)
            {
                grdLine.Children.Remove(item as UserControl);
            }
        }

        public bool OptionMoniter
        {
            get => optionMoniter;
            // Collapsed, not Hidden, so the hidden line and label take no layout space.
            set
            {
                optionMoniter = value;
                if (optionMoniter)
                {
                    linSpeed.Visibility = Visibility.Visible;
                    txtRealSpeed.Visibility = Visibility.Visible;
                }
                else
                {
                    linSpeed.Visibility = Visibility.Collapsed;
                    txtRealSpeed.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Unlike Update, this ignores beginUpdate. With BaseX 25 and calcLineX(val) returning 100,
        /// the line moves to X 125 and the label to 130.
        /// </summary>
        public void UpdateOptionMoniter(int val)
        {
            OptionMoniterValue = val;
            OptionMoniterX = (this.LayerAttributes.calcLineX(val)) + BaseX;
            DrawHelper.LineBindingUpdate(this.linSpeed);
            txtRealSpeed.Margin = new Thickness(OptionMoniterX + 5d, BaseY, 0, 0);
            txtRealSpeed.Text = OptionMoniterValue.ToString();
        }
    }
}
