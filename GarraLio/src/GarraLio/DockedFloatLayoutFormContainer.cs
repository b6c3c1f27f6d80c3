/*
 * Provides a borderless floating form that holds one DockedControl while it is undocked. It paints
 * a caption strip and lets the user drag the form by it. As soon as the cursor is over a DockPanel
 * reported by the DockManager, it removes the control, docks it at a position taken from the
 * form's location, and closes itself. ControlAdded sizes the form around its first child below the
 * caption. ContinueDraggingAfterUndock starts a caption drag without a mouse press. Mouse down
 * sets DragOperation, mouse move acts on it, and mouse up clears it and restores opacity. A second
 * handler pair runs the same move-and-dock logic from DockManager._DragDropForm's mouse events and
 * unhooks itself on left button release.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarraLio
{
	public class DockedFloatLayoutFormContainer : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set once by the constructor and used to find the DockPanel under the cursor while
		/// dragging.
		/// </summary>
		private DockManager _ref2DockManager = null;
		/// <summary>
		/// Width of the band along each edge that HitTest treats as a sizing zone.
		/// </summary>
		private const int BorderSize=5;
		/// <summary>
		/// HitTest returns only None and the eight sizing values.
		/// </summary>
		protected enum enmHitPosition
		{
			None=0,
			Client=1,
			CaptionDragZone=2,
			CaptionMenu=3,
			CaptionButton=4,
			TopSize=5,
			LeftSize=6,
			BottomSize=7,
			RightSize=8,
			TopLeftSize=9,
			TopRightSize=10,
			BottomLeftSize=11,
			BottomRightSize=12,
		}
		private enum enmDragOperation
		{
			None=0,
			Caption=1,
			ChangeSize=2,
		}
		/// <summary>
		/// The child is placed at this Y. The caption grab zone is y 5 through 14.
		/// </summary>
		private int CaptionHeight=15;
		private DockManager Ref2DockManager
		{
			get
			{
				return _ref2DockManager;
			}
		}
		private enmDragOperation DragOperation;
		/// <summary>
		/// Screen point at drag start. For resizing it is converted into Owner client coordinates
		/// as the anchor corner.
		/// </summary>
		Point MDIClientPt;
		/// <summary>
		/// Grab offset inside the form. It is subtracted from the cursor's screen position to get
		/// the new Left and Top.
		/// </summary>
		Point WndPt;
		enmHitPosition HitPosition;
		public DockedFloatLayoutFormContainer(DockManager dm)
		{
			InitializeComponent();
			_ref2DockManager=dm;
			this.ShowInTaskbar=false;
			this.ControlAdded+=new ControlEventHandler(DockedFloatLayoutFormContainer_ControlAdded);
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoSize=false;
			this.ClientSize = new System.Drawing.Size(368, 30);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "DockedFloatLayoutFormContainer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "DockedFloatLayoutFormContainer";
			this.MaximizeBox=false;
			this.MinimizeBox=false;
			this.MinimumSize=new Size(10,10);
			this.Visible=true;
		}
		#endregion
		private void DockedFloatLayoutFormContainer_ControlAdded(object sender, ControlEventArgs e)
		{
			if(Controls.Count==0) return;
			// Adds 2 px for the side borders and the caption plus 1 px to the height. Example: a
			// 107x35 child gives a 109x51 form with the child at (1,15).
			Width=Controls[0].Width+2;
			Height=Controls[0].Height+CaptionHeight+1;
			Controls[0].Left=1;
			Controls[0].Top=CaptionHeight;
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			
			Graphics g=e.Graphics;
			Rectangle Rect=new Rectangle(0,0,Width,CaptionHeight);
			g.FillRectangle(new SolidBrush(Color.Blue),Rect);
			// The frame is drawn to Width-1 and Height-1 so that it stays inside the form.
			g.DrawRectangle(new Pen(Color.White),0,0,Width-1,Height-1);
			base.OnPaint (e);
		}
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground (pevent);
		}
		/// <summary>
		/// Acts as if the user had grabbed the form at (15,15), so the form follows the cursor with
		/// that offset. Capture keeps mouse moves arriving after the cursor leaves the form. Does
		/// nothing when the form is empty.
		/// </summary>
		internal void ContinueDraggingAfterUndock()
		{
			if(Controls.Count==0) return;
			DragOperation = enmDragOperation.Caption;
			MDIClientPt=PointToScreen(new Point(15,15));
			WndPt=new Point(15,15);
			Opacity=0.7;
			Capture=true;
			Width=Controls[0].Width+2;
			Height=Controls[0].Height+CaptionHeight+2;
		}			
		protected override void OnMouseDown(MouseEventArgs e)
		{
			HitPosition=HitTest(new Point(e.X,e.Y));
			if(e.Button==MouseButtons.Left)
			{
				DragOperation=enmDragOperation.None;
				WndPt=new Point(e.X,e.Y);
				// The top 5 px are excluded, so a press at y 0 through 4 is not a caption drag.
				if( e.X>=0 && e.X<Width && e.Y>=5 && e.Y<CaptionHeight)
				{
					DragOperation=enmDragOperation.Caption;
					MDIClientPt=this.PointToScreen(new Point(e.X,e.Y));
					WndPt=new Point(e.X,e.Y);
					Opacity=0.7;
					Capture=true;
				}
				// Each resize branch records the opposite corner in Owner client coordinates, so a
				// null Owner throws NullReferenceException here.
				if(HitPosition==enmHitPosition.RightSize || HitPosition== enmHitPosition.BottomSize)
				{
					DragOperation=enmDragOperation.ChangeSize;
					MDIClientPt=PointToScreen(new Point(0,0));
					MDIClientPt=this.Owner.PointToClient(MDIClientPt);
					Capture=true;
				}
				else if(HitPosition==enmHitPosition.LeftSize || HitPosition== enmHitPosition.TopSize)
				{
					DragOperation=enmDragOperation.ChangeSize;
					MDIClientPt=this.PointToScreen(new Point(Width,Height));
					MDIClientPt=this.Owner.PointToClient(MDIClientPt);
					Capture=true;
				}
				else if(HitPosition==enmHitPosition.TopLeftSize)
				{
					DragOperation=enmDragOperation.ChangeSize;
					MDIClientPt=PointToScreen(new Point(Width,Height));
					MDIClientPt=this.Owner.PointToClient(MDIClientPt);
					Capture=true;
				}
				else if(HitPosition==enmHitPosition.BottomLeftSize)
				{
					DragOperation=enmDragOperation.ChangeSize;
					MDIClientPt=PointToScreen(new Point(Width,0));
					MDIClientPt=Owner.PointToClient(MDIClientPt);
					Capture=true;
				}
				else if(HitPosition==enmHitPosition.TopRightSize)
				{
					DragOperation=enmDragOperation.ChangeSize;
					MDIClientPt=PointToScreen(new Point(0,Height));
					MDIClientPt=Owner.PointToClient(MDIClientPt);
					Capture=true;
				}
				else if(HitPosition==enmHitPosition.BottomRightSize)
				{
					DragOperation=enmDragOperation.ChangeSize;
					MDIClientPt=PointToScreen(new Point(0,0));
					MDIClientPt=Owner.PointToClient(MDIClientPt);
					Capture=true;
				}
			}
			base.OnMouseDown (e);
		}
		/// <summary>
		/// base is not called, so the MouseLeave event is not raised.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			Cursor=Cursors.Arrow;
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				DragOperation=enmDragOperation.None;
				Capture=false;
				HitPosition=enmHitPosition.None;
				Opacity=1.0;
			}
			base.OnMouseUp (e);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if(DragOperation==enmDragOperation.Caption)
			{
				// Example: cursor at screen (500,300) with WndPt (15,15) moves the form to Left
				// 485, Top 285.
				Point MDIClient_MovingPT=this.PointToScreen(new Point(e.X,e.Y));
				Top=MDIClient_MovingPT.Y-WndPt.Y;
				Left=MDIClient_MovingPT.X-WndPt.X;
				DockPanel targetDockPanel=Ref2DockManager.DockPanelByScreenPoint(MDIClient_MovingPT);
				if(targetDockPanel!=null)
				{
					// Writes the screen point, and the panel-local point when a panel is found,
					// into the child's Name, then repaints the child.
					Controls[0].Name=MDIClient_MovingPT.ToString() +"| " +targetDockPanel.PointToClient(MDIClient_MovingPT).ToString();
					Controls[0].Refresh();
				}
				else
				{
					Controls[0].Name=MDIClient_MovingPT.ToString();
					Controls[0].Refresh();
				}
				// Docking happens on the first move over a panel, not on button release.
				if(targetDockPanel!=null)
				{
					Capture=false;
					if(Controls.Count>0)
					{
						DockedControl ctrl=Controls[0] as DockedControl;
						Controls.Remove(ctrl);
						// Called before DoDock so the control's orientation and layout already
						// match the panel's site.
						ctrl.HasBeenDocked(true,targetDockPanel.DockSite);
						int pos;
						// pos is the form's top-left corner in panel coordinates: X for horizontal
						// panels, Y otherwise. A panel at screen (0,260) with the form at
						// (485,285) gives pos 485.
						if(targetDockPanel.IsHorizontalSite)
							pos=targetDockPanel.PointToClient(new Point(Left,Top)).X;
						else
							pos=targetDockPanel.PointToClient(new Point(Left,Top)).Y;
						// Special for DockedMenus - always place at POSITION = 0
						if(ctrl is DockedMenu) pos=0;
						targetDockPanel.DoDock(ctrl,pos);
						Close();
					
					}
				}
			}
			else if(DragOperation==enmDragOperation.ChangeSize) 
			{
				// Returns before base.OnMouseMove, so no MouseMove event is raised in this mode
				// and the form is not resized.
				return;
			}
			else
			{
				switch(HitTest(new Point(e.X,e.Y)))
				{
					case enmHitPosition.LeftSize:
						Cursor=Cursors.SizeWE;
						break;
					case enmHitPosition.RightSize:
						Cursor=Cursors.SizeWE;
						break;
					case enmHitPosition.TopSize:
						Cursor=Cursors.SizeNS;
						break;
					case enmHitPosition.BottomSize:
						Cursor=Cursors.SizeNS;
						break;
					case enmHitPosition.TopLeftSize:
						Cursor=Cursors.SizeNWSE;
						break;
					case enmHitPosition.BottomRightSize:
						Cursor=Cursors.SizeNWSE;
						break;
					case enmHitPosition.BottomLeftSize:
						Cursor=Cursors.SizeNESW;
						break;
					case enmHitPosition.TopRightSize:
						Cursor=Cursors.SizeNESW;
						break;
					default:
						Cursor=Cursors.Arrow;
						break;
				}
			}
			base.OnMouseMove (e);
		}
		/// <summary>
		/// Edges are tested before corners and all comparisons are strict. With a 109x51 form,
		/// (2,30) is LeftSize, (2,10) is TopLeftSize, (107,49) is BottomRightSize and (5,30) is
		/// None.
		/// </summary>
		protected enmHitPosition HitTest(Point pt)
		{
			int sizeEdge=BorderSize;
			if( pt.X<sizeEdge && pt.Y>CaptionHeight && pt.Y<(Height-sizeEdge))
				return enmHitPosition.LeftSize;
			if( pt.X>(Width-sizeEdge) && pt.Y>CaptionHeight && pt.Y<(Height-sizeEdge))
				return enmHitPosition.RightSize;
			if( pt.X>sizeEdge && pt.X<(Width-sizeEdge) && pt.Y>(Height-sizeEdge))
				return enmHitPosition.BottomSize;
			if( pt.X>sizeEdge && pt.X<(Width-sizeEdge) && pt.Y<sizeEdge)
				return enmHitPosition.TopSize;
			if( (pt.X<sizeEdge && pt.Y<CaptionHeight)|| (pt.X<sizeEdge && pt.Y<sizeEdge ))
				return enmHitPosition.TopLeftSize;
			if( (pt.X<sizeEdge && pt.Y>(Height-sizeEdge)) || (pt.X<sizeEdge+5 && pt.Y>(Height-sizeEdge)))
				return enmHitPosition.BottomLeftSize;
			if( (pt.X>(Width-sizeEdge) && pt.Y<sizeEdge+5) || (pt.X>sizeEdge+5 && pt.Y<sizeEdge))
				return enmHitPosition.TopRightSize;
			if( (pt.X>(Width-sizeEdge) && pt.Y>(Height-sizeEdge-5))||(pt.X>(Width-sizeEdge-5) && pt.Y>(Height-sizeEdge)))
				return enmHitPosition.BottomRightSize;
			return enmHitPosition.None;
		}
		/// <summary>
		/// Mirrors the caption branch of OnMouseMove but reads coordinates from
		/// DockManager._DragDropForm. It docks without calling HasBeenDocked and without the
		/// DockedMenu position rule.
		/// </summary>
		private void _DragDropForm_MouseMove(object sender, MouseEventArgs e)
		{
			if(DragOperation==enmDragOperation.Caption)
			{
				Point MDIClient_MovingPT=DockManager._DragDropForm.PointToScreen(new Point(e.X,e.Y));
				Top=MDIClient_MovingPT.Y-WndPt.Y;
				Left=MDIClient_MovingPT.X-WndPt.X;
				DockPanel targetDockPanel=Ref2DockManager.DockPanelByScreenPoint(MDIClient_MovingPT);
				if(targetDockPanel!=null)
				{
					Controls[0].Name=MDIClient_MovingPT.ToString() +"| " +targetDockPanel.PointToClient(MDIClient_MovingPT).ToString();
					Controls[0].Refresh();
				}
				else
				{
					Controls[0].Name=MDIClient_MovingPT.ToString();
					Controls[0].Refresh();
				}
				if(targetDockPanel!=null)
				{
					DockManager._DragDropForm.Capture=false;
					if(Controls.Count>0)
					{
						DockedControl ctrl=Controls[0] as DockedControl;
						Controls.Remove(ctrl);
						int pos;
						if(targetDockPanel.IsHorizontalSite)
							pos=targetDockPanel.PointToClient(new Point(Left,Top)).X;
						else
							pos=targetDockPanel.PointToClient(new Point(Left,Top)).Y;
						targetDockPanel.DoDock(ctrl,pos);
						// e.Button comes from the move event, so the handlers are unhooked only if
						// the left button is held during the move.
						this._DragDropForm_MouseUp(sender,e);
						Close();
					
					}
				}
			}
		}

		/// <summary>
		/// A new delegate with the same target and method removes the existing subscription.
		/// Opacity is reset whatever button was released.
		/// </summary>
		private void _DragDropForm_MouseUp(object sender, MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				DockManager._DragDropForm.Capture=false;
				DockManager._DragDropForm.MouseMove-=new MouseEventHandler(_DragDropForm_MouseMove);
				DockManager._DragDropForm.MouseUp-=new MouseEventHandler(_DragDropForm_MouseUp);
				
				DragOperation=enmDragOperation.None;
				HitPosition=enmHitPosition.None;
			}
			Opacity=1.0;
		}
		/// <summary>
		/// The body is empty and base is not called, so this form raises no SizeChanged event.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
		}
	}
}
