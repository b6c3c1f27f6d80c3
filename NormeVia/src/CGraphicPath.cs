/*
 * Merges several existing shapes into one compound path: added shapes are taken out of the
 * manager, hidden and kept as children, and CalcRect rebuilds a GraphicsPath and a region from
 * them. Draw fills that region with the fill brush and strokes the path with the shape brush,
 * while MoveTo and hit tests act on the whole. On save the child shapes are written first and the
 * path lists their object numbers, so that on load each number can be found in the manager and
 * taken back in through AddObject.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace NormeVia
{
	#region Path    // класс графических путей

	public sealed class CGraphicPath : CGraphicObject
	{
		#region Variables Declaration
		/// <summary>
		/// Outline of all children, rebuilt by every CalcRect and stroked by Draw.
		/// </summary>
		private GraphicsPath _MYGP = new GraphicsPath();
		#endregion

		#region Constructors

        internal override bool InitializeLocationService()
        {
            base.InitializeLocationService();

            return true;
        }
		public CGraphicPath():base()
		{

			// Each new path takes the next value of the shared static counter as its object
			// number.
			ObjectNumber = (uint)CGraphicObject.StartObjectsNumber++;
		}
		public CGraphicPath(CGraphObjectsManager man):this()
		{
			Initialize(man);
		}

		public override void Initialize(CGraphObjectsManager manager)
		{
			// The manager is set before the base initialization runs; the path fills its area by
			// default.
			_Manager = manager;
			
			Name = "Path";
			base.Initialize(manager);
			FillMode = enmFillMode.fmSolid;
		}

		#endregion Constructors

		#region Public Properties

		#endregion Public Properties

		#region Methods

		protected override void LocatePoints(LogicalPoint CurPnt)
		{
		}

		protected override void CreatePoints(LogicalPoint CurPoint)
		{
		}

		protected override CGraphicObject CreateObject()
		{
			return null;
		}

		#endregion //Methods

		#region Object Events Handlers

		public override void Draw(System.Drawing.Graphics g)
		{

			if(!Visible)return;
		
			RectangleF rectGraph = ObjectRectangle;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			float pw_backup	= m_CurrPen.Width;
            m_CurrPen.Width = (float)(m_CurrPen.Width);

            // Both brushes are refitted to their reference points before use, so a linear gradient
            // follows the current axis.
            FillBrush.ReinitBrushRectForDraw(rectGraph);

            ShapeBrush.ReinitBrushRectForDraw(rectGraph);


            // The fill uses the region built in CalcRect and the outline uses the path; either
            // fmWire or fmPoint gives an outline.
            if ((FillMode & enmFillMode.fmSolid) == enmFillMode.fmSolid)
                g.FillRegion(FillBrush.UsingBrush, ObjectRegion);
           
            if ((FillMode & enmFillMode.fmWire) == enmFillMode.fmWire || (FillMode &
                         enmFillMode.fmPoint) == enmFillMode.fmPoint)
            {
                m_CurrPen.Brush = ShapeBrush.UsingBrush;
                g.DrawPath(m_CurrPen, _MYGP);
            }


			m_CurrPen.Width		= pw_backup;
		
		}

	
		
		/// <summary>
		/// Moves every child by the same offset so the path's top-left corner lands on p; for
		/// example, with the path's left edge at 10, a child's left edge at 30 and p.X 100, the
		/// child moves to X 120.
		/// </summary>
		public override void MoveTo(LogicalPoint p)
		{
			RectangleF myrect = ObjectRectangle;

			for(int i = 0; i < ChildsList.Count; i++)
			{
				CGraphicObject g = ChildsList[i];
				RectangleF chrect = g.ObjectRectangle;
				g.MoveTo( new LogicalPoint(chrect.Left - myrect.Left + p.X, chrect.Top - myrect.Top + p.Y) );
			}

			CalcRect();
		}

		/// <summary>
		/// Hits are tested against the region, so a point inside a rectangle child counts even when
		/// fill is off.
		/// </summary>
		public override object IsPointInObject(LogicalPoint pt)
		{
			if(ObjectRegion.IsVisible(pt)) return this;
			else return null;
		}
		#endregion

		#region Methods
		public override void DoCloneFrom(object obj)
		{
			base.DoCloneFrom(obj);
			
		}

		/// <summary>
		/// The shapes (children other than the path's own brushes) are written before the path and
		/// listed by number, as a group does, so the loader can take them back into the path.
		/// </summary>
		public override bool SaveTo(StreamWriter sw)
		{
			foreach(CGraphicObject ch in ChildsList)
				if(!(ch is CBrush)) ch.SaveTo(sw);
			return base.SaveTo(sw);
		}

		/// <summary>
		/// Lists the object numbers of the non-brush children separated by single spaces.
		/// </summary>
		protected override bool SaveOwnedParameters(StreamWriter sw)
		{
			string objNumbers = "";
			foreach(CGraphicObject ch in ChildsList)
				if(!(ch is CBrush)) objNumbers = objNumbers + (objNumbers == "" ? "" : " ") + ch.ObjectNumber.ToString();
			sw.WriteLine("#ObjectsNumbers = " + objNumbers);
			return true;
		}

		protected override void HandleParameters(string ParamName, string sValue)
		{
			if(ParamName == "#ObjectsNumbers")
			{
				foreach(string n in sValue.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries))
				{
					// Numbers not found in the manager are skipped; AddObject also requires the
					// object to still be in the manager, which is why the children are saved ahead
					// of the path.
					CGraphicObject go = Manager.ObjectByItselfNumber(int.Parse(n));
					if(go != null) AddObject(go);
				}
				return;
			}
			base.HandleParameters(ParamName, sValue);
		}

		/// <summary>
		/// Only objects the manager still holds are taken, and groups and other paths are refused;
		/// the object leaves the manager's list, becomes hidden and owned by the path, and the
		/// bounds and outline are recomputed.
		/// </summary>
		public void AddObject(CGraphicObject obj)
		{
			if(!Manager.IsObjectPresents(obj))return;
			if(obj is CGroupObject || obj is CGraphicPath)return;

			Manager.RemoveObject(obj);
			ChildsList.Add(obj);
			obj.Visible= false;

			CalcRect();
		}
		
		public override void CalcRect()
		{

			// Пробегаемся по всему списку точек и ищем максимальные расстояния по каждой координате

			double	minx = 999999999999.0,
				maxx = -999999999999.0,
				miny = 999999999999.0,
				maxy = -999999999999.0;

			for(int i = 0; i < ChildsList.Count; i++)
			{
				
				// Children are measured before the brush check, so the brushes get their bounds
				// refreshed too.
				ChildsList[i].CalcRect();
				// The shapes set the bounds, hidden as they all are inside a path; the path's own
				// brushes do not. If none qualify, the start values stay and the rectangle is built
				// from those extremes.
				if(ChildsList[i] is CBrush)continue;
				
				if(ChildsList[i].ObjectRectangle.Left < minx)		minx = ChildsList[i].ObjectRectangle.Left;
				if(ChildsList[i].ObjectRectangle.Top < miny)		miny = ChildsList[i].ObjectRectangle.Top;
				if(ChildsList[i].ObjectRectangle.Right > maxx)		maxx = ChildsList[i].ObjectRectangle.Right;
				if(ChildsList[i].ObjectRectangle.Bottom > maxy)		maxy = ChildsList[i].ObjectRectangle.Bottom;
			}
			
			// Each bound is truncated to a whole unit before width and height are taken; for
			// example, left 10.7 and right 50.2 give X 10 and width 40.
			ObjectRectangle = new RectangleF((float)(int)minx,(float)(int)miny,(float)((int)maxx-(int)minx),(float)((int)maxy-(int)miny));

			// Path and region are rebuilt from scratch on every call.
			_MYGP.Reset();
			ObjectRegion.MakeEmpty();
			
			bool isFirst = true;
			for(int i = 0; i < ChildsList.Count; i++)
			{
				// Each child opens its own figure, so the outline keeps every child's figure.
				_MYGP.StartFigure();
				
				if(ChildsList[i] is CLineObject)
				{
					// Создаем временный массив точек
					PointF[] pts = new PointF[ChildsList[i].ref2Points.Count];
					for(int j = 0; j < ChildsList[i].ref2Points.Count; j++)
					 pts[j] = ChildsList[i].ref2Points[j].point;
					// Only the first two points of a line child are used.
					_MYGP.AddLine(pts[0], pts[1]);
					
					if(isFirst)
					{
						// The region was just emptied, so complementing it with the path yields
						// the path's own area; later children are united in, and since the path
						// keeps every earlier figure, each union re-adds those as well.
						ObjectRegion.Complement(_MYGP);
						isFirst = false;
					}
					else
						ObjectRegion.Union(_MYGP);

				}
				else if(ChildsList[i] is CRectangleObject)
				{
					_MYGP.AddRectangle(ChildsList[i].ObjectRectangle);
					
					if(isFirst)
					{
						ObjectRegion.Complement(_MYGP);
						isFirst = false;
					}
					else
						ObjectRegion.Union(_MYGP);
				}
				else if(ChildsList[i] is CEllipseObject)
				{
					_MYGP.AddEllipse(ChildsList[i].ObjectRectangle);
					
					if(isFirst)
					{
						ObjectRegion.Complement(_MYGP);
						isFirst = false;
					}
					else
						ObjectRegion.Union(_MYGP);
				}
				else if(ChildsList[i] is CTextObject)
				{
				}
				else if(ChildsList[i] is CCurveObject)
				{
					CCurveObject  curveobj = ChildsList[i] as CCurveObject;
					
					// Создаем временный массив точек
					PointF[] pts = new PointF[curveobj.ref2Points.Count];
					for(int j = 0; j < curveobj.ref2Points.Count; j++)
						pts[j] = curveobj.ref2Points[j].point;
					
					if(curveobj.SplinedCurve)
					{
						if(curveobj.Closed)
							_MYGP.AddClosedCurve(pts);
						else
							_MYGP.AddCurve(pts);
						
						if(isFirst)
						{
							ObjectRegion.Complement(_MYGP);
							isFirst = false;
						}
						else
							ObjectRegion.Union(_MYGP);
					
					}
					else
					{
						_MYGP.AddLines(pts);
						// A closed polyline is finished with a segment joining the first point and
						// the last.
						if(curveobj.Closed)
							_MYGP.AddLine(pts[0], pts[pts.Length - 1]);
						
						if(isFirst)
						{
							ObjectRegion.Complement(_MYGP);
							isFirst = false;
						}
						else
							ObjectRegion.Union(_MYGP);
					}
				}
			}
		}

		#endregion

	}

	#endregion


}
