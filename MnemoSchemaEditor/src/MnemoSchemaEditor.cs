namespace MnemoSchemaEditor
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using NormeVia;
    using NormeVia.MemMapMaker;

    /// <summary>
    /// The main window of the schema editor: the menu, the tool bars and the canvas.
    /// </summary>
    public class MnemoSchemaEditor : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Null while no memory-map editor is open. MemMapItem_Click sets it and the editor's
        /// Disposed handler clears it, so at most one editor is open at a time.
        /// </summary>
        private MemMapEditForm _MemMapEditForm;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem NewFile;
        private System.Windows.Forms.MenuItem OpenFile;
        private System.Windows.Forms.MenuItem SaveFile;
        private System.Windows.Forms.MenuItem SaveFileAs;
        private System.Windows.Forms.MenuItem AppExit;
        private System.Windows.Forms.MenuItem EditMenu;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem AddLineMenu;
        private System.Windows.Forms.MenuItem AddRectangleMenu;
        private System.Windows.Forms.MenuItem AddEllipseMenu;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem DeleteObjectItem;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem GridAdjustItem;
        private System.Windows.Forms.MenuItem AddTextMenu;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem GridMoveItem;
        private System.Windows.Forms.MenuItem ObjectWorkItem;
        private System.Windows.Forms.MenuItem TextPropertiesItem;
        private System.Windows.Forms.MenuItem LinePropertiesItem;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem HideAllPointsItem;
        private System.Windows.Forms.MenuItem BringToBackItem;
        private System.Windows.Forms.MenuItem BringToFrontItem;
        private System.Windows.Forms.MenuItem ColorItem;
        private System.Windows.Forms.MenuItem ShowGridItem;
        private System.Windows.Forms.MenuItem HelpItem;
        private System.Windows.Forms.MenuItem AboutProgramItem;
        private System.Windows.Forms.MenuItem AddColorTableItem;
        private System.Windows.Forms.MenuItem AddStringTableItem;
        private System.Windows.Forms.MenuItem CurveItem;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem MemMapItem;
        private System.Windows.Forms.MenuItem CheckForUpdatesItem;
        public System.Windows.Forms.Label ObjectNumberEdit = new System.Windows.Forms.Label();
        protected System.Windows.Forms.ToolStripContainer _ToolStripContainer = new System.Windows.Forms.ToolStripContainer();
        private GraphicsEditorControl grEditor;

        /// <summary>
        /// Gets the manager of graphic objects.
        /// </summary>
        protected NormeVia.CGraphObjectsManager gManager
        {
            get { return this.grEditor.Manager; }
        }

        /// <summary>
        /// Gets or sets a file name of the scheme.
        /// </summary>
        public string FileName
        {
            get { return _fName; }
            set { _fName = value; }
        }

        /// <summary>
        /// Empty means the scheme has no file yet, so SaveFile_Click falls through to Save As.
        /// </summary>
        string _fName = "";

        string FTPRoot;
        string dir_root;
        string update_root;

        /// <summary>
        /// Initializes a new instance of the <see cref="MnemoSchemaEditor"/> class.
        /// </summary>
        public MnemoSchemaEditor()
        {
            // The language is chosen before InitializeComponent and the caption are set, because
            // both take all their texts from CLanguageSupport._G.
            LanguageForm lngFrm = new LanguageForm();
            lngFrm.FileName = "Language.txt";

            // Cuts the executable name off its path, e.g. "C:\Ed\edit.exe" gives "C:\Ed" and the
            // start directory "C:\Ed\Language".
            string s = Application.ExecutablePath;
            int i = s.LastIndexOf(string.Format("{0}", System.IO.Path.DirectorySeparatorChar));
            s = s.Substring(0, i);
            lngFrm.StartDirectory = string.Format(s + "{0}Language", System.IO.Path.DirectorySeparatorChar);
            // On cancel nothing below runs: grEditor stays null and no menu, tool strip or canvas
            // is built.
            if (lngFrm.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            // Must exist before the tool strips are added, since gManager reads grEditor.Manager.
            this.grEditor = new GraphicsEditorControl();
            Matrix3x3 ID2x0 = new Matrix3x3();
            // ID2x0 has the determinant 3·8 − 4·(−2) = 32, so it can be inverted. ID1x0 becomes
            // the inverse of ID2x0 multiplied by ID2x1.
            ID2x0.Elements[0][0] = 3; ID2x0.Elements[0][1] = 4; ID2x0.Elements[0][2] = 0;
            ID2x0.Elements[1][0] = -2; ID2x0.Elements[1][1] = 8; ID2x0.Elements[1][2] = 0;
            ID2x0.Elements[2][0] = 0; ID2x0.Elements[2][1] = 0; ID2x0.Elements[2][2] = 1;
            Matrix3x3 ID2x1 = new Matrix3x3();
            ID2x1.Elements[0][0] = 1; ID2x1.Elements[0][1] = 0; ID2x1.Elements[0][2] = 0;
            ID2x1.Elements[1][0] = -6; ID2x1.Elements[1][1] = 0; ID2x1.Elements[1][2] = 0;
            ID2x1.Elements[2][0] = 0; ID2x1.Elements[2][1] = 0; ID2x1.Elements[2][2] = 1;
            Matrix3x3 ID1x0 = ID2x0.Clone();
            ID1x0.Invert();
            ID1x0.MultiplyTHISxM(ID2x1);

            InitializeComponent();

            this.Text = "MONOlithEdit (" + NormeVia.CLanguageSupport._G("MainFormText") + ")";

            _ToolStripContainer.Visible = true;
            _ToolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            // The manager's three tool strips go into the left panel in this order, and the canvas
            // fills the content panel.
            _ToolStripContainer.LeftToolStripPanel.Controls.Add(gManager.GraphicToolsToolStrip);
            _ToolStripContainer.LeftToolStripPanel.Controls.Add(gManager.GraphicObjectsToolStrip);
            _ToolStripContainer.LeftToolStripPanel.Controls.Add(gManager.GraphicTransformToolStrip);
            this.Controls.Add(_ToolStripContainer);
            grEditor.Dock = DockStyle.Fill;
            _ToolStripContainer.ContentPanel.Controls.Add(grEditor);
        }

        /// <summary>
        /// Updates a files from Ftp.
        /// </summary>
        private bool FTPUpdate(string ftp, string main_dir, string update_dir)
        {
            // Despite the method's name, every path here is a local file-system path read through
            // System.IO. The main and update trees mirror the source tree.
            string[] ftpfiles = System.IO.Directory.GetFiles(ftp);
            string[] ftpdir = System.IO.Directory.GetDirectories(ftp);

            for (int i = 0; i < ftpdir.Length; i++)
            {
                ftpdir[i] = ftpdir[i].Remove(ftpdir[i].IndexOf(ftp), ftp.Length);
            }

            for (int i = 0; i < ftpfiles.Length; i++)
            {
                ftpfiles[i] = ftpfiles[i].Remove(ftpfiles[i].IndexOf(ftp), ftp.Length);
            }

            string[] main_files = System.IO.Directory.GetFiles(main_dir);
            string[] main_dirs = System.IO.Directory.GetDirectories(main_dir);

            for (int i = 0; i < main_dirs.Length; i++)
            {
                main_dirs[i] = main_dirs[i].Remove(main_dirs[i].IndexOf(main_dir), main_dir.Length);
            }

            for (int i = 0; i < main_files.Length; i++)
            {
                main_files[i] = main_files[i].Remove(main_files[i].IndexOf(main_dir), main_dir.Length);
            }

            for (int i = 0; i < ftpfiles.Length; i++)
            {
                string ftpfile = ftp + System.IO.Path.DirectorySeparatorChar + ftpfiles[i];
                string mainfile = main_dir + System.IO.Path.DirectorySeparatorChar + ftpfiles[i];
                string updatefile = update_dir + System.IO.Path.DirectorySeparatorChar + ftpfiles[i];

                // Matching ignores case. When a local entry matches, its spelling is used for both
                // the main path and the update path.
                int main_file_index = GetFileIndex(ftpfiles[i], main_files);
                if (main_file_index >= 0)
                {
                    mainfile = main_dir + System.IO.Path.DirectorySeparatorChar + main_files[main_file_index];
                    updatefile = update_dir + System.IO.Path.DirectorySeparatorChar + main_files[main_file_index];
                }

                // A source file is copied only when it was created after the local file; a missing
                // local file has time 0 and is always replaced. A failed copy is skipped without
                // notice, and the method still returns true.
                if (FileVersion(mainfile) < System.IO.File.GetCreationTime(ftpfile))
                {
                    try
                    {
                        System.IO.File.Copy(ftpfile, updatefile, true);
                    }
                    catch
                    {
                    }
                }
            }

            for (int i = 0; i < ftpdir.Length; i++)
            {
                string maindir = main_dir + System.IO.Path.DirectorySeparatorChar + ftpdir[i];
                string ftpdir2 = ftp + System.IO.Path.DirectorySeparatorChar + ftpdir[i];
                string updatedir = update_dir + System.IO.Path.DirectorySeparatorChar + ftpdir[i];

                int main_file_index = GetDirectoryIndex(ftpdir[i], main_dirs);
                if (main_file_index >= 0)
                {
                    updatedir = update_dir + System.IO.Path.DirectorySeparatorChar + main_dirs[main_file_index];
                    maindir = main_dir + System.IO.Path.DirectorySeparatorChar + main_dirs[main_file_index];
                }

                // Both folders are created before recursing, because Directory.GetFiles on the
                // main folder throws for a folder that does not exist.
                if (!System.IO.Directory.Exists(updatedir))
                {
                    System.IO.Directory.CreateDirectory(updatedir);
                }

                if (!System.IO.Directory.Exists(maindir))
                {
                    System.IO.Directory.CreateDirectory(maindir);
                }

                FTPUpdate(ftpdir2 + System.IO.Path.DirectorySeparatorChar, maindir + System.IO.Path.DirectorySeparatorChar, updatedir + System.IO.Path.DirectorySeparatorChar);
            }

            return true;
        }

        /// <summary>
        /// Gets the version of the file.
        /// </summary>
        private static System.DateTime FileVersion(string file)
        {
            // The creation time, not the last-write time, serves as the version. A missing file
            // gets the smallest DateTime, so any existing source counts as newer.
            if (!System.IO.File.Exists(file))
            {
                return new System.DateTime(0);
            }

            return System.IO.File.GetCreationTime(file);
        }

        /// <summary>
        /// Gets file index.
        /// </summary>
        private static int GetFileIndex(string sought_file, string[] fnames)
        {
            // A case-insensitive linear search that returns -1 when the name is absent or the list
            // is null.
            if (fnames != null)
            {
                for (int i = 0; i < fnames.Length; i++)
                {
                    if (fnames[i].ToLower() == sought_file.ToLower())
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets index of the directory.
        /// </summary>
        private static int GetDirectoryIndex(string sought_directory, string[] Dirs)
        {
            if (Dirs != null)
            {
                for (int i = 0; i < Dirs.Length; i++)
                {
                    if (Dirs[i].ToLower() == sought_directory.ToLower())
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Raises the Closed event.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// Raises the paint event.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseWheel"/> event.
        /// </summary>
        protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Opens the file.
        /// </summary>
        private void OpenFile_Click(object sender, System.EventArgs e)
        {
            System.IO.Stream myStream;
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            openFileDialog1.InitialDirectory = Application.ExecutablePath;
            openFileDialog1.Filter = "txt files (*.m2d)|*.m2d|All files (*.m2d)|*.m2d";
            // FilterIndex is 1-based, so 2 selects the second entry; both entries match *.m2d.
            openFileDialog1.FilterIndex = 2;
            openFileDialog1.RestoreDirectory = true;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The stream only confirms that the file can be opened. LoadFrom reads the file by
                // name, and the stream is closed afterwards.
                if ((myStream = openFileDialog1.OpenFile()) != null)
                {
                    this.FileName = openFileDialog1.FileName;
                    // The current objects are removed before loading, so the file replaces the
                    // whole scheme.
                    this.gManager.RemoveAllObjects();
                    this.gManager.LoadFrom(openFileDialog1.FileName);
                    myStream.Close();
                    this.ModifyCaption();

                    System.GC.Collect();

                    Size size;
                    size = new Size();
                    size.Width = this.ClientSize.Width;
                    size.Height = this.ClientSize.Height;
                    RectangleF rectOrig = this.gManager.Rect;
                    // Fits the scheme into the client area. The axis that overflows sets the
                    // scale, and the other axis is then checked and may lower it. For example, a
                    // 2000×800 scheme in a 1000×600 window gives 0.5, since 800·0.5 = 400 fits. A
                    // scheme that already fits keeps 1 and is never enlarged.
                    float scaleFactor = 1;
                    if (rectOrig.Width > size.Width)
                    {
                        scaleFactor = size.Width / rectOrig.Width;
                        float realHeight = scaleFactor * rectOrig.Height;
                        if (realHeight > size.Height)
                        {
                            scaleFactor = size.Height / rectOrig.Height;
                        }
                    }
                    else if (rectOrig.Height > size.Height)
                    {
                        scaleFactor = size.Height / rectOrig.Height;
                        float realWidth = scaleFactor * rectOrig.Width;
                        if (realWidth > size.Width)
                        {
                            scaleFactor = size.Width / rectOrig.Width;
                        }
                    }

                    // Leaves a 4% margin, so 0.5 becomes 0.48.
                    scaleFactor *= 0.96f;

                    float origWidth = rectOrig.Width;
                    float origHeight = rectOrig.Height;
                    // This is the window size in scheme units, used to centre the scheme. At 0.48
                    // a 1000×600 window is about 2083×1250, so the offset is about (41 − Left, 225
                    // − Top), truncated to whole units.
                    float realSizeWidth = size.Width / scaleFactor;
                    float realSizeHeight = size.Height / scaleFactor;
                    PointF point = new PointF(((realSizeWidth - origWidth) / 2) - rectOrig.Left, ((realSizeHeight - origHeight) / 2) - rectOrig.Top);

                    this.gManager.Scale = new PointF(scaleFactor, (scaleFactor));
                    this.gManager.TranslatePoint = new Point((int)point.X, (int)point.Y);

                    this.grEditor.Invalidate();
                }
            }
        }

        /// <summary>
        /// Saves the file as.
        /// </summary>
        private void SaveFileAs_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();

            saveFileDialog1.InitialDirectory = Application.ExecutablePath;
            saveFileDialog1.Filter = "txt files (*.m2d)|*.m2d|All files (*.m2d)|*.m2d";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The second SaveTo argument is false for .m2d schemes and true for .o2d models.
                this.gManager.SaveTo(saveFileDialog1.FileName, false);
                this.FileName = saveFileDialog1.FileName;
                this.ModifyCaption();
                System.GC.Collect();
            }
        }

        /// <summary>
        /// Saves the file.
        /// </summary>
        private void SaveFile_Click(object sender, System.EventArgs e)
        {
            if (this.FileName == "")
            {
                this.SaveFileAs_Click(null, null);
                return;
            }

            this.gManager.SaveTo(this.FileName, false);
        }

        /// <summary>
        /// Saves the model.
        /// </summary>
        private void SaveModel_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.InitialDirectory = Application.ExecutablePath;
            saveFileDialog1.Filter = "txt files (*.o2d)|*.o2d|All files (*.o2d)|*.o2d";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                this.gManager.SaveTo(saveFileDialog1.FileName, true);
                this.FileName = saveFileDialog1.FileName;
                this.ModifyCaption();
                System.GC.Collect();
            }
        }

        /// <summary>
        /// Opens the model.
        /// </summary>
        private void OpenModel_Click(object sender, System.EventArgs e)
        {
            System.IO.Stream myStream;
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            openFileDialog1.InitialDirectory = Application.ExecutablePath;
            openFileDialog1.Filter = "txt files (*.o2d)|*.o2d|All files (*.o2d)|*.o2d";
            openFileDialog1.FilterIndex = 2;
            openFileDialog1.RestoreDirectory = true;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                if ((myStream = openFileDialog1.OpenFile()) != null)
                {
                    this.FileName = openFileDialog1.FileName;
                    // Unlike OpenFile_Click, this does not remove the current objects before
                    // LoadFrom. The fit below is the same as in OpenFile_Click.
                    this.gManager.LoadFrom(openFileDialog1.FileName);
                    myStream.Close();
                    this.ModifyCaption();

                    System.GC.Collect();

                    Size size;
                    size = new Size();
                    size.Width = this.ClientSize.Width;
                    size.Height = this.ClientSize.Height;
                    RectangleF rectOrig = this.gManager.Rect;
                    float scaleFactor = 1;
                    if (rectOrig.Width > size.Width)
                    {
                        scaleFactor = size.Width / rectOrig.Width;
                        float realHeight = scaleFactor * rectOrig.Height;
                        if (realHeight > size.Height)
                        {
                            scaleFactor = size.Height / rectOrig.Height;
                        }
                    }
                    else if (rectOrig.Height > size.Height)
                    {
                        scaleFactor = size.Height / rectOrig.Height;
                        float realWidth = scaleFactor * rectOrig.Width;
                        if (realWidth > size.Width)
                        {
                            scaleFactor = size.Width / rectOrig.Width;
                        }
                    }

                    scaleFactor *= 0.96f;

                    float origWidth = rectOrig.Width;
                    float origHeight = rectOrig.Height;
                    float realSizeWidth = size.Width / scaleFactor;
                    float realSizeHeight = size.Height / scaleFactor;
                    PointF point = new PointF(((realSizeWidth - origWidth) / 2) - rectOrig.Left, ((realSizeHeight - origHeight) / 2) - rectOrig.Top);

                    this.gManager.Scale = new PointF(scaleFactor, (scaleFactor));
                    this.gManager.TranslatePoint = new Point((int)point.X, (int)point.Y);

                    this.grEditor.Invalidate();
                }
            }
        }

        /// <summary>
        /// Check for the updates.
        /// </summary>
        private void CheckForUpdatesItem_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Modifies the caption.
        /// </summary>
        private void ModifyCaption()
        {
            // Drops an earlier " [file]" suffix, including the space before "[", and appends the
            // current one, so "Title [a.m2d]" becomes "Title [b.m2d]". The cut is made at the
            // first "[", so the caption must not start with one.
            string txt = this.Text;
            int index = txt.IndexOf("[");
            if (index >= 0)
            {
                txt = txt.Substring(0, index - 1);
            }

            txt = txt + " [" + this.FileName + "]";
            this.Text = txt;
        }

        /// <summary>
        /// Starts a new, empty scheme.
        /// </summary>
        private void NewFile_Click(object sender, System.EventArgs e)
        {
            // An empty name makes the caption end in " []" and sends the next SaveFile_Click to
            // Save As.
            this.FileName = "";
            this.ModifyCaption();
            this.gManager.RemoveAllObjects();
            this.gManager.SelectedObjects = null;
            this.grEditor.Invalidate();
        }

        /// <summary>
        /// Exits the application.
        /// </summary>
        private void AppExit_Click(object sender, System.EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Adds the line.
        /// </summary>
        private void AddLineMenu_Click(object sender, System.EventArgs e)
        {
            NormeVia.CGraphicObject obj = new NormeVia.CLineObject(this.gManager);
            this.gManager.AddObject(obj);
            // The selection is replaced by a list that holds only the new object.
            this.gManager.SelectedObjects = null;
            ArrayList sel = new ArrayList();
            sel.Add(obj);
            this.gManager.SelectedObjects = sel;
            this.grEditor.Invalidate();
        }

        /// <summary>
        /// Adds the rectangle.
        /// </summary>
        private void AddRectangleMenu_Click(object sender, System.EventArgs e)
        {
            NormeVia.CGraphicObject obj = new NormeVia.CRectangleObject(this.gManager, new Rectangle(200, 200, 350, 350));
            this.gManager.AddObject(obj);
            this.gManager.SelectedObjects = null;
            ArrayList sel = new ArrayList();
            sel.Add(obj);
            this.gManager.SelectedObjects = sel;
            this.grEditor.Invalidate();
        }

        /// <summary>
        /// Adds the ellipse.
        /// </summary>
        private void AddEllipseMenu_Click(object sender, System.EventArgs e)
        {
            NormeVia.CGraphicObject obj = new NormeVia.CEllipseObject(this.gManager, new Rectangle(100, 100, 300, 300));
            this.gManager.AddObject(obj);
            this.gManager.SelectedObjects = null;
            ArrayList sel = new ArrayList();
            sel.Add(obj);
            this.gManager.SelectedObjects = sel;
            this.grEditor.Invalidate();
        }

        /// <summary>
        /// Deletes the object.
        /// </summary>
        private void DeleteObjectItem_Click(object sender, System.EventArgs e)
        {
            // Every selected object is removed from the manager. The selection itself is cleared
            // afterwards, not while it is being iterated.
            foreach (var a in this.gManager.SelectedObjects)
            {
                this.gManager.RemoveObject(a as NormeVia.CGraphicObject);
            }

            this.gManager.SelectedObjects.Clear();
            this.grEditor.Invalidate();
        }

        /// <summary>
        /// Opens the grid settings dialog.
        /// </summary>
        private void GridAdjustItem_Click(object sender, System.EventArgs e)
        {
            NormeVia.GridAdjustmentDialog gaDlg = new NormeVia.GridAdjustmentDialog();
            gaDlg.Ref2GraphManager = this.gManager;
            gaDlg.ShowDialog();
        }

        /// <summary>
        /// Adds a text object.
        /// </summary>
        private void AddTextMenu_Click(object sender, System.EventArgs e)
        {
            NormeVia.CGraphicObject obj = new NormeVia.CTextObject(this.gManager, new Rectangle(500, 500, 350, 350));
            this.gManager.AddObject(obj);
            // Here the existing selection list is cleared and reused instead of being replaced.
            this.gManager.SelectedObjects.Clear();
            this.gManager.SelectedObjects.Add(obj);
            this.grEditor.Invalidate();
        }

        /// <summary>
        /// Switches to selecting several objects at once.
        /// </summary>
        private void ObjectWorkItem_Click(object sender, System.EventArgs e)
        {
            // The two mode items act as a radio pair. Clicking the checked item does nothing;
            // clicking the other swaps the checks and the working mode.
            System.Windows.Forms.MenuItem item = (System.Windows.Forms.MenuItem)sender;
            if (!item.Checked)
            {
                item.Checked = true;
                this.GridMoveItem.Checked = false;
                this.gManager.WorkingMode = NormeVia.WorkMode.ComplexSelection;
            }
        }

        /// <summary>
        /// Switches to selecting one object at a time.
        /// </summary>
        private void GridMoveItem_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.MenuItem item = (System.Windows.Forms.MenuItem)sender;
            if (!item.Checked)
            {
                item.Checked = true;
                this.ObjectWorkItem.Checked = false;
                this.gManager.WorkingMode = NormeVia.WorkMode.SingleSelection;
            }
        }

        /// <summary>
        /// Edits the properties of the selected text object.
        /// </summary>
        private void TextPropertyItem(object sender, System.EventArgs e)
        {
            // Acts only when exactly one object is selected, and only if that object is a text
            // object.
            if (this.gManager.SelectedObjects.Count != 1)
            {
                return;
            }

            if (this.gManager.SelectedObjects[0] is NormeVia.CTextObject)
            {
                // A new dialog is made each time and kept on the editor. It starts from the
                // object's current values, which are written back only on OK.
                this.grEditor.TextProperty = new TextEditorAdjustmentsForm(this.gManager);
                NormeVia.CTextObject tObj = (NormeVia.CTextObject)this.gManager.SelectedObjects[0];
                this.grEditor.TextProperty.StringText = tObj.Text;
                this.grEditor.TextProperty.TextFont = tObj.TextFont;
                this.grEditor.TextProperty.ObjectBackColor = tObj.BackColor;
                this.grEditor.TextProperty.ObjectForeColor = tObj.ForeColor;
                this.grEditor.TextProperty.HAlign = tObj.HAlign;
                this.grEditor.TextProperty.VAlign = tObj.VAlign;
                this.grEditor.TextProperty.ObjectNumber = tObj.ObjectNumber;

                if (this.grEditor.TextProperty.ShowDialog() == DialogResult.OK)
                {
                    tObj.TextFont = this.grEditor.TextProperty.TextFont;
                    tObj.BackColor = this.grEditor.TextProperty.ObjectBackColor;
                    tObj.ForeColor = this.grEditor.TextProperty.ObjectForeColor;
                    tObj.HAlign = this.grEditor.TextProperty.HAlign;
                    tObj.VAlign = this.grEditor.TextProperty.VAlign;
                    tObj.Text = this.grEditor.TextProperty.StringText;
                    // The number is set through the manager rather than directly on the object.
                    this.gManager.SetNumber2Object(
                        (NormeVia.CGraphicObject)this.gManager.SelectedObjects[0],
                        this.grEditor.TextProperty.ObjectNumber);
                    this.grEditor.Invalidate();
                }
            }
        }

        /// <summary>
        /// Edits the line and fill style of the first selected object.
        /// </summary>
        private void LinePropertyItem(object sender, System.EventArgs e)
        {
            // With several objects selected, only the first one is edited.
            if (this.gManager.SelectedObjects.Count >= 1)
            {
                NormeVia.CGraphicObject obj = (NormeVia.CGraphicObject)this.gManager.SelectedObjects[0];
                NormeVia.ObjectsStyleSettingsForm osSetForm = new NormeVia.ObjectsStyleSettingsForm();
                osSetForm.AttachToObjectsParameters(obj);
                osSetForm.ShowDialog();
            }
        }

        /// <summary>
        /// Hide all the points.
        /// </summary>
        private void HideAllPointsItem_Click(object sender, System.EventArgs e)
        {
            this.gManager.HidePoints();
        }

        /// <summary>
        /// Sends the selected objects to the back.
        /// </summary>
        private void BringToBackItem_Click(object sender, System.EventArgs e)
        {
            if (this.gManager.SelectedObjects.Count == 0)
            {
                return;
            }

            // Objects are moved one at a time, in selection order.
            foreach (NormeVia.CGraphicObject a in this.gManager.SelectedObjects)
            {
                this.gManager.BringToBack(a);
            }

            this.grEditor.Invalidate();
        }

        /// <summary>
        /// Brings the selected objects to the front.
        /// </summary>
        private void BringToFrontItem_Click(object sender, System.EventArgs e)
        {
            if (this.gManager.SelectedObjects.Count == 0)
            {
                return;
            }

            foreach (NormeVia.CGraphicObject a in this.gManager.SelectedObjects)
            {
                this.gManager.BringToFront(a);
            }

            this.grEditor.Invalidate();
        }

        /// <summary>
        /// Sets the colours of the selected objects.
        /// </summary>
        private void ColorItem_Click(object sender, System.EventArgs e)
        {
            if (this.gManager.SelectedObjects.Count >= 1)
            {
                // The dialog starts from the first selected object's colours. On OK, both colours
                // are applied to every selected object.
                NormeVia.ColorAdjustmentForm caForm = new NormeVia.ColorAdjustmentForm();
                NormeVia.CGraphicObject obj = (NormeVia.CGraphicObject)this.gManager.SelectedObjects[0];
                caForm.ForeColor = obj.ForeColor;
                caForm.BackColor = obj.BackColor;

                if (caForm.ShowDialog() == DialogResult.OK)
                {
                    foreach (NormeVia.CGraphicObject a in this.gManager.SelectedObjects)
                    {
                        a.ForeColor = caForm.ForeColor;
                        a.BackColor = caForm.BackColor;
                    }

                    this.grEditor.Invalidate();
                }
            }
        }

        /// <summary>
        /// Shows the grid.
        /// </summary>
        private void ShowGridItem_Click(object sender, System.EventArgs e)
        {
            this.gManager.ShowGrid = !this.gManager.ShowGrid;
            this.grEditor.Invalidate();
        }

        /// <summary>
        /// Raises the KeyPress event.
        /// </summary>
        protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Shows the about box.
        /// </summary>
        private void AboutProgramItem_Click(object sender, System.EventArgs e)
        {
            AboutProgramForm apForm = new AboutProgramForm();
            apForm.ShowDialog();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseClick"/> event.
        /// </summary>
        protected override void OnMouseClick(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Raises the double click event.
        /// </summary>
        protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
        {
            // Any drag is stopped before a dialog opens. Passing null to the handlers works
            // because neither reads sender or e.
            this.gManager.StopDragOperation();
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left && this.gManager.SelectedObjects.Count == 1)
            {
                NormeVia.CGraphicObject obj = (NormeVia.CGraphicObject)this.gManager.SelectedObjects[0];
                if (obj != null)
                {
                    if (obj is NormeVia.CTextObject)
                    {
                        this.TextPropertyItem(null, null);
                    }
                    else if (obj is NormeVia.CLineObject || obj is NormeVia.CEllipseObject || obj is NormeVia.CRectangleObject)
                    {
                        this.LinePropertyItem(null, null);
                    }
                }
            }

            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Adds the color table item.
        /// </summary>
        private void AddColorTableItem_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Adds the string table item.
        /// </summary>
        private void AddStringTableItem_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Handles the curve menu item; does nothing.
        /// </summary>
        private void CurveItem_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Splits the points.
        /// </summary>
        private void menuItem9_Click(object sender, System.EventArgs e)
        {
            this.gManager.SplitPoints();
        }

        /// <summary>
        /// Shows the points.
        /// </summary>
        private void menuItem10_Click(object sender, System.EventArgs e)
        {
            this.gManager.ShowPoints();
        }

        private void TestMenuItem_Click(object sender, System.EventArgs e)
        {
            NormeVia.ObjectsStyleSettingsForm osForm = new NormeVia.ObjectsStyleSettingsForm();

            osForm.ShowDialog();
        }

        /// <summary>
        /// Clean up any resources being used.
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.NewFile = new System.Windows.Forms.MenuItem();
            this.OpenFile = new System.Windows.Forms.MenuItem();
            this.SaveFile = new System.Windows.Forms.MenuItem();
            this.SaveFileAs = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem menuItem17 = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem menuItem18 = new System.Windows.Forms.MenuItem();
            this.AppExit = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.HideAllPointsItem = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.BringToBackItem = new System.Windows.Forms.MenuItem();
            this.BringToFrontItem = new System.Windows.Forms.MenuItem();
            this.EditMenu = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.DeleteObjectItem = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.AddLineMenu = new System.Windows.Forms.MenuItem();
            this.CurveItem = new System.Windows.Forms.MenuItem();
            this.AddRectangleMenu = new System.Windows.Forms.MenuItem();
            this.AddEllipseMenu = new System.Windows.Forms.MenuItem();
            this.AddTextMenu = new System.Windows.Forms.MenuItem();
            this.AddColorTableItem = new System.Windows.Forms.MenuItem();
            this.AddStringTableItem = new System.Windows.Forms.MenuItem();
            this.TextPropertiesItem = new System.Windows.Forms.MenuItem();
            this.LinePropertiesItem = new System.Windows.Forms.MenuItem();
            this.ColorItem = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.GridAdjustItem = new System.Windows.Forms.MenuItem();
            this.ShowGridItem = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.GridMoveItem = new System.Windows.Forms.MenuItem();
            this.ObjectWorkItem = new System.Windows.Forms.MenuItem();
            this.HelpItem = new System.Windows.Forms.MenuItem();
            this.AboutProgramItem = new System.Windows.Forms.MenuItem();
            this.MemMapItem = new System.Windows.Forms.MenuItem();
            this.CheckForUpdatesItem = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem8,
            this.EditMenu,
            this.menuItem5,
            this.MemMapItem,
            this.HelpItem});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.NewFile,
            this.OpenFile,
            this.SaveFile,
            this.SaveFileAs,
            menuItem17,
            menuItem18,
            this.AppExit});
            this.menuItem1.Text = NormeVia.CLanguageSupport._G("File");
            // 
            // NewFile
            // 
            this.NewFile.Index = 0;
            this.NewFile.Text = NormeVia.CLanguageSupport._G("New");
            this.NewFile.Click += new System.EventHandler(this.NewFile_Click);
            // 
            // OpenFile
            // 
            this.OpenFile.Index = 1;
            this.OpenFile.Text = NormeVia.CLanguageSupport._G("Open");
            this.OpenFile.Click += new System.EventHandler(this.OpenFile_Click);
            // 
            // SaveFile
            // 
            this.SaveFile.Index = 2;
            this.SaveFile.Text = NormeVia.CLanguageSupport._G("Save");
            this.SaveFile.Click += new System.EventHandler(this.SaveFile_Click);
            // 
            // SaveFileAs
            // 
            this.SaveFileAs.Index = 3;
            this.SaveFileAs.Text = NormeVia.CLanguageSupport._G("SaveAs");
            this.SaveFileAs.Click += new System.EventHandler(this.SaveFileAs_Click);
            // 
            // menuItem17
            // 
            menuItem17.Index = 4;
            menuItem17.Text = NormeVia.CLanguageSupport._G("OpenModel");
            menuItem17.Click += new System.EventHandler(this.OpenModel_Click);
            // 
            // menuItem18
            // 
            menuItem18.Index = 5;
            menuItem18.Text = NormeVia.CLanguageSupport._G("SaveModel");
            menuItem18.Click += new System.EventHandler(this.SaveModel_Click);
            // 
            // AppExit
            // 
            this.AppExit.Index = 6;
            this.AppExit.Text = NormeVia.CLanguageSupport._G("Exit");
            this.AppExit.Click += new System.EventHandler(this.AppExit_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 1;
            this.menuItem8.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.HideAllPointsItem,
            this.menuItem10});
            this.menuItem8.Text = NormeVia.CLanguageSupport._G("View");
            // 
            // HideAllPointsItem
            // 
            this.HideAllPointsItem.Index = 0;
            this.HideAllPointsItem.Text = NormeVia.CLanguageSupport._G("HideAllPoints");
            this.HideAllPointsItem.Click += new System.EventHandler(this.HideAllPointsItem_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 1;
            this.menuItem10.Text = NormeVia.CLanguageSupport._G("ShowPoints");
            this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
            // 
            // EditMenu
            // 
            this.EditMenu.Index = 2;
            this.EditMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItem4,
            this.DeleteObjectItem,
            this.TextPropertiesItem});
            this.EditMenu.Text = NormeVia.CLanguageSupport._G("Edit");
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.Text = NormeVia.CLanguageSupport._G("CancelText");
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 1;
            this.menuItem4.Text = NormeVia.CLanguageSupport._G("Repeat");
            // 
            // DeleteObjectItem
            // 
            this.DeleteObjectItem.Index = 2;
            this.DeleteObjectItem.Text = NormeVia.CLanguageSupport._G("Remove");
            this.DeleteObjectItem.Click += new System.EventHandler(this.DeleteObjectItem_Click);
            // 
            // TextPropertiesItem
            // 
            this.TextPropertiesItem.Index = 3;
            this.TextPropertiesItem.Text = NormeVia.CLanguageSupport._G("TextProperties");
            this.TextPropertiesItem.Click += new System.EventHandler(this.TextPropertyItem);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 3;
            this.menuItem9.Text = NormeVia.CLanguageSupport._G("SplitPoints");
            this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 5;
            this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.GridAdjustItem,
            this.ShowGridItem});
            this.menuItem5.Text = NormeVia.CLanguageSupport._G("Grid");
            // 
            // GridAdjustItem
            // 
            this.GridAdjustItem.Index = 0;
            this.GridAdjustItem.Text = NormeVia.CLanguageSupport._G("GridAdjustment");
            this.GridAdjustItem.Click += new System.EventHandler(this.GridAdjustItem_Click);
            // 
            // ShowGridItem
            // 
            this.ShowGridItem.Index = 1;
            this.ShowGridItem.Text = NormeVia.CLanguageSupport._G("ShowGrid");
            this.ShowGridItem.Click += new System.EventHandler(this.ShowGridItem_Click);
            // 
            // MemMapItem
            // 
            this.MemMapItem.Index = 4;
            this.MemMapItem.Text = NormeVia.CLanguageSupport._G("MemoryMap");
            this.MemMapItem.Click += new System.EventHandler(this.MemMapItem_Click);
            // 
            // HelpItem
            // 
            this.HelpItem.Index = 5;
            this.HelpItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.AboutProgramItem,
            this.CheckForUpdatesItem});
            this.HelpItem.Text = NormeVia.CLanguageSupport._G("Help");
            // 
            // AboutProgramItem
            // 
            this.AboutProgramItem.Index = 0;
            this.AboutProgramItem.Text = NormeVia.CLanguageSupport._G("AboutProgramm");
            this.AboutProgramItem.Click += new System.EventHandler(this.AboutProgramItem_Click);
            // 
            // CheckForUpdatesItem
            // 
            this.CheckForUpdatesItem.Enabled = false;
            this.CheckForUpdatesItem.Index = 0;
            this.CheckForUpdatesItem.Text = NormeVia.CLanguageSupport._G("CheckForUpdates");
            this.CheckForUpdatesItem.Click += new System.EventHandler(this.CheckForUpdatesItem_Click);
            // 
            // MnemoSchemaEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(667, 481);
            this.Menu = this.mainMenu1;
            this.Name = "MnemoSchemaEditor";
            this.Text = "";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Opens the memory map editor, unless it is open already.
        /// </summary>
        private void MemMapItem_Click(object sender, System.EventArgs e)
        {
            // The editor is modeless, and a second click while it is open does nothing.
            if (this._MemMapEditForm == null)
            {
                this._MemMapEditForm = new MemMapEditForm(this.gManager);
                this._MemMapEditForm.Visible = true;
                this._MemMapEditForm.Disposed += _MemMapEditForm_Disposed;
            }
        }

        /// <summary>
        /// Called when memory mapping edit form disposed.
        /// </summary>
        void _MemMapEditForm_Disposed(object sender, System.EventArgs e)
        {
            // Unsubscribing and clearing the field lets the next click open a fresh editor.
            this._MemMapEditForm.Disposed -= _MemMapEditForm_Disposed;
            this._MemMapEditForm = null;
        }
    }
}
