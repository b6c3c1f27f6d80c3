/*
 * Builds a settings page for a GraphXControl. The constructor reads the chart's current title,
 * captions, fonts, colours and widths into one labelled row each, keeping fonts and colours in
 * dictionaries keyed by their file key prefix. Font and colour buttons open the standard dialogs
 * and update those dictionaries. Apply copies every value back onto the chart and then rewrites
 * the chart's settings file from the chart's properties. Font sizes are handled in pixels at 96
 * dpi.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace nsGraphX
{
	/// <summary>
	/// Appearance page of a chart for the settings dialog: title and axis captions, the three
	/// fonts, the colours and the line widths. Apply sets them on the chart and saves them to the
	/// chart's _FILE_NAME in its KEY=VALUE format (font sizes in pixels); lines of that file with
	/// other keys (e.g. SCALEVALUE) are kept.
	/// </summary>
	public class GraphSettings : UserControl
	{
		/// <summary>
		/// The chart is both the source of the initial values and the target of Apply.
		/// </summary>
		readonly GraphXControl _Chart;
		internal TextBox TitleBox, AxisXBox, AxisYBox;
		internal NumericUpDown AxisWidthBox, BorderWidthBox, GridWidthBox;
		internal Button ApplyButton;
		/// <summary>
		/// The constructor fills Fonts and Colors for every key that Apply reads, so those lookups
		/// cannot miss.
		/// </summary>
		internal readonly Dictionary<string, Font> Fonts = new Dictionary<string, Font>();
		internal readonly Dictionary<string, Color> Colors = new Dictionary<string, Color>();
		/// <summary>
		/// Font and colour buttons share this map, so their keys must differ; SetFont and SetColor
		/// update the button's text or colour through it.
		/// </summary>
		readonly Dictionary<string, Button> _Buttons = new Dictionary<string, Button>();
		/// <summary>
		/// Layout row counter: each text, font, colour and width row advances it by one 26 px step,
		/// while AddLabel only reads it.
		/// </summary>
		int _Row;

		public GraphSettings(GraphXControl chart)
		{
			_Chart = chart;
			Size = new Size(420, 420);
			TitleBox = AddText("Title", chart.Title);
			AxisXBox = AddText("X axis caption", chart.AxisX);
			AxisYBox = AddText("Y axis caption", chart.AxisY);
			AddFont("TITLE", "Title font", chart.TitleFont);
			AddFont("AXIS", "Axis numbers font", chart.AxisFont);
			AddFont("TEXT", "Captions font", chart.TextFont);
			AddColor("BACKGROUND_COLOR", "Background", chart.BackGroundColor);
			AddColor("AXIS_LINE_COLOR", "Axis lines", chart.AxisLineColor);
			AddColor("BORDER_COLOR", "Border", chart.BorderColor);
			AddColor("GRID_COLOR", "Grid", chart.GridColor);
			AddColor("TEXT_COLOR", "Text", chart.TextColor);
			AxisWidthBox = AddWidth("Axis width", chart.AxisWidth);
			BorderWidthBox = AddWidth("Border width", chart.BorderWidth);
			GridWidthBox = AddWidth("Grid width", chart.GridWidth);
			ApplyButton = new Button();
			ApplyButton.Text = "Apply";
			// After the fourteen rows, the button sits at y = 10 + 14 * 26 + 6 = 380.
			ApplyButton.Location = new Point(150, 10 + _Row * 26 + 6);
			ApplyButton.Click += delegate { Apply(); };
			Controls.Add(ApplyButton);
		}

		Label AddLabel(string text)
		{
			Label l = new Label();
			l.Text = text;
			// Labels sit 3 px lower than the controls in their row (13 against 10) so they line up
			// with the control text.
			l.Location = new Point(8, 13 + _Row * 26);
			l.Size = new Size(140, 20);
			Controls.Add(l);
			return l;
		}

		TextBox AddText(string caption, string value)
		{
			AddLabel(caption);
			TextBox t = new TextBox();
			t.Text = value;
			t.Location = new Point(150, 10 + _Row++ * 26);
			t.Width = 240;
			Controls.Add(t);
			return t;
		}

		void AddFont(string key, string caption, Font f)
		{
			AddLabel(caption);
			Button b = new Button();
			b.Location = new Point(150, 10 + _Row++ * 26);
			b.Width = 240;
			_Buttons[key] = b;
			SetFont(key, f);
			b.Click += delegate
			{
				using (FontDialog d = new FontDialog())
				{
					// The dialog starts from the stored pixel font, and SetFont converts the
					// chosen font again.
					d.Font = Fonts[key];
					if (d.ShowDialog(this) == DialogResult.OK) SetFont(key, d.Font);
				}
			};
			Controls.Add(b);
		}

		void AddColor(string key, string caption, Color c)
		{
			AddLabel(caption);
			Button b = new Button();
			b.Location = new Point(150, 10 + _Row++ * 26);
			b.Width = 60;
			_Buttons[key] = b;
			SetColor(key, c);
			b.Click += delegate
			{
				using (ColorDialog d = new ColorDialog())
				{
					d.Color = Colors[key];
					if (d.ShowDialog(this) == DialogResult.OK) SetColor(key, d.Color);
				}
			};
			Controls.Add(b);
		}

		NumericUpDown AddWidth(string caption, float value)
		{
			AddLabel(caption);
			NumericUpDown n = new NumericUpDown();
			n.Location = new Point(150, 10 + _Row++ * 26);
			n.Width = 60;
			n.DecimalPlaces = 1;
			n.Maximum = 20;
			// NumericUpDown throws outside its Minimum (0 by default) and Maximum, so the chart
			// value is clamped first; for example, 25 becomes 20.
			n.Value = (decimal)Math.Max(0, Math.Min(20, value));
			Controls.Add(n);
			return n;
		}

		/// <summary>Chosen font (any unit); the chart gets it in pixels.</summary>
		internal void SetFont(string key, Font f)
		{
			// Point sizes convert at 96 dpi: 12 pt gives 16 px, while 10 pt gives 13.33 and is
			// rounded to 13.3.
			float px = f.Unit == GraphicsUnit.Pixel ? f.Size : f.SizeInPoints * 96F / 72F;
			Font pf = new Font(f.FontFamily, (float)Math.Round(px, 1), f.Style, GraphicsUnit.Pixel);
			Fonts[key] = pf;
			// The button shows text such as Arial, 13.3 px, with the style appended only when it
			// is not Regular.
			_Buttons[key].Text = pf.Name + ", " + pf.Size + " px" + (pf.Style != FontStyle.Regular ? ", " + pf.Style : "");
		}

		internal void SetColor(string key, Color c)
		{
			Colors[key] = c;
			// Only the swatch is forced opaque; the stored colour keeps its alpha and is saved
			// with it.
			_Buttons[key].BackColor = Color.FromArgb(255, c);
		}

		/// <summary>Sets the values on the chart and saves them to its _FILE_NAME.</summary>
		internal void Apply()
		{
			_Chart.Title = TitleBox.Text;
			_Chart.AxisX = AxisXBox.Text;
			_Chart.AxisY = AxisYBox.Text;
			_Chart.TitleFont = Fonts["TITLE"];
			_Chart.AxisFont = Fonts["AXIS"];
			_Chart.TextFont = Fonts["TEXT"];
			_Chart.BackGroundColor = Colors["BACKGROUND_COLOR"];
			_Chart.AxisLineColor = Colors["AXIS_LINE_COLOR"];
			_Chart.BorderColor = Colors["BORDER_COLOR"];
			_Chart.GridColor = Colors["GRID_COLOR"];
			_Chart.TextColor = Colors["TEXT_COLOR"];
			_Chart.AxisWidth = (float)AxisWidthBox.Value;
			_Chart.BorderWidth = (float)BorderWidthBox.Value;
			_Chart.GridWidth = (float)GridWidthBox.Value;
			// Each chart setter invalidates the chart so it repaints; saving comes after, so the
			// file matches the chart's values.
			Save(_Chart._FILE_NAME);
		}

		void Save(string path)
		{
			List<KeyValuePair<string, string>> v = new List<KeyValuePair<string, string>>();
			AddFontValues(v, "AXIS", _Chart.AxisFont);
			Put(v, "AXIS_LINE_COLOR", _Chart.AxisLineColor.ToArgb().ToString());
			Put(v, "AXIS_WIDTH", _Chart.AxisWidth.ToString());
			Put(v, "AXIS_TEXT_X", _Chart.AxisX);
			Put(v, "AXIS_TEXT_Y", _Chart.AxisY);
			Put(v, "TITLE", _Chart.Title);
			AddFontValues(v, "TITLE", _Chart.TitleFont);
			Put(v, "BACKGROUND_COLOR", _Chart.BackGroundColor.ToArgb().ToString());
			Put(v, "BORDER_COLOR", _Chart.BorderColor.ToArgb().ToString());
			Put(v, "BORDER_WIDTH", _Chart.BorderWidth.ToString());
			Put(v, "GRID_COLOR", _Chart.GridColor.ToArgb().ToString());
			Put(v, "GRID_WIDTH", _Chart.GridWidth.ToString());
			AddFontValues(v, "TEXT", _Chart.TextFont);
			Put(v, "TEXT_COLOR", _Chart.TextColor.ToArgb().ToString());

			List<string> lines = new List<string>();
			if (File.Exists(path))
				foreach (string l in File.ReadAllLines(path))
				{
					int i = l.IndexOf('=');
					string key = i >= 0 ? l.Substring(0, i) : null;
					// Lines without '=' and lines whose key is not written here are kept in their
					// order. Keys compare exactly, so a line TITLE =x stays, while every old line
					// of a written key is dropped.
					if (key == null || v.FindIndex(p => p.Key == key) < 0) lines.Add(l);
				}
			// The written keys are then appended in the fixed order above, so they move below the
			// kept lines on every save; a missing file yields only these.
			foreach (KeyValuePair<string, string> p in v) lines.Add(p.Key + "=" + p.Value);
			File.WriteAllLines(path, lines.ToArray());
		}

		static void Put(List<KeyValuePair<string, string>> v, string key, string value)
		{
			v.Add(new KeyValuePair<string, string>(key, value));
		}

		/// <summary>Style codes as the charts read them: 0 Bold, 1 Italic, 2 Regular, 3 Strikeout, 4 Underline.</summary>
		static void AddFontValues(List<KeyValuePair<string, string>> v, string prefix, Font f)
		{
			string style = "2";
			// Only one code is saved per font, so with several styles the first match wins: Bold
			// with Italic saves 0.
			if ((f.Style & FontStyle.Bold) != 0) style = "0";
			else if ((f.Style & FontStyle.Italic) != 0) style = "1";
			else if ((f.Style & FontStyle.Strikeout) != 0) style = "3";
			else if ((f.Style & FontStyle.Underline) != 0) style = "4";
			// The size is saved in pixels by the same 96 dpi rule as SetFont, but without
			// rounding.
			float px = f.Unit == GraphicsUnit.Pixel ? f.Size : f.SizeInPoints * 96F / 72F;
			Put(v, prefix + "_FONT_NAME", f.Name);
			Put(v, prefix + "_FONT_SIZE", px.ToString());
			Put(v, prefix + "_FONT_STYLE", style);
		}
	}
}
