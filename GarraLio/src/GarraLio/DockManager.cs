/*
 * Lays out a main form as four stacks of dock panels (top, bottom, left, right) around a central
 * placeholder control, and reacts to child frames being maximized and restored. The constructor
 * creates one permanent panel per side plus the placeholder, and hooks size changes of the form
 * and of each panel to UpdateLayout, which recomputes every position. Static CustomChildFrame
 * events drive a caption strip. Maximizing takes every child frame's caption buttons into a list
 * kept parallel to AllWindowsList and appends a ChildFrameDockPanel to the top stack; creation and
 * destruction keep that list aligned, and restoring gives the buttons back and removes the strip.
 * DockPanelByScreenPoint and DockControl only look at the first panel of each side.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZenroRel;

namespace GarraLio
{
    #region class DockManager
    public class DockManager
    {
        /// <summary>
        /// Requires a non-null form, else it throws ArgumentException. The shared drag form is
        /// resized before that check, so the resize happens even when the check then throws. Each
        /// side list gets its permanent panel at index 0, which the rest of the class indexes
        /// directly.
        /// </summary>
        public DockManager(Form mainFrame)
        {
            // initialize the size of the singleton form
            _DragDropForm.Visible = false;
            _DragDropForm.Left = 0;
            _DragDropForm.Top = 0;
            // Covers the whole primary screen from its origin; because the form is static, each
            // new DockManager sets it again.
            _DragDropForm.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            _DragDropForm.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;


            this._ref2MainFrame = mainFrame;
            if (this._ref2MainFrame == null)
                throw new ArgumentException();
            // create a top dock site on the MainFrame
            this._TopDockSite.Add(new DockPanel(this, mainFrame));
            this._ref2MainFrame.Controls.Add(this._TopDockSite[0]);
            this._TopDockSite[0].DockSite = enmDockSite.Top;
            this._TopDockSite[0].SizeChanged += new EventHandler(_DockSite_SizeChanged);
            this._TopDockSite[0].BackColor = Color.LemonChiffon;

            // create a bottom dock site on the MainFrame
            this._BottomDockSite.Add(new DockPanel(this, mainFrame));
            // Adding a panel to the form's Controls makes the form its parent, and UpdateLayout
            // reads the form's ClientRectangle through _BottomDockSite[0].Parent.
            this._ref2MainFrame.Controls.Add(this._BottomDockSite[0]);
            this._BottomDockSite[0].DockSite = enmDockSite.Bottom;
            this._BottomDockSite[0].SizeChanged += new EventHandler(_DockSite_SizeChanged);
            this._BottomDockSite[0].BackColor = Color.LemonChiffon;

            // create a right dock site on the MainFrame
            this._RightDockSite.Add(new DockPanel(this, mainFrame));
            this._ref2MainFrame.Controls.Add(this._RightDockSite[0]);
            this._RightDockSite[0].DockSite = enmDockSite.Right;
            this._RightDockSite[0].BackColor = Color.LemonChiffon;
            this._RightDockSite[0].SizeChanged += new EventHandler(_DockSite_SizeChanged);

            // create a left dock site on the MainFrame
            this._LeftDockSite.Add(new DockPanel(this, mainFrame));
            this._ref2MainFrame.Controls.Add(this._LeftDockSite[0]);
            this._LeftDockSite[0].DockSite = enmDockSite.Left;
            this._LeftDockSite[0].BackColor = Color.LemonChiffon;
            this._LeftDockSite[0].SizeChanged += new EventHandler(_DockSite_SizeChanged);
            // The form's own resize also redoes the layout, since the panels' sizes need not
            // change when the form's size does.
            this._ref2MainFrame.SizeChanged += new EventHandler(_ref2MainFrame_SizeChanged);

            // create a MDI client control
            this._ref2MDIClientControl = new System.Windows.Forms.Control();
            this._ref2MainFrame.Controls.Add(this._ref2MDIClientControl);

            this._BottomDockSite[0].Visible = true;
            this._TopDockSite[0].Visible = true;
            this._RightDockSite[0].Visible = true;
            this._LeftDockSite[0].Visible = true;
            this._ref2MDIClientControl.Visible = true;

            // These events are static on CustomChildFrame, so each DockManager instance registers
            // its handlers on the class, not on one frame.
            CustomChildFrame.Maximized += new ChildFrameMaximizedDelegate(CustomChildFrame_Maximized);
            CustomChildFrame.Restored += new ChildFrameRestoredDelegate(CustomChildFrame_Restored);
            CustomChildFrame.Destroying += new ChildFrameDestroyingDelegate(CustomChildFrame_Destroying);
            CustomChildFrame.Created += new ChildFrameCreatedDelegate(CustomChildFrame_Created);
        }
        #region ChildFrame_XXX
        /// <summary>
        /// Keeps the caption-button list aligned with AllWindowsList by removing the entry at the
        /// sender's index, which treats the sender as still listed. It only acts while the caption
        /// strip exists. When the sender is the only window left, the strip is taken off the form
        /// and the top stack, disposed, and the layout redone; otherwise only the sender's entry is
        /// removed from the strip.
        /// </summary>
        private void CustomChildFrame_Destroying(object sender)
        {
            if (_TopChildFrameDockPanel != null)
            {
                int i;
                checked
                {
                    for (i = 0; i < CustomChildFrame.AllWindowsList.Length; ++i)
                        if (CustomChildFrame.AllWindowsList[i] == sender)
                            List2DOfSOLTELIXCaptionButtons.RemoveAt(i);
                    if (CustomChildFrame.AllWindowsList.Length == 1 && CustomChildFrame.AllWindowsList[0] == sender)
                    {
                        _ref2MainFrame.Controls.Remove(_TopChildFrameDockPanel);
                        _TopDockSite.Remove(_TopChildFrameDockPanel);
                        _TopChildFrameDockPanel.Dispose();
                        _TopChildFrameDockPanel = null;
                        UpdateLayout();
                    }
                    else
                    {
                        _TopChildFrameDockPanel.RemoveWnd(sender);
                    }
                }
            }
        }
        /// <summary>
        /// Only acts while the strip exists. It takes the caption buttons of the newest frame, read
        /// from the end of AllWindowsList, so the list gains an entry at the same index as the new
        /// window; then it tells the strip and redoes the layout.
        /// </summary>
        private void CustomChildFrame_Created(object sender)
        {
            if (_TopChildFrameDockPanel != null)
            {
                checked
                {
                    List2DOfSOLTELIXCaptionButtons.Add(CustomChildFrame.AllWindowsList[CustomChildFrame.AllWindowsList.Length - 1].DragCaptionButtons());
                }
                _TopChildFrameDockPanel.Created(sender);
                UpdateLayout();
            }
        }
        /// <summary>
        /// Hands each frame's saved caption buttons back by position, so it depends on the list
        /// holding one entry per window in AllWindowsList order, as built by the maximize, create
        /// and destroy handlers. The list is then cleared, and the strip, if present, is removed,
        /// disposed and laid out away.
        /// </summary>
        private void CustomChildFrame_Restored(object sender)
        {
            int index;
            checked
            {
                for (index = 0; index < CustomChildFrame.AllWindowsList.Length; ++index)
                    CustomChildFrame.AllWindowsList[index].DropCaptionButtons(List2DOfSOLTELIXCaptionButtons[index]);
            }
            List2DOfSOLTELIXCaptionButtons.Clear();
            if (_TopChildFrameDockPanel != null)
            {
                _ref2MainFrame.Controls.Remove(_TopChildFrameDockPanel);
                _TopDockSite.Remove(_TopChildFrameDockPanel);
                _TopChildFrameDockPanel.Dispose();
                _TopChildFrameDockPanel = null;
                UpdateLayout();
            }
        }

        /// <summary>
        /// One inner list per child frame, in AllWindowsList order; it is filled while frames are
        /// maximized and cleared on restore.
        /// </summary>
        List<List<SOLTELIXCaptionButton>> _2dListOfSOLTELIXCaptionButtons = new List<List<SOLTELIXCaptionButton>>();
        internal List<List<SOLTELIXCaptionButton>> List2DOfSOLTELIXCaptionButtons
        {
            get { return this._2dListOfSOLTELIXCaptionButtons; }
        }
        /// <summary>
        /// Rebuilds the list from scratch from every frame's caption buttons, then appends a
        /// 21-pixel-high ChildFrameDockPanel as the last top panel. UpdateLayout stacks it below
        /// the permanent top panel, which pushes the side panels and the client area down by 21;
        /// the width of 200 is replaced by the client width during layout.
        /// </summary>
        private void CustomChildFrame_Maximized(object sender)
        {
            List2DOfSOLTELIXCaptionButtons.Clear();
            for (int i = 0; i < CustomChildFrame.AllWindowsList.Length; ++i)
                List2DOfSOLTELIXCaptionButtons.Add(CustomChildFrame.AllWindowsList[i].DragCaptionButtons());
            // create a TopChildFrame dock site on the MainFrame
            this._TopChildFrameDockPanel = new ChildFrameDockPanel(this, this._ref2MainFrame);
            this._TopChildFrameDockPanel.Height = 21;
            this._TopChildFrameDockPanel.Width = 200;
            this._TopDockSite.Add(this._TopChildFrameDockPanel);
            this._ref2MainFrame.Controls.Add(this._TopChildFrameDockPanel);
            this._TopChildFrameDockPanel.Visible = true;
            UpdateLayout();
        }
        #endregion ChildFrame_XXX

        private void _DockSite_SizeChanged(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        /// <summary>
        /// Recomputes every panel and the client control from the form's client rectangle. Top
        /// panels stack down from 0 and bottom panels stack up from the bottom edge, all full
        /// width. Left panels run rightward from 0 and right panels leftward from the right edge,
        /// each starting under the last top panel. Example: with an 800x500 client, top heights 20
        /// and 21, bottom height 30, left width 100 and right width 80, the client control lands at
        /// (100, 41) with size 620x429. The sums sit in checked blocks, so an overflow throws
        /// OverflowException.
        /// </summary>
        private void UpdateLayout()
        {
            Rectangle ClR = this._BottomDockSite[0].Parent.ClientRectangle;
            int yTop = 0;
            int i;
            #region Loop below :	Calculate heights of all top dock sites
            checked
            {
                for (i = 0; i < this._TopDockSite.Count; ++i)
                {
                    if (i > 0)
                        this._TopDockSite[i].Top = this._TopDockSite[i - 1].Bottom;
                    else
                        this._TopDockSite[i].Top = 0;
                    this._TopDockSite[i].Left = 0;
                    this._TopDockSite[i].Width = ClR.Width;
                    yTop += this._TopDockSite[i].Height;
                    this._TopDockSite[i].Invalidate();
                }
            }
            #endregion Loop above :	Calculate heights of all top dock sites
            int cxBottom = 0;
            #region Loop below :	Calculate heights of all bottom dock sites
            checked
            {
                for (i = 0; i < this._BottomDockSite.Count; ++i)
                {
                    if (i > 0)
                        this._BottomDockSite[i].Top = this._BottomDockSite[i - 1].Top - this._BottomDockSite[i].Height;
                    else
                        this._BottomDockSite[i].Top = ClR.Bottom - this._BottomDockSite[i].Height;
                    this._BottomDockSite[i].Left = 0;
                    this._BottomDockSite[i].Width = ClR.Width;
                    cxBottom += this._BottomDockSite[i].Height;
                    this._BottomDockSite[i].Invalidate();
                }
            }
            #endregion Loop above :	Calculate heights of all bottom dock sites
            int cxLeft = 0;
            #region Loop below :	Calculate widths of all left dock sites
            checked 
            {
                for (i = 0; i < this._LeftDockSite.Count; ++i)
                {
                    this._LeftDockSite[i].BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

                    // Pairs left site i with bottom site i, so the left list must not outgrow
                    // it; the site starts below the last top row, such as the caption strip.
                    this._LeftDockSite[i].Top = this._TopDockSite[this._TopDockSite.Count - 1].Bottom;
                    // Height is the gap between all top rows and bottom site i, e.g. 500 - 20 - 30
                    // = 450.
                    this._LeftDockSite[i].Height = ClR.Height - this._BottomDockSite[i].Height - yTop;
                    if (i > 0)
                        this._LeftDockSite[i].Left = this._LeftDockSite[i - 1].Right;
                    else
                        this._LeftDockSite[i].Left = 0;
                    cxLeft += this._LeftDockSite[i].Width;
                    this._LeftDockSite[i].Invalidate();
                }
            }
            #endregion Loop above :	Calculate widths of all left dock sites
            int cxRight = 0;
            checked
            {
                for (i = 0; i < this._RightDockSite.Count; ++i)
                {
                    this._RightDockSite[i].BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                    this._RightDockSite[i].Top = this._TopDockSite[this._TopDockSite.Count - 1].Bottom;
                    // Right panel i copies the height of left panel i, so this loop relies on the
                    // right list having no more panels than the left list.
                    this._RightDockSite[i].Height = this._LeftDockSite[i].Height;

                    if (i > 0)
                        this._RightDockSite[i].Left = this._RightDockSite[i - 1].Left - this._RightDockSite[i].Width;
                    else
                        this._RightDockSite[i].Left = ClR.Right - this._RightDockSite[i].Width;
                    cxRight += this._RightDockSite[i].Width;
                    this._RightDockSite[i].Invalidate();
                }
            }
            // The client area is skipped while the placeholder is still null, as it is before the
            // constructor creates it.
            if (this._ref2MDIClientControl != null)
            {
                checked
                {
                    // MDI client's dimensions 
                    this._ref2MDIClientControl.Left = this._LeftDockSite[this._LeftDockSite.Count - 1].Right;
                    this._ref2MDIClientControl.Top = this._TopDockSite[this._TopDockSite.Count - 1].Bottom;
                    // Takes the space the side stacks leave, computed from their summed widths
                    // rather than from their positions.
                    this._ref2MDIClientControl.Width = ClR.Width - cxLeft - cxRight;
                    this._ref2MDIClientControl.Height = ClR.Height - yTop - cxBottom;
                    this._ref2MDIClientControl.Invalidate();
                }
            }
        }
        void _ref2MainFrame_SizeChanged(object sender, EventArgs e)
        {
            UpdateLayout();
        }

        /// <summary>
        /// Взвращает стыковочную панель, котоаря находится вточке экрана.
        /// Если точка находится в области стыковочной панели, то возвращает
        /// экземпляр соответствующей ей Бока. Если же точка не попала ни в один
        /// бок - возвращает null.
        /// </summary>
        /// <param name="pt">Координаты точки в скрине.</param>
        /// <returns>Выбранный бок стыковки.</returns>
        public DockPanel DockPanelByScreenPoint(Point pt)
        {
            // Tests top, bottom, left and right in that order and returns the first hit, looking
            // only at panel 0 of each side. A panel thinner than 5 pixels also catches points near
            // it, so a collapsed empty site can still be targeted. For example, a top panel of
            // height 0 at screen Y 100 accepts Y values 91 to 109 within its horizontal span.
            if (this._TopDockSite != null)
            {
                // The top panel's bounds are in the form's client coordinates, so they are mapped
                // to the screen before testing.
                Rectangle RD = this._ref2MainFrame.RectangleToScreen(
                   new Rectangle(this._TopDockSite[0].Left,
                   this._TopDockSite[0].Top,
                   this._TopDockSite[0].Width,
                   this._TopDockSite[0].Height));
                if (RD.Contains(pt) || (RD.Height < 5 && pt.Y > RD.Top - 10 && pt.Y < RD.Bottom + 10 && pt.X > RD.Left && pt.X < RD.Right))
                {
                    return this._TopDockSite[0];
                }
            }
            if (this._BottomDockSite != null)
            {
                // The other sides map the point into the panel's own client coordinates instead;
                // for the bottom panel, the band around a thin panel is tested on Y only.
                Point pt2 = this._BottomDockSite[0].PointToClient(pt);
                if (this._BottomDockSite[0].ClientRectangle.Contains(pt2) || (this._BottomDockSite[0].Height < 5 && pt2.Y > -10 && pt2.Y < (this._BottomDockSite[0].Height + 10)))
                {
                    return this._BottomDockSite[0];
                }
            }
            if (this._LeftDockSite != null)
            {
                Point pt2 = this._LeftDockSite[0].PointToClient(pt);
                if (this._LeftDockSite[0].ClientRectangle.Contains(pt2) || (this._LeftDockSite[0].Width < 5 && pt2.X > -10 && pt2.X < (this._LeftDockSite[0].Width + 10)))
                {
                    return this._LeftDockSite[0];
                }
            }
            if (this._RightDockSite != null)
            {
                Point pt2 = this._RightDockSite[0].PointToClient(pt);
                if (this._RightDockSite[0].ClientRectangle.Contains(pt2) || (this._RightDockSite[0].Width < 5 && pt2.X > -10 && pt2.X < (this._RightDockSite[0].Width + 10)))
                {
                    return this._RightDockSite[0];
                }
            }
            return null;
        }
        /// <summary>
        /// Стыкует переданный контрол в определенной Панели. При этом панель со-
        /// ответствующим образом подстроется под контрол, согласно его ориентации.
        /// </summary>
        /// <param name="dc">Стыкуемый контрол.</param>
        /// <param name="ds">Панель стыковки.</param>
        public void DockControl(DockedControl dc, enmDockSite ds)
        {
            // Always docks into panel 0 of the chosen side at position 0; Float and Unknown match
            // no branch, so nothing is docked.
            if (ds == enmDockSite.Top)
                this._TopDockSite[0].DoDock(dc, 0);
            if (ds == enmDockSite.Bottom)
                this._BottomDockSite[0].DoDock(dc, 0);
            if (ds == enmDockSite.Left)
                this._LeftDockSite[0].DoDock(dc, 0);
            if (ds == enmDockSite.Right)
                this._RightDockSite[0].DoDock(dc, 0);
        }
        /// <summary>
        /// Returns the placeholder whose bounds UpdateLayout keeps set to the free centre area.
        /// </summary>
        public System.Windows.Forms.Control ClientControl
        {
            get
            {
                return _ref2MDIClientControl;
            }
        }
        #region fields declaration
        // singleton form shown over the screen while dragging
        public static DropScreenForm _DragDropForm = new DropScreenForm();
        // top panel collection
        private List<DockPanel> _TopDockSite = new List<DockPanel>();
        /// <summary>
        /// As with the top list, index 0 holds the permanent panel from the constructor, and
        /// UpdateLayout stacks the entries in list order.
        /// </summary>
        private List<DockPanel> _BottomDockSite = new List<DockPanel>();
        private List<DockPanel> _LeftDockSite = new List<DockPanel>();
        private List<DockPanel> _RightDockSite = new List<DockPanel>();
        // MDI client control
        private System.Windows.Forms.Control _ref2MDIClientControl = null;

        /// <summary>
        /// Non-null only between a maximize and the next restore or the destruction of the last
        /// window; while set, it is the last entry of _TopDockSite.
        /// </summary>
        private ChildFrameDockPanel _TopChildFrameDockPanel = null;

        private System.Windows.Forms.Form _ref2MainFrame = null;
        #endregion fields declaration
    }
    #region delegate declarations
    /// <summary>
    /// Signatures for the static CustomChildFrame events; each one passes only the frame, as
    /// sender.
    /// </summary>
    public delegate void ChildFrameMaximizedDelegate(object sender);
    public delegate void ChildFrameRestoredDelegate(object sender);
    public delegate void ChildFrameCreatedDelegate(object sender);
    public delegate void ChildFrameDestroyingDelegate(object sender);
    public delegate void ChildFrameActivatingDelegate(object sender);
    #endregion delegate declarations
    #endregion class DockManager
}
