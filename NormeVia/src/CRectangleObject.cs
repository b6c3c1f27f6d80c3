using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace NormeVia
{
	/// <summary>
	/// Rectangle object class - the graph object represents
	/// the regular rectangle  
	/// </summary>
	public sealed class CRectangleObject:CGraphicObject
	{		
		/// <override>
		/// </override>
		internal override bool InitializeLocationService()
		{
			// Same toolbar setup as the other primitives; every failure is swallowed and the
			// method always returns true.
			base.InitializeLocationService();
			try
			{
				this._Button = new ToolStripButton();
				//create event handler
				this._Button.Click+=new EventHandler(this._Button_Click);
				//set the button name and tooltips
				this._Button.Name = CLanguageSupport._G("Rectangle");
				this._Button.ToolTipText = CLanguageSupport._G("DrawRectangle");
				//load icons and add the button to the toolbar	
				string strPath=System.Windows.Forms.Application.ExecutablePath;
                
				int iLastSlashPos=strPath.LastIndexOf(string.Format("{0}",Path.DirectorySeparatorChar));
				strPath=strPath.Substring(0,iLastSlashPos);
				strPath=strPath+string.Format("{0}Pictures{0}Rectangle.png",Path.DirectorySeparatorChar);
				try
				{
					// A missing icon only leaves the button without an image.
					_Button.Image=new Bitmap(strPath);
				}
				catch
				{
				}

                this.Manager.GraphicObjectsToolStrip.Items.AddRange(new ToolStripItem[] { this._Button });
				
			}
			catch//just make empty catch, in case something going wrong.
			{				
			}	
			return true;
		}

		/// <override>
		/// Updates locations of the graph object points.
		/// </override>
		/// <Param Name="CurrPnt">
		/// Current point of the user mouse cursor.
		/// </Param>
        protected override void LocatePoints(LogicalPoint CurPnt)
		{			
			ref2Points[0].point=new LogicalPoint(this._StartPoint.X,(CurPnt.Y+this._StartPoint.Y)/2);
			ref2Points[1].point=new LogicalPoint((CurPnt.X+this._StartPoint.X)/2,this._StartPoint.Y);
			ref2Points[2].point=new LogicalPoint(CurPnt.X,(CurPnt.Y+this._StartPoint.Y)/2);
			ref2Points[3].point=new LogicalPoint((CurPnt.X+this._StartPoint.X)/2,CurPnt.Y);

			this.CalcRect();
		}//END protected override void LocatePoints(LogicalPoint CurPnt)




		/// <override>
		/// Adds new graph object point to the Points List. Used when
		/// user added new point in the object creation process.
		/// </override>
		/// <Param name="CurPoint">
		/// Location of the new point.
		/// </Param>		
		protected override void CreatePoints(LogicalPoint CurPoint)
		{
			//rect add 4 points
			if(ref2Points.Count==0)
			{
				// The four points are mid-edge handles in left, top, right, bottom order. All
				// start on the press point, and LocatePoints spreads them out while the mouse is
				// dragged.
				AddPoint(new PointF(CurPoint.X,CurPoint.Y),enmDraggingDirection.ddAlways);
				AddPoint(new PointF(CurPoint.X,CurPoint.Y),enmDraggingDirection.ddAlways);
				AddPoint(new PointF(CurPoint.X,CurPoint.Y),enmDraggingDirection.ddAlways);
				AddPoint(new PointF(CurPoint.X,CurPoint.Y),enmDraggingDirection.ddAlways);
			}
		}//END protected override void CreatePoints(LogicalPoint CurPoint)


		/// <override>
		/// Creates new object and initializes it from the current.
		/// </override>
		/// <Returns>
		/// Object created.
		/// </Returns>
		protected override CGraphicObject CreateObject()
		{
			return new CRectangleObject(this.Manager);
		}



		/// <Summary>
		/// Constructor for the rectangle object
		/// </Summary>		
		public CRectangleObject()
		{			
			// Takes the next number from the counter shared by all graph objects.
			this.ObjectNumber =(uint)(CGraphicObject.StartObjectsNumber++);			
		}
		
		/// <Summary>
		/// Constructor for the rectangle object for specified bounding rectangle
		/// </Summary>		
		public CRectangleObject(CGraphObjectsManager man,RectangleF rect):this()
		{							
			//left
			this.AddPoint(new PointF(rect.Left,rect.Top+rect.Height/2),enmDraggingDirection.ddLeftRight);
			//top
			this.AddPoint(new PointF(rect.Left+rect.Width/2,rect.Top),enmDraggingDirection.ddTopBottom);
			//right
			this.AddPoint(new PointF(rect.Right,rect.Top+rect.Height/2),enmDraggingDirection.ddLeftRight);
			//bottom
			this.AddPoint(new PointF(rect.Left+rect.Width/2,rect.Bottom),enmDraggingDirection.ddTopBottom);			
            
			// AddPoint already receives these directions; setting them again keeps left and right
			// handles moving only sideways and top and bottom handles only up and down.
			CDragablePoint p1,p2,p3,p4;
			p1 =this.ref2Points[0];				
			p2 =this.ref2Points[1];				
			p3 =this.ref2Points[2];				
			p4 =this.ref2Points[3];	
            
			p1.DraggingDirection = enmDraggingDirection.ddLeftRight;
			p2.DraggingDirection = enmDraggingDirection.ddTopBottom;
			p3.DraggingDirection = enmDraggingDirection.ddLeftRight;
			p4.DraggingDirection = enmDraggingDirection.ddTopBottom;

			// The points are added before Initialize, so the base setup sees the finished shape;
			// Closed is set after Initialize because the base setup could change it.
			this.Initialize(man);
			this.Closed = true;		
		}//END public CRectangleObject(CGraphObjectsManager man,RectangleF rect)		




		/// <Summary>
		/// Constructor for the rectangle object with specified graph objects manager
		/// </Summary>		
		public CRectangleObject(CGraphObjectsManager man):this()
		{					
			this.Initialize(man);
			this.Closed = true;
		}//END public CRectangleObject(CGraphObjectsManager man)		
		



		/// <Summary>
		/// Initializes the rectangle object.
		/// </Summary>
		/// <Param name="manager">
		/// Manager of the graph objects.
		/// </Param>
		public override void Initialize(CGraphObjectsManager manager)
		{			
			this._Manager = manager;            
			this.Name = "Rectangle";			
			// These are the default colours; with fill mode solid plus wire the rectangle is
			// filled and outlined.
			this.BackColor = Color.FromArgb(255,64,128,255);
			this.ForeColor = Color.FromArgb(255,255,255,255);            
			this.FillMode = enmFillMode.fmSolid | enmFillMode.fmWire;
			
			base.Initialize(manager);
			// Width is set after the base initializer so the base default does not replace it.
			ShapeBrush.Width = 1;
		}//END public override void Initialize(CGraphObjectsManager manager)



		/// <override>
		/// Draw procedure of the object.		
		/// </override>
		/// <Param name="g">
		/// Graphics to draw with.		
		/// </Param>
		public override void Draw(Graphics g)
		{			
			if(!Visible)return;
			RectangleF r = this.ObjectRectangle;			
            if ((this.FillMode & enmFillMode.fmSolid) == enmFillMode.fmSolid)
			{
				g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // The brush is fitted to the current bounds before each fill, so gradients follow
                // the shape when it moves or is resized.
                FillBrush.ReinitBrushRectForDraw(r);
                g.FillRegion(FillBrush.UsingBrush, this.ObjectRegion);
			}  
            if ((this.FillMode & enmFillMode.fmWire) == enmFillMode.fmWire)
            {
                float saveWidth = this.m_CurrPen.Width;
                // The pen width is kept in logical units; it is turned into device units only for
                // this call and then put back, so repeated draws do not scale it again and again.
                m_CurrPen.Width = (float)this.ConvertLogicalSize2PhysicalX(m_CurrPen.Width);

                ShapeBrush.ReinitBrushRectForDraw(r);                
                m_CurrPen.Brush = ShapeBrush.UsingBrush;

				// The outline is drawn from the bounding rect cut to whole numbers, so it can sit
				// up to one unit away from the filled region.
				g.DrawRectangle(m_CurrPen, new System.Drawing.Rectangle((int)r.Left, (int)r.Top, (int)r.Width, (int)r.Height));

                m_CurrPen.Width = saveWidth;
            }			
			base.Draw(g);
		}
		

		/// <override>
		/// Moves left-top corner of the bounding rectangle to new point.		
		/// </override>
		/// <Param name="p">
		/// New location of the bounding rect.
		/// </Param>
		public override void MoveTo(LogicalPoint p)
		{
			CDragablePoint pt,pt2,pt3,pt4;			

			pt= ref2Points[0];
			pt2= ref2Points[1];
			pt3= ref2Points[2];
			pt4= ref2Points[3];			
			
			RectangleF r= this.ObjectRectangle;		

			// Every handle moves by the offset that brings the rect's top-left corner to p.
			// The four points are the left, top, right and bottom mid-edge
			// handles.
			LogicalPoint left = new LogicalPoint(pt.point.X - r.Left + p.X,pt.point.Y - r.Top+p.Y);
			LogicalPoint top = new LogicalPoint(pt2.point.X - r.Left + p.X,pt2.point.Y- r.Top + p.Y);
			LogicalPoint right = new LogicalPoint(pt3.point.X - r.Left + p.X,pt3.point.Y -r.Top + p.Y);
			LogicalPoint bottom = new LogicalPoint(pt4.point.X - r.Left + p.X,pt4.point.Y - r.Top + p.Y);
			
			pt.point=left;
			pt2.point=top;
			pt3.point=right;
			pt4.point=bottom;			

			this.CalcRect();			
			base.MoveTo(p);
		}//END public override void MoveTo(LogicalPoint p)


		/// <summary>
		/// Swaps handles so index 0 is left of index 2 and index 1 is above index 3. The handles
		/// are read before the count check, so fewer than four points fails with an exception
		/// before the check is reached.
		/// </summary>
		private void DoNormalize()
		{
			CDragablePoint p1,p2,p3,p4;
			p1 =this.ref2Points[0];
			p2 =this.ref2Points[1];
			p3 =this.ref2Points[2];
			p4 =this.ref2Points[3];

			// This check comes after the four handles have already been read.
			if(ref2Points.Count!=4)return;
			CDragablePoint temp;		

			//make pl - left upper points
			//swap x if needed
			if(p1.point.X >p3.point.X)
			{				
				temp = p1;
				ref2Points[0] = p3;
				ref2Points[2] = temp;
			}

			//make pl - left upper points
			//swap y if needed
			if(p2.point.Y >p4.point.Y)
			{
				temp = p2;
				ref2Points[1] = p4;
				ref2Points[3] = temp;
			}
            
		}//END private void DoNormalize()

		/// <override>
		/// Called when user dragging any point of the object.
		/// Put any modifications that could arise when graph object's point dragged.
		/// </override>
		/// <Param name="drpt">
		/// Any dragable point of the object.
		/// </Param>
		public override void DoPointDragging(CDragablePoint drpt)
		{						
			// These handles are read before DoNormalize, so after a swap they may no longer match
			// the indexes below.
			CDragablePoint p1,p2,p3,p4;
			p1 =ref2Points[0];
			p2 =ref2Points[1];
			p3 =ref2Points[2];
			p4 =ref2Points[3];			
			
			DoNormalize();			
            RectangleF rect;
            rect = ObjectRectangle;

			// Moving a side handle re-centres the top and bottom handles across the new width;
			// moving a top or bottom handle re-centres the side handles down the new height.
			int index=this.ref2Points.IndexOf(drpt);
			if(index ==0 ||index==2)
			{
				p2.point = new LogicalPoint(rect.Left + rect.Width/2,p2.point.Y);
				p4.point = new LogicalPoint(rect.Left + rect.Width/2,p4.point.Y);
			}

			if(index ==1 ||index==3)
			{
				p1.point = new LogicalPoint(p1.point.X,rect.Top + rect.Height/2);
				p3.point = new LogicalPoint(p3.point.X,rect.Top + rect.Height/2);
			}            

			this.CalcRect();
            base.MoveTo((LogicalPoint)drpt);
        }//END public override void DoPointDragging(CDragablePoint drpt)


		/// <override></override>
		public override Object IsPointInObject(LogicalPoint pt)
		{
			// A hit anywhere inside the region wins; if the point is outside it, the base result
			// is returned.
			Object obj = base.IsPointInObject(pt);			
			if(ObjectRegion.IsVisible(pt))
				return this;
			else
				return obj;
		}



		/// <override>
		/// Calculates the bounding rectangle of the object.		
		/// </override>
		public override void CalcRect()
		{
			// Without a manager the bounds are not calculated, so the region stays as it was.
			if(Manager == null)return;

			base.CalcRect();
			RectangleF r = this.ObjectRectangle;
			//set up the new shape region
			GraphicsPath GP = new GraphicsPath();
			GP.AddRectangle(r);			
			this.ObjectRegion = new Region(GP);
			// With wire mode only, the hit region becomes a band around the outline, at least 2
			// units wide on each side. Example: for a rect 100 wide with width 1, the band goes
			// from 2 units outside the edge to 2 units inside it.
			if(this.FillMode == enmFillMode.fmWire)
			{
                GP.Dispose();
				GP = new GraphicsPath();

				RectangleF r1 = r,r2 = r;			
				float width = this.ShapeBrush.Width;			

				if(width<2)width=2;

				r2.Inflate(width,width);
				r1.Inflate(-width,-width);

				GP.AddRectangle(r2);							

				ObjectRegion = new Region(GP);
				GP.Dispose();
				GP = new GraphicsPath();
				GP.AddRectangle(r1);

				ObjectRegion.Exclude(GP);
                GP.Dispose();
			}
		}//END public override void CalcRect()



		/// <override>
		/// Called when user start dragging the object.		
		/// </override>
		public override void StartDragging()
		{
			// The colour is saved so EndDragging can restore it; during the drag the fill is drawn
			// at alpha 128, which is half transparent.
			this.m_SavedBackColor = this.BackColor;			
			this.BackColor = Color.FromArgb(128,this.BackColor);			
           
		}//END public override void StartDragging()



		/// <override>
		/// Called when user finish dragging the object.		
		/// </override>
		public override void EndDragging()
		{
			this.BackColor = this.m_SavedBackColor;						
		}//END public override void EndDragging()
		

				

		/// <override>
		/// Initializes graph object values from the other object.
		/// </override>
		/// <Param name="obj">
		/// Graph object to copy from.
		/// </Param>
		public override void DoCloneFrom(object obj)
		{			
			base.DoCloneFrom(obj);			
			// Closed is set after the base copy so a rectangle copied from any source always stays
			// closed.
			this.Closed = true;
		}//END public override void DoCloneFrom(object obj)		
		

		/// <override>
		/// </override>
		public override bool LoadFrom(StreamReader sr)
		{			
			bool res = base.LoadFrom(sr);
			// Loaded points may be stored in any order; normalizing restores the left, top, right,
			// bottom order that the dragging code expects.
			this.DoNormalize();
			return res;
		}
		

		/// <Returns>
		/// Color before dragging.
		/// </Returns>
		private Color m_SavedBackColor;
        
	}//END public class CRectangleObject : CGraphicObject
}
