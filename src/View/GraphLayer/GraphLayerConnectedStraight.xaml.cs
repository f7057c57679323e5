/*
 * Draws one straight-line graph layer with two break points at (X1, Y1) and (X2, Y2), and lets the
 * user drag them. The four numbers behind those points are DriverData values that AxisNode.GetData
 * finds by the IDs in GraphLayerData.Parameter slots 2 to 5; slot 0 gives the top of the value
 * scale and slot 1 a hex RGB color. GraphLayerAttributes supplies the plot edges, the
 * value-to-pixel conversions and the hit test. Setup must run before any drawing, because the
 * brush and the values read GraphLayerData and AxisNode directly. MouseDown picks a drag kind,
 * MouseMove repaints the preview, and MouseUp converts the pointer back to values and writes them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace StepGo.View.GraphLayer
{
    /// <summary>
    /// GraphLayerConnectedStraight.xaml の相互作用ロジック
    /// </summary>
    public partial class GraphLayerConnectedStraight : UserControl, IGraphLayer
    {
        /// <summary>
        /// Set only by Setup; until then the geometry helpers fall back to 0 through their null
        /// checks on GraphLayerAttributes, while the value and brush getters need AxisNode and
        /// GraphLayerData to be set.
        /// </summary>
        AxisNode axisNode; // 呼出し元
        GraphLayerData graphLayerData; // 呼出し元
        GraphLayerAttributes graphLayerAttributes; // 呼出し元

        public GraphLayerConnectedStraight()
        {
            InitializeComponent();

            Loaded += GraphLayerConnectedStraight_Loaded;
        }
        void GraphLayerConnectedStraight_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext is set once the control has loaded, so the bindings in its XAML resolve
            // against this layer's properties.
            DataContext = this;
        }

        // セットアップ
        public void Setup(AxisNode an, GraphLayerData d, GraphLayerAttributes ga)
        {
            axisNode = an;
            graphLayerData = d;
            graphLayerAttributes = ga;
        }

        // AxisNode
        public AxisNode AxisNode
        {
            get
            {
                return axisNode;
            }
        }

        // GraphLayerData
        public GraphLayerData GraphLayerData
        {
            get
            {
                return graphLayerData;
            }
        }

        // GraphLayerAttributes
        public GraphLayerAttributes GraphLayerAttributes
        {
            get
            {
                return graphLayerAttributes;
            }
        }

        // アクティブ
        public void Active()
        {
            // Fades the layer to full opacity over 300 ms and brings the assessment lines to 0.8
            // and the aid lines to 1; BeginAnimation holds each end value until Deactive starts
            // new animations.
            Duration dur = new Duration(System.TimeSpan.FromMilliseconds(300d));
            // レイヤー
            BeginAnimation(OpacityProperty, new DoubleAnimation(1.0, dur));
            linAses1.BeginAnimation(OpacityProperty, new DoubleAnimation(0.8, dur));
            linAses2.BeginAnimation(OpacityProperty, new DoubleAnimation(0.8, dur));
            linAidX1.BeginAnimation(OpacityProperty, new DoubleAnimation(1.0, dur));
            linAidX2.BeginAnimation(OpacityProperty, new DoubleAnimation(1.0, dur));
            linAidY1.BeginAnimation(OpacityProperty, new DoubleAnimation(1.0, dur));
            linAidY2.BeginAnimation(OpacityProperty, new DoubleAnimation(1.0, dur));
        }

        // 非アクティブ
        public void Deactive()
        {
            // Over a slower 500 ms, dims the layer to 0.2 and fades the assessment and aid lines
            // out completely.
            Duration dur = new Duration(System.TimeSpan.FromMilliseconds(500d));
            // レイヤー
            BeginAnimation(OpacityProperty, new DoubleAnimation(0.2, dur));
            linAses1.BeginAnimation(OpacityProperty, new DoubleAnimation(0.0, dur));
            linAses2.BeginAnimation(OpacityProperty, new DoubleAnimation(0.0, dur));
            linAidX1.BeginAnimation(OpacityProperty, new DoubleAnimation(0.0, dur));
            linAidX2.BeginAnimation(OpacityProperty, new DoubleAnimation(0.0, dur));
            linAidY1.BeginAnimation(OpacityProperty, new DoubleAnimation(0.0, dur));
            linAidY2.BeginAnimation(OpacityProperty, new DoubleAnimation(0.0, dur));
        }

        // マウス移動
        void IGraphLayer.MouseMove(MouseEventArgs e)
        {
            Cursor cur;
            // The operation found here only chooses the cursor and is not stored; the cursor
            // changes only while no drag is in progress, so a drag keeps the cursor set by the
            // last move before the press.
            Point ms = e.GetPosition(grdLine);
            GetOperation(ms, out cur);
            // Repaints on every move so that the drag preview, which follows the pointer, stays
            // current.
            Update();
            if (currentOp == MouseOp.NoOp)
            {
                Cursor = cur;
            }
        }

        // マウスボタンダウン
        void IGraphLayer.MouseDown(MouseButtonEventArgs e)
        {
            Point ms = Mouse.GetPosition(grdLine);
            Cursor cur;
            // Remembers the drag kind for the whole press; it stays set until MouseUp resets it to
            // NoOp.
            currentOp = GetOperation(ms, out cur);
        }

        // マウスボタンアップ
        void IGraphLayer.MouseUp(MouseButtonEventArgs e)
        {
            double xms = Mouse.GetPosition(grdLine).X;
            double yms = Mouse.GetPosition(grdLine).Y;
            // The pointer is clamped to the origin side: never left of BaseX and, since Y grows
            // downward, never below BaseY; e.g. with BaseY at 200, a release at Y 230 counts as
            // 200.
            xms = System.Math.Max(xms, BaseX);
            yms = System.Math.Min(yms, BaseY);
            // X is converted as an offset from BaseX and Y as an absolute position; the cast to
            // int drops any fraction toward zero.
            int xv = (int)recalcLineX(xms - BaseX);
            int yv = (int)recalcLineY(yms);
            switch (currentOp)
            {
                case MouseOp.Index0Op:
                    // Index0 may not pass Index1, and Index1 may not fall below Index0; e.g. with
                    // Index1 at 50, dropping Index0 at 70 stores 50.
                    xv = System.Math.Min(xv, Index1);
                    Index0 = xv;
                    break;
                case MouseOp.Index1Op:
                    xv = System.Math.Max(xv, Index0);
                    Index1 = xv;
                    break;
                case MouseOp.Value0Op:
                    Value0 = yv;
                    break;
                case MouseOp.Value1Op:
                    Value1 = yv;
                    break;
                case MouseOp.ValIdx0Op:
                    xv = System.Math.Min(xv, Index1);
                    Index0 = xv;
                    Value0 = yv;
                    break;
                case MouseOp.ValIdx1Op:
                    xv = System.Math.Max(xv, Index0);
                    Index1 = xv;
                    Value1 = yv;
                    break;
            }
            // Ending the drag hides the preview lines on the following Update.
            currentOp = MouseOp.NoOp;
            Update();
        }

        // マウスが領域から出た時
        void IGraphLayer.MouseLeave(MouseEventArgs e)
        {
        }

        // パラメータリスト取得
        public System.Collections.ObjectModel.ObservableCollection<Parameter> GetParameterList()
        {
            // Returns the four data entries in slot order 2 to 5 (Index0, Value0, Index1, Value1);
            // each cast throws InvalidCastException if GetData returns a DriverData that is not a
            // Parameter.
            return new System.Collections.ObjectModel.ObservableCollection<Parameter>(){
                (Parameter)AxisNode.GetData(GraphLayerData.Parameter[2]),
                (Parameter)AxisNode.GetData(GraphLayerData.Parameter[3]),
                (Parameter)AxisNode.GetData(GraphLayerData.Parameter[4]),
                (Parameter)AxisNode.GetData(GraphLayerData.Parameter[5]),
            };
        }

        // 描画更新始め
        int beginUpdate = 0;
        /// <summary>
        /// Nested batching counter: Update does nothing while it is nonzero, and the outermost
        /// EndUpdate redraws once; e.g. Begin, Begin, End leaves 1 and draws nothing, and the
        /// second End brings it to 0 and draws.
        /// </summary>
        public void BeginUpdate()
        {
            beginUpdate++;
        }

        // 描画更新終わり
        public void EndUpdate()
        {
            beginUpdate--;
            if (beginUpdate <= 0)
            {
                Update();
                // Sets the counter back to zero, so more EndUpdate calls than BeginUpdate calls
                // cannot leave it negative.
                beginUpdate = 0;
            }
        }

        // 描画色
        public Brush DrawBrush
        {
            get
            {
                // Slot 1 is parsed as hexadecimal and split into red, green and blue bytes, e.g.
                // "FF8000" gives 255, 128, 0; bits above the low 24 are ignored, and a new brush
                // is made on each read.
                uint color = System.Convert.ToUInt32(GraphLayerData.Parameter[1], 16);
                return new SolidColorBrush(Color.FromRgb(
                    (byte)((color >> 16) & 0xFF),
                    (byte)((color >> 8) & 0xFF),
                    (byte)((color >> 0) & 0xFF)));
            }
        }

        // スピード上限
        public int MaxValue
        {
            get
            {
                // Slot 0 is parsed as a decimal integer and serves as the scale top passed to
                // calcLineY and recalcLineY, while MinValue stays fixed at 0.
                return System.Convert.ToInt32(GraphLayerData.Parameter[0]);
            }
        }

        // スピード下限
        public int MinValue
        {
            get
            {
                return 0;
            }
        }

        // 個数の上端
        public int MaxIndex
        {
            get
            {
                // The index range comes from the attributes and is 0 to 0 until Setup has supplied
                // them.
                if (GraphLayerAttributes != null)
                {
                    return GraphLayerAttributes.MaxIndex;
                }
                else
                {
                    return 0;
                }
            }
        }

        // 個数の下端
        public int MinIndex
        {
            get
            {
                if (GraphLayerAttributes != null)
                {
                    return GraphLayerAttributes.MinIndex;
                }
                else
                {
                    return 0;
                }
            }
        }

        // データ取得
        DriverData GetParameter(int p)
        {
            if (GraphLayerData.Parameter.Count < p)
            {
                throw new System.Exception();
            }
            // Maps a slot of GraphLayerData.Parameter to its ID string and fetches that entry from
            // the axis, so every read or write of the four values goes straight to the axis data.
            return AxisNode.GetData(GraphLayerData.Parameter[p]);
        }

        // 個数0
        int Index0
        {
            get
            {
                return GetParameter(2).Value;
            }
            set
            {
                // The setters write to the DriverData at once without redrawing; callers such as
                // MouseUp call Update themselves.
                GetParameter(2).Value = value;
            }
        }

        // スピード0
        int Value0
        {
            get
            {
                return GetParameter(3).Value;
            }
            set
            {
                GetParameter(3).Value = value;
            }
        }

        // 個数1
        int Index1
        {
            get
            {
                return GetParameter(4).Value;
            }
            set
            {
                GetParameter(4).Value = value;
            }
        }

        // スピード1
        int Value1
        {
            get
            {
                return GetParameter(5).Value;
            }
            set
            {
                GetParameter(5).Value = value;
            }
        }

        // X値計算
        double calcLineX(int val)
        {
            if (GraphLayerAttributes != null)
            {
                // The four conversions delegate to GraphLayerAttributes, the Y pair with MaxValue
                // as the scale top, and each returns 0 until Setup has supplied attributes.
                return GraphLayerAttributes.calcLineX(val);
            }
            else
            {
                return 0;
            }
        }

        // Y値計算
        double calcLineY(int val)
        {
            if (GraphLayerAttributes != null)
            {
                return GraphLayerAttributes.calcLineY(val, MaxValue);
            }
            else
            {
                return 0;
            }
        }

        // X値再計算
        double recalcLineX(double val)
        {
            if (GraphLayerAttributes != null)
            {
                return GraphLayerAttributes.recalcLineX(val);
            }
            else
            {
                return 0;
            }
        }

        // Y値再計算
        double recalcLineY(double val)
        {
            if (GraphLayerAttributes != null)
            {
                return GraphLayerAttributes.recalcLineY(val, MaxValue);
            }
            else
            {
                return 0;
            }
        }

        // 座標
        public double AsesX11
        {
            get
            {
                // These eight getters give the endpoints of two preview segments for the current
                // drag, (X11, Y11)-(X12, Y12) and (X21, Y21)-(X22, Y22), with every X clamped to
                // at least BaseX and every Y to at most BaseY.
                double res = 0;
                switch (currentOp)
                {
                    // For drags on point 0, the first segment starts at X0, which equals BaseX;
                    // for point 1 it starts at X1; with NoOp the 0 is raised to BaseX.
                    case MouseOp.Index0Op:
                        res = X0;
                        break;
                    case MouseOp.Index1Op:
                        res = X1;
                        break;
                    case MouseOp.Value0Op:
                        res = X0;
                        break;
                    case MouseOp.Value1Op:
                        res = X1;
                        break;
                    case MouseOp.ValIdx0Op:
                        res = X0;
                        break;
                    case MouseOp.ValIdx1Op:
                        res = X1;
                        break;
                }
                res = System.Math.Max(res, BaseX);
                return res;
            }
        }
        public double AsesX12
        {
            get
            {
                double res = 0;
                switch (currentOp)
                {
                    // An index drag follows the pointer, limited to at most X2 for point 0 and at
                    // least X1 for point 1, matching the limits MouseUp applies to the stored
                    // indexes.
                    case MouseOp.Index0Op:
                        res = Mouse.GetPosition(grdLine).X;
                        res = System.Math.Min(res, X2);
                        break;
                    case MouseOp.Index1Op:
                        res = Mouse.GetPosition(grdLine).X;
                        res = System.Math.Max(res, X1);
                        break;
                    // A value-only drag keeps the break point's column, so the segment ends at X1
                    // or X2.
                    case MouseOp.Value0Op:
                        res = X1;
                        break;
                    case MouseOp.Value1Op:
                        res = X2;
                        break;
                    case MouseOp.ValIdx0Op:
                        res = Mouse.GetPosition(grdLine).X;
                        res = System.Math.Min(res, X2);
                        break;
                    case MouseOp.ValIdx1Op:
                        res = Mouse.GetPosition(grdLine).X;
                        res = System.Math.Max(res, X1);
                        break;
                }
                res = System.Math.Max(res, BaseX);
                return res;
            }
        }
        public double AsesX21
        {
            get
            {
                // Uses the same rule as AsesX12, so the second segment starts where the first one
                // ends.
                double res = 0;
                switch (currentOp)
                {
                    case MouseOp.Index0Op:
                        res = Mouse.GetPosition(grdLine).X;
                        res = System.Math.Min(res, X2);
                        break;
                    case MouseOp.Index1Op:
                        res = Mouse.GetPosition(grdLine).X;
                        res = System.Math.Max(res, X1);
                        break;
                    case MouseOp.Value0Op:
                        res = X1;
                        break;
                    case MouseOp.Value1Op:
                        res = X2;
                        break;
                    case MouseOp.ValIdx0Op:
                        res = Mouse.GetPosition(grdLine).X;
                        res = System.Math.Min(res, X2);
                        break;
                    case MouseOp.ValIdx1Op:
                        res = Mouse.GetPosition(grdLine).X;
                        res = System.Math.Max(res, X1);
                        break;
                }
                res = System.Math.Max(res, BaseX);
                return res;
            }
        }
        public double AsesX22
        {
            get
            {
                double res = 0;
                switch (currentOp)
                {
                    // The second segment ends at X2 for point 0 drags and at the right edge X3 for
                    // point 1 drags.
                    case MouseOp.Index0Op:
                        res = X2;
                        break;
                    case MouseOp.Index1Op:
                        res = X3;
                        break;
                    case MouseOp.Value0Op:
                        res = X2;
                        break;
                    case MouseOp.Value1Op:
                        res = X3;
                        break;
                    case MouseOp.ValIdx0Op:
                        res = X2;
                        break;
                    case MouseOp.ValIdx1Op:
                        res = X3;
                        break;
                }
                res = System.Math.Max(res, BaseX);
                return res;
            }
        }
        public double AsesY11
        {
            get
            {
                // The first segment starts at the pointer height while point 0's value is dragged,
                // and at Y1 otherwise.
                double res = 0;
                switch (currentOp)
                {
                    case MouseOp.Index0Op:
                        res = Y1;
                        break;
                    case MouseOp.Index1Op:
                        res = Y1;
                        break;
                    case MouseOp.Value0Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                    case MouseOp.Value1Op:
                        res = Y1;
                        break;
                    case MouseOp.ValIdx0Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                    case MouseOp.ValIdx1Op:
                        res = Y1;
                        break;
                }
                res = System.Math.Min(res, BaseY);
                return res;
            }
        }
        public double AsesY12
        {
            get
            {
                // The shared middle point follows the pointer for value and combined drags and
                // stays at Y1 or Y2 for pure index drags; e.g. a Value0 drag draws from BaseX to
                // X1 at the pointer height, then a slope from there to (X2, Y2).
                double res = 0;
                switch (currentOp)
                {
                    case MouseOp.Index0Op:
                        res = Y1;
                        break;
                    case MouseOp.Index1Op:
                        res = Y2;
                        break;
                    case MouseOp.Value0Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                    case MouseOp.Value1Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                    case MouseOp.ValIdx0Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                    case MouseOp.ValIdx1Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                }
                res = System.Math.Min(res, BaseY);
                return res;
            }
        }
        public double AsesY21
        {
            get
            {
                double res = 0;
                switch (currentOp)
                {
                    case MouseOp.Index0Op:
                        res = Y1;
                        break;
                    case MouseOp.Index1Op:
                        res = Y2;
                        break;
                    case MouseOp.Value0Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                    case MouseOp.Value1Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                    case MouseOp.ValIdx0Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                    case MouseOp.ValIdx1Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                }
                res = System.Math.Min(res, BaseY);
                return res;
            }
        }
        public double AsesY22
        {
            get
            {
                // The second segment ends at the pointer height only while point 1's value is
                // dragged, and at Y2 otherwise.
                double res = 0;
                switch (currentOp)
                {
                    case MouseOp.Index0Op:
                        res = Y2;
                        break;
                    case MouseOp.Index1Op:
                        res = Y2;
                        break;
                    case MouseOp.Value0Op:
                        res = Y2;
                        break;
                    case MouseOp.Value1Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                    case MouseOp.ValIdx0Op:
                        res = Y2;
                        break;
                    case MouseOp.ValIdx1Op:
                        res = Mouse.GetPosition(grdLine).Y;
                        break;
                }
                res = System.Math.Min(res, BaseY);
                return res;
            }
        }

        // 評価ラインの表示
        public Visibility AssessmentLineVisibility
        {
            get
            {
                if (currentOp == MouseOp.NoOp)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        // テキスト値０
        public string TextValue0 { get; private set; }

        // テキスト値１
        public string TextValue1 { get; private set; }

        // テキスト速度０
        public string TextSpeed0 { get; private set; }

        // テキスト速度１
        public string TextSpeed1 { get; private set; }

        // 座標計算
        public double X0
        {
            get
            {
                return LineDrawLeft;
            }
        }
        public double X1
        {
            get
            {
                // X1 and X2 are the break points' pixel columns, BaseX plus the converted index;
                // X0 is the left edge BaseX and X3 the right edge DrawRight.
                return calcLineX(Index0) + BaseX;
            }
        }
        public double X2
        {
            get
            {
                return calcLineX(Index1) + BaseX;
            }
        }
        public double X3
        {
            get
            {
                return DrawRight;
            }
        }
        public double Y1
        {
            get
            {
                // LineHeight is BaseY minus DrawTop, so this reduces to BaseY minus the converted
                // value; e.g. with BaseY at 200 and a converted height of 50, Y1 is 150, so higher
                // values sit higher on screen.
                return LineHeight - calcLineY(Value0) + LineDrawTop;
            }
        }
        public double Y2
        {
            get
            {
                return LineHeight - calcLineY(Value1) + LineDrawTop;
            }
        }

        // 基点Ｘ
        public double BaseX
        {
            get
            {
                // BaseX and BaseY are the plot origin, the left edge and the bottom of the line
                // area, and both are 0 until Setup has supplied attributes.
                if (GraphLayerAttributes != null)
                {
                    return GraphLayerAttributes.BaseX;
                }
                else
                {
                    return 0;
                }
            }
        }

        // 基点Ｙ
        public double BaseY
        {
            get
            {
                if (GraphLayerAttributes != null)
                {
                    return GraphLayerAttributes.BaseY;
                }
                else
                {
                    return 0;
                }
            }

        }

        /// <summary>
        /// The line area shares its left and bottom with the origin and its top and right with the
        /// drawing edges; LineWidth and LineHeight give its size in pixels.
        /// </summary>
        public double LineDrawTop // 線描画端上
        {
            get
            {
                return DrawTop;
            }
        }
        public double LineDrawLeft // 線描画端左
        {
            get
            {
                return BaseX;
            }
        }
        public double LineDrawBottom // 線描画端下
        {
            get
            {
                return BaseY;
            }
        }
        public double LineDrawRight // 線描画端右
        {
            get
            {
                return DrawRight;
            }
        }
        public double LineWidth // 幅
        {
            get
            {
                return LineDrawRight - LineDrawLeft;
            }
        }
        public double LineHeight // 高さ
        {
            get
            {
                return LineDrawBottom - LineDrawTop;
            }
        }
        public double DrawTop // 描画端上
        {
            get
            {
                // The four drawing edges come from GraphLayerAttributes and are 0 until Setup has
                // supplied them.
                if (GraphLayerAttributes != null)
                {
                    return GraphLayerAttributes.DrawTop;
                }
                else
                {
                    return 0;
                }
            }
        }
        public double DrawLeft // 描画端左
        {
            get
            {
                if (GraphLayerAttributes != null)
                {
                    return GraphLayerAttributes.DrawLeft;
                }
                else
                {
                    return 0;
                }
            }
        }
        public double DrawBottom // 描画端下
        {
            get
            {
                if (GraphLayerAttributes != null)
                {
                    return GraphLayerAttributes.DrawBottom;
                }
                else
                {
                    return 0;
                }
            }
        }
        public double DrawRight // 描画端右
        {
            get
            {
                if (GraphLayerAttributes != null)
                {
                    return GraphLayerAttributes.DrawRight;
                }
                else
                {
                    return 0;
                }
            }
        }

        // マウス操作区分
        enum MouseOp
        {
            /// <summary>
            /// Value drags move a point's level, Index drags its column and ValIdx drags both at
            /// once; the kinds ending in 0 act on (Index0, Value0), the kinds ending in 1 on
            /// (Index1, Value1).
            /// </summary>
            NoOp,
            Value0Op,
            Value1Op,
            ValIdx0Op,
            Index0Op,
            Index1Op,
            ValIdx1Op,
        }
        // マウス操作区分
        MouseOp currentOp = MouseOp.NoOp;


        // グリッドサイズ変更
        void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizing repaints the layer through the same batched Update.
            Update();
        }

        // テキストブロック更新
        void TextBlockUpdate(TextBlock tb, int val)
        {
            tb.Text = string.Format("{0}", val);
        }

        // 描画更新
        public void Update()
        {
            // Skipped entirely while a BeginUpdate batch is open; the closing EndUpdate repaints.
            if (beginUpdate != 0)
            {
                return;
            }
            linAses1.Visibility = AssessmentLineVisibility;
            linAses2.Visibility = AssessmentLineVisibility;

            // All three value lines take the same color from slot 1.
            linValueHorizontal0.Stroke = DrawBrush;
            linValueOblique.Stroke = DrawBrush;
            linValueHorizontal1.Stroke = DrawBrush;

            DrawHelper.LineBindingUpdate(linAses1);
            DrawHelper.LineBindingUpdate(linAses2);
            DrawHelper.LineBindingUpdate(linAidX1);
            DrawHelper.LineBindingUpdate(linAidX2);
            DrawHelper.LineBindingUpdate(linAidY1);
            DrawHelper.LineBindingUpdate(linAidY2);
            DrawHelper.LineBindingUpdate(linValueHorizontal0);
            DrawHelper.LineBindingUpdate(linValueOblique);
            DrawHelper.LineBindingUpdate(linValueHorizontal1);
            // The labels sit at the break points: the index labels on the baseline at X1 and X2,
            // the value labels at the left edge at heights Y1 and Y2; if reading a value throws,
            // the labels not yet reached keep their previous text.
            try
            {
                txtSpeed0.Text = string.Format("{0}", Index0);
                txtSpeed0.Margin = new Thickness(X1, BaseY, 0, 0);
                txtSpeed1.Text = string.Format("{0}", Index1);
                txtSpeed1.Margin = new Thickness(X2, BaseY, 0, 0);
                txtValue0.Text = string.Format("{0}", Value0);
                txtValue0.Margin = new Thickness(0, Y1, 0, 0);
                txtValue1.Text = string.Format("{0}", Value1);
                txtValue1.Margin = new Thickness(0, Y2, 0, 0);
            }
            catch
            {
            }
        }

        // 判定エリア
        bool IsArea(double v, double t)
        {
            // Hit testing uses GraphLayerAttributes directly, so it requires Setup to have
            // supplied them.
            return GraphLayerAttributes.IsMouseArea(v, t);
        }

        // マウス操作区分取得
        MouseOp GetOperation(Point ms, out Cursor cur)
        {
            cur = Cursors.Arrow;
            // The order of the checks sets the priority: a hit on both axes of a point is a
            // combined drag, then a column alone is an index drag, then a row alone is a value
            // drag, with point 0 checked before point 1 in each step; e.g. a pointer on X1's
            // column but away from Y1 gives Index0Op.
            if (IsArea(ms.X, X1) && IsArea(ms.Y, Y1))
            {
                cur = Cursors.SizeAll;
                return MouseOp.ValIdx0Op;
            }
            if (IsArea(ms.X, X2) && IsArea(ms.Y, Y2))
            {
                cur = Cursors.SizeAll;
                return MouseOp.ValIdx1Op;
            }
            if (IsArea(ms.X, X1))
            {
                cur = Cursors.SizeWE;
                return MouseOp.Index0Op;
            }
            if (IsArea(ms.X, X2))
            {
                cur = Cursors.SizeWE;
                return MouseOp.Index1Op;
            }
            if (IsArea(ms.Y, Y1))
            {
                cur = Cursors.SizeNS;
                return MouseOp.Value0Op;
            }
            if (IsArea(ms.Y, Y2))
            {
                cur = Cursors.SizeNS;
                return MouseOp.Value1Op;
            }
            return MouseOp.NoOp;
        }

        private void grdLine_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
