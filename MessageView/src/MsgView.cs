/*
 * A resizable panel that sits in the main frame, shows journal messages in a four-column list and
 * remembers its height between sessions. The constructor builds the list, hooks FlushMessages to
 * the application's MessageFlush event and restores the saved height from msgview.cfg. Each flush
 * adds rows, takes text and colour from the environment object, and trims old rows once there are
 * more than 300. Dragging with the left button on the thin strip above the list changes the
 * panel's height, which is kept between 10 and 800. On disposal the alarm handler is detached and
 * the height is written back to the same file.
 */
using System;
using System.Collections;
using System.Linq;
using SCADATools;
using DalreVia;
using GarraLio;
using System.Windows.Forms;
using System.Data;

using System.Drawing;
using System.ComponentModel;

namespace MessageView
{
    /// <summary>
    /// Класс просмотра сообшений из журнала событий
    /// </summary>
    public partial class MsgView : Panel
    {
        private SCADATools.CSCADAApp App { get { return (SCADATools.CSCADAApp)CWinApp.App; } }
        private SCADATools.CSCADAMainFrame MainFrame { get { return (SCADATools.CSCADAMainFrame)((CSCADAApp)CWinApp.App).MainWnd; } }

        protected ListView _MsgListView;

        /// <summary>
        /// Turns a message code and source into display text and a row colour for FlushMessages.
        /// </summary>
        private MSGViewEnvironment _ref2Environment;


        #region ManageSize
        private Splitter _Splitter = new Splitter();
        private Point ScrMouseLocation;
        private Point ScrMouseOldLocation;
        private int _OldHeight;

        /// <summary>
        /// Running row number that starts at 1 and goes up once per message. Trimming rows does not
        /// reset it, so numbers keep rising across trims.
        /// </summary>
        private int _NumMessages = 1;

        #endregion




        //==========================================
        /// <summary>
        /// Конструктор
        /// </summary>
        public MsgView(MSGViewEnvironment msgEnvironment)
        {

            _ref2Environment = msgEnvironment;

            // Creates _MsgListView and sets the parent to MainFrame, so it must run before any of
            // the list setup below.
            InitializeComponent();

            _MsgListView.ForeColor = MainFrame.ForeColor;
            _MsgListView.BackColor = MainFrame.BackColor;

            _MsgListView.View = System.Windows.Forms.View.Details;
            _MsgListView.AllowColumnReorder = true;
            _MsgListView.FullRowSelect = true;
            _MsgListView.GridLines = true;

            // A width of -2 makes WinForms size each column to its header text until
            // InitColumnsWidth sets fixed widths.
            _MsgListView.Columns.Add("№", -2, HorizontalAlignment.Center);
            _MsgListView.Columns.Add(CLanguageSupport._G("Time"), -2, HorizontalAlignment.Center);
            _MsgListView.Columns.Add(CLanguageSupport._G("User"), -2, HorizontalAlignment.Left);
            _MsgListView.Columns.Add(CLanguageSupport._G("Message"), -2, HorizontalAlignment.Left);


            _MsgListView.Font = new Font(CLanguageSupport._G("Arial"), 12, FontStyle.Bold);

            this.BackColor = Color.Aquamarine;

            // The split cursor shows only over the panel's own strip, while the list keeps the
            // normal cursor.
            this.Cursor = Cursors.HSplit;
            _MsgListView.Cursor = Cursors.Default;

            App.MessageFlush += new CSCADAApp.MessageFlushDelegate(FlushMessages);

            // Runs after InitializeComponent so a saved height replaces the designer height of
            // 338.
            LoadFromFile();

        }


        private void _Splitter_LocationChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Флаш сообщений
        /// </summary>
        /// 
        public void FlushMessages(System.Collections.ArrayList msgList)
        {
            // Every element must be an INTERNAL_MSG_STRUCT or the cast throws. An empty list adds
            // no rows but still scrolls and refreshes.
            for (int i = 0; i < msgList.Count; i++)
            {
                ListViewItem lvi = new ListViewItem((_NumMessages++).ToString(), -1);


                CSCADAApp.INTERNAL_MSG_STRUCT ims = (CSCADAApp.INTERNAL_MSG_STRUCT)msgList[i];
                lvi.UseItemStyleForSubItems = true;


                string s_Date = ims.Date.ToString();
                lvi.SubItems.Add(s_Date);


                lvi.SubItems.Add(ims.User);
                string source_name;
                string sMsg;
                Color clr;

                // The code goes in as a string. The returned colour tints the whole row because
                // UseItemStyleForSubItems is true.
                _ref2Environment.GetJournalMessage(ims.Code.ToString(), ims.Source, out source_name, out sMsg, out clr);

                lvi.ForeColor = clr;

                lvi.SubItems.Add(sMsg);

                _MsgListView.Items.Add(lvi);
            }

            if (_MsgListView.Items.Count != 0)
            {
                // Scrolls to the newest row before any trimming happens.
                _MsgListView.EnsureVisible(_MsgListView.Items.Count - 1);
            }
            // Once the count passes 300, the oldest 200 rows are removed. For example, 301 rows
            // leave 101, so the list never holds more than 300 after a flush.
            if (_MsgListView.Items.Count > 300)
            {
                for (int i = 0; i < 200; i++)
                {
                    _MsgListView.Items.RemoveAt(0);
                }
            }

            _MsgListView.Refresh();

        }


        //=======================================
        public void InitColumnsWidth()
        {
            // Widths are percentages of the panel width that add up to 210%. For a 1000-pixel
            // panel this gives 200, 300, 350 and 1250, so the list scrolls sideways.
            _MsgListView.Columns[0].Width = this.Width * 20 / 100;
            _MsgListView.Columns[1].Width = this.Width * 30 / 100;
            _MsgListView.Columns[2].Width = this.Width * 35 / 100;
            _MsgListView.Columns[3].Width = this.Width * 125 / 100;
        }
        //=======================================
        protected override void OnSizeChanged(EventArgs e)
        {
            // Skips layout while the list does not exist yet, for size events that arrive before
            // InitializeComponent creates it.
            if (_MsgListView != null)
            {
                _MsgListView.Left = 0;
                // Leaves a 5-pixel strip at the top. OnPaint draws the grip there, and mouse
                // clicks there reach the panel for resizing.
                _MsgListView.Top = 5;
                _MsgListView.Width = this.Width - _MsgListView.Left;
                _MsgListView.Height = this.Height - _MsgListView.Top;
            }
            base.OnSizeChanged(e);
        }
        //=======================================
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                this.BringToFront();
                // Screen coordinates are used because the panel itself moves while its height
                // changes, which would shift client coordinates. Capture keeps mouse moves coming
                // even when the pointer leaves the panel.
                ScrMouseLocation = this.PointToScreen(e.Location);
                ScrMouseOldLocation = ScrMouseLocation;
                _OldHeight = this.Height;
                this.Capture = true;
            }
            base.OnMouseDown(e);
        }
        //=======================================
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if (this.Capture == true)
                {
                    this.Capture = false;
                }
            }
            base.OnMouseUp(e);
        }
        //=======================================
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if (this.Capture == true)
                {
                    Point NewLocation = this.PointToScreen(e.Location);
                    if (ScrMouseOldLocation.Y != NewLocation.Y)
                    {
                        // Dragging up makes the panel taller. Example: start height 300, pressed
                        // at screen Y 500, moved to 450, giving 300 - (450 - 500) = 350.
                        int iNewHeight = _OldHeight - (NewLocation.Y - ScrMouseLocation.Y);
                        if (iNewHeight < 10)
                            iNewHeight = 10;


                        Point p1 = MainFrame.MDIClient.PointToScreen(new System.Drawing.Point(MainFrame.MDIClient.Left, MainFrame.MDIClient.Top));
                        Point p2 = this.PointToScreen(new Point(this.Left, this.Top));


                        if (iNewHeight > 800)
                            iNewHeight = 800;

                        // The height is clamped to the range 10 to 800 before it is set.
                        this.Height = iNewHeight;

                        // Only vertical movement changes the height. Storing the last Y means
                        // moves that are only horizontal are skipped.
                        ScrMouseOldLocation = NewLocation;
                    }
                }
            }
            base.OnMouseMove(e);
        }
        //====================================== 
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws a Restore caption button across the top 5-pixel strip as a visible grip for
            // dragging.
            System.Windows.Forms.ControlPaint.DrawCaptionButton(e.Graphics, 0, 0, this.Width, 5, System.Windows.Forms.CaptionButton.Restore, System.Windows.Forms.ButtonState.Normal);
            base.OnPaint(e);
        }
        //====================================== 
        protected override void OnCreateControl()
        {

            // The alarm subscription and the Disposed hook are set up when the control is created.
            // The Disposed handler undoes the subscription.
            App.AlarmEvent += new CSCADAApp.AlarmDelegate(App_AlarmEvent);
            this.Disposed += new EventHandler(MsgView_Disposed);

            base.OnCreateControl();
        }


        void MsgView_Disposed(object sender, EventArgs e)
        {
            // A new delegate with the same target and method is equal to the one added earlier, so
            // this removes it. The height is then saved.
            App.AlarmEvent -= new CSCADAApp.AlarmDelegate(App_AlarmEvent);
            SaveToFile();
        }




        /// <summary>
        /// Set by the first alarm event, so only that first event reaches the inner branch.
        /// </summary>
        private bool FirstAlarmInit;


        private void App_AlarmEvent(bool phase)
        {
            if (!FirstAlarmInit)
            {
                FirstAlarmInit = true;
                if (!phase)
                {
                    
                }
            }
        }

        private CDirectoryManager DirMan
        {
            get
            {
                return App.DirectoryManager;
            }
        }

        /// <summary>
        /// Replaces the file with a single HEIGHT= line. Any I/O error is swallowed so disposal is
        /// not interrupted.
        /// </summary>
        private void SaveToFile()
        {
            string filename = DirMan.FilePath("GeneralConfigDir", "msgview.cfg");
            try
            {
                using (System.IO.StreamWriter sw = System.IO.File.CreateText(filename))
                {
                    string str = "HEIGHT=" + this.Height.ToString();
                    sw.WriteLine(str);
                }
            }
            catch { }
        }

        /// <summary>
        /// If the file is missing, it is created with the current designer height. Otherwise each
        /// line is split by GetSParams, and any HEIGHT value that parses sets the height. A later
        /// HEIGHT line wins, and values that fail to parse are ignored.
        /// </summary>
        private void LoadFromFile()
        {
            string filename = DirMan.FilePath("GeneralConfigDir", "msgview.cfg");
            if (!System.IO.File.Exists(filename))
            {
                try
                {
                    using (System.IO.StreamWriter sw = System.IO.File.CreateText(filename))
                    {
                        string str = "HEIGHT=" + this.Height.ToString();
                        sw.WriteLine(str);
                    }
                }
                catch { }
            }
            else
            {
                try
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(filename))
                    {
                        string param;
                        string val;
                        string str2;
                        while ((str2 = sr.ReadLine()) != null)
                        {
                            SCADATools.CSCADAApp.GetSParams(str2, out param, out val);
                            if (param == "HEIGHT")
                            {
                                try
                                {
                                    this.Height = int.Parse(val);
                                }
                                catch { }
                            }
                        }
                    }
                }
                catch {}
            }
        }
    }

    partial class MsgView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Frees only the designer container. Disposing the child list is left to the base
            // Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._MsgListView = new System.Windows.Forms.ListView();
            this.SuspendLayout();

            this._MsgListView.Dock = DockStyle.None;


            //
            // _MsgListView
            // 
            this._MsgListView.Location = new System.Drawing.Point(0, 0);
            this._MsgListView.Name = "MsgListView";
            this._MsgListView.Size = new System.Drawing.Size(558, 338);
            this._MsgListView.TabIndex = 0;
            this._MsgListView.UseCompatibleStateImageBehavior = true;
            // 
            // MsgView
            // 
            this.Parent = this.MainFrame;
           
            this.ClientSize = new System.Drawing.Size(558, 338);
            this.DoubleBuffered = true;
            this.Name = "MsgView";
          
            
            this.Text = CLanguageSupport._G("Messages");
            this.Controls.Add(_MsgListView);
            this.ResumeLayout(false);

        }
    }

    //=======
}
