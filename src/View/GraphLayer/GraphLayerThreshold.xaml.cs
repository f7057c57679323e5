/*
 * Draws and edits a threshold on a WPF graph layer, whose computed properties give line
 * coordinates in grdLine pixels from the AxisNode, GraphLayerData and GraphLayerAttributes that
 * Setup stores. GraphLayerData.Parameter[0] is a hex RGB colour, and entries 1 to 3 are keys for
 * AxisNode.GetData, with entry 1 placing the handle at X1. MouseDown starts a drag when
 * GetOperation finds the pointer on X1, and the linAses lines show while currentOp is Index0Op.
 * MouseUp writes the new value to entry 1 and 80 percent of it to entry 2. Update pushes geometry
 * and colour to the named lines, batched by BeginUpdate/EndUpdate, and Setup must come first.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace StepGo.View.GraphLayer
{
    /// <summary>
    /// GraphLayerThreshold.xaml の相互作用ロジック
    /// </summary>
    public partial class GraphLayerThreshold : UserControl, IGraphLayer
    {
        /// <summary>
        /// Set only through Setup; while it is null, X1 falls back to BaseX.
        /// </summary>
        private AxisNode axisNode;
        public AxisNode AxisNode
        {
            get { return axisNode; }
        }
        /// <summary>
        /// DrawBrush, GetParameterList and MouseUp read this without null checks, so Update and the
        /// mouse handlers must not run before Setup.
        /// </summary>
        private GraphLayerData graphLayerData;
        public GraphLayerData GraphLayerData
        {
            get { return graphLayerData; }
        }

        /// <summary>
        /// The calc helpers below return 0.0 while this is null, but IsArea calls it directly.
        /// </summary>
        private GraphLayerAttributes graphLayerAttributes;
        public GraphLayerAttributes GraphLayerAttributes
        {
            get { return graphLayerAttributes; }
        }

        /// <summary>
        /// Nesting depth of BeginUpdate calls; Update draws nothing while it is nonzero.
        /// </summary>
        private int beginUpdate = 0;

        public GraphLayerThreshold()
        {
            this.InitializeComponent();

            Loaded += GraphLayerThreshold_Loaded;
        }

        /// <summary>
        /// With the control as its own DataContext, bindings without a source resolve against
        /// properties such as X1 and AsesX2.
        /// </summary>
        private void GraphLayerThreshold_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = this;
        }

        /// <summary>
        /// Fades in over 300 ms, taking the control to full opacity, the linAses lines to 0.8 and
        /// the linAid lines to 1.0. Each animation holds its end value over any local Opacity.
        /// </summary>
        public void Active()
        {
            var dur = new Duration(TimeSpan.FromMilliseconds(300));
            this.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1.0, dur));

            linAses1.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.8, dur));
            linAses2.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.8, dur));
            linAses3.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.8, dur));

            linAidX1.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1.0, dur));
            linAidY1.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1.0, dur));
            linAidY2.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1.0, dur));
        }

        /// <summary>
        /// Fades out over 500 ms: the control to 0.2, and all six linAses and linAid lines to 0.
        /// </summary>
        public void Deactive()
        {
            var dur = new Duration(TimeSpan.FromMilliseconds(500));
            this.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.2, dur));

            linAses1.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.0, dur));
            linAses2.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.0, dur));
            linAses3.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.0, dur));

            linAidX1.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.0, dur));
            linAidY1.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.0, dur));
            linAidY2.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.0, dur));
        }

        /// <summary>
        /// NoOp is idle, and Index0Op means the X1 handle is being dragged.
        /// </summary>
        private enum MouseOp
        {
            NoOp,
            Index0Op
        }

        /// <summary>
        /// Shared by the mouse handlers and by the Ases and visibility getters, which all switch on
        /// it.
        /// </summary>
        private MouseOp currentOp = MouseOp.NoOp;

        /// <summary>
        /// Hit-tests on every move but sets the cursor only when idle, so during a drag the earlier
        /// SizeWE cursor stays. Update lets AsesX2 follow the pointer.
        /// </summary>
        public void MouseMove(MouseEventArgs e)
        {
            Cursor cur;
            Point pt = e.GetPosition(grdLine);
            GetOperation(pt, out cur);

            Update();

            switch (currentOp)
            {
                case MouseOp.NoOp:
                    this.Cursor = cur;
                    break;
            }
        }

        /// <summary>
        /// Starts a drag only when the press lands on X1 according to IsArea; otherwise currentOp
        /// becomes NoOp.
        /// </summary>
        public void MouseDown(MouseButtonEventArgs e)
        {
            Point pt = Mouse.GetPosition(this.grdLine);
            Cursor cur;
            currentOp = GetOperation(pt, out cur);
        }

        public void MouseUp(MouseButtonEventArgs e)
        {
            double val = Mouse.GetPosition(this.grdLine).X;

            // Clamping to BaseX keeps the offset passed to recalcLineX from going negative, and
            // the converted result is truncated to int.
            val = Math.Max(val, BaseX);
            int s = (int)recalcLineX(val - BaseX);

            switch (currentOp)
            {
                case MouseOp.Index0Op:
                    this.AxisNode.GetData(this.GraphLayerData.Parameter[1]).Value = s;
                    // Entry 2 follows at 80 percent, truncated: s = 100 gives 80, and s = 7 gives
                    // 5.
                    this.AxisNode.GetData(this.GraphLayerData.Parameter[2]).Value = (int)(s * 0.8);
                    break;
            }

            // Clearing the op before Update makes the linAses lines collapse on this redraw.
            currentOp = MouseOp.NoOp;
            Update();
        }

        /// <summary>
        /// Leaving does not cancel a drag, because currentOp is cleared only in MouseUp.
        /// </summary>
        public void MouseLeave(MouseEventArgs e)
        {
        }

        /// <summary>
        /// The casts throw InvalidCastException if GetData returns a DriverData that is not a
        /// Parameter.
        /// </summary>
        public ObservableCollection<Parameter> GetParameterList()
        {
            return new ObservableCollection<Parameter>
                {
                    (Parameter)this.AxisNode.GetData(this.GraphLayerData.Parameter[1]),
                    (Parameter)this.AxisNode.GetData(this.GraphLayerData.Parameter[2]),
                    (Parameter)this.AxisNode.GetData(this.GraphLayerData.Parameter[3])
                };
        }

        /// <summary>
        /// Stores the references only and does not redraw; Update or EndUpdate must follow for the
        /// new data to show.
        /// </summary>
        public void Setup(AxisNode an, GraphLayerData d, GraphLayerAttributes ga)
        {
            this.axisNode = an;
            this.graphLayerData = d;
            this.graphLayerAttributes = ga;
        }

        public Brush DrawBrush
        {
            get
            {
                // Parses Parameter[0] as hex and keeps the low 24 bits as RGB, so "FF8000" gives R
                // 255, G 128 and B 0, and any top byte is dropped. A new brush is built on each
                // read.
                uint c = Convert.ToUInt32(this.GraphLayerData.Parameter[0], 16);
                return new SolidColorBrush(Color.FromRgb((byte)((c & 0x00ff0000) >> 16), (byte)((c & 0x0000ff00) >> 8), (byte)(c & 0x000000ff)));
            }
        }

        public void BeginUpdate()
        {
            this.beginUpdate++;
        }

        public void EndUpdate()
        {
            beginUpdate--;
            // The redraw happens on the call that brings the count down to zero, after which the
            // count is reset to 0.
            if (beginUpdate <= 0)
            {
                Update();
                beginUpdate = 0;
            }
        }

        /// <summary>
        /// Each conversion helper delegates to GraphLayerAttributes, and the Y ones scale against
        /// MaxValue.
        /// </summary>
        private double calcLineX(int val)
        {
            if (this.GraphLayerAttributes != null)
            {
                return this.GraphLayerAttributes.calcLineX(val);
            }
            return 0.0;
        }

        private double calcLineY(int val)
        {
            if (this.GraphLayerAttributes != null)
            {
                return this.GraphLayerAttributes.calcLineY(val, this.MaxValue);
            }
            return 0.0;
        }

        private double recalcLineX(double val)
        {
            if (this.GraphLayerAttributes != null)
            {
                return this.GraphLayerAttributes.recalcLineX(val);
            }
            return 0.0;
        }

        private double recalcLineY(double val)
        {
            if (this.GraphLayerAttributes != null)
            {
                return this.GraphLayerAttributes.recalcLineY(val, this.MaxValue);
            }
            return 0.0;
        }

        /// <summary>
        /// During a drag this pins the handle at X1, and when idle it is 0; AsesX3 behaves the same
        /// way.
        /// </summary>
        public double AsesX1
        {
            get
            {
                switch (currentOp)
                {
                    case MouseOp.Index0Op:
                        return X1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Follows the pointer during a drag, kept between BaseX and X2. When idle, 0 is raised to
        /// BaseX, so it returns 25.
        /// </summary>
        public double AsesX2
        {
            get
            {
                double ret = 0;
                switch (currentOp)
                {
                    case MouseOp.Index0Op:
                        ret = Mouse.GetPosition(grdLine).X;
                        ret = Math.Min(ret, X2);
                        break;
                }
                ret = Math.Max(ret, BaseX);
                return ret;
            }
        }

        public double AsesX3
        {
            get {
                switch (currentOp)
                {
                    case MouseOp.Index0Op:
                        return X1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gives Y1 during a drag and 0 otherwise. Math.Min keeps it from lying below BaseY on
        /// screen, and AsesY2 does the same with Y2.
        /// </summary>
        public double AsesY1
        {
            get
            {
                double ret = 0;
                switch (currentOp)
                {
                    case MouseOp.Index0Op:
                        ret = Y1;
                        break;
                }
                ret = Math.Min(ret, BaseY);
                return ret;
            }
        }

        public double AsesY2
        {
            get
            {
                double ret = 0;
                switch (currentOp)
                {
                    case MouseOp.Index0Op:
                        ret = Y2;
                        break;
                }
                ret = Math.Min(ret, BaseY);
                return ret;
            }
        }

        /// <summary>
        /// Update copies this onto the linAses lines, so they appear only while a drag is in
        /// progress.
        /// </summary>
        public Visibility AssessmentLineVisibility
        {
            get
            {
                if (currentOp == MouseOp.NoOp)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public double X0
        {
            get { return LineDrawLeft; }
        }

        public double X1
        {
            get
            {
                if (this.AxisNode != null)
                {
                    DriverData dd = this.AxisNode.GetData(this.GraphLayerData.Parameter[1]);
                    // Converts the value stored under key Parameter[1] to pixels and shifts it
                    // right by the BaseX margin.
                    return this.calcLineX(dd.Value) + BaseX;
                }
                return BaseX;
            }
        }

        public double X2
        {
            get
            {
                return this.DrawRight;
            }
        }

        /// <summary>
        /// Y1 sits one third and Y2 two thirds of the way up from LineDrawBottom. With grdLine 205
        /// high, LineHeight is 175, so Y1 = 121.67 and Y2 = 63.33.
        /// </summary>
        public double Y1
        {
            get
            {
                return LineHeight - LineHeight * 1.0 / 3.0 + LineDrawTop;
            }
        }
        public double Y2
        {
            get
            {
                return LineHeight - LineHeight * 2.0 / 3.0 + LineDrawTop;
            }
        }

        /// <summary>
        /// A fixed 25-pixel left margin; BaseY leaves the same margin at the bottom of grdLine.
        /// </summary>
        public double BaseX
        {
            get
            {
                return 25;
            }
        }
        public double BaseY
        {
            get
            {
                return grdLine.ActualHeight - 25;
            }
        }

        public double LineDrawTop
        {
            get
            {
                return DrawTop;
            }
        }

        public double LineDrawLeft
        {
            get
            {
                return BaseX;
            }
        }

        public double LineDrawBottom
        {
            get
            {
                return BaseY;
            }
        }

        public double LineDrawRight
        {
            get
            {
                return DrawRight;
            }
        }

        /// <summary>
        /// With grdLine 300 wide, LineDrawRight is 295, so LineWidth is 295 - 25 = 270.
        /// </summary>
        public double LineWidth
        {
            get
            {
                return LineDrawRight - LineDrawLeft;
            }
        }

        public double LineHeight
        {
            get
            {
                return LineDrawBottom - LineDrawTop;
            }
        }

        /// <summary>
        /// DrawTop, DrawLeft, DrawBottom and DrawRight inset grdLine by 5 pixels on each side.
        /// </summary>
        public double DrawTop
        {
            get
            {
                return 5.0;
            }
        }

        public double DrawLeft
        {
            get
            {
                return 5.0;
            }
        }

        public double DrawBottom
        {
            get
            {
                return grdLine.ActualHeight - 5.0;
            }
        }

        public double DrawRight
        {
            get
            {
                return grdLine.ActualWidth - 5.0;
            }
        }

        /// <summary>
        /// The upper bound passed to the Y conversions; MinValue is 0.
        /// </summary>
        public int MaxValue
        {
            get
            {
                return 255;
            }
        }

        public int MinValue
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// BaseY, DrawRight and every value derived from them read grdLine's actual size, so a
        /// resize needs a redraw.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Update();
        }

        public void Update()
        {
            // Skipped while inside BeginUpdate/EndUpdate; EndUpdate calls back here once the count
            // reaches zero.
            if (this.beginUpdate != 0)
            {
                return;
            }

            this.linAses1.Visibility = this.AssessmentLineVisibility;
            this.linAses2.Visibility = this.AssessmentLineVisibility;
            this.linAses3.Visibility = this.AssessmentLineVisibility;

            // The coordinate properties are computed getters, so each line is passed to
            // DrawHelper.LineBindingUpdate after every state or size change.
            DrawHelper.LineBindingUpdate(linAses1);
            DrawHelper.LineBindingUpdate(linAses2);
            DrawHelper.LineBindingUpdate(linAses3);

            DrawHelper.LineBindingUpdate(linAidX1);
            DrawHelper.LineBindingUpdate(linAidY1);
            DrawHelper.LineBindingUpdate(linAidY2);

            DrawHelper.LineBindingUpdate(linValueHorizontal0);
            DrawHelper.LineBindingUpdate(linValueOblique0);

            DrawHelper.LineBindingUpdate(linValueHorizontal1);

            // Strokes are reassigned on each call, so a new colour in Parameter[0] shows on the
            // next Update.
            this.linValueHorizontal0.Stroke = this.DrawBrush;
            this.linValueOblique0.Stroke = this.DrawBrush;
            this.linValueHorizontal1.Stroke = this.DrawBrush;

        }

        /// <summary>
        /// Passes v and t to GraphLayerAttributes.IsMouseArea with no null check.
        /// </summary>
        private bool IsArea(double v, double t)
        {
            return this.GraphLayerAttributes.IsMouseArea(v, t);
        }

        /// <summary>
        /// Only the X1 handle is tested. A hit returns Index0Op with a SizeWE cursor, and anything
        /// else returns NoOp with the arrow.
        /// </summary>
        private MouseOp GetOperation(Point ms, out Cursor cur)
        {
            cur = Cursors.Arrow;

            if (IsArea(ms.X, X1))
            {
                cur = Cursors.SizeWE;
                return MouseOp.Index0Op;
            }

            return MouseOp.NoOp;
        }
    }
}
