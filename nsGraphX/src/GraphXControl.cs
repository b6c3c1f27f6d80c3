using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GraphX;

namespace nsGraphX
{
	/// <summary>
	/// Chart control: title, axes with their captions, a grid, and any number of series of
	/// (x, y) points, each in its own colour. The X range is either fixed (MinX..MaxX), fitted to
	/// the data (AutoScaleX), or, in DynamicMode, a window MinX..MaxX relative to the newest X,
	/// which scrolls as points are added. The Y range is fixed (MinY..MaxY) or fitted to the
	/// visible points (AutoScaleY).
	/// </summary>
	public class GraphXControl : UserControl
	{
		public delegate string ValueXConvert(double x);

		/// <summary>Points kept per series at most; the oldest go first.</summary>
		internal const int MaxPointsPerSeries = 10000;

		class Series
		{
			public List<double> X = new List<double>();
			public List<double> Y = new List<double>();
		}

		static readonly Color[] Palette = {
			Color.Yellow, Color.Red, Color.Cyan, Color.Magenta, Color.Orange, Color.LightBlue,
			Color.White, Color.Lime, Color.Pink, Color.Gold, Color.Violet, Color.Aquamarine };

		readonly List<Series> _Series = new List<Series>();
		readonly List<Color> _Colors = new List<Color>();
		readonly bool[] _Need2Draw = new bool[32];
		ValueXConvert _ConvertX;
		Point _Mouse = new Point(-1, -1);

		string _FileName = "graphx.cfg";
		bool _AutoScaleX = false, _AutoScaleY = true;
		double _MinX = -59990, _MaxX = 10, _MinY = -0.2, _MaxY = 10.2;
		Font _AxisFont = new Font("Arial", 10F, FontStyle.Regular, GraphicsUnit.Pixel);
		Font _TextFont = new Font("Arial", 13F, FontStyle.Regular, GraphicsUnit.Pixel);
		Font _TitleFont = new Font("Arial", 24F, FontStyle.Bold, GraphicsUnit.Pixel);
		Color _AxisLineColor = Color.FromArgb(0, 255, 0);
		float _AxisWidth = 3F;
		string _AxisX = "<no name>", _AxisY = "<no name>", _Title = "<no name>";
		Color _BackGroundColor = Color.Black;
		Color _BorderColor = Color.FromArgb(0, 255, 0);
		float _BorderWidth = 2F;
		Color _GridColor = Color.FromArgb(0, 96, 0);
		float _GridWidth = 1F;
		Color _TextColor = Color.White;
		int _TextFieldY = 50;
		Color _MarkColor = Color.FromArgb(50, 240, 255, 255);
		bool _DynamicMode = true, _OscilEnable = false, _RemoveInvisiblePoints = true;

		public GraphXControl()
		{
			for (int i = 0; i < _Need2Draw.Length; i++) _Need2Draw[i] = true;
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint
				| ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		#region Properties
		/// <summary>File the settings page saves the chart's appearance to.</summary>
		public string _FILE_NAME { get { return _FileName; } set { _FileName = value; } }
		public bool AutoScaleX { get { return _AutoScaleX; } set { _AutoScaleX = value; Invalidate(); } }
		public bool AutoScaleY { get { return _AutoScaleY; } set { _AutoScaleY = value; Invalidate(); } }
		public double MinX { get { return _MinX; } set { _MinX = value; Invalidate(); } }
		public double MaxX { get { return _MaxX; } set { _MaxX = value; Invalidate(); } }
		public double MinY { get { return _MinY; } set { _MinY = value; Invalidate(); } }
		public double MaxY { get { return _MaxY; } set { _MaxY = value; Invalidate(); } }
		/// <summary>Font of the axis numbers.</summary>
		public Font AxisFont { get { return _AxisFont; } set { if (value != null) _AxisFont = value; Invalidate(); } }
		/// <summary>Font of the axis captions and the cursor read-out.</summary>
		public Font TextFont { get { return _TextFont; } set { if (value != null) _TextFont = value; Invalidate(); } }
		public Font TitleFont { get { return _TitleFont; } set { if (value != null) _TitleFont = value; Invalidate(); } }
		public Color AxisLineColor { get { return _AxisLineColor; } set { _AxisLineColor = value; Invalidate(); } }
		public float AxisWidth { get { return _AxisWidth; } set { _AxisWidth = value; Invalidate(); } }
		public string AxisX { get { return _AxisX; } set { _AxisX = value; Invalidate(); } }
		public string AxisY { get { return _AxisY; } set { _AxisY = value; Invalidate(); } }
		public string Title { get { return _Title; } set { _Title = value; Invalidate(); } }
		public Color BackGroundColor { get { return _BackGroundColor; } set { _BackGroundColor = value; Invalidate(); } }
		public Color BorderColor { get { return _BorderColor; } set { _BorderColor = value; Invalidate(); } }
		public float BorderWidth { get { return _BorderWidth; } set { _BorderWidth = value; Invalidate(); } }
		public Color GridColor { get { return _GridColor; } set { _GridColor = value; Invalidate(); } }
		public float GridWidth { get { return _GridWidth; } set { _GridWidth = value; Invalidate(); } }
		public Color TextColor { get { return _TextColor; } set { _TextColor = value; Invalidate(); } }
		/// <summary>Height of the field under the plot that holds the X numbers and caption.</summary>
		public int TextFieldY { get { return _TextFieldY; } set { _TextFieldY = value; Invalidate(); } }
		/// <summary>Colour of the cursor band shown while OscilEnable is on.</summary>
		public Color MarkColor { get { return _MarkColor; } set { _MarkColor = value; Invalidate(); } }
		/// <summary>X window MinX..MaxX relative to the newest X, scrolling with the data.</summary>
		public bool DynamicMode { get { return _DynamicMode; } set { _DynamicMode = value; Invalidate(); } }
		/// <summary>A cursor follows the mouse over the plot and reads out X and each series' Y.</summary>
		public bool OscilEnable { get { return _OscilEnable; } set { _OscilEnable = value; _Mouse = new Point(-1, -1); Invalidate(); } }
		/// <summary>Points that left the visible X window (on its left) are dropped on Add2Array.</summary>
		public bool RemoveInvisiblePoints { get { return _RemoveInvisiblePoints; } set { _RemoveInvisiblePoints = value; } }
		/// <summary>Whether series i is drawn (indexable per series).</summary>
		public bool[] Need2Draw { get { return _Need2Draw; } }
		#endregion

		#region Data
		/// <summary>X as time: X is milliseconds since 2000-01-01 00:00:00.</summary>
		public string TimeFormat(double x)
		{
			DateTime t;
			try { t = new DateTime(2000, 1, 1).AddMilliseconds(x); }
			catch (ArgumentOutOfRangeException) { return x.ToString("G6"); }
			return t.ToString("HH:mm:ss") + "\n" + t.ToString("dd.MM.yyyy");
		}

		public void SetConvertX(ValueXConvert f)
		{
			_ConvertX = f;
			Invalidate();
		}

		public void Clear()
		{
			lock (_Series) _Series.Clear();
			Invalidate();
		}

		/// <summary>Replaces all data: element i holds series i as x0, y0, x1, y1, ...</summary>
		public void Drop2Array(ArrayList series)
		{
			lock (_Series)
			{
				_Series.Clear();
				Append(series);
			}
			Invalidate();
		}

		/// <summary>Appends element i (x0, y0, x1, y1, ...) to series i.</summary>
		public void Add2Array(ArrayList series)
		{
			lock (_Series)
			{
				Append(series);
			}
			Invalidate();
		}

		public void Drop2ColorsArray(ArrayList colors)
		{
			lock (_Series)
			{
				_Colors.Clear();
				if (colors != null)
					foreach (object c in colors)
						_Colors.Add(c is Color ? (Color)c : Color.Empty);
			}
			Invalidate();
		}

		void Append(ArrayList series)
		{
			if (series == null) return;
			for (int i = 0; i < series.Count; i++)
			{
				while (_Series.Count <= i) _Series.Add(new Series());
				IList pts = series[i] as IList;
				if (pts == null) continue;
				Series s = _Series[i];
				for (int j = 0; j + 1 < pts.Count; j += 2)
				{
					s.X.Add(Convert.ToDouble(pts[j]));
					s.Y.Add(Convert.ToDouble(pts[j + 1]));
				}
				if (s.X.Count > MaxPointsPerSeries)
				{
					int n = s.X.Count - MaxPointsPerSeries;
					s.X.RemoveRange(0, n);
					s.Y.RemoveRange(0, n);
				}
			}
			if (_RemoveInvisiblePoints && !(_AutoScaleX && !_DynamicMode))
			{
				double left, right;
				RangeX(out left, out right);
				foreach (Series s in _Series)
				{
					// One point left of the window stays, so the line enters from the edge.
					int n = 0;
					while (n + 1 < s.X.Count && s.X[n + 1] < left) n++;
					if (n > 0)
					{
						s.X.RemoveRange(0, n);
						s.Y.RemoveRange(0, n);
					}
				}
			}
		}

		/// <summary>Series i as x0, y0, x1, y1, ... (empty for a series that does not exist).</summary>
		internal double[] Points(int i)
		{
			lock (_Series)
			{
				List<double> r = new List<double>();
				if (i < _Series.Count)
					for (int j = 0; j < _Series[i].X.Count; j++) { r.Add(_Series[i].X[j]); r.Add(_Series[i].Y[j]); }
				return r.ToArray();
			}
		}

		/// <summary>Visible X range; the caller holds the data lock.</summary>
		internal void RangeX(out double min, out double max)
		{
			min = _MinX; max = _MaxX;
			if (_DynamicMode || _AutoScaleX)
			{
				double lo = double.MaxValue, hi = double.MinValue;
				foreach (Series s in _Series)
					foreach (double x in s.X)
					{
						if (x < lo) lo = x;
						if (x > hi) hi = x;
					}
				if (hi >= lo)
				{
					if (_DynamicMode) { min = hi + _MinX; max = hi + _MaxX; }
					else { min = lo; max = hi; }
				}
			}
			AxisScale.Widen(ref min, ref max);
		}

		/// <summary>Visible Y range over the drawn series; the caller holds the data lock.</summary>
		internal void RangeY(double x0, double x1, out double min, out double max)
		{
			min = _MinY; max = _MaxY;
			if (_AutoScaleY)
			{
				double lo = double.MaxValue, hi = double.MinValue;
				for (int i = 0; i < _Series.Count; i++)
				{
					if (!Drawn(i)) continue;
					Series s = _Series[i];
					for (int j = 0; j < s.X.Count; j++)
					{
						if (s.X[j] < x0 || s.X[j] > x1) continue;
						if (s.Y[j] < lo) lo = s.Y[j];
						if (s.Y[j] > hi) hi = s.Y[j];
					}
				}
				if (hi >= lo)
				{
					double m = (hi - lo) * 0.05;
					min = lo - m; max = hi + m;
				}
			}
			AxisScale.Widen(ref min, ref max);
		}

		bool Drawn(int i)
		{
			return i >= _Need2Draw.Length || _Need2Draw[i];
		}

		Color SeriesColor(int i)
		{
			if (i < _Colors.Count && !_Colors[i].IsEmpty) return _Colors[i];
			return Palette[i % Palette.Length];
		}

		string LabelX(double x)
		{
			return _ConvertX != null ? _ConvertX(x) : x.ToString("G6");
		}
		#endregion

		#region Drawing
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(_BackGroundColor);
			lock (_Series)
			{
				Draw(g);
			}
		}

		void Draw(Graphics g)
		{
			double x0, x1, y0, y1;
			RangeX(out x0, out x1);
			RangeY(x0, x1, out y0, out y1);

			using (SolidBrush text = new SolidBrush(_TextColor))
			{
				// Title
				float top = 4;
				if (!string.IsNullOrEmpty(_Title))
				{
					SizeF ts = g.MeasureString(_Title, _TitleFont);
					g.DrawString(_Title, _TitleFont, text, (Width - ts.Width) / 2, top);
					top += ts.Height + 4;
				}
				else top += 10;

				// Y numbers and the plot rectangle
				double stepY = AxisScale.NiceStep(y1 - y0, Math.Max(1, (int)((Height - top - _TextFieldY) / (_AxisFont.GetHeight(g) * 2.5f))));
				float labW = 0;
				for (double v = Math.Ceiling(y0 / stepY) * stepY; v <= y1; v += stepY)
					labW = Math.Max(labW, g.MeasureString(FormatY(v, stepY), _AxisFont).Width);
				float captionH = _TextFont.GetHeight(g);
				float left = 4 + captionH + 4 + labW + 4;
				SizeF xlab = g.MeasureString(LabelX(x1), _AxisFont);
				RectangleF plot = new RectangleF(left, top, Width - left - Math.Max(10, xlab.Width / 2 + 4),
					Height - top - Math.Max(_TextFieldY, xlab.Height + captionH + 8));
				if (plot.Width < 10 || plot.Height < 10) return;

				Func<double, float> px = x => (float)(plot.Left + (x - x0) / (x1 - x0) * plot.Width);
				Func<double, float> py = y => (float)(plot.Bottom - (y - y0) / (y1 - y0) * plot.Height);

				// Grid and Y numbers
				using (Pen grid = new Pen(_GridColor, _GridWidth))
				{
					for (double v = Math.Ceiling(y0 / stepY) * stepY; v <= y1; v += stepY)
					{
						float y = py(v);
						g.DrawLine(grid, plot.Left, y, plot.Right, y);
						string s = FormatY(v, stepY);
						SizeF ss = g.MeasureString(s, _AxisFont);
						g.DrawString(s, _AxisFont, text, plot.Left - 4 - ss.Width, y - ss.Height / 2);
					}
					int divX = Math.Max(1, (int)(plot.Width / (xlab.Width + 20)));
					double stepX = AxisScale.NiceStep(x1 - x0, divX);
					for (double v = Math.Ceiling(x0 / stepX) * stepX; v <= x1; v += stepX)
					{
						float x = px(v);
						g.DrawLine(grid, x, plot.Top, x, plot.Bottom);
						string s = LabelX(v);
						SizeF ss = g.MeasureString(s, _AxisFont);
						g.DrawString(s, _AxisFont, text, x - ss.Width / 2, plot.Bottom + 4);
					}
				}

				// Axis captions
				SizeF cx = g.MeasureString(_AxisX ?? "", _TextFont);
				g.DrawString(_AxisX ?? "", _TextFont, text, plot.Left + (plot.Width - cx.Width) / 2, Height - cx.Height - 2);
				GraphicsState st = g.Save();
				SizeF cy = g.MeasureString(_AxisY ?? "", _TextFont);
				g.TranslateTransform(4, plot.Top + (plot.Height + cy.Width) / 2);
				g.RotateTransform(-90);
				g.DrawString(_AxisY ?? "", _TextFont, text, 0, 0);
				g.Restore(st);

				// Series
				g.SetClip(plot);
				for (int i = 0; i < _Series.Count; i++)
				{
					if (!Drawn(i)) continue;
					List<PointF> pts = new List<PointF>();
					Series s = _Series[i];
					PointF last = new PointF(float.NaN, float.NaN);
					for (int j = 0; j < s.X.Count; j++)
					{
						// Points on the same pixel as the previous one add nothing to the line.
						PointF p = new PointF((float)Math.Round(px(s.X[j])), (float)Math.Round(py(s.Y[j])));
						if (p == last || float.IsNaN(p.X) || float.IsNaN(p.Y)) continue;
						pts.Add(new PointF(Clamp(p.X), Clamp(p.Y)));
						last = p;
					}
					using (Pen pen = new Pen(SeriesColor(i), 1))
					{
						if (pts.Count > 1) g.DrawLines(pen, pts.ToArray());
						else if (pts.Count == 1) g.DrawRectangle(pen, pts[0].X - 1, pts[0].Y - 1, 2, 2);
					}
				}
				g.ResetClip();

				// Axes and border
				using (Pen axis = new Pen(_AxisLineColor, _AxisWidth))
				{
					g.DrawLine(axis, plot.Left, plot.Top, plot.Left, plot.Bottom);
					g.DrawLine(axis, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
				}
				if (_BorderWidth > 0)
					using (Pen border = new Pen(_BorderColor, _BorderWidth))
						g.DrawRectangle(border, 0, 0, Width - 1, Height - 1);

				// Cursor
				if (_OscilEnable && plot.Contains(_Mouse))
				{
					using (SolidBrush mark = new SolidBrush(_MarkColor))
						g.FillRectangle(mark, _Mouse.X - 2, plot.Top, 5, plot.Height);
					double xv = x0 + (_Mouse.X - plot.Left) / plot.Width * (x1 - x0);
					string r = LabelX(xv).Replace("\n", " ");
					for (int i = 0; i < _Series.Count; i++)
					{
						int j = Nearest(_Series[i].X, xv);
						if (Drawn(i) && j >= 0) r += "\n" + (i + 1) + ": " + _Series[i].Y[j].ToString("G6");
					}
					g.DrawString(r, _TextFont, text, _Mouse.X + 6, plot.Top + 2);
				}
			}
		}

		static float Clamp(float v)
		{
			return Math.Max(-100000f, Math.Min(100000f, v));
		}

		static string FormatY(double v, double step)
		{
			if (Math.Abs(v) < step / 1e6) v = 0;
			return v.ToString("G6");
		}

		static int Nearest(List<double> xs, double x)
		{
			int best = -1;
			double d = double.MaxValue;
			for (int j = 0; j < xs.Count; j++)
				if (Math.Abs(xs[j] - x) < d) { d = Math.Abs(xs[j] - x); best = j; }
			return best;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_OscilEnable) { _Mouse = e.Location; Invalidate(); }
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			_Mouse = new Point(-1, -1);
			Invalidate();
		}
		#endregion
	}
}
