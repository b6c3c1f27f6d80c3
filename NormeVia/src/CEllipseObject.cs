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
	/// Ellipse object class - the graph object represents
	/// the ellipse. Ellipse consiting of 4 points, equally distanced from the center 
	/// of the bounding rect. 
	/// </summary>
	public sealed class CEllipseObject:CGraphicObject
	{		
		/// <override>
		/// </override>
		internal override bool InitializeLocationService()
		{
			// Same toolbar setup as the other primitives, using the Circle icon; every failure is
			// swallowed and the method always returns true.
			base.InitializeLocationService();
			try
			{
				this._Button = new ToolStripButton();
				//create event handler
				this._Button.Click+=new EventHandler(this._Button_Click);
				//set the button name and tooltips
				this._Button.Name = CLanguageSupport._G("Ellipse");
				this._Button.ToolTipText = CLanguageSupport._G("DrawEllipse");
				//load icons and add the button to the toolbar	
				string strPath=System.Windows.Forms.Application.ExecutablePath;
                
				int iLastSlashPos=strPath.LastIndexOf(string.Format("{0}",Path.DirectorySeparatorChar));
				strPath=strPath.Substring(0,iLastSlashPos);
				strPath=strPath+string.Format("{0}Pictures{0}Circle.png",Path.DirectorySeparatorChar);
				try
				{
					// A missing icon only leaves the button without an image.
					_Button.Image=new Bitmap(strPath);
				}
				catch
				{
				}

				this.Manager.GraphicObjectsToolStrip.Items.AddRange(new ToolStripItem[]{this._Button});
				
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
				// Four handles in left, top, right, bottom order, all starting on the press point;
				// the guard keeps repeated calls from adding more.
				AddPoint(new PointF(CurPoint.X,CurPoint.Y),enmDraggingDirection.ddAlways);
				AddPoint(new PointF(CurPoint.X,CurPoint.Y),enmDraggingDirection.ddAlways);
				AddPoint(new PointF(CurPoint.X,CurPoint.Y),enmDraggingDirection.ddAlways);
				AddPoint(new PointF(CurPoint.X,CurPoint.Y),enmDraggingDirection.ddAlways);

				CDragablePoint   pl = ref2Points[0];
				CDragablePoint   pt = ref2Points[1];
				CDragablePoint   pr = ref2Points[2];
				CDragablePoint   pb = ref2Points[3];                
				// Side handles move only sideways and top and bottom handles only up and down, so
				// the ellipse stays lined up with its bounding rect.
				pl.DraggingDirection = enmDraggingDirection.ddLeftRight;
				pt.DraggingDirection = enmDraggingDirection.ddTopBottom;
				pr.DraggingDirection = enmDraggingDirection.ddLeftRight;
				pb.DraggingDirection = enmDraggingDirection.ddTopBottom;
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
			return new CEllipseObject(this.Manager);
		}//END protected override CGraphicObject CreateObject()                   

        /// <Summary>
        /// Object to use in GDI+ functions.
        /// </Summary>
        GraphicsPath _MYGP = new GraphicsPath();

		/// <Summary>
		/// Constructor for the ellipse object
		/// </Summary>		
		public CEllipseObject()
		{			
			// Takes the next number from the counter shared by all graph objects.
			this.ObjectNumber =(uint)(CGraphicObject.StartObjectsNumber++);			
		}
		
		/// <Summary>
		/// Constructor for the ellipse object for specified bounding rectangle
		/// </Summary>
		public CEllipseObject(CGraphObjectsManager man,RectangleF rect):this()
		{							
			//left
			this.AddPoint(new PointF(rect.Left,rect.Top+rect.Height/2),enmDraggingDirection.ddLeftRight);
			//top
			this.AddPoint(new PointF(rect.Left+rect.Width/2,rect.Top),enmDraggingDirection.ddTopBottom);
			//right
			this.AddPoint(new PointF(rect.Right,rect.Top+rect.Height/2),enmDraggingDirection.ddLeftRight);
			//bottom
			this.AddPoint(new PointF(rect.Left+rect.Width/2,rect.Bottom),enmDraggingDirection.ddTopBottom);

			// These directions repeat the ones already passed to AddPoint, so the handles keep
			// their single-axis movement.
			CDragablePoint   pl = ref2Points[0];
			CDragablePoint   pt = ref2Points[1];
			CDragablePoint   pr = ref2Points[2];
			CDragablePoint   pb = ref2Points[3];
            
			pl.DraggingDirection = enmDraggingDirection.ddLeftRight;
			pt.DraggingDirection = enmDraggingDirection.ddTopBottom;
			pr.DraggingDirection = enmDraggingDirection.ddLeftRight;
			pb.DraggingDirection = enmDraggingDirection.ddTopBottom;
			
			// The points are added before Initialize, so the base setup sees the finished shape;
			// Closed is set after Initialize because the base setup could change it.
			this.Initialize(man);
			this.Closed = true;					
		}//END public CEllipseObject(CGraphObjectsManager man,RectangleF rect)				



		/// <Summary>
		/// Constructor for the ellipse object with specified graph objects manager
		/// </Summary>		
		public CEllipseObject(CGraphObjectsManager man):this()
		{					
			this.Initialize(man);
			this.Closed = true;					
		}//END public CEllipseObject(CGraphObjectsManager man)		
		



		/// <Summary>
		/// Initializes the ellipse object.
		/// </Summary>
		/// <Param name="manager">
		/// Manager of the graph objects.
		/// </Param>
		public override void Initialize(CGraphObjectsManager manager)
		{			
			this._Manager = manager;            
			this.Name = "Ellipse";			
			// These are the default colours; with fill mode solid plus wire the ellipse is filled
			// and outlined.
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
            if (!Visible) return;                        
            // The ellipse is drawn in logical coordinates through the manager's logical-to-device
            // matrix; the caller's transform is saved here and put back before base.Draw.
            Matrix savedXForm = g.Transform;
            using (Matrix xForm = new Matrix(Manager.LP2DP_MATRIX.Elements[0][0],
                Manager.LP2DP_MATRIX.Elements[0][1],Manager.LP2DP_MATRIX.Elements[1][0],
                Manager.LP2DP_MATRIX.Elements[1][1],Manager.LP2DP_MATRIX.Elements[0][2],
                Manager.LP2DP_MATRIX.Elements[1][2]))
                g.Transform = xForm;

            RectangleF r1 = this.ObjectRectangle;
            RectangleF r2 = r1;
            if ((this.FillMode & enmFillMode.fmSolid) == enmFillMode.fmSolid)
            {
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                FillBrush.ReinitBrushRectForDraw(r1);                
                g.FillRegion(FillBrush.UsingBrush, this.ObjectRegion);
            }
            if ((this.FillMode & enmFillMode.fmWire) == enmFillMode.fmWire)
            {
                float saveWidth = this.m_CurrPen.Width;
                // The pen width is set from ShapeBrush.Width changed into device units, and the
                // old width is restored after drawing. The Rectangle class scales the pen's own
                // width instead.
                m_CurrPen.Width = (float)this.ConvertLogicalSize2PhysicalX(ShapeBrush.Width);
                
                ShapeBrush.ReinitBrushRectForDraw(r1);                
                m_CurrPen.Brush = ShapeBrush.UsingBrush;
                g.DrawEllipse(m_CurrPen, r2);
                
                this.m_CurrPen.Width = saveWidth;
            }
            g.Transform = savedXForm;
            savedXForm.Dispose();
			base.Draw(g);
		}//END public override void Draw(Graphics g)
		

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

			// Every handle moves by the offset that brings the rect's top-left corner to p, so the
			// size of the ellipse stays the same.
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



		/// <override>
		/// Called for testing if gven point belongs to object.		
		/// </override>
		/// <Param name="pt">
		/// Point to test.
		/// </Param>
		/// <Returns>
		/// The object if point belongs to it.
		/// </Returns>
		public override Object IsPointInObject(LogicalPoint pt)
		{
			Object obj = base.IsPointInObject(pt);			
			// A hit anywhere inside the ellipse region wins; if the point is outside it, the base
			// result is returned.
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
			if(this.Manager == null)return;

			base.CalcRect();
			RectangleF r = this.ObjectRectangle;

			// One GraphicsPath is reused for every calculation instead of making a new one each
			// time. Clearing the region and then XOR-ing it with the path sets the region to
			// exactly the ellipse.
			this._MYGP.Reset();
			this._MYGP.AddEllipse(r);
			ObjectRegion.MakeEmpty();
			ObjectRegion.Xor(_MYGP);
			// With wire mode only, the hit region becomes a ring around the outline, at least 2
			// units wide on each side.
			if(this.FillMode == enmFillMode.fmWire)
			{
				this._MYGP.Reset();				

				RectangleF r1 = r,r2 = r;			
				float width = this.ShapeBrush.Width;

				if(width<2)width=2;                
				r2.Inflate(width,width);
				r1.Inflate(-width,-width);

				this._MYGP.AddEllipse(r2);


				ObjectRegion.MakeEmpty();
				ObjectRegion.Xor(this._MYGP);

				this._MYGP.Reset();
				this._MYGP.AddEllipse(r1);
				ObjectRegion.Exclude(this._MYGP);
			}
		}//END public override void CalcRect()



		/// <Summary>
		/// Puts the points in left, top, right, bottom order.
		/// </Summary>
		private void DoNormalize()
		{
			// The handles are read before the count check, so fewer than four points fails with an
			// exception before the check is reached.
			CDragablePoint p1,p2,p3,p4;
			p1 =this.ref2Points[0];
			p2 =this.ref2Points[1];
			p3 =this.ref2Points[2];
			p4 =this.ref2Points[3];

			if(ref2Points.Count!=4)return;
			CDragablePoint temp;		

			//make pl - left upper points
			//swap x if needed
			if(p1.point.X >p3.point.X)
			{				
				// Swapping only changes which list entries the handles sit in; the left-right pair
				// and the top-bottom pair are each fixed on their own.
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
			
			RectangleF rect = ObjectRectangle;            
            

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
            // Unlike Line and Rectangle, which call base.MoveTo, this method ends by passing the
            // dragged handle to the base DoPointDragging.
            base.DoPointDragging(drpt);
		}//END public override void DoPointDragging(CDragablePoint drpt)



		/// <override>
		/// Called when user start dragging the object.		
		/// </override>
		public override void StartDragging()
		{
			// The colour is saved so EndDragging can restore it; during the drag the fill is drawn
			// at alpha 128, which is half transparent.
			this.m_SaveColor = this.BackColor;			
			this.BackColor = Color.FromArgb(128,this.BackColor);			
           
		}//END public override void StartDragging()



		/// <override>
		/// Called when user finish dragging the object.		
		/// </override>
		public override void EndDragging()
		{
			this.BackColor = m_SaveColor;						
		}//END public override void EndDragging()
		


		/// <override>
		/// Initializes graph object values from the other object.
		/// </override>
		/// <Param name="obj">
		/// Graph object to copy from.
		/// </Param>
		public override void DoCloneFrom(object obj)
		{			
			// Closed is set before the base copy, so the value it ends with depends on what the
			// base copy does.
			this.Closed = true;
			base.DoCloneFrom(obj);			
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

		/// <Summary>
		/// Holds the color of graph object before dragging.
		/// </Summary>
		private Color m_SaveColor;
        
	}//END public class CEllipseObject : CGraphicObject
}
