/*
 * A menu strip that docks like other DockedControls and stretches to fit its parent panel. It
 * watches its parent: when placed in a horizontal DockPanel it follows that panel's size changes
 * and re-applies DockSite to redo its layout. Refresh widens it to the parent's client width, or
 * makes it as tall as the parent on a vertical site. When docked it paints a gradient with a
 * column or row of grip dots; otherwise it paints a flat fill.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarraLio
{
    public class DockedMenu : DockedControl
    {
        private System.ComponentModel.Container components = null;

        private Control _old_parent = null;

        /// <summary>
        /// Hides the drop-down button and hooks ParentChanged, which drives the size tracking
        /// below.
        /// </summary>
        public DockedMenu()
        {
            InitializeComponent();
            this.Visible = true;
            this.Name = "Menu";
            // subscribe on ParentChanged's event
            this.ParentChanged += new EventHandler(OnParentHasBeenChanged);
            DropDownButton = false;
        }

        /// <summary>
        /// Unsubscribes from the previous parent first, so moving the menu leaves no handler on the
        /// old panel; delegate equality on target and method lets the new delegate instance remove
        /// the old one. Vertical DockPanels and parents that are not panels are not followed.
        /// </summary>
        private void OnParentHasBeenChanged(Object Sender, EventArgs ea)
        {
            if (this._old_parent != null)
            {
                this._old_parent.SizeChanged
                    -= new EventHandler(OnParentSizeChanged);
            }
            if (this.Parent is DockPanel)
            {
                DockPanel dp = this.Parent as DockPanel;
                if (dp.IsHorizontalSite)
                {
                    this.Parent.SizeChanged
                        += new EventHandler(OnParentSizeChanged);
                }
            }
            this._old_parent = this.Parent;
        }

        /// <summary>
        /// Assigning DockSite to itself runs the setter, which raises the change event and
        /// recalculates the layout.
        /// </summary>
        private void OnParentSizeChanged(Object Sender, EventArgs ea)
        {
            // do recalc layout
            if (this.Parent != null)
                this.DockSite = this.DockSite;

            this.Refresh();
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
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        /// <summary>
        /// Top, Bottom and Float sites get a vertical gradient with grip dots down the left edge;
        /// other docked sites get a horizontal gradient with dots along the top. With nStep 1, the
        /// first horizontal-site pair is drawn at (4,2) dark and (5,3) light, and another pair
        /// follows every 5 pixels.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle R = new Rectangle(0, 0, this.Width, this.Height);
            if (this._bDocked)
            {
                checked
                {
                    int nSecond = 0, nStep = 1;
                    if (this._DockSite == enmDockSite.Bottom
                        || this._DockSite == enmDockSite.Top
                        || this._DockSite == enmDockSite.Float)
                    {
                        System.Drawing.Drawing2D.LinearGradientBrush lgb =
                        new System.Drawing.Drawing2D.LinearGradientBrush(R,
                            System.Drawing.Color.LightBlue,
                            System.Drawing.Color.DarkBlue, 90.0F, true);

                        g.FillRectangle(lgb, R.Left, 0, R.Width + 1, R.Height);
                        while (nSecond < this.Height)
                        {
                            g.DrawRectangle(new Pen(Color.LightBlue), 3 + nStep + nStep, 2 + nStep * nSecond + nStep, nStep, nStep);
                            g.DrawRectangle(new Pen(Color.DarkBlue), 3 + nStep, 2 + nStep * nSecond, nStep, nStep);
                            nSecond += (5 * nStep);
                        }
                    }
                    else
                    {
                        System.Drawing.Drawing2D.LinearGradientBrush lgb =
                            new System.Drawing.Drawing2D.LinearGradientBrush(R,
                            System.Drawing.Color.LightBlue,
                            System.Drawing.Color.DarkBlue, 0.0F, true);

                        g.FillRectangle(lgb, R.Left, 0, R.Width + 1, R.Height);
                        while (nSecond < this.Width)
                        {
                            g.DrawRectangle(new Pen(Color.LightBlue), 2 + nStep * nSecond + nStep, 3 + nStep + nStep, nStep, nStep);
                            g.DrawRectangle(new Pen(Color.DarkBlue), 2 + nStep * nSecond, 3 + nStep, nStep, nStep);
                            nSecond += (5 * nStep);
                        }
                    }
                }
            }
            else
            {
                g.FillRectangle(new SolidBrush(Color.RoyalBlue), R.Left, 0, R.Width + 1, R.Height);
            }
        }

        /// <summary>
        /// The setter has no equal-value check, so every assignment, even of the current value,
        /// raises the change event and recomputes the layout.
        /// </summary>
        public override enmDockSite DockSite
        {
            get
            {
                return _DockSite;
            }
            set
            {
                this._DockSite = value;
                this.FireDockSiteChanged();
                this.RecalcLayout();
            }
        }

        /// <summary>
        /// Each control is added to both Controls and _lstCtrls. MenuControlButtons are sized from
        /// their text in the parent's font, so the menu needs a parent before this call. For
        /// example, text measuring 40.3x13.6 gives a 60x18 button, because the casts drop the
        /// fractions.
        /// </summary>
        public override void Add(System.Windows.Forms.Control[] Array)
        {
            Graphics g = this.CreateGraphics();
            for (int i = 0; i < Array.Length; ++i)
            {
                this.Controls.Add(Array[i]);
                this._lstCtrls.Add(Array[i]);
                checked
                {
                    if (Array[i] is MenuControlButton)
                    {
                        SizeF sf = g.MeasureString((Array[i] as MenuControlButton).Text,
                            this.Parent.Font);
                        Array[i].Width = (int)(sf.Width + 20.00);
                        Array[i].Height = (int)(sf.Height + 5.00);
                    }
                }
            }
            this.RecalcLayout();
            this.Refresh();
        }

        /// <summary>
        /// Resizes before the base repaint: full parent client width on a horizontal site, full
        /// parent height on a vertical one, and unchanged otherwise.
        /// </summary>
        public override void Refresh()
        {
            if (this.IsHorizontalSite)
            {
                if (this.Parent != null)
                {
                    this.Width = this.Parent.ClientRectangle.Width;
                }
            }
            else
            {
                if (IsVerticalSite)
                {
                    if (this.Parent != null)
                    {
                        this.Height = this.Parent.Height;
                    }
                }
            }
            base.Refresh();
        }
    }
}
