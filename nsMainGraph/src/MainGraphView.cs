/*
 * Shows up to twelve curves, read from shared-memory sections named GraphBuffer1 to GraphBuffer12,
 * in a GraphXControl-based chart whose look comes from a key=value config file. The constructor
 * resolves each section's index and write pointer once. Each alarm event from the application then
 * calls MainGraphicView_DoUpdate, which rereads only sections whose pointer moved, turns their
 * 64-bit words into alternating time and value points, and hands one list per section to the base
 * chart. OnCreateControl sets default labels, then LoadFromFile overrides them and the fonts from
 * MainGraph.cfg, or writes that file from the current settings if it is absent. ScaleValue,
 * need2draw, msFilter and _ColorArray are per-buffer tables indexed by a buffer's position in
 * _SectionIndexes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using nsGraphX;
using nsMainGraph;
using System.Collections;
using System.Collections.Generic;
using DalreVia;
using SCADATools;
using System.Drawing;
namespace nsMainGraph
{
    public class MainGraphView : GraphXControl
    {
        protected CSoundManager SoundManager
        {
            // The cast throws if the application object is not a CSCADAApp, unlike the private App
            // property, which yields null.
            get { return ((CSCADAApp)CSCADAApp.App).SoundManager; }
        }
        protected FXMemoryMap MemoryMap
        {
            get { return ((CSCADAApp)CSCADAApp.App).MemoryMap; }
        }


        /// <summary>
        /// Multiplier for the value half of each point, one per buffer in _SectionIndexes order;
        /// times are never scaled. LoadFromFile sets all twelve from one SCALEVALUE line.
        /// </summary>
        public double[] ScaleValue = { 1 ,1 ,1 ,1 ,1 ,1 ,1 ,1 ,1 ,1 ,1 ,1};
        /// <summary>
        /// Memory-map indexes of the buffers in GraphBuffer1..12 order; a buffer's position in this
        /// list is the key into ScaleValue, msFilter and _SectionPtr.
        /// </summary>
        List<int> _SectionIndexes = new List<int>();
        
        /// <summary>
        /// Write pointer each section had when it was last read, kept parallel to _SectionIndexes
        /// and passed to IsSectionWasUpdated.
        /// </summary>
        List<int> _SectionPtr = new List<int>();
        /// <summary>
        /// Cleared after the first time value read from any buffer, so only that one value seeds
        /// msFilter; every other slot starts from the default of 0.
        /// </summary>
        bool first = true;

        /// <summary>
        /// Visibility flags, copied into the base control's Need2Draw on every update pass, so a
        /// change shows at the next alarm event.
        /// </summary>
        public bool[] need2draw = {true, true, true, true, true, true, true, true, true, true, true, true};
        /// <summary>
        /// Last time value kept for each buffer, used to keep plotted times from going backwards;
        /// only the first twelve slots are used.
        /// </summary>
        double[] msFilter = new double[14];

        public ArrayList _ColorArray = new ArrayList();

        private GraphSettings _Settings;

        public MainGraphView()
        {
            
            InitializeComponent();
            // A missing section makes FillSectionName throw; this is only logged, leaving
            // _SectionIndexes holding the sections found before it and _ColorArray empty, because
            // FillColorArray is never reached.
            try
            {
                FillSectionName();
                FillColorArray();
            }
            catch
            {
                CSCADAApp.Log.WriteLine("Ошибка загрузки графиков");
            }
            SetConvertX(base.TimeFormat);
            // The phase argument is ignored, so both edges of an alarm trigger a refresh.
            App.AlarmEvent += new CSCADAApp.AlarmDelegate( App_AlarmEvent );
        }

        private void App_AlarmEvent( bool phase )
        {
            MainGraphicView_DoUpdate();
        }

        private void FillSectionName()
        {
            FXMemoryMap MemoryMap = App.MemoryMap;
            for (int i = 0; i < 12; i++)
            {
                // An index below zero means the named section does not exist and aborts the whole
                // fill.
                int index = MemoryMap.GetSectionIndex("GraphBuffer" + (i + 1));
                if (index < 0) throw new ArgumentException();
                // The pointer stored now is what the first update compares against, so a section
                // is read only once it has been written after construction.
                _SectionPtr.Add(MemoryMap.GetSectionPtr(index));
                _SectionIndexes.Add(index);
            }
        }
        private void FillColorArray()
        {

            _ColorArray.Add(Color.White);
            _ColorArray.Add(Color.White);
            _ColorArray.Add(Color.White);
            _ColorArray.Add(Color.White);
            _ColorArray.Add(Color.White);
            _ColorArray.Add(Color.White);
            _ColorArray.Add(Color.White);
            _ColorArray.Add(Color.White);
            _ColorArray.Add(Color.White);
            _ColorArray.Add(Color.White);
            _ColorArray.Add(Color.White);
            _ColorArray.Add(Color.White);
            
            
        }
        /// <summary>
        /// Builds one point list per buffer and hands all of them to the base chart in a single
        /// Add2Array call.
        /// </summary>
        private void MainGraphicView_DoUpdate()
        {
            FXMemoryMap MemoryMap = App.MemoryMap ;
            ArrayList arr = new ArrayList();
            // The pointer check, pointer update and word reads of the pass all run under this lock
            // on the memory map object.
            lock (MemoryMap)
            {


                foreach (int index in _SectionIndexes)
                {
                    
                    ArrayList ar = new ArrayList();
                    // Words alternate time, value, time, value, starting with a time at offset 0;
                    // this flag means the next word is a value. It resets for each section, so a
                    // section with an odd word count ends on a lone time.
                    bool ms_inverted = false;
                    // A section not written since the last pass adds no points: they are plotted
                    // already, and read again they would only take the times after the last one.
                    if (!MemoryMap.IsSectionWasUpdated(index, _SectionPtr[_SectionIndexes.IndexOf(index)]))
                    {
                        // The empty list still fills this buffer's slot, so Add2Array receives the
                        // lists in buffer order.
                        arr.Add(ar);
                        continue;
                    }
                    _SectionPtr[_SectionIndexes.IndexOf(index)] = MemoryMap.GetSectionPtr(index);
                    // Section size is in bytes; integer division drops a trailing part shorter
                    // than 8 bytes, so a 20-byte section yields words at offsets 0 and 8 only.
                    for (int j = 0; j < MemoryMap.SectionSize(index) / 8; j++)
                    {
                        ulong picket = MemoryMap.GetUlong64(index, (uint)(j * 8));
                        // Converting ulong to double rounds values above 2^53.
                        double dPicket = picket;

                        if (ms_inverted)
                        {
                            // Example: a raw value of 5 in a buffer whose factor is 2 adds 10 to
                            // the list.
                            ar.Add(dPicket * ScaleValue[_SectionIndexes.IndexOf(index)]);
                            ms_inverted = false;
                        }
                        else
                        {

                            if (first)
                            {
                                msFilter[_SectionIndexes.IndexOf(index)] = dPicket;
                                first = false;
                            }
                            // A time below the last one kept for this buffer becomes that time
                            // plus 10; equal times pass unchanged. Raw words 100, 5, 120, 6, 90, 7
                            // with factor 2 give 100, 10, 120, 12, 130, 14.
                            if (dPicket < msFilter[_SectionIndexes.IndexOf(index)])
                            {
                                dPicket = msFilter[_SectionIndexes.IndexOf(index)] +10 ;
                            }
                            // The adjusted time, not the raw one, becomes the reference, so a run
                            // of low times keeps climbing by 10: after 120, raw 90 and 95 give 130
                            // and 140.
                            msFilter[_SectionIndexes.IndexOf(index)] = dPicket;
                            ar.Add(dPicket);
                            ms_inverted = true;
                        }
                    }
                    arr.Add(ar);
                }
            }

            // Runs after the lock is released; the flags are copied one at a time into the base
            // control.
            for (int i = 0; i < need2draw.Length ; i++)
            {
                Need2Draw[i] = need2draw[i];
            }
            // Colours are passed before the new point lists are added.
            Drop2ColorsArray(_ColorArray);
            Add2Array(arr);
            
        }

        /// <summary>
        /// Components are released only when called through Dispose, not from a finalizer; the base
        /// control then releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Defaults set here are replaced by LoadFromFile wherever the config file has a matching
        /// key.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            Disposed += new EventHandler(OnDisposed);
            AxisX = "t,с";
            AxisY = "U,В";
            Title = "Графики";
            LoadFromFile();
            // Built only after the file has been applied; OnDisposed disposes it.
            _Settings = new GraphSettings(this);
            
            App.AdjustmentsManager.AddNodeItem("Настройки графиков", "Графики", _Settings);
        }
        private CSCADAApp App
        {
            // as gives null when the application object is not a CSCADAApp, whereas SoundManager
            // and MemoryMap use a cast that throws.
            get { return CWinApp.App as CSCADAApp; }
        }

        private CDirectoryManager DirMan
        {
            get { return ((CWinApp)App).DirectoryManager; }
        }

        /// <summary>
        /// Either writes the control's current settings to MainGraph.cfg, when the file is missing,
        /// or reads the file and applies it; it never does both in one call.
        /// </summary>
        public void LoadFromFile()
        {
            // Fallbacks for keys the file lacks: Arial at 10, 24 and 9 pixels, regular, for the
            // axis, title and text fonts.
            FontFamily Afnt =new FontFamily( "Arial" );
            FontFamily Tfnt = new FontFamily("Arial");
            FontFamily Textfnt = new FontFamily("Arial");
            FontStyle AFs = FontStyle.Regular ;
            FontStyle TFs = FontStyle.Regular ;
            FontStyle TextFs = FontStyle.Regular ;
            float Asz = 10 ;
            float Tsz = 24 ;
            float TextSZ = 9 ;
            string sFilePath = "" ;
            sFilePath = DirMan.FilePath("GeneralConfigDir", "MainGraph.cfg");
            // The base control's _FILE_NAME is set to the same path.
            _FILE_NAME = sFilePath;

            //проверка существует ли файл                
            if (!File.Exists(sFilePath))
            {
                //если нет - то создаем и записываем параметры
                try
                {
                   
                    // This branch applies nothing, so fonts keep their current values and
                    // ScaleValue stays at 1; any IO error is swallowed.
                    using ( StreamWriter myFile = File.CreateText(sFilePath))
                    {
                        myFile.WriteLine("AXIS_FONT_NAME=" + this.AxisFont.Name.ToString() );
                        myFile.WriteLine("AXIS_FONT_SIZE=" + this.AxisFont.Size.ToString() );
                        // Style codes belong to this file, not to FontStyle numbering; code 2
                        // reads back as Regular.
                        myFile.WriteLine("AXIS_FONT_STYLE=2");
                        // Colours are stored as signed ARGB integers and read back with
                        // Color.FromArgb(int.Parse).
                        myFile.WriteLine("AXIS_LINE_COLOR=" + this.AxisLineColor.ToArgb().ToString() );
                        // The int cast truncates widths to whole numbers.
                        myFile.WriteLine("AXIS_WIDTH=" + ((int)this.AxisWidth).ToString() );
                        myFile.WriteLine("AXIS_TEXT_X=" + "t,с");
                        myFile.WriteLine("AXIS_TEXT_Y=" + "U,В");
                        myFile.WriteLine("TITLE=" + "График №1");
                        myFile.WriteLine("TITLE_FONT_NAME=" + this.TitleFont.Name.ToString() );
                        myFile.WriteLine("TITLE_FONT_SIZE=" + this.TitleFont.Size.ToString() );
                        myFile.WriteLine("TITLE_FONT_STYLE=2");
                        myFile.WriteLine("BACKGROUND_COLOR=" + this.BackGroundColor.ToArgb().ToString() );
                        myFile.WriteLine("BORDER_COLOR=" + this.BorderColor.ToArgb().ToString() );
                        myFile.WriteLine("BORDER_WIDTH=" + ((int)this.BorderWidth).ToString() );
                        myFile.WriteLine("GRID_COLOR=" + this.GridColor.ToArgb().ToString() );
                        myFile.WriteLine("GRID_WIDTH=" + ((int)this.GridWidth).ToString() );
                        myFile.WriteLine("TEXT_FONT_NAME=" + this.TextFont.Name.ToString() );
                        myFile.WriteLine("TEXT_FONT_SIZE=" + this.TextFont.Size.ToString() );
                        myFile.WriteLine("TEXT_FONT_STYLE=2");
                        myFile.WriteLine("TEXT_COLOR=" + this.TextColor.ToArgb().ToString() );
                        myFile.WriteLine("SCALEVALUE=" + "1");
                        myFile.Close();    
                    }

                }
                catch {  }

            } else {

                //считываем параметры
                try
                {
                    string sStringTmp ;
                    string L ;
                    string R ;
                    L = "" ;
                    R = "" ;
                    using (StreamReader sIN = new StreamReader(sFilePath))
                    {
                        // Keys are tested by independent ifs, so a repeated key is applied again
                        // and its last line wins; unknown keys and lines without '=' are skipped.
                        while ((sStringTmp = sIN.ReadLine()) != null)
                        {
                            GetSParams(sStringTmp, out L, out R);
                            if (L == "AXIS_FONT_NAME")
                            {
                                Afnt = new FontFamily(R);
                            }
                            if (L == "AXIS_FONT_SIZE")
                            {
                                // float.Parse throws on malformed input, and the catch below then
                                // abandons the remaining lines and the font assignments after the
                                // loop, while colours, widths and texts already set stay applied.
                                Asz = float.Parse(R);  
                            }
                            if (L == "AXIS_FONT_STYLE")
                            {
                                // Code 0 is Bold, 1 Italic, 2 Regular, 3 Strikeout and 4
                                // Underline; any other code keeps the previous style.
                                if (R == "0")
                                {
                                    AFs = FontStyle.Bold;
                                }
                                if (R == "1")
                                {
                                    AFs = FontStyle.Italic;
                                }
                                if (R == "2")
                                {
                                    AFs = FontStyle.Regular;
                                }
                                if (R == "3")
                                {
                                    AFs = FontStyle.Strikeout;
                                }
                                if (R == "4")
                                {
                                    AFs = FontStyle.Underline;
                                }                                                                               
                            }
                            if (L == "AXIS_LINE_COLOR")
                            {
                                this.AxisLineColor = Color.FromArgb(int.Parse(R));  
                            }                              
                            if (L == "AXIS_WIDTH")
                            {
                                this.AxisWidth = float.Parse(R);  
                            }                              
                            if (L == "AXIS_TEXT_X")
                            {
                                this.AxisX = R;  
                            }
                            if (L == "AXIS_TEXT_Y")
                            {
                                this.AxisY = R;  
                            }
                            if (L == "TITLE")
                            {
                                this.Title = R;  
                            }
                            if (L == "TITLE_FONT_NAME")
                            {
                                Tfnt = new FontFamily(R);   
                            }
                            if (L == "TITLE_FONT_SIZE")
                            {
                                Tsz = float.Parse(R);  
                            }
                            if (L == "TITLE_FONT_STYLE")
                            {
                                if (R == "0")
                                {
                                    TFs = FontStyle.Bold;
                                }
                                if (R == "1")
                                {
                                    TFs = FontStyle.Italic;
                                }
                                if (R == "2")
                                {
                                    TFs = FontStyle.Regular;
                                }
                                if (R == "3")
                                {
                                    TFs = FontStyle.Strikeout;
                                }
                                if (R == "4")
                                {
                                    TFs = FontStyle.Underline;
                                }                                                                               
                            }
                            if (L == "BACKGROUND_COLOR")
                            {
                                this.BackGroundColor = Color.FromArgb(int.Parse(R));  
                            }                              
                            if (L == "BORDER_COLOR")
                            {
                                this.BorderColor = Color.FromArgb(int.Parse(R));  
                            }                              
                            if (L == "BORDER_WIDTH")
                            {
                                this.BorderWidth = float.Parse(R);  
                            }                              
                            if (L == "GRID_COLOR")
                            {
                                this.GridColor = Color.FromArgb(int.Parse(R));  
                            }                              
                            if (L == "GRID_WIDTH")
                            {
                                this.GridWidth = float.Parse(R);  
                            }                              
                            if (L == "TEXT_FONT_NAME")
                            {
                                Textfnt = new FontFamily(R);  
                            }
                            if (L == "TEXT_FONT_SIZE")
                            {
                                TextSZ = float.Parse(R);  
                            }
                            if (L == "TEXT_FONT_STYLE")
                            {
                                if (R == "0")
                                {
                                    TextFs = FontStyle.Bold;
                                }
                                if (R == "1")
                                {
                                    TextFs = FontStyle.Italic;
                                }
                                if (R == "2")
                                {
                                    TextFs = FontStyle.Regular;
                                }
                                if (R == "3")
                                {
                                    TextFs = FontStyle.Strikeout;
                                }
                                if (R == "4")
                                {
                                    TextFs = FontStyle.Underline;
                                }                               
                            }                              
                            if (L == "TEXT_COLOR")
                            {
                                this.TextColor = Color.FromArgb(int.Parse(R));  
                            }                              
                            if (L == "SCALEVALUE")
                            {
                                // One factor for all buffers; a bad value falls back to 1.
                                double k;
                                try { k = double.Parse(R); }
                                catch { k = 1; }
                                for (int i = 0; i < ScaleValue.Length; i++) ScaleValue[i] = k;
                            }
                            
                        }
                        // Fonts are built only after all lines are read, from family, size and
                        // style gathered separately, with sizes in pixels rather than points.
                        this.TextFont = new Font( Textfnt , TextSZ, TextFs, GraphicsUnit.Pixel);
                        this.AxisFont = new Font(Afnt, Asz, AFs, GraphicsUnit.Pixel);
                        this.TitleFont = new Font(Tfnt, Tsz, TFs, GraphicsUnit.Pixel);
                        sIN.Close();                                                                  
                    }

                }
                catch  {  }
                
            }
        }

        /// <summary>
        /// Splits at the first '=': "TITLE=a=b" gives "TITLE" and "a=b". Without '=', both outputs
        /// are null. Nothing is trimmed, so "TITLE = x" yields the key "TITLE ", which matches no
        /// setting.
        /// </summary>
        public void GetSParams(string sIn, out string Left, out string Right)
        {
            Left = null ;
            Right = null ;
            int iPosition;
            iPosition = sIn.IndexOf("=");
            if (iPosition >= 0)
            {
                Left = sIn.Substring(0, iPosition); //берем левую часть
                Right = sIn.Remove(0, iPosition + 1); //правая часть
            }
        }

        /// <summary>
        /// Attached in OnCreateControl; it plays the close sound and disposes the settings object
        /// created there.
        /// </summary>
        internal void OnDisposed(object o, EventArgs ea)
        {
            SoundManager.Play("CloseWindow");
            _Settings.Dispose();
        }
        #region Designer

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Double buffering draws off-screen first to avoid flicker; the control cannot be sized
        /// below 300 by 200 pixels.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // MainGraphView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            DoubleBuffered = true;
            MinimumSize = new System.Drawing.Size(300, 200);
            Name = "MainGraphView";
            ResumeLayout(false);
        }

        #endregion
    }
}
