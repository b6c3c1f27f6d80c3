/*
 * Hosts one view control for a document inside the main window's client area. Initialize must
 * follow construction: it stores the guid, the document and the view, registers the frame with the
 * document, and adds the view as its only child control. OnSizeChanged keeps the view inside the
 * borders and below the caption. Disposing the frame removes it from its document, and removing
 * the last frame also drops the document from the manager. Activating with true first lets the
 * document become the active one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GarraLio;

namespace DalreVia
{
    public sealed class CChildFrame : CustomChildFrame
    {
        private System.ComponentModel.Container components = null;


        protected Control m_View;
        private System.Windows.Forms.MainMenu mainMenu1;

        protected CDocument  m_Document;

        protected Guid m_guid;


        public CDocument Document
        {
            get
            {
                return m_Document;
            }
        }


        public Control View
        {
            get { return m_View; }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CChildFrame
            // 
            this.ClientSize = new System.Drawing.Size(292, 271);
            this.Name = "CChildFrame";
            this.ResumeLayout(false);
        }

        public void Initialize(Guid g, CDocument doc, Control view)
        {
            // m_Document must be set before Document.AddFrame below, which reads it through the
            // Document property; a null doc makes that call throw.
            this.guid = g;
            m_Document = doc;
            m_View = view;

            this.Name = "CChildFrame";
            this.Text = "Child frame";

            // Adding the frame here makes it reachable through CDocument.GetFrame by the guid just
            // assigned.
            Document.AddFrame(this);
   
 
            SuspendLayout();

            // The fixed size is only a starting value; OnSizeChanged replaces it whenever the
            // frame's size changes.
            View.Location = new Point(0, 0);
            View.Size = new Size(384, 323);
            View.TabIndex = 0;
            this.Controls.Add(View);

            ClientSize = new Size(500, 500);

            ResumeLayout(false);

            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            // Ties the frame's lifetime to the document: disposal runs RemoveFrame through
            // CChildFrame_Disposed.
            this.Disposed += new EventHandler(CChildFrame_Disposed);
        }

        //Handles

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // m_View is null until Initialize runs, and size changes made during construction
            // arrive before that.
            if(m_View != null)
            {
                // BorderSize and CaptionHeight come from the base frame; for example, a width of
                // 500 with BorderSize 4 gives a view 492 wide starting at x = 4.
                m_View.Left = BorderSize;
                m_View.Width = Width - BorderSize * 2;
                m_View.Top = CaptionHeight;
                m_View.Height = Height - CaptionHeight - BorderSize;
            }
        }//OnSizeChanged(EventArgs e)


        private void CChildFrame_Disposed(Object sender, EventArgs e)
        {
            // When this was the document's last frame, RemoveFrame also removes the document from
            // the manager.
            Document.RemoveFrame(this);
        }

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

        public CChildFrame()
        {

        }//public CChildFrame()

        public Guid guid
        {
            set
            {
                m_guid = value;
            }
            get
            {
                return m_guid;
            }
        }

        public void UpdateSelfViews()
        {            
            if (View != null)
                View.Invalidate();
        }//update_self_views()

        public override void Activate(bool bActivate)
        {
            if(bActivate)
            {
                // Document is null for a frame that was never initialized, so only initialized
                // frames switch the active document.
                if(Document != null)
                    Document.PreActivate(this);
            }


            base.Activate(bActivate);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Paints black from one pixel above the caption's bottom edge down to the bottom of
            // the client area.
            e.Graphics.FillRectangle(new SolidBrush(Color.Black),
                0, CaptionHeight - 1,
                ClientSize.Width, ClientSize.Height - CaptionHeight + 1);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);


        }//OnTextChanged(EventArgs e)
        protected void OnViewGotFocus(Object sender, EventArgs ea)
        {
            // Calls the base Activate directly, so this override's PreActivate step is skipped.
            base.Activate(true);
          
        }//OnViewGotFocus
    }//class CChildFrame
}
