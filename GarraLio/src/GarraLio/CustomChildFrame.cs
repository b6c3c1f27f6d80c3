/*
 * A Panel that draws its own gradient caption and lets the user move it by dragging the caption or
 * resize it by dragging its edges and corners inside its parent. Every instance shares static
 * state: the list of all frames, the focused and previously focused frame, one maximized flag, and
 * static events that report activation, creation, maximizing, restoring and destruction. Maximize
 * and Restore act on every frame in the list at once. Maximizing zeroes the caption and border and
 * docks each frame to Fill, and restoring puts back the bounds saved beforehand. Mouse handling is
 * a three-step cycle: OnMouseDown picks a drag mode and an anchor point, OnMouseMove applies it,
 * and OnMouseUp ends it.
 */
namespace GarraLio
{
    using ZenroRel;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// A floating child window built on a Panel. Caption buttons are child controls laid out right
    /// to left along the top edge.
    /// </summary>
    public class CustomChildFrame : Panel
    {
        /// <summary>
        /// Which drag is running between a left press and its release. While it is None, mouse
        /// moves only update the cursor shape.
        /// </summary>
        private enum enmDragOperation
        {
            None,
            Caption,
            ChangeSize
        }
        /// <summary>
        /// Counts every frame ever constructed. It is only incremented, so it is not a count of
        /// live frames.
        /// </summary>
        public static int ExemplarCounter = 0;
        /// <summary>
        /// The value ExemplarCounter had when this frame was built, so the first frame gets 0.
        /// </summary>
        private int CurExCounter = 0;

        /// <summary>
        /// HitTest returns only None or one of the eight *Size values.
        /// </summary>
        protected enum enmHitPosition
        {
            None,
            Client,
            CaptionDragZone,
            CaptionMenu,
            CaptionButton,
            TopSize,
            LeftSize,
            BottomSize,
            RightSize,
            TopLeftSize,
            TopRightSize,
            BottomLeftSize,
            BottomRightSize
        }
        
        private Container components = null;
        /// <summary>
        /// Order matters. Index 0 is placed at the right edge and each later button sits to the
        /// left of the one before it.
        /// </summary>
        private List<SOLTELIXCaptionButton> _CaptionButtons = new List<SOLTELIXCaptionButton>();
        /// <summary>
        /// Shared by all frames. When it is set, every listed frame is maximized, and a frame
        /// created meanwhile maximizes itself in OnCreateControl.
        /// </summary>
        private static bool _bIsMaximized = false;
        /// <summary>
        /// Frames in registration order. Close uses this order to choose which frame to activate
        /// next.
        /// </summary>
        private static List<CustomChildFrame> _allWindowsList = new List<CustomChildFrame>();
        private bool _bControlCreated = false;
        /// <summary>
        /// Undocked bounds saved by SaveRectsAndMaximize and read back by RestoreRects.
        /// </summary>
        private Rectangle _old_wnd_rect;
        /// <summary>
        /// Border and caption sizes from before maximizing, which RestoreRects puts back.
        /// </summary>
        private int _old_border_size = 0;
        private int _old_caption_height = 0;
        /// <summary>
        /// Default caption height of 25 pixels and border of 5 pixels. Both become 0 while
        /// maximized.
        /// </summary>
        private int _CaptionHeight = 25;
        private int _BorderSize = 5;
        private CustomChildFrame.enmDragOperation DragOperation;
        /// <summary>
        /// Anchor in parent client coordinates, taken at mouse down. During a resize it is the
        /// corner opposite the dragged edge, which stays fixed.
        /// </summary>
        private Point MDIClientPt;
        /// <summary>
        /// Where inside the frame the pointer was pressed. A caption drag subtracts it so the grab
        /// point stays under the cursor.
        /// </summary>
        private Point WndPt;
        /// <summary>
        /// The zone hit at mouse down. It picks the resize branch in OnMouseMove until the button
        /// is released.
        /// </summary>
        private CustomChildFrame.enmHitPosition HitPosition;

        public CustomChildFrame()
        {
            // The index is read before the increment, so numbering starts at 0.
            CurExCounter = ExemplarCounter;
            ExemplarCounter++;

            this.InitializeComponent();
            this.Cursor = Cursors.Arrow;
            // UserPaint with AllPaintingInWmPaint and DoubleBuffer lets OnPaint draw in one
            // buffered pass. ResizeRedraw repaints the whole frame on resize, so the caption
            // gradient stretches with the width.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            // The button images come from this type's own resource set under these keys.
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomChildFrame));
            Image image = (Image)resources.GetObject("$this.CloseUsual");
            Image image2 = (Image)resources.GetObject("$this.CloseUnderMouse");
            // The normal image is also passed as the pressed image, so a press shows no separate
            // state.
            Image usual = image;
            // Scales the button so its height is 60% of the caption, keeping the image's aspect
            // ratio. Example: caption 25 and image 20 pixels high give 0.6*25/20 = 0.75, so a
            // 20x20 image becomes 15x15.
            double num = 0.6 * ((double)this.CaptionHeight) / ((double)image.Height);
            // Close is added first, so it becomes index 0 and sits rightmost; Maximize goes to its
            // left.
            this.AddCaptionButton("Exit", image, usual, image2, new Size((int)(((double)image.Width) * num), (int)(((double)image.Height) * num)), "Close", new EventHandler(this.CloseButton_Click));
            image = (Image)resources.GetObject("$this.MaximizeUsual");
            image2 = (Image)resources.GetObject("$this.MaximizeUnderMouse");
            usual = image;
            num = 0.6 * ((double)this.CaptionHeight) / ((double)image.Height);
            this.AddCaptionButton("Maximize", image, usual, image2, new Size((int)(((double)image.Width) * num), (int)(((double)image.Height) * num)), "Maximize", new EventHandler(this.MaximizeButton_Click));
        }

        public static bool IsMaximized
        {
            get
            {
                return _bIsMaximized;
            }
        }
        
        /// <summary>
        /// The key is stored in Tag, where RemoveCaptionButton looks for it. A null ClickFn adds a
        /// button with no click handler. The new button is positioned only on the next size change.
        /// </summary>
        public void AddCaptionButton(string key, Image usual, Image pressed, Image undermouse, Size sz, string tipText, EventHandler ClickFn)
        {
            SOLTELIXCaptionButton item = new SOLTELIXCaptionButton();
            item.UsualImage = usual;
            item.ClickedImage = pressed;
            item.UnderMouseImage = undermouse;
            item.Size = sz;
            item.ToolTipText = tipText;
            item.Visible = true;
            if (ClickFn != null)
            {
                item.Click += ClickFn;
            }
            item.Tag = key;
            this._CaptionButtons.Add(item);
            base.Controls.Add(item);
        }

        /// <summary>
        /// Removes and disposes the first button whose Tag equals key. An unknown key does nothing.
        /// </summary>
        public void RemoveCaptionButton(string key)
        {
            SOLTELIXCaptionButton item = null;
            for (int i = 0; i < this._CaptionButtons.Count; i++)
            {
                // The static Equals compares the stored tag string with key by value, not by
                // reference.
                if (Equals(this._CaptionButtons[i].Tag, key))
                {
                    item = this._CaptionButtons[i];
                    break;
                }
            }
            if (item == null)
                return;
            this._CaptionButtons.Remove(item);
            base.Controls.Remove(item);
            item.Dispose();
        }

        #region Event ChildFrameActivatingDelegate Activating
        /// <summary>
        /// All events are static, so one handler hears about every frame. The sender argument says
        /// which frame raised it.
        /// </summary>
        static ChildFrameActivatingDelegate _ActivatingDelegate = null;
        public static event ChildFrameActivatingDelegate Activating
        {
            add
            {
                _ActivatingDelegate += value;
            }
            remove
            {
                _ActivatingDelegate -= value;
            }
        }
        /// <summary>
        /// The null check covers the case of no subscribers, when the delegate field is null.
        /// </summary>
        private void FireActivating(object sender)
        {
            if (null != _ActivatingDelegate)
                _ActivatingDelegate(sender);
        }
	    #endregion		// Activating
        #region Event ChildFrameMaximizedDelegate Maximized
        static ChildFrameMaximizedDelegate _MaximizedDelegate = null;
        public static event ChildFrameMaximizedDelegate Maximized
        {
            add
            {
                _MaximizedDelegate += value;
            }
            remove
            {
                _MaximizedDelegate -= value;
            }
        }
        /// <summary>
        /// Raised once per Maximize call, with the frame whose button or call started it.
        /// </summary>
        private void FireMaximized(object sender)
        {
            if (null != _MaximizedDelegate)
                _MaximizedDelegate(sender);
        }
	    #endregion		// Maximized
        #region Event ChildFrameRestoredDelegate Restored
        static ChildFrameRestoredDelegate _RestoredDelegate = null;
        public static event ChildFrameRestoredDelegate Restored
        {
            add
            {
                _RestoredDelegate += value;
            }
            remove
            {
                _RestoredDelegate -= value;
            }
        }
        /// <summary>
        /// Raised by Restore before any frame is undocked.
        /// </summary>
        private void FireRestored(object sender)
        {
            if (null != _RestoredDelegate)
                _RestoredDelegate(sender);
        }
	    #endregion		// Restored
        #region Event ChildFrameCreatedDelegate Created
        static ChildFrameCreatedDelegate _CreatedDelegate = null;
        public static event ChildFrameCreatedDelegate Created
        {
            add
            {
                _CreatedDelegate += value;
            }
            remove
            {
                _CreatedDelegate -= value;
            }
        }
        #endregion		// Created
        #region Event ChildFrameDestroyingDelegate Destroying
        /// <summary>
        /// This backing field holds the Destroying subscribers; FireDestroying invokes it.
        /// </summary>
        static ChildFrameDestroyingDelegate _DestroyedDelegate = null;
        public static event ChildFrameDestroyingDelegate Destroying
        {
            add
            {
                _DestroyedDelegate += value;
            }
            remove
            {
                _DestroyedDelegate -= value;
            }
        }
        #endregion		// Destroying
        /// <summary>
        /// Raised from OnCreateControl after the frame has been registered and activated.
        /// </summary>
        private void FireCreated(object sender)
        {
            if (null != _CreatedDelegate)
                _CreatedDelegate(sender);
        }
        
        /// <summary>
        /// Raised from Close while the frame is still in the list and not yet disposed.
        /// </summary>
        private void FireDestroying(object sender)
        {
            if (null != _DestroyedDelegate)
                _DestroyedDelegate(sender);
        }
        
        /// <summary>
        /// Returns a copy, so callers can loop over it while frames close and leave the list.
        /// </summary>
        public static CustomChildFrame[] AllWindowsList
        {
            get
            {
                return _allWindowsList.ToArray();
            }
        }
        /// <summary>
        /// The Contains check keeps a frame from being registered twice. If the shared flag is
        /// already set, a new frame with a parent maximizes at once to match the others.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (!_allWindowsList.Contains(this))
                _allWindowsList.Add(this);
            this.Activate(true);
            this.FireCreated(this);
            if (this.Parent != null)
            {
                if (CustomChildFrame.IsMaximized)
                {
                    this.SaveRectsAndMaximize();
                }
            }
        }
        
        /// <summary>
        /// The toggle follows the shared flag, so this button on any frame restores all frames when
        /// they are maximized.
        /// </summary>
        private void MaximizeButton_Click(object sender, EventArgs e)
        {
            if (!IsMaximized)
                this.Maximize();
            else
                Restore();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
        }
        
        /// <summary>
        /// Lays the caption buttons out right to left. It runs only with at least two buttons.
        /// Example: Width 560, BorderSize 5, close button 15 wide gives Left = 560-15-5 = 540; a
        /// 15-wide maximize button gets 540-15-2 = 523. Top centers each button in the caption:
        /// (25-15)/2 = 5.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (_CaptionButtons.Count > 1)
            {
                if ((_CaptionButtons[0] != null) && (_CaptionButtons[1] != null))
                {
                    int num = 0;
                    for (int i = 0; i < this._CaptionButtons.Count; i++)
                    {
                        if (i == 0)
                            this._CaptionButtons[i].Left = this.Width - this._CaptionButtons[i].Width - this.BorderSize - num;
                        else
                            this._CaptionButtons[i].Left = this._CaptionButtons[i - 1].Left - this._CaptionButtons[i].Width - 2;
                        this._CaptionButtons[i].Top = (this.CaptionHeight - this._CaptionButtons[i].Height) / 2;
                        num = this._CaptionButtons[i].Left;
                    }
                }
            }
        }
        
        /// <summary>
        /// Detaches every caption button and hands it to the caller without disposing it. The frame
        /// is left with none. Click handlers stay attached, so a moved close button still calls the
        /// frame it was added to.
        /// </summary>
        internal List<SOLTELIXCaptionButton> DragCaptionButtons()
        {
            List<SOLTELIXCaptionButton> list = new List<SOLTELIXCaptionButton>();
            for (int i = 0; i < this._CaptionButtons.Count; i++)
            {
                list.Add(this._CaptionButtons[i]);
                base.Controls.Remove(this._CaptionButtons[i]);
            }
            this._CaptionButtons.Clear();
            base.Invalidate();
            return list;
        }
        
        /// <summary>
        /// Takes over the given buttons in their list order. Their positions are set on the next
        /// size change; this method only invalidates.
        /// </summary>
        internal void DropCaptionButtons(List<SOLTELIXCaptionButton> cb)
        {
            // Clearing the list does not remove buttons from Controls; buttons still there are
            // simply no longer laid out.
            this._CaptionButtons.Clear();
            for (int i = 0; i < cb.Count; i++)
            {
                this._CaptionButtons.Add(cb[i]);
                base.Controls.Add(cb[i]);
                this._CaptionButtons[this._CaptionButtons.Count - 1].Visible = true;
            }
            base.Invalidate();
        }

        /// <summary>
        /// The frame is taken out of its parent first, whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.Parent != null)
                this.Parent.Controls.Remove(this);
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Sets the default look: ControlDark background, 560x312 size.
        /// </summary>
        protected void InitializeComponent()
        {
            this.BackColor = SystemColors.ControlDark;
            this.Name = "CustomChildFrame";
            this.Size = new Size(560, 312);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// The frame that was focused before the current one, recorded in Activate.
        /// </summary>
        public static CustomChildFrame LastFocusedChild
        {
            get
            {
                return _LastFocusedChild;
            }
        }
        /// <summary>
        /// The setter invalidates both the old and the new frame, so each repaints its caption in
        /// the right active or inactive colours.
        /// </summary>
        public static CustomChildFrame FocusedChild
        {
            get
            {
                return _FocusedChild;
            }
            set
            {
                if (_FocusedChild != value)
                {
                    if (_FocusedChild != null)
                    {
                        _FocusedChild.Invalidate();
                    }

                    _FocusedChild = value;
                    if (_FocusedChild != null)
                    {
                        _FocusedChild.Invalidate();
                    }
                }
                _FocusedChild = value;
            }

        }
        protected static CustomChildFrame _FocusedChild = null;
        protected static CustomChildFrame _LastFocusedChild = null;


        /// <summary>
        /// OnPaint uses this to choose the blue or the grey caption gradient.
        /// </summary>
        protected bool IsActive
        {
            get
            {
                return FocusedChild == this;
            }
        }

        /// <summary>
        /// BringToFront runs even when the frame is already focused, so a click still raises it.
        /// The early return then stops Activating from firing again.
        /// </summary>
        public virtual void Activate(bool bActivate)
        {
            BringToFront();
            
            if (this == FocusedChild)
                return;

            Select();
            if (FocusedChild != this)
                _LastFocusedChild = FocusedChild;

            FocusedChild = this;
            FireActivating(this);
        }

        /// <summary>
        /// The flag is set before any frame is maximized. OnCreateControl reads the same flag, so
        /// frames created afterwards follow it.
        /// </summary>
        public void Maximize()
        {
            if (IsMaximized)
                return;
            _bIsMaximized = true;
            SaveRectsAndMaximize();
            Dock = DockStyle.Fill;
            // Every other registered frame is maximized as well, so all frames stack at full size
            // in the parent.
            for (int i = 0; i < _allWindowsList.Count; i++)
            {
                if (_allWindowsList[i] != this)
                {
                    _allWindowsList[i].SaveRectsAndMaximize();
                    _allWindowsList[i].Dock = DockStyle.Fill;
                }
            }
            
            FireMaximized(this);
        }
        
        /// <summary>
        /// Must alternate with RestoreRects. A second call before a restore would save a caption
        /// and border of 0. The bounds are saved before Dock = Fill, so they hold the floating
        /// bounds rather than the filled ones.
        /// </summary>
        protected void SaveRectsAndMaximize()
        {
            _old_caption_height = this.CaptionHeight;
            _old_border_size = this.BorderSize;
            // Each setter changes the width by one and back, which reruns the button layout.
            this.BorderSize = 0;
            this.CaptionHeight = 0;
            this.Width = this.Width;
            _old_wnd_rect = new Rectangle(this.Left, this.Top, this.Width, this.Height);
            this.Dock = DockStyle.Fill;
            // Paints at once instead of waiting for the next paint message.
            this.Update();
        }


        /// <summary>
        /// Restored fires while the flag is still true and frames are still docked. This frame is
        /// restored first, then every other frame in the list.
        /// </summary>
        public void Restore()
        {
            if (!IsMaximized)
                return;
            this.FireRestored(this);
            CustomChildFrame._bIsMaximized = false;
            this.Dock = DockStyle.None;
            RestoreRects();
            for (int i = 0; i < _allWindowsList.Count; i++)
            {
                if (_allWindowsList[i] != this)
                {
                    _allWindowsList[i].Dock = DockStyle.None;
                    if (_allWindowsList[i] != this)
                        _allWindowsList[i].RestoreRects();
                }
            }
            
        }
        
        /// <summary>
        /// Puts back the border, caption and bounds saved by SaveRectsAndMaximize.
        /// </summary>
        protected void RestoreRects()
        {
            this.BorderSize = _old_border_size;
            this.CaptionHeight = _old_caption_height;
            this.Left = _old_wnd_rect.Left;
            this.Top = _old_wnd_rect.Top;
            // Setting the width one pixel wider and then back makes SizeChanged fire even when the
            // saved width equals the current one. That reruns the button layout.
            this.Width = _old_wnd_rect.Width +1 ;
            this.Width = _old_wnd_rect.Width;
            this.Height = _old_wnd_rect.Height;
        }

        /// <summary>
        /// Besides painting, the caption height sets the drag strip in OnMouseDown, the side zones
        /// in HitTest, and the button centring. A value of 0 turns the caption off entirely.
        /// </summary>
        public int CaptionHeight
        {
            get
            {
                return _CaptionHeight;
            }
            set
            {
                _CaptionHeight = value;
                // The setter does not invalidate. Nudging the width forces OnSizeChanged to lay
                // out the buttons and ResizeRedraw to repaint.
                int tmp = this.Width;
                this.Width += 1;
                this.Width = tmp;
            }
        }


        /// <summary>
        /// The border size sets the hit zones in HitTest, the buttons' right margin and the icon
        /// inset. It is changed in the same width-nudging way as CaptionHeight.
        /// </summary>
        public int BorderSize
        {
            get
            {
                return _BorderSize;
            }
            set
            {
                _BorderSize = value;
                int tmp = this.Width;
                this.Width += 1;
                this.Width = tmp;
            }
        }

        #region Operation processing
        
        /// <summary>
        /// Only the left button starts a drag, and any left press activates the frame. Parent is
        /// dereferenced, so a press requires the frame to have a parent.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                DragOperation = enmDragOperation.None;
                Activate(true);
                // The parent's client rectangle is converted to screen coordinates, because
                // Cursor.Clip works in screen space.
                Point ClientUpper = Parent.PointToScreen(new Point(Parent.ClientRectangle.Left, Parent.ClientRectangle.Top));
                Point ClientLower = Parent.PointToScreen(new Point(Parent.ClientRectangle.Right, Parent.ClientRectangle.Bottom));
                Rectangle ClientRect = new Rectangle(ClientUpper.X, ClientUpper.Y, ClientLower.X - ClientUpper.X, ClientLower.Y - ClientUpper.Y);
                // Keeps the pointer inside the parent during a drag. OnMouseUp releases it.
                Cursor.Clip = ClientRect;
                WndPt = new Point(e.X, e.Y);
                HitPosition = HitTest(new Point(e.X, e.Y));
                
                // The caption strip is tested before HitTest zones, so rows from BorderSize down
                // to the caption bottom always mean a move. While maximized, caption and border
                // are 0, so neither a move nor a resize can start.
                if (e.X >= 0 && e.X < this.Width && e.Y >= BorderSize && e.Y < CaptionHeight)
                {
                    DragOperation = enmDragOperation.Caption;
                    // A move reads only WndPt; this anchor is stored but not used by the caption
                    // branch.
                    MDIClientPt = this.PointToScreen(new Point(this.Width, this.Height));
                    MDIClientPt = Parent.PointToClient(MDIClientPt);
                    WndPt = new Point(e.X, e.Y);
                    Capture = true;
                }
                else if ((HitPosition == enmHitPosition.RightSize) ||
                         (HitPosition == enmHitPosition.BottomSize))
                {
                    DragOperation = enmDragOperation.ChangeSize;
                    // The right or bottom edge is dragged, so the top-left corner is the fixed
                    // anchor.
                    MDIClientPt = this.PointToScreen(new Point(0, 0));
                    MDIClientPt = Parent.PointToClient(MDIClientPt);
                    Capture = true;
                }
                else if ((HitPosition == enmHitPosition.LeftSize) ||
                         (HitPosition == enmHitPosition.TopSize))
                {
                    DragOperation = enmDragOperation.ChangeSize;
                    // The left or top edge is dragged, so the bottom-right corner stays fixed.
                    MDIClientPt = this.PointToScreen(new Point(this.Width, this.Height));
                    MDIClientPt = Parent.PointToClient(MDIClientPt);
                    Capture = true;
                }
                else if (HitPosition == enmHitPosition.TopLeftSize)
                {
                    DragOperation = enmDragOperation.ChangeSize;
                    MDIClientPt = this.PointToScreen(new Point(this.Width, this.Height));
                    MDIClientPt = Parent.PointToClient(MDIClientPt);
                    Capture = true;
                }
                else if (HitPosition == enmHitPosition.BottomLeftSize)
                {
                    DragOperation = enmDragOperation.ChangeSize;
                    // The bottom-left corner is dragged, so the top-right corner, at (Width, 0),
                    // stays fixed.
                    MDIClientPt = this.PointToScreen(new Point(this.Width, 0));
                    MDIClientPt = Parent.PointToClient(MDIClientPt);
                    Capture = true;
                }
                else if (HitPosition == enmHitPosition.TopRightSize)
                {
                    DragOperation = enmDragOperation.ChangeSize;
                    // The top-right corner is dragged, so the bottom-left corner, at (0, Height),
                    // stays fixed.
                    MDIClientPt = this.PointToScreen(new Point(0, this.Height));
                    MDIClientPt = Parent.PointToClient(MDIClientPt);
                    Capture = true;
                }
                else if (HitPosition == enmHitPosition.BottomRightSize)
                {
                    DragOperation = enmDragOperation.ChangeSize;
                    MDIClientPt = this.PointToScreen(new Point(0, 0));
                    MDIClientPt = Parent.PointToClient(MDIClientPt);
                    Capture = true;
                }

            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A very large rectangle lifts the clipping set at mouse down.
                Cursor.Clip = new Rectangle(0, 0, 99999999, 99999999);
                DragOperation = enmDragOperation.None;
                Capture = false;
                HitPosition = enmHitPosition.None;
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Each move converts the pointer to parent coordinates and applies the drag chosen at
        /// mouse down. Every resize is clamped to at least 50 pixels per side.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (DragOperation == enmDragOperation.Caption)
            {
                Point pt = this.PointToScreen(new Point(e.X, e.Y));
                pt = Parent.PointToClient(pt);
                // Example: grabbed at (100, 10) in the frame with the pointer at (300, 200) in the
                // parent gives Left 200 and Top 190.
                this.Top = pt.Y - WndPt.Y;
                this.Left = pt.X - WndPt.X;
                Invalidate();
            }
            else if (DragOperation == enmDragOperation.ChangeSize)
            {
                if (HitPosition == enmHitPosition.RightSize)
                {
                    Point pt = this.PointToScreen(new Point(e.X, e.Y));
                    pt = Parent.PointToClient(pt);
                    // Example: anchor left at 40 and pointer at 25 gives -15, which is clamped to
                    // 50.
                    int Width = pt.X - MDIClientPt.X;
                    if (Width < 50)
                        Width = 50;
                    this.Width = Width;
                    Invalidate();

                }
                else if (HitPosition == enmHitPosition.BottomSize)
                {
                    Point pt = this.PointToScreen(new Point(e.X, e.Y));
                    pt = Parent.PointToClient(pt);
                    int Height = pt.Y - MDIClientPt.Y;
                    if (Height < 50)
                        Height = 50;
                    this.Height = Height;
                    Invalidate();

                }
                else if (HitPosition == enmHitPosition.LeftSize)
                {
                    Point pt = this.PointToScreen(new Point(e.X, e.Y));
                    pt = Parent.PointToClient(pt);
                    // The width is measured from the fixed right edge. When it is clamped, Left
                    // stays where it was, so the frame does not jump past the anchor. Example:
                    // anchor 400 and pointer 380 give 20, which becomes 50 with Left unchanged.
                    int Width = MDIClientPt.X - pt.X;
                    if (Width < 50)
                        Width = 50;
                    else
                        this.Left = pt.X;
                    this.Width = Width;
                    Invalidate();
                }
                else if (HitPosition == enmHitPosition.TopSize)
                {
                    Point pt = this.PointToScreen(new Point(e.X, e.Y));
                    pt = Parent.PointToClient(pt);
                    // Same as the left edge, but vertical: Top moves only when the height is above
                    // the 50-pixel minimum.
                    int Height = MDIClientPt.Y - pt.Y;
                    if (Height < 50)
                        Height = 50;
                    else
                        this.Top = pt.Y;
                    this.Height = Height;
                    Invalidate();
                }
                else if (HitPosition == enmHitPosition.TopLeftSize)
                {
                    Point pt = this.PointToScreen(new Point(e.X, e.Y));
                    pt = Parent.PointToClient(pt);
                    // Both axes are measured from the fixed bottom-right corner, and each is
                    // clamped on its own.
                    int Height = MDIClientPt.Y - pt.Y;
                    int Width = MDIClientPt.X - pt.X;
                    if (Height < 50)
                        Height = 50;
                    else
                        this.Top = pt.Y;
                    if (Width < 50)
                        Width = 50;
                    else
                        this.Left = pt.X;
                    this.Height = Height;
                    this.Width = Width;
                    Invalidate();
                }
                else if (HitPosition == enmHitPosition.BottomLeftSize)
                {
                    Point pt = this.PointToScreen(new Point(e.X, e.Y));
                    pt = Parent.PointToClient(pt);
                    // The width grows leftward from the fixed right edge, and the height grows
                    // downward from the fixed top.
                    int Width = MDIClientPt.X - pt.X;
                    int Height = pt.Y - MDIClientPt.Y;
                    if (Width < 50)
                        Width = 50;
                    else
                        this.Left = pt.X;
                    this.Width = Width;
                    if (Height < 50)
                        Height = 50;
                    this.Height = Height;
                    Invalidate();
                }
                else if (HitPosition == enmHitPosition.TopRightSize)
                {
                    Point pt = this.PointToScreen(new Point(e.X, e.Y));
                    pt = Parent.PointToClient(pt);
                    // The width grows rightward from the fixed left edge, and the height grows
                    // upward from the fixed bottom.
                    int Width = pt.X - MDIClientPt.X;
                    int Height = MDIClientPt.Y - pt.Y;
                    if (Height < 50)
                        Height = 50;
                    else
                        this.Top = pt.Y;
                    if (Width < 50)
                        Width = 50;
                    this.Width = Width;
                    this.Height = Height;
                    Invalidate();
                }
                else if (HitPosition == enmHitPosition.BottomRightSize)
                {
                    Point pt = this.PointToScreen(new Point(e.X, e.Y));
                    pt = Parent.PointToClient(pt);
                    int Width = pt.X - MDIClientPt.X;
                    int Height = pt.Y - MDIClientPt.Y;
                    if (Height < 50)
                        Height = 50;
                    if (Width < 50)
                        Width = 50;
                    this.Width = Width;
                    this.Height = Height;
                    Invalidate();
                }
            }
            else
            {
                // With no drag active, the cursor shows the resize direction of the zone under the
                // pointer.
                switch (HitTest(new Point(e.X, e.Y)))
                {
                    case enmHitPosition.LeftSize:
                        Cursor = Cursors.SizeWE;
                        break;
                    case enmHitPosition.RightSize:
                        Cursor = Cursors.SizeWE;
                        break;
                    case enmHitPosition.TopSize:
                        Cursor = Cursors.SizeNS;
                        break;
                    case enmHitPosition.BottomSize:
                        Cursor = Cursors.SizeNS;
                        break;
                    case enmHitPosition.TopLeftSize:
                        Cursor = Cursors.SizeNWSE;
                        break;

                    case enmHitPosition.BottomRightSize:
                        Cursor = Cursors.SizeNWSE;
                        break;

                    case enmHitPosition.BottomLeftSize:
                        Cursor = Cursors.SizeNESW;
                        break;

                    case enmHitPosition.TopRightSize:
                        Cursor = Cursors.SizeNESW;
                        break;
                    default:
                        Cursor = Cursors.Arrow;
                        break;

                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// All tests use strict inequalities, so a pixel exactly at BorderSize belongs to no zone.
        /// The tests run in order. Side zones skip the caption rows, and those rows fall through to
        /// the corner tests. Example at 560x312 with border 5 and caption 25: (2,100) gives
        /// LeftSize, (2,10) gives TopLeftSize, (558,8) gives TopRightSize, and (558,20) gives None.
        /// </summary>
        protected enmHitPosition HitTest(Point pt)
        {
            if (pt.X < BorderSize && pt.Y > CaptionHeight && pt.Y < Height - BorderSize)
                return enmHitPosition.LeftSize;
            else if (pt.X > Width - BorderSize && pt.Y > CaptionHeight && pt.Y < Height - BorderSize)
                return enmHitPosition.RightSize;
            else if (pt.X > BorderSize && pt.X < Width - BorderSize && pt.Y > Height - BorderSize)
                return enmHitPosition.BottomSize;
            else if (pt.X > BorderSize && pt.X < Width - BorderSize && pt.Y < BorderSize)
                return enmHitPosition.TopSize;
            else if ((pt.X < BorderSize && pt.Y < CaptionHeight) || (pt.X < BorderSize && pt.Y < BorderSize))
                return enmHitPosition.TopLeftSize;
            else if ((pt.X < BorderSize && pt.Y > Height - BorderSize) || (pt.X < 2 * BorderSize && pt.Y > Height - BorderSize))
                return enmHitPosition.BottomLeftSize;
            else if ((pt.X > Width - BorderSize && pt.Y < 2 * BorderSize) || (pt.X > 2 * BorderSize && pt.Y < BorderSize))
                return enmHitPosition.TopRightSize;
            else if ((pt.X > Width - BorderSize && pt.Y > Height - 2 * BorderSize) || (pt.X > Width - 2 * BorderSize && pt.Y > Height - BorderSize))
                return enmHitPosition.BottomRightSize;
            return enmHitPosition.None;
        }



        #endregion

        #region Draw functions
        /// <summary>
        /// The caption is drawn only when CaptionHeight is non-zero, so maximized frames draw none.
        /// Nothing below the caption is painted here, and OnPaintBackground is empty.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics dc = e.Graphics;
            Rectangle rcCaptionBar = new Rectangle(0, 0, Width, CaptionHeight);
            if (CaptionHeight != 0)
            {
	            if (IsActive)
	            {
		            // Two vertical gradients, set by the 90-degree angle. The lower half starts
		            // one pixel higher and is one taller, so the halves overlap. Example with
		            // caption 25: upper rows 0 to 11, lower rows 11 to 24. Width+1 covers the last
		            // column.
		            LinearGradientBrush upperBrush = new LinearGradientBrush(new Rectangle(
			            rcCaptionBar.Left, 0, rcCaptionBar.Width + 1, rcCaptionBar.Height / 2), Color.LightBlue, Color.RoyalBlue, 90, true);
		
		            LinearGradientBrush lowerBrush = new LinearGradientBrush(new Rectangle(
			            rcCaptionBar.Left, rcCaptionBar.Height / 2 - 1, rcCaptionBar.Width + 1, rcCaptionBar.Height / 2 + 1), Color.RoyalBlue, Color.Black, 90, true);

		            dc.FillRectangle(upperBrush, rcCaptionBar.Left, 0, rcCaptionBar.Width + 1, rcCaptionBar.Height / 2);
		            dc.FillRectangle(lowerBrush, rcCaptionBar.Left, rcCaptionBar.Height / 2 - 1, rcCaptionBar.Width + 1, rcCaptionBar.Height / 2 + 1);
		            upperBrush.Dispose();
		            lowerBrush.Dispose();
	            }
	            else
	            {
		            LinearGradientBrush upperBrush = new LinearGradientBrush(new Rectangle(
			            rcCaptionBar.Left, 0, rcCaptionBar.Width + 1, rcCaptionBar.Height / 2), Color.LightGray, Color.DarkGray, 90, true);
		
		            LinearGradientBrush lowerBrush = new LinearGradientBrush(new Rectangle(
			            rcCaptionBar.Left, rcCaptionBar.Height / 2 - 1, rcCaptionBar.Width + 1, rcCaptionBar.Height / 2+1), Color.DarkGray, Color.Black, 90, true);
		
		            dc.FillRectangle(upperBrush, rcCaptionBar.Left, 0, rcCaptionBar.Width + 1, rcCaptionBar.Height / 2);
		            dc.FillRectangle(lowerBrush, rcCaptionBar.Left, rcCaptionBar.Height / 2 - 1, rcCaptionBar.Width + 1, rcCaptionBar.Height / 2+1);
		            upperBrush.Dispose();
		            lowerBrush.Dispose();
	            }

	            // The icon is a square inset by BorderSize on every side. With caption 25 and
	            // border 5, it is drawn 15x15 at (5, 5).
	            Icon icon = new Icon(SystemIcons.Application, 40, 40);
	            Bitmap signetBitmap = icon.ToBitmap();
				e.Graphics.DrawImage(signetBitmap, new Rectangle(BorderSize, BorderSize, CaptionHeight - 2*BorderSize, CaptionHeight - 2*BorderSize));
	            
	            StringFormat sf = new StringFormat();
	            sf.Trimming = StringTrimming.None;
	            sf.Alignment = StringAlignment.Near;
	            sf.LineAlignment = StringAlignment.Center;
	            Font f = new Font("Arial", 10, FontStyle.Bold);
	            SizeF size = dc.MeasureString(Text, f);
	            // The title starts at x = CaptionHeight, just right of the icon's square area. The
	            // layout box is the measured width plus 2, so the text stays on one line.
	            dc.DrawString(Text, f,Brushes.White, new Rectangle(CaptionHeight, 0, (int)size.Width+2,CaptionHeight), sf);
	            f.Dispose();
	            sf.Dispose();
	            signetBitmap.Dispose();
	            icon.Dispose();
            }
            
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        
        }

        #endregion

        #region Minimize/Restore/Close Buttons logic and appearance

        void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Focus passes to the frame before this one in the list, or to the next one if this is
        /// first. Example: for [A, B, C], closing B activates A and closing A activates B. A frame
        /// that is alone, or not in the list, clears the shared maximized flag.
        /// </summary>
        public void Close()
        {
            // The closing frame is activated first, so Activating fires for it before focus moves
            // on.
            if (this != FocusedChild)
                Activate(true);

            List<CustomChildFrame> childs = new List<CustomChildFrame>();
            for (int i = 0; i < _allWindowsList.Count; i++)
            {
                childs.Add(_allWindowsList[i]);
            }

            {
                int i = childs.IndexOf(this);
                if (i > 0 && childs.Count > 0)
                {
                    childs[i - 1].Activate(true);
                }
                else if (i == 0 && childs.Count > 1)
                {
                    childs[i + 1].Activate(true);
                }
                else
                {
                    _bIsMaximized = false;
                }
            }

            // Destroying fires while the frame is still listed. It is then removed from the list,
            // and Dispose detaches it from its parent.
            FireDestroying(this);
            if (_allWindowsList.Contains(this))
                _allWindowsList.Remove(this);

            this.Dispose();
        }

        void CloseButton_GotFocus(object sender, EventArgs e)
        {
            Activate(true);
        }

        /// <summary>
        /// On each text change, every caption-button child takes the frame's Name as its own Name.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            for (int i = 0; i < this.Controls.Count; i++)
            {
                if (this.Controls[i] is SOLTELIXCaptionButton)
                {
                    (this.Controls[i] as SOLTELIXCaptionButton).Name = this.Name;
                }
            }
        }
        #endregion
    }

}
