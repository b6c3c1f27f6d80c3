/*
 * Builds the main window on the DalreVia base frame. The constructor sets up docking, applies the
 * designer settings, then creates five menu buttons with captions taken from language keys and
 * adds them to MainMenu in this order: File, Adjustments, External view, About, Help. Only About
 * gets a handler here; File, Adjustments and the external-window button are public for other code
 * to use.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SCADATools
{
	/// <summary>
	/// Summary description for CSCADAMainFrame.
	/// </summary>
    public class CSCADAMainFrame : DalreVia.CMainFrame
    {
        /// <summary>
        /// Disposes the designer container only on explicit disposal; the null check covers a frame
        /// with no designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while colours, size, font scaling and the embedded icon are applied,
        /// then resumed without forcing an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.Visible = false;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SCADATools.CSCADAMainFrame));
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.RoyalBlue;
            this.ClientSize = new System.Drawing.Size(292, 271);
            this.ForeColor = System.Drawing.Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CSCADAMainFrame";
            this.ResumeLayout(false);
        }

        #region Components Props
        /// <summary>
        /// Returns the button the constructor creates; About and Help stay private.
        /// </summary>
        public GarraLio.MenuControlButton FileItem
        {
            get
            {
                return this._MenuFileItem;
            }
        }

        public GarraLio.MenuControlButton AdjustmentsItem
        {
            get
            {
                return this._MenuAdjustmentsItem;
            }
        }

        public GarraLio.MenuControlButton ExtWindowsItem
        {
            get
            {
                return this._MenuExtWindowsItem;
            }
        }

        private GarraLio.MenuControlButton AboutItem
        {
            get
            {
                return this._MenuAboutItem;
            }
        }

        private GarraLio.MenuControlButton HelpItem
        {
            get
            {
                return this._MenuHelpItem;
            }
        }	
        #endregion 

        #region Components Container
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Constructore
        public CSCADAMainFrame() : base()
        {
           
            // Docking is initialised before the designer settings and before any menu button is
            // created.
            this.InitDockManager();

            //
            //  Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            //  Creating menu items and adding it into main menu component
            //
            this._MenuFileItem		    = new GarraLio.MenuControlButton(DalreVia.CLanguageSupport._G("FileMenu"), "", null, new ContextMenu(), 0);
            // Each button is added as a one-element array right after it is created, so the order
            // of these calls sets the order in which buttons reach MainMenu.
            this.MainMenu.Add(new GarraLio.MenuControlButton[] {this._MenuFileItem});
            this._MenuAdjustmentsItem   = new GarraLio.MenuControlButton(DalreVia.CLanguageSupport._G("AdjustmentsMenu"), "", null, new ContextMenu(), 0);
            this.MainMenu.Add(new GarraLio.MenuControlButton[] {this._MenuAdjustmentsItem});
            this._MenuExtWindowsItem    = new GarraLio.MenuControlButton(DalreVia.CLanguageSupport._G("ExternalViewMenu"), "", null, new ContextMenu(), 0);
            this.MainMenu.Add(new GarraLio.MenuControlButton[] {this._MenuExtWindowsItem});
            this._MenuAboutItem         = new GarraLio.MenuControlButton(DalreVia.CLanguageSupport._G("AboutMenu"), "", null, new ContextMenu(), 0);
            this.MainMenu.Add(new GarraLio.MenuControlButton[] {this._MenuAboutItem});
            
            
            this._MenuAboutItem.Click += new System.EventHandler(this._MenuAboutItem_Click);

            this._MenuHelpItem          = new GarraLio.MenuControlButton(DalreVia.CLanguageSupport._G("HelpMenu"), "", null, new ContextMenu(), 0);
            this.MainMenu.Add(new GarraLio.MenuControlButton[] {this._MenuHelpItem});

        }
        #endregion

        #region Function Handler
        private void _MenuAboutItem_Click(object sender, System.EventArgs e)
        {
            AboutForm af = new AboutForm();
            af.ShowDialog();
            // ShowDialog does not dispose the form when it closes, so it is disposed once the
            // modal loop returns.
            af.Dispose();
        }

        private GarraLio.MenuControlButton _MenuFileItem;
        private GarraLio.MenuControlButton _MenuAdjustmentsItem;
        private GarraLio.MenuControlButton _MenuExtWindowsItem;
        private GarraLio.MenuControlButton _MenuHelpItem;
        private GarraLio.MenuControlButton _MenuAboutItem;
        #endregion

        #region Services
        /// <summary>
        /// Устанавливает отображение формы на всем экране.
        /// </summary>
        public void DoFullScreenMode()
        {
            this.Location   = new Point(0, 0);
            // Bounds, unlike WorkingArea, includes the taskbar area; on a 1920x1080 primary screen
            // the frame becomes 1920x1080 at (0, 0).
            Rectangle wa    = Screen.PrimaryScreen.Bounds;
            this.Size       = new Size(wa.Width, wa.Height);
            this.TopMost    = false;
        }
        #endregion
    }
}
