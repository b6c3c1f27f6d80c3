/*
 * Shows a list of the ".gr2d" files found in the "GraphDir" directory and, when the Load button is
 * clicked or a list entry is double-clicked, parses the selected file and plots it in the GraphX
 * control. LoadButton_Click resolves the file path, and LoadFrom reads the header lines into the
 * control's title and axis names and returns the data values as one flat list. That list is
 * wrapped in an outer ArrayList and passed to Drop2Array. RecalcLayout places every control from
 * scratch; it runs on creation, on resize and each time the left panel is shown or hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;
using DalreVia;
using SCADATools;
using nsGraphX;

namespace ExternalGraphicsManager
{
	public class GraphicsManagerForm : Form
	{
		private IContainer components;

		private GroupBox FilesListGroup;
		private GraphXControl GraphXCtrl;
		private ListBox FilesList;
		private Button LoadButton;
		private GroupBox ControlGroup;
		private Button LeftPanelShowHideButton;
		private Image LeftArrow;
		private Image RightArrow;

		private List<List<double>> _Data2dBuffers;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = 
                new System.ComponentModel.ComponentResourceManager(typeof(GraphicsManagerForm));
            this.FilesListGroup = new System.Windows.Forms.GroupBox();
            this.FilesList = new System.Windows.Forms.ListBox();
            this.GraphXCtrl = new nsGraphX.GraphXControl();
            this.LoadButton = new System.Windows.Forms.Button();
            this.ControlGroup = new System.Windows.Forms.GroupBox();
            this.LeftPanelShowHideButton = new System.Windows.Forms.Button();
            this.FilesListGroup.SuspendLayout();
            this.ControlGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // FilesListGroup
            // 
            this.FilesListGroup.Controls.Add(this.FilesList);
            this.FilesListGroup.Location = new System.Drawing.Point(12, 12);
            this.FilesListGroup.Name = "FilesListGroup";
            this.FilesListGroup.Size = new System.Drawing.Size(279, 381);
            this.FilesListGroup.TabIndex = 1;
            this.FilesListGroup.TabStop = false;
            this.FilesListGroup.Text = CLanguageSupport._G("Trends");
            // 
            // FilesList
            // 
            this.FilesList.BackColor = System.Drawing.Color.RoyalBlue;
            this.FilesList.ForeColor = System.Drawing.Color.White;
            this.FilesList.FormattingEnabled = true;
            this.FilesList.IntegralHeight = false;
            this.FilesList.Location = new System.Drawing.Point(7, 20);
            this.FilesList.Name = "FilesList";
            this.FilesList.Size = new System.Drawing.Size(266, 355);
            this.FilesList.TabIndex = 0;
            this.FilesList.MouseDoubleClick += 
                new System.Windows.Forms.MouseEventHandler(this.OnTryToLoadGraphic);
            // 
            // GraphXCtrl
            // 
            this.GraphXCtrl._FILE_NAME = "graphx.cfg";
            this.GraphXCtrl.AutoScaleX = true;
            this.GraphXCtrl.AutoScaleY = true;
            this.GraphXCtrl.AxisFont = new System.Drawing.Font("Microsoft Sans Serif", 7F);
            this.GraphXCtrl.AxisLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(0)))));
            this.GraphXCtrl.AxisWidth = 3F;
            this.GraphXCtrl.AxisX = "<no name>";
            this.GraphXCtrl.AxisY = "<no name>";
            this.GraphXCtrl.BackGroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.GraphXCtrl.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(0)))));
            this.GraphXCtrl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.GraphXCtrl.BorderWidth = 2F;
            this.GraphXCtrl.DynamicMode = false;
            this.GraphXCtrl.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(255)))), ((int)(((byte)(0)))));
            this.GraphXCtrl.GridWidth = 1F;
            this.GraphXCtrl.Location = new System.Drawing.Point(339, 12);
            this.GraphXCtrl.MarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(240)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.GraphXCtrl.MaxX = 10D;
            this.GraphXCtrl.MaxY = 10.2D;
            this.GraphXCtrl.MinX = -59990D;
            this.GraphXCtrl.MinY = -0.2D;
            this.GraphXCtrl.Name = "GraphXCtrl";
            this.GraphXCtrl.OscilEnable = true;
            this.GraphXCtrl.RemoveInvisiblePoints = true;
            this.GraphXCtrl.Size = new System.Drawing.Size(508, 442);
            this.GraphXCtrl.TabIndex = 2;
            this.GraphXCtrl.TextColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.GraphXCtrl.TextFieldY = 50;
            this.GraphXCtrl.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.GraphXCtrl.Title = "<no name>";
            this.GraphXCtrl.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold);
            // 
            // LoadButton
            // 
            this.LoadButton.ForeColor = System.Drawing.Color.White;
            this.LoadButton.Location = new System.Drawing.Point(74, 32);
            this.LoadButton.Name = "LoadButton";
            this.LoadButton.Size = new System.Drawing.Size(127, 23);
            this.LoadButton.TabIndex = 3;
            this.LoadButton.Text = CLanguageSupport._G("Load");
            this.LoadButton.UseVisualStyleBackColor = true;
            this.LoadButton.Click += new System.EventHandler(this.LoadButton_Click);
            // 
            // ControlGroup
            // 
            this.ControlGroup.Controls.Add(this.LoadButton);
            this.ControlGroup.Location = new System.Drawing.Point(12, 399);
            this.ControlGroup.Name = "ControlGroup";
            this.ControlGroup.Size = new System.Drawing.Size(279, 82);
            this.ControlGroup.TabIndex = 4;
            this.ControlGroup.TabStop = false;
            this.ControlGroup.Text = CLanguageSupport._G("Controlize");
            // 
            // LeftPanelShowHideButton
            // 
            this.LeftPanelShowHideButton.BackColor = System.Drawing.Color.CornflowerBlue;
            this.LeftPanelShowHideButton.FlatAppearance.BorderColor = 
                System.Drawing.SystemColors.GradientActiveCaption;
            this.LeftPanelShowHideButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.LeftPanelShowHideButton.Location = new System.Drawing.Point(297, 0);
            this.LeftPanelShowHideButton.Margin = new System.Windows.Forms.Padding(0);
            this.LeftPanelShowHideButton.Name = "LeftPanelShowHideButton";
            this.LeftPanelShowHideButton.Size = new System.Drawing.Size(10, 605);
            this.LeftPanelShowHideButton.TabIndex = 5;
            this.LeftPanelShowHideButton.Text = "<";
            this.LeftPanelShowHideButton.UseVisualStyleBackColor = false;
            this.LeftPanelShowHideButton.Click += 
                new System.EventHandler(this.LeftPanelShowHideButton_Click);
            // 
            // GraphicsManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.RoyalBlue;
            this.ClientSize = new System.Drawing.Size(859, 608);
            this.Controls.Add(this.LeftPanelShowHideButton);
            this.Controls.Add(this.ControlGroup);
            this.Controls.Add(this.GraphXCtrl);
            this.Controls.Add(this.FilesListGroup);
            this.ForeColor = System.Drawing.Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GraphicsManagerForm";
            this.Opacity = 0.95D;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = CLanguageSupport._G("TrendsManager");
            this.FilesListGroup.ResumeLayout(false);
            this.ControlGroup.ResumeLayout(false);
            this.ResumeLayout(false);
		}

		/// <summary>
		/// Casts the process-wide CWinApp.App to CSCADAApp; any other application type throws
		/// InvalidCastException on first use.
		/// </summary>
		private CSCADAApp App
		{
			get
			{
				return (CSCADAApp)CWinApp.App;
			}
		}
		private CDirectoryManager DirectoryManager
		{
			get
			{
				return App.DirectoryManager;
			}
		}

		public GraphicsManagerForm()
		{
			_Data2dBuffers = new List<List<double>>();

			// InitializeComponent must run before UpdateFilesList, because the list box only
			// exists after it. Docking afterwards makes the list fill its group and overrides its
			// designer size.
			InitializeComponent();
			UpdateFilesList();
			FilesList.Dock = DockStyle.Fill;

			try
			{
				LeftArrow = new Bitmap(DirectoryManager.FilePath("PicturesDir",
					"SimpleArrowLeft.png"));
				RightArrow = new Bitmap(DirectoryManager.FilePath("PicturesDir",
					"SimpleArrowRight.png"));
			}
			catch
			{
				// With missing pictures, the button shows neither image nor text.
				LeftArrow = null;
				RightArrow = null;
			}
			LeftPanelShowHideButton.Image = LeftArrow;
			LeftPanelShowHideButton.Text = "";

			// Turns off oscilloscope mode, which the designer had switched on, and installs
			// TimeFormat as the converter for X values.
			GraphXCtrl.OscilEnable = false;
			GraphXCtrl.SetConvertX(new GraphXControl.ValueXConvert(GraphXCtrl.TimeFormat));
		}

		private void UpdateFilesList()
		{
			FilesList.Items.Clear();
			// GetFiles throws if the directory is missing, and the exception leaves the
			// constructor.
			string[] names = Directory.GetFiles(DirectoryManager.Get("GraphDir"));
			if (names != null)
			{
				for (int i = 0; i < names.Length; i++)
				{
					// Keeps only the file name: for example, a path ending in "\trends\a.gr2d"
					// becomes "a.gr2d", and the extension is then "gr2d".
					int index = names[i].LastIndexOf(Path.DirectorySeparatorChar);
					names[i] = names[i].Remove(0, index + 1);
					// A name without a dot gives index -1, so the whole name is compared. The
					// match is case-sensitive.
					index = names[i].LastIndexOf(".");
					string extension = names[i].Remove(0, index + 1);
					if (extension != "gr2d")
					{
						continue;
					}
					FilesList.Items.Add(names[i]);
				}
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			RecalcLayout();
		}

		/// <summary>
		/// Worked numbers for a client area of 859x608 with the 82-high control group: the list
		/// group is 608-5-82-10=511 high, and the control group starts at 5+511+5=521. The 10-wide
		/// button sits at 307, and the graph starts at 319 and is 540 wide.
		/// </summary>
		private void RecalcLayout()
		{
			if (FilesListGroup.Visible)
			{
				FilesListGroup.Top = 5;
				FilesListGroup.Left = 5;
				// ControlGroup.Height is reserved first, so ControlGroup can sit below the list.
				// The button must be placed before GraphXCtrl, which starts at its right edge.
				FilesListGroup.Height = ClientSize.Height - FilesListGroup.Top -
					ControlGroup.Height - 10;
				FilesListGroup.Width = 300;

				ControlGroup.Left = 5;
				ControlGroup.Top = FilesListGroup.Bottom + 5;
				ControlGroup.Width = FilesListGroup.Width;

				LeftPanelShowHideButton.Left = FilesListGroup.Right + 2;
				LeftPanelShowHideButton.Image = LeftArrow;
			}
			else
			{
				LeftPanelShowHideButton.Left = 2;
				LeftPanelShowHideButton.Image = RightArrow;
			}
			LeftPanelShowHideButton.Height = ClientSize.Height;

			GraphXCtrl.Top = 0;
			GraphXCtrl.Left = LeftPanelShowHideButton.Right + 2;
			GraphXCtrl.Width = ClientSize.Width - GraphXCtrl.Left;
			GraphXCtrl.Height = ClientSize.Height - GraphXCtrl.Top;
		}

		/// <summary>
		/// Returns silently when nothing is selected or the file is gone. Any exception from
		/// reading, parsing or the control is swallowed, so a failed load shows no message.
		/// </summary>
		private void LoadButton_Click(object sender, EventArgs e)
		{
			object item = FilesList.SelectedItem;
			string fileName = item as string;
			if (fileName == null)
			{
				return;
			}
			
			fileName = DirectoryManager.FilePath("GraphDir", fileName);
			if (!File.Exists(fileName))
			{
				return;
			}
			try
			{
				using (StreamReader inFile = new StreamReader(fileName))
				{
					ArrayList list = LoadFrom(inFile);
					if(list == null)
					{
						return;
					}
					
					ArrayList arr = new ArrayList();
					arr.Add(list);
					// Clear runs only after a successful parse, so a bad file keeps the old
					// points. Title and axis names may already have been changed by LoadFrom.
					GraphXCtrl.Clear();
					GraphXCtrl.Drop2Array(arr);
					GraphXCtrl.Update();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Example: "#Title=Pump A" gives "#Title" and "Pump A". LoadFrom binds the two outputs to
		/// its own sName and sValue. A null line throws NullReferenceException, which
		/// LoadButton_Click catches.
		/// </summary>
		protected void GetSParams(string sIn, out string sParam, out string sName)
		{
			sParam = null;
			sName = null;
			// Splits at the first '=' only, so the value may itself contain '='. With no '=', both
			// outputs stay null, and the later double.Parse throws, so LoadFrom returns null.
			int sIndex = sIn.IndexOf("=");
			if (sIndex >= 0)
			{
				sParam = sIn.Substring(0, sIndex);
				sName = sIn.Remove(0, sIndex + 1);
			}
		}

		private ArrayList LoadFrom(StreamReader sr)
		{
			string sName, sValue;
			ArrayList list = new ArrayList();
			// The first line is discarded, and the key on the version line is not checked.
			string sTmp = sr.ReadLine();
			sTmp = sr.ReadLine();
			GetSParams(sTmp, out sName, out sValue);
			double dVersion = 0;
			try
			{
				dVersion = double.Parse(sValue);
			}
			catch
			{
				return null;
			}
			// Any other parsed version returns an empty list, not null, so the caller still clears
			// the graph.
			if (dVersion == 0.8)
			{
				// The first line read here is the "#Rights" line and is skipped; the next must be
				// "#Title", following the order SaveTo writes.
				sTmp = sr.ReadLine();
				sTmp = sr.ReadLine();
				GetSParams(sTmp, out sName, out sValue);
				if (sName != "#Title")
				{
					return null;
				}
				GraphXCtrl.Title = sValue;
				sTmp = sr.ReadLine();
				GetSParams(sTmp, out sName, out sValue);
				if (sName != "#XAxis")
				{
					return null;
				}
				GraphXCtrl.AxisX = sValue;
				sTmp = sr.ReadLine();
				GetSParams(sTmp, out sName, out sValue);
				if (sName != "#YAxis")
				{
					return null;
				}
				GraphXCtrl.AxisY = sValue;
				sTmp = sr.ReadLine();
				GetSParams(sTmp, out sName, out sValue);
				if (sName != "#ScaleValue")
				{
					return null;
				}
				double dValue = 1;
				try
				{
					dValue = double.Parse(sValue);
				}
				catch
				{
					return null;
				}
				int counter = 0;
				// Only the text after '=' is used. Values alternate, and each odd-indexed value is
				// multiplied by ScaleValue. For example, with ScaleValue 2, the lines "a=1" and
				// "b=3" give [1, 6].
				for (;;)
				{
					sTmp = sr.ReadLine();
					if (sTmp == null)
					{
						break;
					}
					GetSParams(sTmp, out sName, out sValue);
					double d = 0;
					try
					{
						d = double.Parse(sValue);
					}
					catch
					{
						return null;
					}
					if (counter % 2 != 0)
					{
						d *= dValue;
					}
					list.Add(d);
					counter++;
				}
			}
			return list;
		}

		/// <summary>
		/// Writes header lines only, and the first four fields after the date follow the order
		/// LoadFrom reads them in. It returns true unconditionally.
		/// </summary>
		private bool SaveTo(StreamWriter sw)
		{
			sw.WriteLine("#DateTime=" + DateTime.Now);
			double dVersion = 0.8;
			sw.WriteLine("#Version=" + dVersion.ToString());
			sw.WriteLine("#Rights=Copyrights: All Rights Reserved by John Example, 2006 (C) ");
			sw.WriteLine("#Title=" + GraphXCtrl.Title);
			sw.WriteLine("#XAxis=" + GraphXCtrl.AxisX);
			sw.WriteLine("#YAxis=" + GraphXCtrl.AxisY);
			sw.WriteLine("#X=20");
			sw.WriteLine("#Y=30");
			return true;
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// The layout made while the form was still hidden took the panel for hidden.
			RecalcLayout();
		}

		private void OnTryToLoadGraphic(object sender, MouseEventArgs e)
		{
			// The handler ignores its arguments, so null is enough here.
			LoadButton_Click(null, null);
		}

		/// <summary>
		/// Each click flips both groups together. RecalcLayout then swaps the arrow image and
		/// widens or narrows the graph into the freed space.
		/// </summary>
		private void LeftPanelShowHideButton_Click(object sender, EventArgs e)
		{
			if (FilesListGroup.Visible)
			{
				FilesListGroup.Visible = false;
				ControlGroup.Visible = false;
				RecalcLayout();
			}
			else
			{
				FilesListGroup.Visible = true;
				ControlGroup.Visible = true;
				RecalcLayout();
			}
		}
	}
}
