/*
 * Draws and edits one logarithmic curve layer of a graph, with y equal to log10(x) times the
 * Parameter[2] value plus the Parameter[3] value, starting at the x held in the Parameter[4]
 * value. Setup stores the axis node, layer data and coordinate attributes that most properties
 * dereference, so it must run first. The host forwards mouse events: a press hit-tests the curve's
 * start height to pick a drag mode, moves redraw assessment lines whose ends track the pointer,
 * and a release writes the dragged offset back into the driver data. Update re-reads the position
 * properties into the lines and labels, and BeginUpdate/EndUpdate defer it across a batch.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace StepGo.View.GraphLayer
{
	/// <summary>
	/// GraphLayerLogHiBand.xaml の相互作用ロジック
	/// </summary>
	public partial class GraphLayerLogHiBand : UserControl, IGraphLayer
	{
		/// <summary>
		/// Drag modes; currentOp holds one from press until release, and the Ases properties and
		/// cursor choice switch on it.
		/// </summary>
		private enum MouseOp
		{
			NoOp,
			MinOp,
			OffsetOp,
			SlopeOp,
		}
		private AxisNode axisNode = null;
		private GraphLayerData graphLayerData = null;
		private GraphLayerAttributes graphLayerAttributes = null;
		/// <summary>
		/// Press position in grdLine coordinates; MouseUp and AsesY2 measure the drag from this
		/// point.
		/// </summary>
		private Point downMousePoiut = new Point();
		/// <summary>
		/// Nesting depth of BeginUpdate calls; Update does nothing while it is nonzero.
		/// </summary>
		private int beginUpdate = 0;
		private MouseOp currentOp = MouseOp.NoOp;

		public GraphLayerLogHiBand()
		{
			InitializeComponent();
			this.Loaded += GraphLayerLogHiBand_Loaded;
		}

		/// <summary>
		/// Making the control its own data context lets bindings in the markup resolve against this
		/// control's properties.
		/// </summary>
		private void GraphLayerLogHiBand_Loaded(object sender, RoutedEventArgs e)
		{
			// 画面データコンテキスト
			this.DataContext = this;
		}

		/// <summary>
		/// Most properties dereference these three objects, so this must be called before Update or
		/// any mouse handler.
		/// </summary>
		public void Setup(AxisNode an, GraphLayerData d, GraphLayerAttributes ga)
		{
			this.axisNode = an;
			this.graphLayerData = d;
			this.graphLayerAttributes = ga;
		}

		public AxisNode AxisNode { get { return this.axisNode; } }
		public GraphLayerData GraphLayerData { get { return this.graphLayerData; } }
		public GraphLayerAttributes GraphLayerAttributes { get { return this.graphLayerAttributes; } }
		/// <summary>
		/// Upper data value of the Y scale, parsed from Parameter[0] and passed to both Y
		/// conversions.
		/// </summary>
		public int MaxValue { get { return Convert.ToInt32(this.GraphLayerData.Parameter[0]); } }

		#region コントロール固有処理

		public void Active()
		{
			// アクティブにする

			Duration time = new Duration(TimeSpan.FromMilliseconds(300));
			// Fades the layer fully in over 300 ms and brings the assessment and aid lines to 0.8.
			this.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1.0, time));
			this.linAses1.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.8, time));
			this.linAses2.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.8, time));
			this.linAidX.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.8, time));
			this.linAidY.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.8, time));
			this.linAidDiagonal.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.8, time));
		}

		public void Deactive()
		{
			// 非アクティブにする
			
			Duration time = new Duration(TimeSpan.FromMilliseconds(500));
			// The layer dims to 0.2 while the assessment and aid lines fade to nothing, so only
			// the value lines remain, at the layer's opacity.
			this.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0.2, time));
			this.linAses1.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, time));
			this.linAses2.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, time));
			this.linAidX.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, time));
			this.linAidY.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, time));
			this.linAidDiagonal.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, time));
		}

		public void MouseMove(MouseEventArgs e)
		{
			// マウスカーソル変更
			Cursor cur;
			// During a drag the cursor shows the mode chosen at press time; with no button held,
			// the hover point is hit-tested so the cursor previews what a press would do.
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				cur = GetOperationCursor(this.currentOp);
			}
			else
			{
				Point ptClient = e.GetPosition(this.grdLine);
				this.GetOperation(ptClient, out cur);
			}
			// Refreshing on every move lets the assessment lines follow the pointer, because
			// several Ases getters read the live mouse position.
			Update();
			this.Cursor = cur;
		}

		public void MouseDown(MouseButtonEventArgs e)
		{
			// マウスの押し下げ
			Point ptClient = Mouse.GetPosition(this.grdLine);

			Cursor dummy;
			// The hit test both selects the drag mode and sets the cursor.
			this.currentOp = this.GetOperation(ptClient, out dummy);
			this.Cursor = dummy;
			this.downMousePoiut = ptClient;
		}

		public void MouseUp(MouseButtonEventArgs e)
		{
			// マウスのキャプチャ解放            
			Point ptClient = Mouse.GetPosition(this.grdLine);
			double MouseX = ptClient.X;
			double MouseY = ptClient.Y;
			// 最下部より下にはしない
			MouseX = Math.Max(MouseX, this.GraphLayerAttributes.BaseX);
			// 上限の１０より上にはしない
			MouseY = Math.Min(MouseY, this.GraphLayerAttributes.BaseY);

			// X is measured from BaseX before conversion to data units, while Y is converted from
			// the raw grid position.
			int mx = (int)recalcLineX(MouseX - this.GraphLayerAttributes.BaseX);
			int my = (int)recalcLineY(MouseY);

			this.AxisNode.GetData(this.GraphLayerData.Parameter[2]);
			DriverData draData = this.AxisNode.GetData(this.GraphLayerData.Parameter[3]);
			DriverData durData = this.AxisNode.GetData(this.GraphLayerData.Parameter[4]);

			switch (currentOp)
			{
				// 最小値
				case MouseOp.MinOp:
					durData.Value = mx;
					break;
				// オフセット移動
				case MouseOp.OffsetOp:
					// The offset moves by the data-unit distance dragged; for example a press at
					// data 40 and a release at 55 add 15 to the Parameter[3] value.
					int lclY = (int)recalcLineY(downMousePoiut.Y);
					draData.Value = draData.Value + my - lclY;
					break;
				case MouseOp.SlopeOp:
					break;
			}

			// Clearing the mode before Update collapses the assessment lines.
			currentOp = MouseOp.NoOp;
			Update();
		}

		public void MouseLeave(MouseEventArgs e)
		{
		}
		#endregion

		#region プロパティ
		public Brush DrawBrush
		{
			get
			{
				// Parameter[1] is parsed as a hex RGB number; "FF8000" gives red 0xFF, green 0x80,
				// blue 0x00, and bits above the low 24 are dropped. Each read builds a new brush.
				UInt32 v = Convert.ToUInt32(this.GraphLayerData.Parameter[1], 16);
				return new SolidColorBrush(Color.FromRgb((byte)((v >> 16) & 0xff), (byte)((v >> 8) & 0xff), (byte)((v) & 0xff)));
			}
		}
		#endregion

		#region ユーティリティ
		public ObservableCollection<Parameter> GetParameterList()
		{
			// Returns the driver entries for the multiplier, offset and start x, in that order,
			// cast to Parameter.
			return new ObservableCollection<Parameter>(){
				(Parameter)this.AxisNode.GetData( this.GraphLayerData.Parameter[2] ),
				(Parameter)this.AxisNode.GetData( this.GraphLayerData.Parameter[3] ),
				(Parameter)this.AxisNode.GetData( this.GraphLayerData.Parameter[4] ),
			}; ;
		}
        #endregion

        public void BeginUpdate()
        {
            ++this.beginUpdate;
        }
        public void EndUpdate()
        {
            --this.beginUpdate;
            // When the count reaches zero or below, it redraws and resets to zero, so a surplus
            // EndUpdate cannot leave later updates blocked.
            if ( this.beginUpdate <= 0 )
            {
                this.Update();
                this.beginUpdate = 0;
            }
        }

        #region グラフ固有プロパティ



        /// <summary>
        /// The conversion helpers return 0 while no attributes have been supplied, rather than
        /// throwing.
        /// </summary>
        private double calcLineX(int val)
        {
			if ( this.GraphLayerAttributes != null )
				return this.GraphLayerAttributes.calcLineX( val );
            return 0.0;
        }
        private double calcLineY(int val)
        {
			if ( this.GraphLayerAttributes != null )
				return this.GraphLayerAttributes.calcLineY( val, this.MaxValue );
            return 0.0;
        }
        private double recalcLineX(double val)
        {
            if ( this.GraphLayerAttributes != null )
                return this.GraphLayerAttributes.recalcLineX( val );
            return 0.0;
        }
        private double recalcLineY(double val)
        {
			if ( this.GraphLayerAttributes != null )
				return this.GraphLayerAttributes.recalcLineY( val, this.MaxValue );
            return 0.0;
        }

        /// <summary>
		/// 評価線Ｘ根本
		/// </summary>
		public double AsesX1 // asesX1
		{
			// The line's start X is the plot's left edge in min and offset modes and the curve
			// start X1 in slope mode; when idle all Ases getters give 0, but the lines are then
			// collapsed.
			get
			{
				// nowOprationに応じて変わる
				switch (this.currentOp)
				{
					// 最小値
					case MouseOp.MinOp:
						return X0;

					// オフセット移動
					case MouseOp.OffsetOp:
						return X0;

					case MouseOp.SlopeOp:
						return X1;
				}
				return 0.0;
			}
		}
		/// <summary>
		/// 評価線Ｘ先端
		/// </summary>
		public double AsesX2 // asesX2
		{
			// In min mode the end follows the pointer's X; otherwise it sits at the curve start
			// X1.
			get
			{
				// nowOprationに応じて変わる
				switch (this.currentOp)
				{
					// 最小値
					case MouseOp.MinOp:
						return Mouse.GetPosition(this.grdLine).X;

					// オフセット移動
					case MouseOp.OffsetOp:
						return X1;

					case MouseOp.SlopeOp:
						return X1;
				}
				return 0.0;
			}
		}
		/// <summary>
		/// 評価線Ｘ中間
		/// </summary>
		public double AsesX3 // asesX1
		{
			get
			{
				// nowOprationに応じて変わる
				switch (this.currentOp)
				{
					// 最小値
					case MouseOp.MinOp:
						return X2;

					// オフセット移動
					case MouseOp.OffsetOp:
						return X2;

					case MouseOp.SlopeOp:
						return X1;
				}
				return 0.0;
			}
		}
		/// <summary>
		/// 評価線Ｙ根本
		/// </summary>
		public double AsesY1 // asesY1
		{
			get
			{
				// nowOprationに応じて変わる
				switch (this.currentOp)
				{
					// 最小値
					case MouseOp.MinOp:
						// Converts the pointer's X to a data x and evaluates the curve there;
						// Log10 needs a positive x, and at zero it yields negative infinity.
						double xxb = Mouse.GetPosition(grdLine).X - this.GraphLayerAttributes.BaseX;
						double xx = this.recalcLineX(xxb);
						DriverData dbPara1 = this.AxisNode.GetData(this.GraphLayerData.Parameter[2]);
						DriverData kbPara1 = this.AxisNode.GetData(this.GraphLayerData.Parameter[3]);
						double temp = Math.Log10(xx) * dbPara1.Value + kbPara1.Value;
						return (this.GraphLayerAttributes.LineHeight - temp);

					// オフセット移動
					case MouseOp.OffsetOp:
						return Mouse.GetPosition(this.grdLine).Y;

					// オフセット移動不可
					case MouseOp.SlopeOp:
						return Y1;
				}
				return 0.0;
			}
		}
		/// <summary>
		/// 評価線Ｙ先端
		/// </summary>
		public double AsesY2 // asesY2
		{
			get
			{
				// nowOprationに応じて変わる
				switch (this.currentOp)
				{
					// 最小値
					case MouseOp.MinOp:
						return Y2;

					// オフセット移動
					case MouseOp.OffsetOp:
						// The end moves by the same pixel distance as the drag; Y2 of 120, a press
						// at 100 and the pointer now at 90 give 110.
						double my = Mouse.GetPosition(this.grdLine).Y - this.downMousePoiut.Y;
						return Y2 + my;

					// オフセット移動不可
					case MouseOp.SlopeOp:
						return Y2;
				}
				return 0.0;
			}
		}
		public Visibility AssessmentLineVisibility // assesVisibility
		{
			get
			{
				// 最小値変更中、バンド＆オフセット変更中は、評価線を表示
				if (this.currentOp == MouseOp.NoOp)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		public double X0 // hiX0
        {
            get
            {
                return this.GraphLayerAttributes.LineDrawLeft;
            }
        }
        public double X1 // dark_x0
        {
            get
            {
                // Pixel X of the curve start: the Parameter[4] value converted and shifted right
                // by BaseX; with no axis node it is BaseX alone.
                double x1 = 0.0;
                if (this.AxisNode != null)
                {
					DriverData dur = this.AxisNode.GetData(this.GraphLayerData.Parameter[4]);
					x1 = calcLineX(dur.Value);
                }
                return x1 + this.GraphLayerAttributes.BaseX;
            }
        }
        public double X2 // dark_x1
        {
            get
            {
                return this.GraphLayerAttributes.DrawRight;
            }
        }

        private double calcLogValue(double v)
        {
			// Curve value in data units; a multiplier of 20, an offset of 10 and v of 100 give 2 ×
			// 20 + 10 = 50.
			DriverData dbPara1 = this.AxisNode.GetData(this.GraphLayerData.Parameter[2]);
			DriverData kbPara1 = this.AxisNode.GetData(this.GraphLayerData.Parameter[3]);
            return Math.Log10(v) * dbPara1.Value + kbPara1.Value;
        }
        private double calcValue(double v)
        {
            // The curve value is truncated to an integer before conversion, so Y1 and Y2 move in
            // whole data steps.
            double temp = calcLogValue(v);
            return calcLineY((int)temp);
        }
        public double Y1 /// hiY0
        {
            get
            {
				DriverData dur = this.AxisNode.GetData(this.GraphLayerData.Parameter[4]);
                // Screen Y of the curve at its start x, obtained by subtracting the converted
                // height from LineHeight.
                double s = calcValue(dur.Value);
                return this.GraphLayerAttributes.LineHeight - s;
            }
        }
        public double Y2 // hiY1
        {
            get
            {
				// Same calculation as Y1 but evaluated at the attributes' MaxIndex.
				double s = calcValue(this.GraphLayerAttributes.MaxIndex);
                return this.GraphLayerAttributes.LineHeight - s;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// A resize changes the pixel mapping, so every bound coordinate must be recomputed.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Update();
        }

        /// <summary>
        /// 表示されている内容を最新状態にする
        /// </summary>
        public void Update()
        {
			// Inside a BeginUpdate/EndUpdate batch the redraw is skipped; EndUpdate performs it
			// once the count returns to zero.
			if (this.beginUpdate != 0)
			{
				return;
			}

			this.linAses1.Visibility = this.AssessmentLineVisibility;
			this.linAses2.Visibility = this.AssessmentLineVisibility;

            // Each line is refreshed so that coordinates computed from the current mode and
            // pointer take effect.
            DrawHelper.LineBindingUpdate(this.linAses1);
            DrawHelper.LineBindingUpdate(this.linAses2);
            DrawHelper.LineBindingUpdate(this.linAidX);
            DrawHelper.LineBindingUpdate(this.linAidY);
            DrawHelper.LineBindingUpdate(this.linAidDiagonal);
            DrawHelper.LineBindingUpdate(this.linValueLine);
            DrawHelper.LineBindingUpdate(this.linValueDiagonal);
            this.linValueLine.Stroke = this.DrawBrush;
            this.linValueDiagonal.Stroke = this.DrawBrush;

            // Exceptions while placing the labels are caught and ignored, leaving them as far as
            // they got.
            try
            {
				DriverData dsp = this.AxisNode.GetData(this.GraphLayerData.Parameter[4]);
				this.txtSpeed0.Text = string.Format("{0}", dsp.Value);
                // The start-x label sits at the curve start on BaseY, and the value label sits at
                // height Y1 showing the truncated curve value there.
                this.txtSpeed0.Margin = new Thickness(this.X1, this.GraphLayerAttributes.BaseY, 0, 0);
                DriverData dcv = this.AxisNode.GetData(this.GraphLayerData.Parameter[4]);
                this.txtValue0.Text = string.Format("{0}", (int)this.calcLogValue(dcv.Value));
                this.txtValue0.Margin = new Thickness(0, this.Y1, 0, 0);


            }
            catch
            {
            }
        }

        private bool IsArea(double v, double t) // isHiArea
        {
            return this.GraphLayerAttributes.IsMouseArea(v, t);
        }
        /// <summary>
        /// Only the pointer's Y is tested, against the curve's start height Y1; a hit starts an
        /// offset drag, and anything else yields NoOp with the arrow cursor.
        /// </summary>
        private MouseOp GetOperation(Point ms, out Cursor cur)// hiGetOp
        {
            // """MouseDown時　適切な操作モードに入る判定
            cur = Cursors.Arrow;

            // オフセットを変更
            if (IsArea(ms.Y, this.Y1))
            {
                cur = Cursors.SizeNS;
                return MouseOp.OffsetOp;
            }

            // なにもしていない
            return MouseOp.NoOp;
        }

        /// <summary>
        /// Horizontal resize for min, vertical for offset and slope, and arrow otherwise.
        /// </summary>
        private Cursor GetOperationCursor(MouseOp op)// hiGetOpCsr
        {
            // """現在の操作モードに応じてカーソルを返す"""
            switch (op)
            {
                // 最小値
                case MouseOp.MinOp:
                    return Cursors.SizeWE;

                // オフセット
                case MouseOp.OffsetOp:
                    return Cursors.SizeNS;

                case MouseOp.SlopeOp:
                    return Cursors.SizeNS;
            }
            return Cursors.Arrow;
        }
        #endregion
    }
}
