/*
 * A user control shown inside an MDI child frame. It reaches its frame and that frame's document
 * by casting its parent, and it reaches the shared sound manager and memory map through the
 * application singleton. When created, it gives the frame a localized title and hooks its own
 * Disposed event so that a closing sound plays.
 */
namespace InfoPanel
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DalreVia;
    using SCADATools;

    public class InfoPanelForm : UserControl
    {
        private System.ComponentModel.IContainer components;

        #region Constructor

        /// <summary>
        /// Default Control constructor, creates the UI
        /// </summary>
        public InfoPanelForm() : base()
        {
            InitializeComponent();
        }

        #endregion

        #region RunTimeProperty

        protected CChildFrame ParentFrame
        {
            get
            {
                // Parent is null until the control is added, and the cast throws for any other
                // parent type, so these properties only work once the control sits inside a
                // CChildFrame.
                return (CChildFrame)Parent;
            }
        }

        protected CDocument Document
        {
            get
            {
                return ParentFrame.Document;
            }
        }

        protected CSoundManager SoundManager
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

        #endregion

        #region RunTimeFunction

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            ((CChildFrame)Parent).Text = CLanguageSupport._G("InfoPanel");
            // The handler is attached here, after the parent is known, rather than in the
            // constructor.
            Disposed += OnDisposed;
        }

        protected void OnDisposed(object o, EventArgs ea)
        {
            // This runs while the control is being disposed, so the application's sound manager
            // must still be reachable at that point.
            SoundManager.Play("CloseWindow");
        }

        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is only released on an explicit Dispose call, not from
            // finalization.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // InfoPanelForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "InfoPanelForm";
            this.Size = new System.Drawing.Size(367, 346);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
