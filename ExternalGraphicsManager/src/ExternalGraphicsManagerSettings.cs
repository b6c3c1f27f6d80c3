/*
 * Edits a list of rows that each tie a memory-map section to a trend name, X and Y axis names and
 * a scale value, and keeps them in a config file with five lines per row. The constructor loads
 * that file, and loading ends by running the Apply handler, which builds a section-keyed map of
 * per-trend data holders from the rows and then writes the file back. A subscription to the
 * application's alarm event polls each mapped section's write pointer and passes the index of each
 * moved section to the delegate given at construction. Each nested data holder buffers interleaved
 * X/Y values and writes them as text lines to its stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using DalreVia;
using SCADATools;

namespace ExternalGraphicsManager
{
    public class ExternalGraphicsManagerSettings : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// SaveSettings and LoadSettings both resolve this name under "GeneralConfigDir" through
        /// DirMan, so they read and write the same file.
        /// </summary>
        const string _CfgFileName = "grfmanager.cfg";
        #region Visual Forms Stuff
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private NumericUpDown BuffersElementsSpin;
        private Label label1;
        private Label label2;
        private NumericUpDown numericUpDown1;
        private Label label3;
        private Button ApplyButton;
        private Button CancelButton;
        private ListView SectionsGraphicsNamesList;
        private Button RemoveButton;
        private Button RemoveAll;
        private Button AddButton;
        private GroupBox groupBox1;
        /// <summary>
        /// Set once by the constructor. App_AlarmEvent calls it with a section index, and does
        /// nothing while it is null.
        /// </summary>
        private SCADATools.FXMemoryMap.DoUpdateSectionDelegate _SectionChangedDelegate;

        /// <summary>
        /// Stays null until the first Apply. The Apply handler sets it to null again while it
        /// rebuilds the map.
        /// </summary>
        protected Hashtable _ManagerGraphicMap;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Unsubscribing here stops the application-wide event from holding this control and
            // calling App_AlarmEvent after disposal. A new delegate instance removes the old one
            // because delegates compare equal by target and method.
            if (disposing)
                App.AlarmEvent -= new CSCADAApp.AlarmDelegate(App_AlarmEvent);
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.BuffersElementsSpin = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.ApplyButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.SectionsGraphicsNamesList = new System.Windows.Forms.ListView();
            this.RemoveButton = new System.Windows.Forms.Button();
            this.RemoveAll = new System.Windows.Forms.Button();
            this.AddButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.BuffersElementsSpin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // BuffersElementsSpin
            // 
            this.BuffersElementsSpin.BackColor = System.Drawing.Color.RoyalBlue;
            this.BuffersElementsSpin.ForeColor = System.Drawing.Color.White;
            this.BuffersElementsSpin.Location = new System.Drawing.Point(430, 258);
            this.BuffersElementsSpin.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.BuffersElementsSpin.Minimum = new decimal(new int[] {
            64000,
            0,
            0,
            0});
            this.BuffersElementsSpin.Name = "BuffersElementsSpin";
            this.BuffersElementsSpin.Size = new System.Drawing.Size(156, 20);
            this.BuffersElementsSpin.TabIndex = 1;
            this.BuffersElementsSpin.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.BuffersElementsSpin.Value = new decimal(new int[] {
            64000,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(427, 242);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(159, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = DalreVia.CLanguageSupport._G("BuffersSizeInValues");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(257, 292);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(329, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = DalreVia.CLanguageSupport._G("DropBuffersToFileWhenItFullsGreaterThen"); 
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.BackColor = System.Drawing.Color.RoyalBlue;
            this.numericUpDown1.ForeColor = System.Drawing.Color.White;
            this.numericUpDown1.Location = new System.Drawing.Point(525, 308);
            this.numericUpDown1.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numericUpDown1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(61, 20);
            this.numericUpDown1.TabIndex = 1;
            this.numericUpDown1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown1.Value = new decimal(new int[] {
            97,
            0,
            0,
            0});
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(504, 310);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(15, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "%";
            // 
            // ApplyButton
            // 
            this.ApplyButton.Location = new System.Drawing.Point(472, 349);
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.Size = new System.Drawing.Size(139, 23);
            this.ApplyButton.TabIndex = 3;
            this.ApplyButton.Text = DalreVia.CLanguageSupport._G("ApplyText");
            this.ApplyButton.UseVisualStyleBackColor = true;
            this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // CancelButton
            // 
            this.CancelButton.Location = new System.Drawing.Point(327, 349);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(139, 23);
            this.CancelButton.TabIndex = 3;
            this.CancelButton.Text = DalreVia.CLanguageSupport._G("CancelText"); 
            this.CancelButton.UseVisualStyleBackColor = true;
            // 
            // SectionsGraphicsNamesList
            // 
            this.SectionsGraphicsNamesList.BackColor = System.Drawing.Color.RoyalBlue;
            this.SectionsGraphicsNamesList.ForeColor = System.Drawing.Color.White;
            this.SectionsGraphicsNamesList.Location = new System.Drawing.Point(6, 19);
            this.SectionsGraphicsNamesList.Name = "SectionsGraphicsNamesList";
            this.SectionsGraphicsNamesList.Size = new System.Drawing.Size(410, 185);
            this.SectionsGraphicsNamesList.TabIndex = 4;
            this.SectionsGraphicsNamesList.UseCompatibleStateImageBehavior = false;
            this.SectionsGraphicsNamesList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnTryToChangeItemInViewList);
            // 
            // RemoveButton
            // 
            this.RemoveButton.Location = new System.Drawing.Point(422, 48);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new System.Drawing.Size(153, 23);
            this.RemoveButton.TabIndex = 3;
            this.RemoveButton.Text = DalreVia.CLanguageSupport._G("Remove");
            this.RemoveButton.UseVisualStyleBackColor = true;
            this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // RemoveAll
            // 
            this.RemoveAll.Location = new System.Drawing.Point(422, 77);
            this.RemoveAll.Name = "RemoveAll";
            this.RemoveAll.Size = new System.Drawing.Size(153, 23);
            this.RemoveAll.TabIndex = 3;
            this.RemoveAll.Text = DalreVia.CLanguageSupport._G("ClearAllItems"); 
            this.RemoveAll.UseVisualStyleBackColor = true;
            this.RemoveAll.Click += new System.EventHandler(this.RemoveAll_Click);
            // 
            // AddButton
            // 
            this.AddButton.Location = new System.Drawing.Point(422, 19);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new System.Drawing.Size(153, 23);
            this.AddButton.TabIndex = 3;
            this.AddButton.Text = DalreVia.CLanguageSupport._G("Add"); 
            this.AddButton.UseVisualStyleBackColor = true;
            this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.SectionsGraphicsNamesList);
            this.groupBox1.Controls.Add(this.AddButton);
            this.groupBox1.Controls.Add(this.RemoveButton);
            this.groupBox1.Controls.Add(this.RemoveAll);
            this.groupBox1.Location = new System.Drawing.Point(11, 20);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(581, 210);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = DalreVia.CLanguageSupport._G("MemMapAndTrendsConformitySettings"); 
            // 
            // ExternalGraphicsManagerSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.RoyalBlue;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.CancelButton);
            this.Controls.Add(this.ApplyButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numericUpDown1);
            this.Controls.Add(this.BuffersElementsSpin);
            this.ForeColor = System.Drawing.Color.White;
            this.Name = "ExternalGraphicsManagerSettings";
            this.Size = new System.Drawing.Size(648, 395);
            ((System.ComponentModel.ISupportInitialize)(this.BuffersElementsSpin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        /// <summary>
        /// The global application object is cast to the SCADA type. That cast is what gives access
        /// to AlarmEvent and MemoryMap.
        /// </summary>
        CSCADAApp    App { get { return (CSCADAApp)CWinApp.App; } }
        /// <summary>
        /// Every section lookup, pointer read and update check in this class goes through this map.
        /// </summary>
        FXMemoryMap  MemoryMap { get { return App.MemoryMap; } }
        CDirectoryManager DirectoryManager { get { return ((CWinApp)App).DirectoryManager; } }
        #endregion

        /// <summary>
        /// The order of the columns added here sets the SubItems indexes 0 to 4. Every other method
        /// relies on that order.
        /// </summary>
        public ExternalGraphicsManagerSettings(FXMemoryMap.DoUpdateSectionDelegate scdel)
        {
            // This runs first, because every later line uses SectionsGraphicsNamesList.
            InitializeComponent();
            _SectionChangedDelegate = scdel;
            SectionsGraphicsNamesList.View = View.Details;
            // Reordering moves columns only on screen. SubItems indexes keep the order in which
            // the columns were added.
            SectionsGraphicsNamesList.AllowColumnReorder = true;
            SectionsGraphicsNamesList.FullRowSelect = true;
            SectionsGraphicsNamesList.GridLines = true;
            // A width of -2 sizes each column to fit its header text.
            SectionsGraphicsNamesList.Columns.Add(DalreVia.CLanguageSupport._G("SectionName"), -2, HorizontalAlignment.Center);
            SectionsGraphicsNamesList.Columns.Add(DalreVia.CLanguageSupport._G("TrendName"), -2, HorizontalAlignment.Center);
            SectionsGraphicsNamesList.Columns.Add(DalreVia.CLanguageSupport._G("Absciss"), -2, HorizontalAlignment.Center);
            SectionsGraphicsNamesList.Columns.Add(DalreVia.CLanguageSupport._G("Ordinate"), -2, HorizontalAlignment.Center);
            SectionsGraphicsNamesList.Columns.Add(DalreVia.CLanguageSupport._G("ScaleCoefficient"), -2, HorizontalAlignment.Center);

            SectionsGraphicsNamesList.Font = new Font("Arial Cyr", 10.0f, FontStyle.Regular);
            // This runs after the columns exist, because loading adds rows with five subitems.
            LoadSettings();
            // If the config file was missing, the map is still null at this point. The handler
            // then returns on every tick until Apply builds the map.
            App.AlarmEvent += new CSCADAApp.AlarmDelegate(App_AlarmEvent);
        }

        /// <summary>
        /// Every 500 ms: each configured section whose write pointer moved since the last look is
        /// handed to the section-changed delegate.
        /// </summary>
        private void App_AlarmEvent(bool phase)
        {
            if (ManagerGraphicMap == null || _SectionChangedDelegate == null)
                return;
            foreach (DictionaryEntry de in ManagerGraphicMap)
            {
                OneGraphicManagerDataStruct value = de.Value as OneGraphicManagerDataStruct;
                // A section name the memory map does not know gives a negative index, and that
                // entry is skipped without a call.
                int index = MemoryMap.GetSectionIndex(de.Key as string);
                if (index < 0 || !MemoryMap.IsSectionWasUpdated(index, value._SectionPtr))
                    continue;
                // The stored pointer is moved forward before the delegate runs. The next tick then
                // compares against the new position, so each change is reported once.
                value._SectionPtr = MemoryMap.GetSectionPtr(index);
                _SectionChangedDelegate(index);
            }
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            // Only OK with both names filled in adds a row. The new row takes effect in the map
            // and the file only when Apply is pressed.
            MemMapSectionSelectionForm msf = new MemMapSectionSelectionForm();
            if (msf.ShowDialog() != DialogResult.OK)
                return;
            // An empty section or trend name discards the dialog result. Empty axis names are
            // accepted.
            if (msf.SectionName=="" || msf.GraphicName =="")
                return;
            // An image index of -1 means no image. The section name fills column 0, and the next
            // four SubItems fill columns 1 to 4.
            ListViewItem newItem = new ListViewItem(msf.SectionName, -1);
            newItem.UseItemStyleForSubItems = true;
            newItem.ForeColor = Color.White;
            newItem.SubItems.Add(msf.GraphicName);
            newItem.SubItems.Add(msf.XAxisName);
            newItem.SubItems.Add(msf.YAxisName);
            newItem.SubItems.Add(msf.ScaleValue.ToString());            
            SectionsGraphicsNamesList.Items.Add(newItem);
        }

        private void RemoveButton_Click(object sender, EventArgs e)
        {
           ListView.SelectedListViewItemCollection ic = SectionsGraphicsNamesList.SelectedItems;
           // The action runs only when exactly one row is selected.
           if (ic.Count==0 || ic.Count>1)
               return;
           if (MessageBox.Show(DalreVia.CLanguageSupport._G("WishToRemoveItem"),
               DalreVia.CLanguageSupport._G("Attention"), MessageBoxButtons.YesNo) == DialogResult.Yes)
           	   SectionsGraphicsNamesList.Items.Remove(ic[0]);
        }

        private void RemoveAll_Click(object sender, EventArgs e)
        {
           // An empty list returns at once, so no confirmation appears.
           if (SectionsGraphicsNamesList.Items.Count==0)
               return;
           if (MessageBox.Show(DalreVia.CLanguageSupport._G("WishToRemoveAllList"),
               DalreVia.CLanguageSupport._G("Attention"), MessageBoxButtons.YesNo) == DialogResult.Yes)
           	   SectionsGraphicsNamesList.Items.Clear();
        }

        /// <summary>
        /// Double-clicking opens the same dialog as Add, filled from the selected row. Confirmed
        /// values are written back into that row in place.
        /// </summary>
        private void OnTryToChangeItemInViewList(object sender, MouseEventArgs e)
        {
           ListView.SelectedListViewItemCollection ic = SectionsGraphicsNamesList.SelectedItems;
           if (ic.Count==0 || ic.Count>1)
               return;
           MemMapSectionSelectionForm msf = new MemMapSectionSelectionForm();
           msf.SectionName = ic[0].SubItems[0].Text;
           msf.GraphicName = ic[0].SubItems[1].Text;
           msf.XAxisName = ic[0].SubItems[2].Text;
           msf.YAxisName = ic[0].SubItems[3].Text;
           // The text was written with ToString under the current culture, and Parse reads it back
           // under the same culture.
           msf.ScaleValue = double.Parse(ic[0].SubItems[4].Text);
           if (msf.ShowDialog() != DialogResult.OK)
                return;
            if (msf.SectionName == "" || msf.GraphicName == "")
                return;
            // The row keeps its position. As with Add, the map is rebuilt only by Apply.
            ic[0].SubItems[0].Text = msf.SectionName;
            ic[0].SubItems[1].Text = msf.GraphicName;
            ic[0].SubItems[2].Text = msf.XAxisName;
            ic[0].SubItems[3].Text = msf.YAxisName;
            ic[0].SubItems[4].Text = msf.ScaleValue.ToString();
        }

        /// <summary>
        /// Keyed by section name. Each value is a OneGraphicManagerDataStruct built from one
        /// ListView row.
        /// </summary>
        public Hashtable  ManagerGraphicMap
        {
           get { return _ManagerGraphicMap; }
           set { _ManagerGraphicMap = value; }
        }
        /// <summary>
        /// Holds one trend's axis names, its scale text, a buffer of X/Y points and the stream they
        /// are written to.
        /// </summary>
        public class OneGraphicManagerDataStruct
        {
            /// <summary>
            /// The Apply handler passes the trend name as fname. It is stored in _FileName and is
            /// not used to open any file here.
            /// </summary>
            public OneGraphicManagerDataStruct(string fname,string xAxisName, string yAxisName, string scalevalue)
            {
                _FileName = fname;
                _XAxisName = xAxisName;
                _YAxisName = yAxisName;
                _ScaleValue = scalevalue;
            }

            /// <summary>
            /// The string fields stay null. Only the buffer list is created, by its field
            /// initializer.
            /// </summary>
            public OneGraphicManagerDataStruct()
            {
                
            }

            public string _XAxisName;
            public string _YAxisName;
            public string _ScaleValue;
            public string _FileName;
            /// <summary>
            /// Values are stored as X then Y. With an odd count, the read at i + 1 throws on the
            /// last pair, and FlushData takes its catch path.
            /// </summary>
            public List<double> _DataBuffer = new List<double>();
            /// <summary>
            /// This holds the memory-map pointer last seen for the section. App_AlarmEvent compares
            /// against it and then updates it.
            /// </summary>
            public int _SectionPtr;
            /// <summary>
            /// A null stream means no output. FlushData then does nothing, and its buffer keeps
            /// growing with whatever is added.
            /// </summary>
            public StreamWriter _FileSaveStream;

            public void FlushData()
            {
                if (_FileSaveStream != null)
                {
                    try
                    {
                        // The buffer holds X and Y values interleaved, so each step writes one
                        // pair. For example, the buffer {1.5, 20, 2.5, 21} writes two X lines and
                        // two Y lines.
                        for (int i = 0; i < _DataBuffer.Count; i+=2) 
                        {
                            _FileSaveStream.WriteLine("#X=" + _DataBuffer[i].ToString());
                            _FileSaveStream.WriteLine("#Y=" + _DataBuffer[i + 1].ToString());
                        }
                    }
                    catch
                    {
                        // On a write error the stream is closed and set to null, and the buffer is
                        // not cleared. Later flushes then skip writing, and the points stay in
                        // memory.
                        _FileSaveStream.Close();
                        _FileSaveStream.Dispose();
                        _FileSaveStream = null;
                        return;
                    }
                    _FileSaveStream.Flush();
                    // The buffer is cleared only after every pair was written and the stream was
                    // flushed.
                    _DataBuffer.Clear();
                }
            }

            public void FlushAndCloseStream()
            {
                // This flush has to run before the close, because FlushData writes nothing once
                // the stream is null.
                FlushData();
                // FlushData may already have set the stream to null after a write error, so this
                // check avoids a second close.
                if (_FileSaveStream != null)
                {
                    _FileSaveStream.Close();
                    _FileSaveStream.Dispose();
                    _FileSaveStream = null;
                }
            }

        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            
            // A null map means it has not been built yet, so it is filled from the current rows.
            if (ManagerGraphicMap == null)
            {
                // The map is built only from the rows in the list. Sections that were mapped
                // before but have no row are gone after Apply.
                ManagerGraphicMap = new Hashtable();
                for (int i = 0; i < SectionsGraphicsNamesList.Items.Count; i++)
                {
                    string sect = SectionsGraphicsNamesList.Items[i].SubItems[0].Text;
                    string graph = SectionsGraphicsNamesList.Items[i].SubItems[1].Text;

                    string xaxis = SectionsGraphicsNamesList.Items[i].SubItems[2].Text;
                    string  yaxis = SectionsGraphicsNamesList.Items[i].SubItems[3].Text;
                    string scalevalue = SectionsGraphicsNamesList.Items[i].SubItems[4].Text;     
                    
                    // A section has one entry: of two rows with the same section name, the later
                    // one is kept. The trend name is passed as the constructor's fname argument.
                    // The new entry has no stream open.
                    OneGraphicManagerDataStruct item = new OneGraphicManagerDataStruct(graph, xaxis, yaxis, scalevalue);
                    // Only writes to the section made after this point are recorded.
                    item._SectionPtr = MemoryMap.GetSectionPtr(sect);
                    // The indexer adds or replaces an entry, so a repeated section name does not
                    // throw the way Hashtable.Add would.
                    ManagerGraphicMap[sect] = item;
                }
            }
            else
            {	
                // Every existing entry is flushed and its stream closed before the map is
                // discarded, so buffered points are written out first.
                foreach (DictionaryEntry de in ManagerGraphicMap)
                {
                	string SectionName = de.Key as string;
                	OneGraphicManagerDataStruct value = de.Value as OneGraphicManagerDataStruct;
                    if (value != null)
                    {
                        // The buffered points of each old entry are written to its stream before
                        // the entry is dropped with the old map.
                        value.FlushData();
                        if (value._FileSaveStream != null)
                        {
                            value._FileSaveStream.Close();
                            value._FileSaveStream.Dispose();
                        }

                    }
                }
                // Setting the map to null before the recursive call sends it into the build
                // branch, so the recursion goes only one level deep. That call also saves the
                // settings before control returns here.
                ManagerGraphicMap = null;
                ApplyButton_Click(null, null);
            }
            SaveSettings();
        }

        /// <summary>
        /// This returns the same manager as DirectoryManager, through the same cast.
        /// </summary>
        private CDirectoryManager DirMan { get { return ((CWinApp)App).DirectoryManager; } }
        private bool  SaveSettings()
        {
            // Any I/O error makes this return false and leaves the file as the writer left it.
            string FileName = DirMan.FilePath("GeneralConfigDir", _CfgFileName);  
            try
            {
                // This StreamWriter constructor replaces an existing file, and using closes it
                // even when a write throws. With zero rows the file is left empty.
                using (StreamWriter sw = new StreamWriter(FileName))
                {
                    for (int i = 0; i < SectionsGraphicsNamesList.Items.Count; i++)
                    {
                        string sect = SectionsGraphicsNamesList.Items[i].SubItems[0].Text;
                        string graph = SectionsGraphicsNamesList.Items[i].SubItems[1].Text;

                        string xaxis = SectionsGraphicsNamesList.Items[i].SubItems[2].Text;
                        string yaxis = SectionsGraphicsNamesList.Items[i].SubItems[3].Text;
                        string scalevalue = SectionsGraphicsNamesList.Items[i].SubItems[4].Text;

                        // Each row takes five lines in this order: "itemN=section", then trend, X
                        // axis, Y axis and scale. LoadSettings reads them back in the same order,
                        // so both methods must change together.
                        sw.WriteLine("item" + i.ToString() + "=" + sect);
                        sw.WriteLine(graph);
                        sw.WriteLine(xaxis);
                        sw.WriteLine(yaxis);
                        sw.WriteLine(scalevalue);

                    }
                    sw.Flush();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        
        private bool  LoadSettings()
        {	
        	string FileName = DirMan.FilePath("GeneralConfigDir", _CfgFileName);             
            // A missing file is not an error. The list keeps its current rows, which are none when
            // called from the constructor, and the map stays null.
            if (!File.Exists(FileName))
                return false;
            List<string> sectList = new List<string>();
            List<string> grafList = new List<string>();

            List<string> xAxisList = new List<string>();
            List<string> yAxisList = new List<string>();
            List<string> scalevalueList = new List<string>();


            try
            {
                using (StreamReader sr = new StreamReader(FileName))
                {
                    // All records are read into lists before the ListView is touched. A file that
                    // fails to parse leaves the current rows as they were.
                    while (!sr.EndOfStream)
                    {
                    	string key;
                    	string sectionName;
                    	string line = sr.ReadLine(); 	
                    	// The key is not read afterwards, so the number in "itemN" is not checked,
                    	// and rows come back in file order.
                    	CSCADAApp.GetSParams(line, out key, out sectionName);
                        // An empty section name throws into the catch, so no row from the file is
                        // loaded.
                        if (sectionName == null || sectionName == "")
                            throw new ApplicationException();
                    	sectList.Add(sectionName);
                        // The four lines after each section line are taken as they are, with no
                        // check. Empty axis names or an empty scale therefore load as empty
                        // strings.
                        grafList.Add(sr.ReadLine());
                        xAxisList.Add(sr.ReadLine());
                        yAxisList.Add(sr.ReadLine());
                        scalevalueList.Add(sr.ReadLine());
                    }
                   
                }
            }
            catch
            {
                return false;
            }
            // The list is cleared only after the whole file parsed, so a failed load never leaves
            // a partly filled list.
            SectionsGraphicsNamesList.Items.Clear();
            for (int i = 0; i < sectList.Count; i++)
            {
                // Rows are built the same way as in AddButton_Click, so loaded rows match added
                // rows in style and column order.
                ListViewItem newItem = new ListViewItem(sectList[i], -1);
                newItem.UseItemStyleForSubItems = true;
                newItem.ForeColor = Color.White;
                newItem.SubItems.Add(grafList[i]);
                newItem.SubItems.Add(xAxisList[i]);
                newItem.SubItems.Add(yAxisList[i]);
                newItem.SubItems.Add(scalevalueList[i]);                
                SectionsGraphicsNamesList.Items.Add(newItem);
            }
            // This builds the section-to-trend map from the loaded rows. It also writes the config
            // file again.
            ApplyButton_Click(null, null);
            return true;
        }

    }

}
