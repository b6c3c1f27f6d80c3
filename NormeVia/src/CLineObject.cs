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
	/// Line object class - the graph object represents
	/// the line containing any number of points and connecting them
	/// </summary>
	public sealed class CLineObject:CGraphicObject
	{
		/// <override>
		/// </override>
		internal override bool InitializeLocationService()
		{
			// Sets up the toolbar button for creating lines; every failure is swallowed so a
			// missing toolbar or icon never stops start-up, and the method still returns true.
			base.InitializeLocationService();        
			try
			{
				this._Button = new ToolStripButton();
				//create event handler
				this._Button.Click+=new EventHandler(this._Button_Click);
				//set the button name and tooltips
				this._Button.Name = CLanguageSupport._G("Line");
				this._Button.ToolTipText = CLanguageSupport._G("DrawLine");                
				//load icons and add the button to the toolbar
				string strPath=System.Windows.Forms.Application.ExecutablePath;
				// The icon is looked up in a Pictures folder next to the executable; cutting at
				// the last separator drops the file name from the path.
				int iLastSlashPos=strPath.LastIndexOf(string.Format("{0}",Path.DirectorySeparatorChar));
				strPath=strPath.Substring(0,iLastSlashPos);
				strPath=strPath+string.Format("{0}Pictures{0}Line.png",Path.DirectorySeparatorChar);
				try
				{
					// A missing or unreadable icon only leaves the button without an image.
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
			
			// Both brushes are hidden after the base setup, so a line shows neither a fill nor a
			// shape brush of its own.
			ShapeBrush.Visible = false;
			FillBrush.Visible = false;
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
			ref2Points[0].point = _StartPoint;
			ref2Points[1].point = CurPnt;
			this.CalcRect();
		}



		/// <override>
		/// Adds new graph object point to the Points List. Used when
		/// user added new point in the object creation process.
		/// </override>
		/// <Param Name="CurPoint">
		/// Location of the new point.
		/// </Param>
		protected override void CreatePoints(LogicalPoint CurPoint)
		{
			// A line always has exactly two points, and both start on the press point so it begins
			// with zero length; the guard stops a second call from adding more.
			if(ref2Points.Count ==0)
			{
				AddPoint(new PointF(CurPoint.X,CurPoint.Y),enmDraggingDirection.ddAlways);
				AddPoint(new PointF(CurPoint.X,CurPoint.Y),enmDraggingDirection.ddAlways);
			}
		}



		/// <override>
		/// Creates new object and initializes it from the current.
		/// </override>
		/// <Returns>
		/// Object created.
		/// </Returns>
		protected override CGraphicObject CreateObject()
		{
			return new CLineObject(this.Manager);
		}

		public CLineObject()
		{			
			// Each new line takes the next value of the shared counter, so object numbers grow for
			// every graph object, not only for lines.
			this.ObjectNumber = (uint)(CGraphicObject.StartObjectsNumber++);			
		}//END public CLineObject()


		/// <Summary>
		/// Constructor for line object.
		/// </Summary>		
		public CLineObject(CGraphObjectsManager man):this()
		{
			this.Initialize(man);
		}//END public CLineObject(CGraphObjectsManager man)



		/// <Summary>
		/// Initializes the graph object.
		/// </Summary>
		/// <Param name="manager">
		/// Manager of the graph objects.
		/// </Param>
		public override void Initialize(CGraphObjectsManager manager)
		{			
			// The manager and the default values are set before the base initializer runs, so the
			// base sees them; the shape brush width and visibility are then set after it, so the
			// base cannot overwrite them.
			this._Manager = manager;            
			this.Name = "Line2d";			
			this.ConnectPoints = true;			
			this.ForeColor = Color.FromArgb(255,255,255,255);			
			
			base.Initialize(manager);

            ShapeBrush.Width = 1;
            this.ShapeBrush.Visible = false;            
		}//END public override void Initialize(CGraphObjectsManager manager)



		/// <override>
		/// Draw procedure of the object.		
		/// </override>
		/// <Param name="g">
		/// Graphics to draw with.		
		/// </Param>
		public override void Draw(Graphics g)
		{			
			if(!this.Visible)return;			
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
			// Both end points move by the same offset, so the line keeps its length and direction.
			// Example: with the bounding rect at (10,20) and p=(50,50), a point at (30,40) goes to
			// (70,70).
			CDragablePoint pt,pt2;			

			pt= ref2Points[0];
			pt2= ref2Points[1];						
			
			RectangleF r= this.ObjectRectangle;		

			LogicalPoint leftTop = new LogicalPoint(pt.point.X - r.Left + p.X,pt.point.Y - r.Top+p.Y);
			LogicalPoint rightBottom = new LogicalPoint(pt2.point.X - r.Left + p.X,pt2.point.Y- r.Top + p.Y);
						
			pt.point=leftTop;
			pt2.point=rightBottom;						

			this.CalcRect();						
		}



		/// <override>
		/// Initializes graph object values from the other object.
		/// </override>
		/// <Param name="obj">
		/// Graph object to copy from.
		/// </Param>
		public override void DoCloneFrom(object obj)
		{
			this.Closed = false;
			base.DoCloneFrom(obj);						
		}

		/// <override></override>
		public override Object IsPointInObject(LogicalPoint pt)
		{			
			// Only a connected line with wire or solid fill mode can be hit; otherwise null is
			// returned.
			if(this.ConnectPoints && ((this.FillMode & enmFillMode.fmWire) == enmFillMode.fmWire ||(this.FillMode & enmFillMode.fmSolid) == enmFillMode.fmSolid))
			{							
				// The hit tolerance is 5 units around each segment, and the point must also lie
				// inside the bounding rect grown by 5 on every side.
				int h = 5;
				RectangleF r = this.ObjectRectangle;			
				r.Inflate(h,h);
				for(int i=0;i<ref2Points.Count-1;i++)
				{			
					if(GetDistanceToLine(pt,(LogicalPoint)ref2Points[i],(LogicalPoint)ref2Points[i+1])<h && r.Contains(pt))
						return this;
				}
				// For a closed shape the segment from the last point back to the first is tested
				// too; DoCloneFrom sets Closed to false for lines.
				if(this.Closed)
					if(GetDistanceToLine(pt,(LogicalPoint)ref2Points[0],(LogicalPoint)ref2Points[ref2Points.Count-1])<h && r.Contains(pt))
						return this;			
			}
			return null;
		}



		/// <override>
		/// Called when user dragging any point of the object.
		/// Put any modifications that could arise when graph object's point dragged.
		/// </override>
		/// <Param name="pt">
		/// Any dragable point of the object.
		/// </Param>
		public override void DoPointDragging(CDragablePoint pt)
		{						
			RectangleF rect = ObjectRectangle;
			// The dragged point's position in the point list is used to move the matching point of
			// the shape brush, so the two lists must stay the same length and in the same order.
			int index=ref2Points.IndexOf(pt);
			this.ShapeBrush.ref2Points[index].point = new LogicalPoint(pt.point.X,pt.point.Y);
            

			this.CalcRect();
            base.MoveTo((LogicalPoint)pt);
        }
    }//END public class CLineObject:CGraphicObject 
}
