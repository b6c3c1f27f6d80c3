/*
 * Lets the user save, load, remove and step through named MDI window layouts, each kept as a .usv
 * text file in the "UsersViewDir" directory. The constructor builds a left-docked navigation bar
 * and menu entries in the main frame. It then fills the dialog's FileList and the bar's
 * UserviewCombo from that directory in the same order, so an index in one names the same layout in
 * the other. Choosing a layout in either control, or with the previous/next buttons, ends in
 * LoadButton_Click and LoadMDIChilds, which move, open and close child frames to match the file.
 * SaveMDIChilds writes the matching format, and FixedWindows, driven by OnUserChanged once
 * PostInitialize has hooked it up, strips or restores window borders.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SCADATools;
using DalreVia;
using Run;
using GarraLio;

namespace MDIArhitech
{
	/// <summary>
    /// Диалог настройки размещения MDI дочерних окон
	/// </summary>
	public class MDIChildsAdjustmentForm : System.Windows.Forms.Form
	{
        #region Help classes
        /// <summary>
        /// One frame record read back from a .usv file. rect is a public field of this class, so
        /// HandleParameters can set rect.X and the other members one by one; a Rectangle property
        /// would hand back a copy and the assignment would not compile.
        /// </summary>
        public class MDICHILDPARAMCLASS
        {
            public CGuid guid;
            /// <summary>
            /// Screen geometry from the "#X,Y" and "#Width,Height" lines; LoadMDIChilds copies its
            /// Left, Top, Width and Height onto the matching child frame.
            /// </summary>
            public Rectangle rect;
            /// <summary>
            /// Filled from "#DocumentNumber" but not read anywhere in this class.
            /// </summary>
            public int DocNumber;
        };
        #endregion

        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListBox FileList;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button LoadButton;
		private System.Windows.Forms.Button SaveButton;
		private System.Windows.Forms.Button SaveAsButton;
		private System.Windows.Forms.Button RemoveButton;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		/// <summary>
		/// Application passed to the constructor; directory lookups, MDI child lists and file paths
		/// go through it, while App and MainWnd read the static CSCADAApp.App.
		/// </summary>
		private CSCADAApp _ref2App;
		private string _UserViewName;
        private DockedControlButton UserviewBtn;
        private DockedControlButton NavigateBtn;
        private DockedControlButton PredViewBtn;
        private DockedControlButton NextViewBtn;
        private DockedControlButton FixateWindowsBtn;
        /// <summary>
        /// Created in CreateNavigationBar; OnUserChanged enables or disables them together with the
        /// matching toolbar buttons.
        /// </summary>
        protected MenuItem _NavigationMenuItem;
        protected MenuItem _UserViewMenuItem;
        /// <summary>
        /// Its Checked state is the stored value of FixedWindows, so it must exist before that
        /// property is read or set.
        /// </summary>
        protected MenuItem _FixateWindowsMenuItem;
        DockedControlButton _SoundSettingsBtn;
        protected MenuItem _SoundSettingsItem;

        /// <summary>
        /// <see cref="Dispose"/>
        /// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only on an explicit Dispose call are the designer components released; from a
			// finalizer, managed objects are left alone.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #region Windows Form Designer generated code



        /// <summary>
        /// Captions come from CLanguageSupport._G lookups. OKBtn and CancelBtn have no Click
        /// handlers: their DialogResult values alone close the modal dialog and become the result
        /// of Show.
        /// </summary>
        private void InitializeComponent()
		{
            this.FileList = new System.Windows.Forms.ListBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.LoadButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.SaveAsButton = new System.Windows.Forms.Button();
            this.RemoveButton = new System.Windows.Forms.Button();
            this.OKBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // FileList
            // 
            this.FileList.BackColor = System.Drawing.Color.RoyalBlue;
            this.FileList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.FileList.ForeColor = System.Drawing.SystemColors.Menu;
            this.FileList.FormattingEnabled = true;
            this.FileList.IntegralHeight = false;
            this.FileList.Location = new System.Drawing.Point(6, 19);
            this.FileList.Name = "FileList";
            this.FileList.Size = new System.Drawing.Size(308, 395);
            this.FileList.TabIndex = 0;
            this.FileList.SelectedIndexChanged += new System.EventHandler(this.FileList_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.FileList);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.Menu;
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(320, 420);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = CLanguageSupport._G("FileList");
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // LoadButton
            // 
            this.LoadButton.ForeColor = System.Drawing.SystemColors.Menu;
            this.LoadButton.Location = new System.Drawing.Point(347, 31);
            this.LoadButton.Name = "LoadButton";
            this.LoadButton.Size = new System.Drawing.Size(144, 23);
            this.LoadButton.TabIndex = 2;
            this.LoadButton.Text = CLanguageSupport._G("Load");
            this.LoadButton.UseVisualStyleBackColor = true;
            this.LoadButton.Click += new System.EventHandler(this.LoadButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.ForeColor = System.Drawing.SystemColors.Menu;
            this.SaveButton.Location = new System.Drawing.Point(347, 60);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(144, 23);
            this.SaveButton.TabIndex = 3;
            this.SaveButton.Text = CLanguageSupport._G("Save");
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // SaveAsButton
            // 
            this.SaveAsButton.ForeColor = System.Drawing.SystemColors.Menu;
            this.SaveAsButton.Location = new System.Drawing.Point(347, 90);
            this.SaveAsButton.Name = "SaveAsButton";
            this.SaveAsButton.Size = new System.Drawing.Size(144, 23);
            this.SaveAsButton.TabIndex = 4;
            this.SaveAsButton.Text = CLanguageSupport._G("SaveAs");
            this.SaveAsButton.UseVisualStyleBackColor = true;
            this.SaveAsButton.Click += new System.EventHandler(this.SaveAsButton_Click);
            // 
            // RemoveButton
            // 
            this.RemoveButton.ForeColor = System.Drawing.SystemColors.Menu;
            this.RemoveButton.Location = new System.Drawing.Point(347, 120);
            this.RemoveButton.Name = "RemoveButton";
            this.RemoveButton.Size = new System.Drawing.Size(144, 23);
            this.RemoveButton.TabIndex = 5;
            this.RemoveButton.Text = CLanguageSupport._G("Remove");
            this.RemoveButton.UseVisualStyleBackColor = true;
            this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
            // 
            // OKBtn
            // 
            this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKBtn.ForeColor = System.Drawing.SystemColors.Menu;
            this.OKBtn.Location = new System.Drawing.Point(347, 373);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Size = new System.Drawing.Size(144, 23);
            this.OKBtn.TabIndex = 6;
            this.OKBtn.Text = CLanguageSupport._G("ОКText");
            this.OKBtn.UseVisualStyleBackColor = true;
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.ForeColor = System.Drawing.SystemColors.Menu;
            this.CancelBtn.Location = new System.Drawing.Point(347, 402);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(144, 23);
            this.CancelBtn.TabIndex = 7;
            this.CancelBtn.Text = CLanguageSupport._G("CancelText");
            this.CancelBtn.UseVisualStyleBackColor = true;
            // 
            // MDIChildsAdjustmentForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.BackColor = System.Drawing.Color.RoyalBlue;
            this.ClientSize = new System.Drawing.Size(503, 447);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.RemoveButton);
            this.Controls.Add(this.SaveAsButton);
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.LoadButton);
            this.Controls.Add(this.groupBox1);
            this.ForeColor = System.Drawing.SystemColors.Menu;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MDIChildsAdjustmentForm";
            this.Opacity = 0.95D;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = CLanguageSupport._G("WindowsDislocationSettings");
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MDIChildsAdjustmentForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion
        #region  Properties
        /// <summary>
        /// Setting a name that has a file selects it in FileList and loads it at once. A null name
        /// still builds the path "&lt;dir&gt;\.usv", but the null check then skips the load.
        /// </summary>
        public string UserViewName
        {
            get { return _UserViewName; }
            set
            {
                string Name = value;
                _UserViewName = Name;
                Name = _ref2App.DirectoryManager.FilePath("UsersViewDir", Name + ".usv");
                if (_UserViewName != null && File.Exists(Name))
                {
                    // Selecting the item also raises FileList_SelectedIndexChanged, which syncs
                    // the combo; the explicit load below then applies the file again.
                    FileList.SelectedItem = _UserViewName;
                    LoadMDIChilds(Name);
                }
            }
        }

        /// <summary>
        /// Static application instance, used by the bar and menu code, which runs before
        /// Initialize.
        /// </summary>
        protected CSCADAApp App
        {
            get
            {
                return CSCADAApp.App;
            }
        }
        protected CSCADAMainFrame MainWnd
        {
            get
            {
                return (CSCADAMainFrame)CSCADAApp.App.MainWnd;
            }
        }
        protected CDirectoryManager DirectoryManager
        {
            get
            {
                return App.DirectoryManager;
            }
        }
        /// <summary>
        /// Left-docked bar holding the navigation buttons and UserviewCombo; the constructor hands
        /// it to the main frame's tool strip container.
        /// </summary>
        public DockedControl ToolStripBar
        {
            get
            {
                return _ToolStripBar;
            }
        }
        #endregion
        #region 	overrides
        /// <summary>
        /// Toolbar twin of FileList. Its items must stay in the same order as FileList, because
        /// OnComboSelectedIndexChanged copies its index straight across.
        /// </summary>
        private ComboBox UserviewCombo = new ComboBox();
        #endregion
        #region forms controls

        DockedControl _ToolStripBar = new DockedControl();

        #endregion


        /// <summary>
        /// Order matters: the controls must exist before CreateNavigationBar adds menus and
        /// buttons, and Initialize runs last so the lists are filled and the combo's Sorted flag,
        /// which CreateNavigationBar sets to true, is reset.
        /// </summary>
        public MDIChildsAdjustmentForm(CSCADAApp ref2App)
        {
            InitializeComponent();
            _ref2App = ref2App;
            CreateNavigationBar();
            ((CSCADAMainFrame)CWinApp.App.MainWnd).AddControl2ToolStripContainer(ToolStripBar, enmDockSite.Left, new Guid("dabee6d2-259d-435b-bbff-18e8ae685b9f"));
            Initialize();
        }

        /// <summary>
        /// Called separately after construction; until then user changes do not touch the bar or
        /// menus.
        /// </summary>
        public void PostInitialize()
        {
            App.DBManager.UserChanged += new MainDataBase.UserChangedDelegate(OnUserChanged);
        }

        /// <summary>
        /// Access above 1 disables the window controls and forces FixedWindows on; any lower value
        /// re-enables them and sets FixedWindows off. Both branches then call
        /// MainWnd.DoFullScreenMode. For example, access 2 locks the windows and access 1 unlocks
        /// them.
        /// </summary>
        private void OnUserChanged(string user, int access)
        {
            if (access > 1)//access is not user can look everyone
            {
                NavigateBtn.Enabled = false;
                UserviewBtn.Enabled = false;
                FixateWindowsBtn.Enabled = false;
                _SoundSettingsBtn.Enabled = false;
                if (_NavigationMenuItem != null)
                {
                    _NavigationMenuItem.Enabled = false;
                    _UserViewMenuItem.Enabled = false;
                    // Assigned before the lock menu item is disabled. The setter returns early if
                    // a child is maximized or the state is already true.
                    FixedWindows = true;
                    _FixateWindowsMenuItem.Enabled = false;
                    _SoundSettingsItem.Enabled = false;
                    MainWnd.DoFullScreenMode();
                }
            }
            else
            {
                NavigateBtn.Enabled = true;
                UserviewBtn.Enabled = true;
                FixateWindowsBtn.Enabled = true;
                _SoundSettingsBtn.Enabled = true;
                if (_NavigationMenuItem != null)
                {
                    _NavigationMenuItem.Enabled = true;
                    _UserViewMenuItem.Enabled = true;
                    _FixateWindowsMenuItem.Enabled = true;
                    FixedWindows = false;
                    _SoundSettingsItem.Enabled = true;
                    MainWnd.DoFullScreenMode();
                }
            }
        }

        /// <summary>
        /// Rebuilds both lists from the .usv files on disk. It runs again after Save As or Remove
        /// and whenever the dialog opens, so both lists follow the directory.
        /// </summary>
        public void Initialize()
        {
            FileList.Items.Clear();
            UserviewCombo.Items.Clear();
            // Turns off the combo's own sorting that CreateNavigationBar switched on. This keeps
            // combo indices equal to FileList indices, since both get the same sorted array in the
            // same order.
            UserviewCombo.Sorted = false;
            string[] files = System.IO.Directory.GetFiles(_ref2App.DirectoryManager.Get("UsersViewDir"), "*.usv");
            // Name order, as the previous/next buttons step through it (the file system may list in any order).
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                // Strips the extension and then the folder, for example "D:\views\Shift A.usv"
                // becomes "D:\views\Shift A" and then "Shift A".
                string FileName = file.Substring(0, file.LastIndexOf("."));
                string ResultingName = FileName.Substring(FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
                FileList.Items.Add(ResultingName);
                UserviewCombo.Items.Add(ResultingName);
            }
        }

        /// <summary>
        /// Builds the left toolbar (navigation, lock, view settings, previous, next, view combo,
        /// sounds) and the matching menu entries under MainWnd.AdjustmentsItem.
        /// </summary>
        private void CreateNavigationBar()
        {
            ToolStripBar.BackColor = Color.RoyalBlue;
            ToolStripBar.ForeColor = Color.White;

            // Image is reused for every button. When a bitmap fails to load, the empty catch keeps
            // the last loaded image, so that button shows the previous button's icon, or none if
            // nothing has loaded yet.
            System.Drawing.Image Image = null;
            try
            {
                Image = new Bitmap(DirectoryManager.FilePath("PicturesDir", @"Navigation.ico"));
            }
            catch { }
            NavigateBtn = new DockedControlButton("", CLanguageSupport._G("Navigation"), Image, 0);
            NavigateBtn.Click += new EventHandler(OnNavigateButtonClick);
            try
            {
                Image = new Bitmap(DirectoryManager.FilePath("PicturesDir", @"knopka.png"));
            }
            catch { }
            FixateWindowsBtn = new DockedControlButton("", CLanguageSupport._G("LockWindows"), Image, 0);
            FixateWindowsBtn.Click += new EventHandler(OnFixateButtonClick);

            try
            {
                Image = new Bitmap(DirectoryManager.FilePath("PicturesDir", @"NaviAdjust.ico"));
            }
            catch { }
            UserviewBtn = new DockedControlButton("", CLanguageSupport._G("UserViewSettings"), Image, 0);
            UserviewBtn.Click += new EventHandler(OnUserViewAdjustment);

            try
            {
                Image = new Bitmap(DirectoryManager.FilePath("PicturesDir", @"Arrow_left.bmp"));
            }
            catch { }
            PredViewBtn = new DockedControlButton("", CLanguageSupport._G("PreviousView"), Image, 0);
            PredViewBtn.Click += new EventHandler(OnLookPredView);

            try
            {
                Image = new Bitmap(DirectoryManager.FilePath("PicturesDir", @"Arrow_right.bmp"));
            }
            catch { }
            NextViewBtn = new DockedControlButton("", CLanguageSupport._G("NextView"), Image, 0);
            NextViewBtn.Click += new EventHandler(OnLookNextView);

            UserviewCombo.Name = "";
            UserviewCombo.ForeColor = CWinApp.App.MainWnd.ForeColor;
            UserviewCombo.BackColor = CWinApp.App.MainWnd.BackColor;
            UserviewCombo.FlatStyle = FlatStyle.Flat;
            UserviewCombo.SelectedIndexChanged += new EventHandler(OnComboSelectedIndexChanged);
            UserviewCombo.Sorted = true;
            UserviewCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            UserviewCombo.Size = new System.Drawing.Size(270, UserviewCombo.Size.Height);
            
            try
            {
                Image = new Bitmap(DirectoryManager.FilePath("PicturesDir", @"Sounds.ico"));
            }
            catch { }
            _SoundSettingsBtn = new DockedControlButton("", CLanguageSupport._G("SoundSettings"), Image, 0);
            _SoundSettingsBtn.Click += new EventHandler(OnSoundsAdjustment);

            ToolStripBar.Add(NavigateBtn, FixateWindowsBtn, UserviewBtn, PredViewBtn, NextViewBtn, UserviewCombo, _SoundSettingsBtn);

            // Sound settings stay disabled when the diagnostic sound cannot be played.
            if (!FXSoundPlayer.SoundPlayer.TryDiagnosticSound())
                _SoundSettingsBtn.Enabled = false;

            // Navigation, lock and user-view items go into this submenu, while the sound item is
            // added directly to AdjustmentsItem.
            MenuItem OperationsWithWindowsMenuItem = new MenuItem(CLanguageSupport._G("OperationsWithWindows"));
            MainWnd.AdjustmentsItem.Menu.MenuItems.Add(OperationsWithWindowsMenuItem);

            _NavigationMenuItem = new MenuItem(CLanguageSupport._G("Navigation"));
            _NavigationMenuItem.Click += new EventHandler(OnNavigateButtonClick);
            OperationsWithWindowsMenuItem.MenuItems.AddRange(new MenuItem[] { _NavigationMenuItem });

            _FixateWindowsMenuItem = new MenuItem(CLanguageSupport._G("LockWindows"));
            _FixateWindowsMenuItem.Click += new EventHandler(OnFixateButtonClick);
            OperationsWithWindowsMenuItem.MenuItems.AddRange(new MenuItem[] { _FixateWindowsMenuItem });

            _UserViewMenuItem = new MenuItem(CLanguageSupport._G("UserView"));
            _UserViewMenuItem.Click += new EventHandler(OnUserViewAdjustment);
            OperationsWithWindowsMenuItem.MenuItems.AddRange(new MenuItem[] { _UserViewMenuItem });

            _SoundSettingsItem = new MenuItem(CLanguageSupport._G("SoundSettings"));
            _SoundSettingsItem.Click += new EventHandler(OnSoundsAdjustment);
            MainWnd.AdjustmentsItem.Menu.MenuItems.AddRange(new MenuItem[] { _SoundSettingsItem });
        }

        /// <summary>
        /// Index-based sync: selecting combo entry 3 selects FileList entry 3, then loads that
        /// layout. This relies on both lists holding the same names in the same order.
        /// </summary>
        private void OnComboSelectedIndexChanged(object o, EventArgs ea)
        {
            // A cleared combo raises the event with no selection, and nothing is loaded then.
            if (UserviewCombo.SelectedItem == null) return;
            FileList.SelectedIndex = UserviewCombo.SelectedIndex;
            LoadButton_Click(null, null);
        }

        private void OnFixateButtonClick(object o, EventArgs ea)
        {
            if (!FixedWindows)
            {
                FixedWindows = true;
            }
            else
            {
                FixedWindows = false;
            }
        }

        private int _OldCaptionHeight = -1;
        private int _OldBorderSize = -1;
        /// <summary>
        /// The getter reads the lock menu item's Checked flag. The setter does nothing while a
        /// child is maximized or when the value is unchanged, so repeated sets are harmless.
        /// </summary>
        public bool FixedWindows
        {
            get { return _FixateWindowsMenuItem.Checked; }
            set
            {
                if (CustomChildFrame.IsMaximized)
                    return;

                if (_FixateWindowsMenuItem.Checked == value)
                    return;

                _FixateWindowsMenuItem.Checked = value;
                if (_FixateWindowsMenuItem.Checked)
                {
                    _FixateWindowsMenuItem.Text = CLanguageSupport._G("UnlockWindows");
                    CChildFrame[] Childs = MainWnd.GetMDIChilds();
                    foreach (CChildFrame ch in Childs)
                    {
                        // The original border and caption are captured from the first child only
                        // while the saved size is still the -1 start value or 0. Later locks keep
                        // that first capture, which unlocking then restores to every child.
                        if ((_OldBorderSize == 0) || (_OldBorderSize == -1))
                        {
                            _OldBorderSize = ch.BorderSize;
                            _OldCaptionHeight = ch.CaptionHeight;
                        }
                        ch.BorderSize = 0;
                        ch.CaptionHeight = 0;
                        ch.Width = ch.Width;
                    }


                    // RectangleToScreen keeps the size, so the differences are the main window's
                    // frame thickness. For example, Width 1000 and a client width of 984 add 16,
                    // and the window then drops its border, so the client area keeps its size.
                    Rectangle BorderRect = new Rectangle(MainWnd.Left, MainWnd.Top, MainWnd.Width, MainWnd.Height);
                    BorderRect = MainWnd.RectangleToScreen(BorderRect);
                    Rectangle ClientRect = MainWnd.RectangleToScreen(MainWnd.ClientRectangle);
                    MainWnd.Width += BorderRect.Width - ClientRect.Width;
                    MainWnd.Height += BorderRect.Height - ClientRect.Height;
                    MainWnd.FormBorderStyle = FormBorderStyle.None;
                }
                else
                {
                    _FixateWindowsMenuItem.Text = CLanguageSupport._G("LockWindows");
                    CChildFrame[] Childs = MainWnd.GetMDIChilds();
                    foreach (CChildFrame ch in Childs)
                    {
                        ch.BorderSize = _OldBorderSize;
                        ch.CaptionHeight = _OldCaptionHeight;
                        ch.Width = ch.Width;
                    }

                    // The border is restored before measuring, so the difference now includes the
                    // frame and the window shrinks back by the same amount it grew when locked.
                    MainWnd.FormBorderStyle = FormBorderStyle.Sizable;

                    Rectangle BorderRect = new Rectangle(MainWnd.Left, MainWnd.Top, MainWnd.Width, MainWnd.Height);
                    BorderRect = MainWnd.RectangleToScreen(BorderRect);
                    Rectangle ClientRect = MainWnd.RectangleToScreen(MainWnd.ClientRectangle);
                    MainWnd.Width -= (BorderRect.Width - ClientRect.Width);
                    MainWnd.Height -= (BorderRect.Height - ClientRect.Height);
                }
            }
        }

        /// <summary>
        /// Steps one layout forward in FileList order and loads it. With no selection (index -1),
        /// it selects and loads the first entry; at the last entry it does nothing.
        /// </summary>
        private void OnLookNextView(object o, EventArgs ea)
        {
            if ((FileList.SelectedIndex + 1) >= FileList.Items.Count)
                return;

            FileList.SelectedIndex = FileList.SelectedIndex + 1;
            LoadButton_Click(null, null);
        }

        private void OnLookPredView(object o, EventArgs ea)
        {
            // Taken together, this returns whenever the selected index is below 1: at the first
            // entry, or with no selection.
            if (((FileList.SelectedIndex - 1) < 0) && ((FileList.SelectedIndex - 1) < FileList.Items.Count))
                return;

            FileList.SelectedIndex = FileList.SelectedIndex - 1;
            LoadButton_Click(null, null);
        }

        /// <summary>
        /// Hides Form.Show: it refreshes the file list, then shows the dialog modally and returns
        /// OK or Cancel.
        /// </summary>
        public DialogResult Show()
        {
            Initialize();
            return ShowDialog();
        }

        private void OnUserViewAdjustment(object sender, EventArgs ea)
        {
            Show();
        }

        private void OnSoundsAdjustment(object sender, EventArgs ea)
        {
            App.SoundManager.ShowForm();
        }

        private void groupBox1_Enter(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// With no selection, the name becomes ".usv" and File.Exists fails, so nothing happens.
        /// Exceptions thrown while parsing or applying the file, such as a bad number, are caught
        /// here and shown with the full path.
        /// </summary>
        private void LoadButton_Click(object sender, System.EventArgs e)
        {
            string FileName = (string)FileList.SelectedItem;
            FileName += ".usv";
            FileName = _ref2App.DirectoryManager.FilePath("UsersViewDir", FileName);
            try
            {
                if (File.Exists(FileName))
                {
                    LoadMDIChilds(FileName);
                }
            }
            catch
            {
                MessageBox.Show(CLanguageSupport._G("ErrorUserViewLoading") + " " + FileName + "!");
            }
        }

        /// <summary>
        /// Overwrites only a layout that already has a file, after the user confirms; with no
        /// existing file nothing is written.
        /// </summary>
        private void SaveButton_Click(object sender, System.EventArgs e)
        {
            string FileName = (string)FileList.SelectedItem;
            FileName += ".usv";
            FileName = _ref2App.DirectoryManager.FilePath("UsersViewDir", FileName);
            try
            {
                if (File.Exists(FileName))
                {
                    DialogResult res = MessageBox.Show(CLanguageSupport._G("ThisViewAlreadyExists"), CLanguageSupport._G("Saving"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                    if (res == DialogResult.Cancel)
                        return;

                    SaveMDIChilds(FileName);
                }
            }
            catch
            {
                MessageBox.Show(CLanguageSupport._G("ErrorUserViewSaving") + " " + FileName + "!");
            }
        }

        /// <summary>
        /// After writing the chosen file, the lists are rebuilt so a new name in the directory
        /// shows up in FileList and the combo.
        /// </summary>
        private void SaveAsButton_Click(object sender, System.EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = _ref2App.DirectoryManager.Get("UsersViewDir");
            sfd.Filter = "usv files (*.usv)|*.usv|All files (*.usv)|*.usv";
            sfd.FilterIndex = 2;
            sfd.RestoreDirectory = true;
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                SaveMDIChilds(sfd.FileName);
                this.Initialize();
            }
        }

        /// <summary>
        /// Deletes the selected layout's file after confirmation, then rebuilds both lists, which
        /// clears the current selection.
        /// </summary>
        private void RemoveButton_Click(object sender, System.EventArgs e)
        {
            string FileName = (string)FileList.SelectedItem;
            FileName += ".usv";
            FileName = _ref2App.DirectoryManager.FilePath("UsersViewDir", FileName);
            try
            {
                if (File.Exists(FileName))
                {
                    DialogResult res = MessageBox.Show(CLanguageSupport._G("WishToRemoveUserView"), CLanguageSupport._G("Removing"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                    if (res == DialogResult.Cancel)
                        return;

                    File.Delete(FileName);
                    Initialize();
                }
            }
            catch
            {
                MessageBox.Show(CLanguageSupport._G("ErrorUserViewRemoving") + " " + FileName + "!");
            }
        }

        /// <summary>
        /// Copying the index into the combo raises its SelectedIndexChanged when the index changes,
        /// so clicking an entry in the list loads that layout through OnComboSelectedIndexChanged.
        /// </summary>
        private void FileList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string FileName = (string)FileList.SelectedItem;
            _UserViewName = FileName;
            FileName += ".usv";
            UserviewCombo.SelectedIndex = FileList.SelectedIndex;
        }

        /// <summary>
        /// One frame block, for example "#ManagerInfo=Frame&amp;View", "#Frame=&lt;caption&gt;",
        /// "#ViewGuid=...", "#DocumentNumber=1", "#X,Y=10,20", "#Width,Height=640,480",
        /// "#EndFrame". The document number is always written as 1.
        /// </summary>
        protected void SaveFrameParams(StreamWriter sw, CChildFrame cf)
        {
            sw.WriteLine("#ManagerInfo=" + @"Frame&View");
            sw.WriteLine("#Frame=" + cf.Text);
            sw.WriteLine("#ViewGuid=" + cf.guid.ToString());
            sw.WriteLine("#DocumentNumber=" + (1).ToString());
            sw.WriteLine("#X,Y=" + cf.Left.ToString() + "," + cf.Top.ToString());
            sw.WriteLine("#Width,Height=" + cf.Width.ToString() + "," + cf.Height.ToString());
            sw.WriteLine("#EndFrame");
        }
        /// <summary>
        /// Keys not listed here, such as "#Frame", "#ManagerInfo" and the header keys, are ignored.
        /// Int32.Parse throws on text that is not a number, and nothing here catches it.
        /// </summary>
        protected void HandleParameters(string ParamName, string sValue, MDICHILDPARAMCLASS MDIcs)
        {
            switch (ParamName)
            {
                case "#ViewGuid":
                    MDIcs.guid = new CGuid(sValue);
                    break;
                case "#DocumentNumber":
                    MDIcs.DocNumber = Int32.Parse(sValue);
                    break;
                case "#X,Y":
                    {
                        // Splits at the last comma: "10,20" gives i = 2, X = 10 and Y = 20. A
                        // leading minus, as in "-5,20", parses too.
                        int i = sValue.LastIndexOf(",");
                        MDIcs.rect.X = Int32.Parse(sValue.Substring(0, i));
                        MDIcs.rect.Y = Int32.Parse(sValue.Substring(i + 1));
                    }
                    break;
                case "#Width,Height":
                    {
                        int i = sValue.LastIndexOf(",");
                        MDIcs.rect.Width = Int32.Parse(sValue.Substring(0, i));
                        MDIcs.rect.Height = Int32.Parse(sValue.Substring(i + 1));
                    }
                    break;
            }
        }
        /// <summary>
        /// Reads one frame block after its "#ManagerInfo" line. If the next line holds no
        /// "#Frame=", that one line is consumed and the record stays empty. Otherwise it reads up
        /// to "#EndFrame" or the end of the stream. It returns true in every case.
        /// </summary>
        public virtual bool LoadParams(StreamReader sr, MDICHILDPARAMCLASS cs)
        {
            string key, value;
            string str = sr.ReadLine();
            if (str != null && str.Contains("#Frame="))
            {
                CSCADAApp.GetSParams(str, out key, out value);
                HandleParameters(key, value, cs);
                while (true)
                {
                    // Read all parameters from file
                    string s = sr.ReadLine();
                    if (s == null || s == "#EndFrame")
                        break;
                    CSCADAApp.GetSParams(s, out key, out value);
                    HandleParameters(key, value, cs);
                }
            }
            return true;
        }
        /// <summary>
        /// Makes the open MDI children match the layout file. It moves frames whose guid appears in
        /// the file, creates listed frames that are not open, and finally closes every child the
        /// file does not list.
        /// </summary>
        public void LoadMDIChilds(string s)
        {
            if (!File.Exists(s))//file is not present
                return;

            CChildFrame[] ActualChilds = _ref2App.MainWnd.GetMDIChilds();
            ArrayList params_ = new ArrayList();
            MDICHILDPARAMCLASS MDIcs = null;
            using (StreamReader sr = new StreamReader(s))
            {
                // The first three lines are the header written by SaveMDIChilds. HandleParameters
                // ignores their keys, so their culture-dependent date and version text never has
                // to parse.
                MDIcs = new MDICHILDPARAMCLASS();
                String key, value;
                string str = sr.ReadLine();
                CSCADAApp.GetSParams(str, out key, out value);
                HandleParameters(key, value, MDIcs);
                str = sr.ReadLine();
                CSCADAApp.GetSParams(str, out key, out value);
                HandleParameters(key, value, MDIcs);
                str = sr.ReadLine();
                CSCADAApp.GetSParams(str, out key, out value);
                HandleParameters(key, value, MDIcs);

                // Every "#ManagerInfo" line opens a frame block, which LoadParams reads up to
                // "#EndFrame". Any other line between blocks is ignored. Reading stops at "#End
                // Model", the last line SaveMDIChilds writes, or at the end of a file cut short.
                while (true)
                {
                    str = sr.ReadLine();
                    if (str == null || str == "#End Model")
                        break;
                    CSCADAApp.GetSParams(str, out key, out value);
                    if (key == "#ManagerInfo")
                    {
                        MDIcs = new MDICHILDPARAMCLASS();
                        LoadParams(sr, MDIcs);
                        params_.Add(MDIcs);
                    }
                }

                bool[] res = new bool[params_.Count];
                for (int i = 0; i < res.Length; i++)
                    res[i] = false;

                // Every record with a matching guid moves the frame, so when a guid appears twice
                // the later record wins. The res flags mark records that already matched an open
                // frame.
                for (int k = 0; k < ActualChilds.Length; k++)
                {
                    for (int j = 0; j < params_.Count; j++)
                    {
                        MDIcs = (MDICHILDPARAMCLASS)params_[j];
                        if (MDIcs.guid == ActualChilds[k].guid)
                        {
                            res[j] = true;
                            ActualChilds[k].Left = MDIcs.rect.Left;
                            ActualChilds[k].Top = MDIcs.rect.Top;
                            ActualChilds[k].Width = MDIcs.rect.Width;
                            ActualChilds[k].Height = MDIcs.rect.Height;
                        }
                    }
                }
                for (int j = 0; j < params_.Count; j++)
                {
                    if (!res[j])
                    {
                        MDIcs = (MDICHILDPARAMCLASS)params_[j];
                        try
                        {
                            CChildFrame ChildFrm = null;
                            // A missing frame is created in the active document. If there is no
                            // active document, the record is skipped; otherwise the frame is
                            // fetched and placed, or a message is logged when it cannot be found.
                            if (!CWinApp.App.DocManager.IsFramePresent(MDIcs.guid))
                            {
                                CWinApp.App.DocManager.CreateChildFrame(CWinApp.App.DocManager.ActiveDocument, MDIcs.guid, true);
                            }
                            if (CWinApp.App.DocManager.ActiveDocument == null)
                                continue;
                            ChildFrm = CWinApp.App.DocManager.ActiveDocument.GetFrame(MDIcs.guid);
                            if (ChildFrm == null)
                            {
                                // create error event
                                App.AddMessage(FormerAlarmClass.Levels.ПравкаПользовательскогоВида, DateTime.Now);
                            }
                            if (ChildFrm != null)
                            {
                                ChildFrm.Left = MDIcs.rect.Left;
                                ChildFrm.Top = MDIcs.rect.Top;
                                ChildFrm.Width = MDIcs.rect.Width;
                                ChildFrm.Height = MDIcs.rect.Height;
                            }
                        }
                        catch
                        {
                            CSCADAApp.Log.WriteLine(CLanguageSupport._G("ErrorWindowCreationWithID") + "  " + MDIcs.guid.ToString() + "!");
                        }
                    }
                }
                // Fetched again so frames created above are counted and kept.
                ActualChilds = _ref2App.MainWnd.GetMDIChilds();

                for (int i = 0; i < ActualChilds.Length; i++)
                {
                    bool remove = true;
                    for (int j = 0; j < params_.Count; j++)
                    {
                        MDIcs = (MDICHILDPARAMCLASS)params_[j];
                        if (MDIcs.guid == ActualChilds[i].guid)
                        {
                            remove = false;
                            break;
                        }
                    }
                    if (remove)//if the window must be closed since user view does not contain it
                    {
                        ActualChilds[i].Close();
                    }
                }
            }
        }
        /// <summary>
        /// Overwrites the file with three header lines, one SaveFrameParams block per current MDI
        /// child, and the "#End Model" line that ends LoadMDIChilds' read loop.
        /// </summary>
        public void SaveMDIChilds(string s)
        {
            using (StreamWriter sw = new StreamWriter(s))
            {
                sw.WriteLine("#DateTime=" + DateTime.Now);
                sw.WriteLine("#Version=" + (0.79f).ToString());
                sw.WriteLine("#Rights=" + @"Copyrights: All Rights Reserved by Jane Roe, 2006 (C) ");
                CChildFrame[] childs = _ref2App.MainWnd.GetMDIChilds();
                foreach (CChildFrame ch in childs)
                {
                    SaveFrameParams(sw, ch);
                }
                sw.WriteLine("#End Model");
            }
        }

        private void MDIChildsAdjustmentForm_Load(object sender, System.EventArgs e)
		{
		
		}
        /// <summary>
        /// Opens a ClientScrollPanel on the main window; this is shared by the toolbar button and
        /// the Navigation menu item.
        /// </summary>
        protected void OnNavigateButtonClick(object sender, EventArgs e)
        {
            new ClientScrollPanel(App.MainWnd);
        }
	}
}
