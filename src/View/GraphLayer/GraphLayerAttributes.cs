/*
 * Converts graph values to pixel positions inside a WPF element and back, keeping a 5-unit margin
 * on each edge and a plot origin 25 in from the left and bottom. X is logarithmic over 0 to 2000
 * and Y linear over 0 to a caller-given max. Sizes are read from ActualWidth and ActualHeight on
 * every call, so results follow resizes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace StepGo.View.GraphLayer {

	public class GraphLayerAttributes {

		public GraphLayerAttributes(FrameworkElement ui) {
			this.BaseUI = ui;
		}

		public FrameworkElement BaseUI { get; private set; }

		public double BaseX { get { return 25.0; } }
		public double BaseY { get { return this.BaseUI.ActualHeight - 25.0; } }

		public double DrawTop { get { return 5.0; } }
		public double DrawLeft { get { return 5.0; } }
		public double DrawBottom { get { return this.BaseUI.ActualHeight - 5.0; } }
		public double DrawRight { get { return this.BaseUI.ActualWidth - 5.0; } }

		public double LineDrawTop { get { return this.DrawTop; } }
		public double LineDrawLeft { get { return this.BaseX; } }
		public double LineDrawBottom { get { return this.BaseY; } }
		public double LineDrawRight { get { return this.DrawRight; } }

		public double LineWidth { get { return this.LineDrawRight - this.LineDrawLeft; } }
		public double LineHeight { get { return this.LineDrawBottom - this.LineDrawTop; } }

		public int MaxIndex { get { return 2000; } }
		public int MinIndex { get { return 0; } }

		public int MouseArea { get { return 8; } }

		/// <summary>
		/// True when v is within 8 of t, inclusive: t=100 accepts 92 through 108.
		/// </summary>
		public bool IsMouseArea(double v, double t) {
			if(v > (t + this.MouseArea)) return false;
			if(v < (t - this.MouseArea)) return false;
			return true;
		}

		public double calcLineX(int val) {    // [0-MaxIndex]
			// With LineWidth 1000, val 20 gives 1000*log10(20)/log10(2000), about 394.
			double x = this.LineWidth * Math.Log10(val) / Math.Log10(this.MaxIndex);
			// Log10(0) is negative infinity, so val 0 maps to 0, the same as val 1.
			if(Double.IsInfinity(x)) x = 0;    // val == 0
			return x;
		}
		public double calcLineY(int val, int max) {   // [0-max]
			return this.LineHeight * val / max;
		}

		public double recalcLineX(double val) {
			double d = val * Math.Log10(this.MaxIndex) / this.LineWidth;
			return Math.Pow(10.0, d);
		}
		public double recalcLineY(double val, int max) {  // [0-max]
			// val counts down from the top of the line area, so a val beyond LineHeight clamps to
			// 0.
			double d = this.LineHeight - val;
			d = Math.Max(0.0, d);
			return d * max / this.LineHeight;
		}

		public Size GettTextSize(TextBlock tb) {
			var ft = new System.Windows.Media.FormattedText(tb.Text, System.Globalization.CultureInfo.CurrentCulture, tb.FlowDirection, new System.Windows.Media.Typeface(tb.FontFamily.Source), tb.FontSize, tb.Foreground);
			return new Size(ft.Width, ft.Height);
		}
	}
}
