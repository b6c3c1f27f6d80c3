/*
 * Plots a trend from one named memory-map section and keeps its look in a config file.
 * OnCreateControl hooks the application's alarm event, applies localized axis and title text, then
 * loads or creates the config and registers a settings node. On each alarm event the section is
 * read, if it was rewritten, into a flat list of time and value doubles that is passed on to
 * Add2Array. The fields first, msFilter and _SectionPtr keep their values across updates. Two
 * sealed attribute classes link this view type to a document type through fixed GUIDs and
 * localized names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DalreVia;
using nsGraphX;
using System.ComponentModel;
using System.Runtime.InteropServices;
using SCADATools;
using System.IO;
using System.Windows;

namespace GraphicUa
{
	public class GraphicViewUa : GraphXControl
	{
		private System.ComponentModel.IContainer components;

		#region Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// GraphicViewUa
			// 

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.DoubleBuffered = true;
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "GraphicViewUa";
            this.ResumeLayout(false);

		}
		#endregion

        protected DalreVia.CSoundManager SoundManager
        {
            get
            {
                return ((CSCADAApp)CSCADAApp.App).SoundManager;
            }
        }
        protected FXMemoryMap MemoryMap
        {
            get
            {
                return ((CSCADAApp)CSCADAApp.App).MemoryMap;
            }
        }

        /// <summary>
        /// Multiplier for every value read from the section; it starts at 1 and is replaced by the
        /// SCALEVALUE config entry.
        /// </summary>
        private double K = 1;
        public double ScaleValue
        {
            get { return K; }
            set { K = value; }
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
		public GraphicViewUa()
		{
            // The section name is set before InitializeComponent, and each alarm event looks up
            // its index again by this name.
            _SectionName = "GraphBuffer7";
            // Makes the first time read by the control seed msFilter, so that first time is never
            // altered.
            first = true;

			InitializeComponent();
            SetConvertX(TimeFormat);
            
		}

		
		/// <summary>
		/// The phase argument is ignored: every alarm event triggers a refresh. An index below zero
		/// from GetSectionIndex makes the update return at once.
		/// </summary>
		private void App_AlarmEvent(bool phase)
		{
			GraphicViewUa_DoUpdate(MemoryMap.GetSectionIndex(_SectionName));
		}

		/// <summary>
		/// Reads the section as 8-byte words time, value, time, value; values are scaled by
		/// ScaleValue and times kept from going backwards (a smaller one becomes the last + 10).
		/// </summary>
		private void GraphicViewUa_DoUpdate(int SectionIndex)
		{
			if (SectionIndex < 0) return;
			ArrayList ar = new ArrayList();
			// The section is read under a lock on the memory map, but Add2Array runs after the
			// lock is released.
			lock (MemoryMap)
			{
				// A section not written since the last pass adds no points: they are plotted
				// already, and read again they would only take the times after the last one.
				if (!MemoryMap.IsSectionWasUpdated(SectionIndex, _SectionPtr)) return;
				// The pointer is stored only after the changed-section check, so the next pass
				// compares against what was just read.
				_SectionPtr = MemoryMap.GetSectionPtr(SectionIndex);
				// j counts 8-byte words in pairs, so a trailing odd word is skipped. For a 40-byte
				// section, size / 8 is 5; j = 0 reads words 0 and 1, j = 2 reads words 2 and 3,
				// and at j = 4 the test 5 < 5 fails.
				for (int j = 0; j + 1 < MemoryMap.SectionSize(SectionIndex) / 8; j += 2)
				{
					double t = MemoryMap.GetUlong64(SectionIndex, (uint)(j * 8));
					if (first)
					{
						msFilter = t;
						first = false;
					}
					// msFilter lives across updates, so this holds across sections too. For times
					// 100 then 90, 90 < 100 gives 110, and msFilter becomes 110 for the next
					// comparison.
					if (t < msFilter) t = msFilter + 10;
					msFilter = t;
					ar.Add(t);
					ar.Add(MemoryMap.GetUlong64(SectionIndex, (uint)((j + 1) * 8)) * ScaleValue);
				}
			}
			ArrayList arr = new ArrayList();
			// The flat list goes in as the only element of an outer list.
			arr.Add(ar);
			Add2Array(arr);
		}

        new protected CChildFrame ParentFrame
        {
            // The cast throws InvalidCastException when the parent is not a CChildFrame; this
            // member hides the base member of the same name.
            get { return ((CChildFrame)Parent); }
        }
       
		new protected CDocument Document
		{
            get { return ParentFrame.Document; }     
		}

        /// <summary>
        /// Disposes designer components only on an explicit dispose, then always defers to the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //---------------------------------------------------------------
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Same cast as ParentFrame; the frame caption takes the localized trend name.
            CChildFrame frame = (CChildFrame)Parent;
            frame.Text = CLanguageSupport._G("Trend№7");

            //Function called on window closing
            Disposed += new EventHandler(OnDisposed);
            // Removed again in OnDisposed. Removing with a new delegate works because delegates
            // compare equal by target and method.
            App.AlarmEvent += new CSCADAApp.AlarmDelegate(App_AlarmEvent);

            // These localized strings are set before LoadFromFile, so AXIS_TEXT_X, AXIS_TEXT_Y and
            // TITLE entries in an existing config override them.
            AxisX = CLanguageSupport._G("XTrendAxis");
            AxisY = CLanguageSupport._G("YTrendAxis");
            Title = CLanguageSupport._G("Trend№7");

            LoadFromFile();

            // The settings object is built only after the config has been applied to the control's
            // properties.
            _Settings = new GraphSettings(this);
            App.AdjustmentsManager.AddNodeItem(CLanguageSupport._G("TrendsSettings"),
                CLanguageSupport._G("Trend№7"), _Settings);
        }

        private CSCADAApp App
        {
            get
            {
                return CSCADAApp.App as CSCADAApp;
            }
        }
        private CDirectoryManager DirMan
        {
            get
            {
                return App.DirectoryManager;
            }
        }

        //--------------------------------------------------------------------------
        public void LoadFromFile()
        {
            // Defaults kept when the config omits a font entry. Fonts are rebuilt from them only
            // when an existing file is read to the end.
            FontFamily FamNum = new FontFamily("Arial");
            FontFamily FamName = new FontFamily("Arial");
            FontFamily FamText = new FontFamily("Arial");

            FontStyle NumStyle = FontStyle.Regular;
            FontStyle NameStyle = FontStyle.Regular;
            FontStyle TextStyle = FontStyle.Regular;

            float NumSize = 10;
            float NameSize = 24;
            float TextSize = 9;

            String path = "";
            //Reading
            path = DirMan.FilePath("GeneralConfigDir", "graph7.cfg");
            _FILE_NAME = path;
            // With no file, one is written from the current property values, and the control keeps
            // those values; nothing is read back in this call.
            if (!System.IO.File.Exists(path))
            {
                try
                {
                    using (StreamWriter sw = System.IO.File.CreateText(path))
                    {
                        sw.WriteLine("AXIS_FONT_NAME=" + AxisFont.Name.ToString());
                        sw.WriteLine("AXIS_FONT_SIZE=" + AxisFont.Size.ToString());
                        // Code 2 maps to Regular on the read side, so a newly written file gives
                        // regular fonts whatever the current style is.
                        sw.WriteLine("AXIS_FONT_STYLE=2");
                        sw.WriteLine("AXIS_LINE_COLOR=" + AxisLineColor.ToArgb().ToString());
                        sw.WriteLine("AXIS_WIDTH=" + ((int)AxisWidth).ToString());
                        sw.WriteLine("AXIS_TEXT_X=t,с");
                        sw.WriteLine("AXIS_TEXT_Y=U,В");
                        sw.WriteLine("TITLE=" + CLanguageSupport._G("Trend№7"));
                        sw.WriteLine("TITLE_FONT_NAME=" + TitleFont.Name.ToString());
                        sw.WriteLine("TITLE_FONT_SIZE=" + TitleFont.Size.ToString());
                        sw.WriteLine("TITLE_FONT_STYLE=2");
                        sw.WriteLine("BACKGROUND_COLOR=" + BackGroundColor.ToArgb().ToString());
                        sw.WriteLine("BORDER_COLOR=" + BorderColor.ToArgb().ToString());
                        sw.WriteLine("BORDER_WIDTH=" + ((int)BorderWidth).ToString());
                        sw.WriteLine("GRID_COLOR=" + GridColor.ToArgb().ToString());
                        sw.WriteLine("GRID_WIDTH=" + ((int)GridWidth).ToString());
                        sw.WriteLine("TEXT_FONT_NAME=" + TextFont.Name.ToString());
                        sw.WriteLine("TEXT_FONT_SIZE=" + TextFont.Size.ToString());
                        sw.WriteLine("TEXT_FONT_STYLE=2");
                        sw.WriteLine("TEXT_COLOR=" + TextColor.ToArgb().ToString());
                        sw.WriteLine("SCALEVALUE=1");
                        sw.Close();
                    }
                }
                catch { }
            }
            else
            {
                try
                {
                    using (StreamReader sr = new StreamReader(path))
                    {
                        String sRead;
                        String Left, Right;
                        String val;

                        Left = "";
                        val = "";
                        // Keys are tested one by one without else, so each line sets at most one
                        // setting, and a key repeated later in the file wins.
                        while ((sRead = sr.ReadLine()) != null)
                        {
                            // A line without '=' gives a null key, which matches no test and is
                            // skipped.
                            GetSParams(sRead, out Left, out val);
                            if (Left == "AXIS_FONT_NAME")
                            {
                                FamNum = new FontFamily(val);
                            }
                            if (Left == "AXIS_FONT_SIZE")
                            {
                                NumSize = float.Parse(val);
                            }
                            if (Left == "AXIS_FONT_STYLE")
                            {
                                // Style codes 0 to 4 map to Bold, Italic, Regular, Strikeout and
                                // Underline; any other value keeps the current style.
                                if (val == "0") NumStyle = FontStyle.Bold;
                                if (val == "1") NumStyle = FontStyle.Italic;
                                if (val == "2") NumStyle = FontStyle.Regular;
                                if (val == "3") NumStyle = FontStyle.Strikeout;
                                if (val == "4") NumStyle = FontStyle.Underline;

                            }
                            if (Left == "AXIS_LINE_COLOR")
                            {
                                AxisLineColor = Color.FromArgb(int.Parse(val));
                            }
                            if (Left == "AXIS_WIDTH")
                            {
                                AxisWidth = float.Parse(val);
                            }
                            if (Left == "AXIS_TEXT_X")
                            {
                                AxisX = val;
                            }
                            if (Left == "AXIS_TEXT_Y")
                            {
                                AxisY = val;
                            }
                            if (Left == "TITLE")
                            {
                                Title = val;
                            }
                            if (Left == "TITLE_FONT_NAME")
                            {
                                FamName = new FontFamily(val);
                            }
                            if (Left == "TITLE_FONT_SIZE")
                            {
                                NameSize = float.Parse(val);
                            }
                            if (Left == "TITLE_FONT_STYLE")
                            {
                                if (val == "0") NameStyle = FontStyle.Bold;
                                if (val == "1") NameStyle = FontStyle.Italic;
                                if (val == "2") NameStyle = FontStyle.Regular;
                                if (val == "3") NameStyle = FontStyle.Strikeout;
                                if (val == "4") NameStyle = FontStyle.Underline;

                            }
                            if (Left == "BACKGROUND_COLOR")
                            {
                                BackGroundColor = Color.FromArgb(int.Parse(val));
                            }
                            if (Left == "BORDER_COLOR")
                            {
                                BorderColor = Color.FromArgb(int.Parse(val));
                            }
                            if (Left == "BORDER_WIDTH")
                            {
                                BorderWidth = float.Parse(val);
                            }
                            if (Left == "GRID_COLOR")
                            {
                                GridColor = Color.FromArgb(int.Parse(val));
                            }
                            if (Left == "GRID_WIDTH")
                            {
                                GridWidth = float.Parse(val);
                            }
                            if (Left == "TEXT_FONT_NAME")
                            {
                                FamText = new FontFamily(val);
                            }
                            if (Left == "TEXT_FONT_SIZE")
                            {
                                TextSize = float.Parse(val);
                            }
                            if (Left == "TEXT_FONT_STYLE")
                            {
                                if (val == "0") TextStyle = FontStyle.Bold;
                                if (val == "1") TextStyle = FontStyle.Italic;
                                if (val == "2") TextStyle = FontStyle.Regular;
                                if (val == "3") TextStyle = FontStyle.Strikeout;
                                if (val == "4") TextStyle = FontStyle.Underline;
                            }
                            if (Left == "TEXT_COLOR")
                            {
                                TextColor = Color.FromArgb(int.Parse(val));
                            }
                            if (Left == "SCALEVALUE")
                            {
                                // Only this entry has its own catch, so a bad scale number falls
                                // back to 1 while reading continues.
                                try { ScaleValue = double.Parse(val); }
                                catch { ScaleValue = 1; }
                            }
                        }
                        // Sizes are taken in pixels. A parse or font error on any earlier line
                        // jumps to the outer catch, which ends reading and skips these three
                        // assignments.
                        TextFont = new Font(FamText, TextSize, TextStyle, GraphicsUnit.Pixel);
                        AxisFont = new Font(FamNum, NumSize, NumStyle, GraphicsUnit.Pixel);
                        TitleFont = new Font(FamName, NameSize, NameStyle, GraphicsUnit.Pixel);
                        sr.Close();
                    }
                }
                catch { }
            }
        }

        //--------------------------------------------------------------------------
        public void GetSParams(String sIn, out String Left, out String Right)
        {
            Left = null;
            Right = null;
            int i;
            i = sIn.IndexOf("=");
            if (i >= 0)
            {
                Left = sIn.Substring(0, i);
                Right = sIn.Remove(0, i + 1);
            }
        }

        //---------------------------------------------------------------
        protected void OnDisposed(object o, EventArgs ea)
        {
            App.AlarmEvent -= new CSCADAApp.AlarmDelegate(App_AlarmEvent);
            SoundManager.Play("CloseWindow");
            _Settings.Dispose();
        }

        /// <summary>
        /// Name of the memory-map section read by this view.
        /// </summary>
        String _SectionName;
        /// <summary>
        /// True until the first time value seeds msFilter.
        /// </summary>
        private Boolean first;
        /// <summary>
        /// Last time value kept; a later smaller time is replaced by this value plus 10.
        /// </summary>
        private double msFilter;
        /// <summary>
        /// Last section pointer read, or -1 before the first read. It is passed to
        /// IsSectionWasUpdated to tell whether the section changed.
        /// </summary>
        private int _SectionPtr = -1;
        private GraphSettings _Settings;
	}

    //-------------------------------------
    public sealed class CGFXDocument : CMDIDocumentAttribute
    {
        /// <summary>
        /// The fixed GUID identifies this document attribute; the view attribute below creates one
        /// to name its document.
        /// </summary>
        public CGFXDocument()
        {
            m_guid = new Guid("52369ab9-844f-49cb-a4db-468e66934e62");
        }
        public override System.Type GetDocumentType()
        {
            // Documents of this attribute use the plain CDocument type.
            return typeof(CDocument);
        }
        public override string GetName()
        {
            return CLanguageSupport._G("ContainerMIVENEX");
        }
    }

    //-------------------------------------
    public sealed class CGFXView : CMDIViewAttribute
    {
        /// <summary>
        /// Gives the view its own fixed GUID and pairs it with a new CGFXDocument attribute.
        /// </summary>
        public CGFXView()
        {
            m_guid = new Guid("380f84cc-d01b-471e-bef6-5c6c7bef1c2f");
            m_DocumentAttribute = new CGFXDocument();
        }
        public override System.Type GetViewType()
        {
            // This view attribute creates a GraphicViewUa window.
            return typeof(GraphicViewUa);
        }
        public override string GetName()
        {
            // Uses the same localized key as the window caption and the plot title.
            return CLanguageSupport._G("Trend№7");
        }
    }
}
