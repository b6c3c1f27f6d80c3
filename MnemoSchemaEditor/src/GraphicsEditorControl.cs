namespace MnemoSchemaEditor
{
    using System.Drawing;
    using System.Windows.Forms;

    using NormeVia;

    /// <summary>
    /// The editor canvas: owns the manager of graphic objects, paints through it and hands it
    /// the mouse.
    /// </summary>
    public class GraphicsEditorControl : UserControl
    {
        private CGraphObjectsManager _Manager;

        /// <summary>
        /// Gets the manager of graphic objects drawn on this control.
        /// </summary>
        public CGraphObjectsManager Manager
        {
            get { return _Manager; }
        }

        /// <summary>
        /// Gets or sets the dialog of text properties last opened for this canvas.
        /// </summary>
        public TextEditorAdjustmentsForm TextProperty { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicsEditorControl"/> class.
        /// </summary>
        public GraphicsEditorControl()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
            this.BackColor = Color.Black;

            // The parent must be set before any text object or load, which measure and repaint
            // through it.
            this._Manager = new CGraphObjectsManager();
            this._Manager.Parent = this;

            // The prototypes give the object toolbar its placement buttons.
            CGraphObjectsManager.AddParentObject(new CLineObject(this._Manager));
            CGraphObjectsManager.AddParentObject(new CRectangleObject(this._Manager));
            CGraphObjectsManager.AddParentObject(new CEllipseObject(this._Manager));
            CGraphObjectsManager.AddParentObject(new CTextObject(this._Manager));
            CGraphObjectsManager.AddParentObject(new CCurveObject(this._Manager));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            this._Manager.Draw(e.Graphics);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this._Manager.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this._Manager.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this._Manager.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            this._Manager.OnMouseDoubleClick(e);
        }
    }
}
