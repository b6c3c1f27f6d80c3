/*
 * Represents a draggable handle point that graphic objects share, drawn as a small square in
 * screen pixels and hit-tested there. Each object that uses the point is docked in one of three
 * lists, and that list decides how a drag moves it. In MoveTo, left-right objects move their other
 * points by the drag's X offset, and top-bottom objects move theirs by the Y offset. Always-docked
 * objects only get DoPointDragging. Drawing, hit tests and size conversion go through
 * Parent.Manager.LP2DP, so Parent must be set before they are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NormeVia
{
    /// <summary>
    /// A graphic object sits in at most one of the three dock lists, because every docking call
    /// first checks all of them.
    /// </summary>
    public sealed class  CDragablePoint
    {
        protected LogicalPoint m_point = new LogicalPoint();
        /// <summary>
        /// Edge length in device pixels. The constructor replaces this value with 0.5% of the
        /// primary screen width, so a width of 1920 gives 9.
        /// </summary>
        protected int m_szPoint = 2;
        private bool _Selected;
        private bool _Unsplitable;
        private enmDraggingDirection m_DraggingDirection= enmDraggingDirection.ddAlways;
        private CGraphicObject m_ParentObject;
        /// <summary>
        /// Stays null until ForeColor is set. Every constructor sets ForeColor, so Draw always has
        /// a brush.
        /// </summary>
        private SolidBrush m_Brush = null;
        /// <summary>
        /// The constructors overwrite this half-transparent yellow with opaque yellow.
        /// </summary>
        protected Color m_Color = System.Drawing.Color.FromArgb(128, 255, 255, 0);
        protected bool m_bVisible = false;
        List<CGraphicObject> _DockedLeftRightGraphicObjects = new List<CGraphicObject>();
        List<CGraphicObject> _DockedTopBottomGraphicObjects = new List<CGraphicObject>();
        List<CGraphicObject> _DockedAlwaysGraphicObjects = new List<CGraphicObject>();

        Pen _FramePen = new Pen(Color.Black,1);

        public static implicit operator PointF(CDragablePoint pt)
        {
            return pt.m_point;
        }

        public LogicalPoint point
        {
            get { return m_point; }
            set { m_point = value; }
        }
        public int PointSize //In Screen pixels
        {
            get { return m_szPoint; }
            set { m_szPoint = value; }
        }
        public bool Select
        {
            get { return _Selected; }
            set { _Selected = value; }
        }
        public bool Unsplitable
        {
            get { return _Unsplitable; }
            set { _Unsplitable = value; }
        }
        public enmDraggingDirection DraggingDirection // Can be horizontal/vertical move or obe point in various connections if DraggingDirection is dd_Always
        {
            get { return m_DraggingDirection; }
            set { m_DraggingDirection = value; }
        }
        public CGraphicObject Parent 
        {
            get { return m_ParentObject; }
            set { m_ParentObject = value; }
        }
        public Color ForeColor
        {
            get { return m_Color; }
            // The brush is rebuilt on each set, so the fill colour used by Draw follows this
            // property.
            set
            {
                m_Color = value;
                m_Brush = new SolidBrush(ForeColor);
            }
        }
        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; }
        }
        public List<CGraphicObject> DockedLeftRightGraphicObjects
        {
            get { return _DockedLeftRightGraphicObjects; }
        }
        public List<CGraphicObject> DockedTopBottomGraphicObjects
        {
            get { return _DockedTopBottomGraphicObjects; }
        }
        public List<CGraphicObject> DockedAlwaysGraphicObjects
        {
            get { return _DockedAlwaysGraphicObjects; }
        }
        public void DockGraphicObject(CGraphicObject go,enmDraggingDirection dd)
        {
            // A ddNone value or any other value matches no case, so nothing is docked.
            switch (dd)
            {
                case enmDraggingDirection.ddAlways:
                    {
                        // An object already docked in any list is ignored, even when a different
                        // direction is asked for.
                        if (GetListObjectsByObject(go) == null)
                            DockedAlwaysGraphicObjects.Add(go);
                        break;
                    }
                case enmDraggingDirection.ddLeftRight:
                    {
                        if (GetListObjectsByObject(go) == null)
                            DockedLeftRightGraphicObjects.Add(go);
                        break;
                    }
                case enmDraggingDirection.ddTopBottom:
                    {
                        if (GetListObjectsByObject(go) == null)
                            DockedTopBottomGraphicObjects.Add(go);
                        break;
                    }
            }
        }
        public void UndockGraphicObject(CGraphicObject go)
        {
            // The lookup returns the live list, so removing from it undocks the object. An object
            // that is not docked is ignored.
            List<CGraphicObject> list = GetListObjectsByObject(go);
            if (list != null)
                list.Remove(go);
        }
        /// <summary>
        /// Merges pt into this point. Every object docked on pt is docked here with this point's
        /// direction, whatever list it had on pt, and ReplacePoint makes it refer to this point. pt
        /// then leaves the global AllPoints list.
        /// </summary>
        public void DockPoint2ThisPoint(CDragablePoint pt)
        {
            foreach (CGraphicObject obj in pt.DockedAlwaysGraphicObjects)
            {
                DockGraphicObject(obj, this.DraggingDirection);
                obj.ReplacePoint(pt, this);
            }
            foreach (CGraphicObject obj in pt.DockedLeftRightGraphicObjects)
            {
                DockGraphicObject(obj, this.DraggingDirection);
                obj.ReplacePoint(pt, this);
            }
            foreach (CGraphicObject obj in pt.DockedTopBottomGraphicObjects)
            {
                DockGraphicObject(obj, this.DraggingDirection);
                obj.ReplacePoint(pt, this);
            }
            CGraphObjectsManager.AllPoints.Remove(pt);
        }
        public bool IsEmpty
        {
            get
            {
                // True when no object is docked in any of the three lists.
                if ((DockedAlwaysGraphicObjects.Count == 0) && (DockedLeftRightGraphicObjects.Count == 0) && (DockedTopBottomGraphicObjects.Count == 0))
                    return true;
                else
                    return false;
            }
        }
        public int NumberOfOwners
        {
            // Counts every docked object. Since an object is docked at most once, this is the
            // number of distinct owners.
            get { return DockedLeftRightGraphicObjects.Count + DockedAlwaysGraphicObjects.Count + DockedTopBottomGraphicObjects.Count; }
        }
        /// <summary>
        /// Returns true only if every docked object other than obj is invisible. obj itself is
        /// skipped, and a point with no other owners can always be hidden.
        /// </summary>
        public bool CanHideThisPoint(CGraphicObject obj)
        {
            foreach (CGraphicObject TestedObj in DockedAlwaysGraphicObjects)
            {
                if (TestedObj == obj)
                    continue;
                else
                    if (TestedObj.Visible == true)
                        return false;
            }
            foreach (CGraphicObject TestedObj in DockedLeftRightGraphicObjects)
            {
                if (TestedObj == obj)
                    continue;
                else
                    if (TestedObj.Visible == true)
                        return false;
            }
            foreach (CGraphicObject TestedObj in DockedTopBottomGraphicObjects)
            {
                if (TestedObj == obj)
                    continue;
                else
                    if (TestedObj.Visible == true)
                        return false;
            }
            return true;
        }
        List<CGraphicObject> GetListObjectsByObject(CGraphicObject go)
        {
            // The lists are searched in the order left-right, top-bottom, always, and the first
            // list holding go is returned.
            if (DockedLeftRightGraphicObjects.Contains(go))
                return DockedLeftRightGraphicObjects;
            else if (DockedTopBottomGraphicObjects.Contains(go))
                return DockedTopBottomGraphicObjects;
            else if (DockedAlwaysGraphicObjects.Contains(go))
                return DockedAlwaysGraphicObjects;
            else
                return null;
        }
        public static implicit operator LogicalPoint(CDragablePoint pt)
        {
            return pt.point;
        }
        /// <summary>
        /// Copies position, parent, direction and visibility. Docked lists, Unsplitable and
        /// PointSize are not copied, so PointSize gets the screen-based default.
        /// </summary>
        public CDragablePoint(CDragablePoint obj)
            : this()
        {
            m_point = obj.point;
            ForeColor = System.Drawing.Color.FromArgb(255, 255, 0);
            Parent = obj.Parent;
            DraggingDirection = obj.DraggingDirection;
            Visible = obj.Visible;
        }
        public CDragablePoint()
        {
            ForeColor = System.Drawing.Color.FromArgb(255, 255, 0);
            PointSize = (int)(Screen.PrimaryScreen.Bounds.Width * 0.005);
        }
        public CDragablePoint(PointF pt, CGraphicObject parent)
            :this(pt.X, pt.Y, parent)
        {
        }
        /// <summary>
        /// After the copy, the new parent is docked using the direction copied from pt.
        /// </summary>
        public CDragablePoint(CDragablePoint pt, CGraphicObject parent)
            : this(pt)
        {
            Parent = parent;
            DockGraphicObject(parent, DraggingDirection);
        }
        public CDragablePoint(float x, float y, CGraphicObject parent)
            : this()
        {
            m_point.X = x; m_point.Y = y; Parent = parent;
        }
        /// <summary>
        /// Measures a logical length in device X units by mapping (L,0) and (0,0) and subtracting,
        /// so any offset cancels. If LP2DP were 2x+50, then L=10 gives 70-50=20.
        /// </summary>
        private double ConvertLogicalSize2Physical(float LogicalSz)
        {
            PointF p1 = Parent.Manager.LP2DP(new PointF(LogicalSz, 0));
            PointF p0 = Parent.Manager.LP2DP(new PointF(0, 0));
            return p1.X - p0.X;
        }
        /// <summary>
        /// Copies only scalar state. Setting ForeColor also rebuilds the brush, and the dock lists
        /// stay untouched.
        /// </summary>
        public void DoCopyFrom(CDragablePoint dp)
        {
            point = dp.point;
            Parent = dp.Parent;
            DraggingDirection = dp.DraggingDirection;
            ForeColor = dp.ForeColor;
            PointSize = dp.PointSize;
            Unsplitable = dp.Unsplitable;
            Visible = dp.Visible;
        }
        /// <summary>
        /// The clone gets new lists that hold the same graphic objects. It is not added to
        /// AllPoints.
        /// </summary>
        public CDragablePoint Clone()
        {
            CDragablePoint res = new CDragablePoint();
            res.DoCopyFrom(this);
            for (int i = 0; i < DockedAlwaysGraphicObjects.Count; i++)
                res.DockedAlwaysGraphicObjects.Add(DockedAlwaysGraphicObjects[i]);
            for (int i = 0; i < DockedLeftRightGraphicObjects.Count; i++)
                res.DockedLeftRightGraphicObjects.Add(DockedLeftRightGraphicObjects[i]);
            for(int i=0;i<DockedTopBottomGraphicObjects.Count;i++)
                res.DockedTopBottomGraphicObjects.Add(DockedTopBottomGraphicObjects[i]);
            return res;
        }
        /// <summary>
        /// Unlike Clone(), this adds the new point to AllPoints and copies no dock lists.
        /// </summary>
        public CDragablePoint Clone(CGraphicObject ObjectProducer,CGraphicObject ProducerClone)
        {
            CDragablePoint res = new CDragablePoint();

            CGraphObjectsManager.AllPoints.Add(res);

            res.DoCopyFrom(this);

            return res; 
        }

        public void Draw(Graphics g)
        {
            if (!Visible)
                return;
             // The world transform is saved and cleared because the square is placed in device
             // pixels from LP2DP. The transform is restored at the end.
             Matrix m = g.Transform;
            g.ResetTransform();
                        PointF pt=Parent.Manager.LP2DP(point);
                        int psz= this.PointSize;
                        // The square is centred on the point using integer halving, so a psz of 7
                        // gives an offset of 3 and a 7-pixel square.
                        RectangleF rc=new RectangleF(pt.X-psz/2,pt.Y-psz/2,psz,psz);
                        if (Select == true)
                            _FramePen.Width = 1;
                        else
                            _FramePen.Width = 1;
                        _FramePen.Color = System.Drawing.Color.White;
                        // A selected point gets a white frame, then the fill, then a black frame
                        // over the same rectangle.
                        if(Select==true)
                              g.DrawRectangle(_FramePen, rc.Left, rc.Top, rc.Width, rc.Height);                        
                        _FramePen.Width = 1;
                        _FramePen.Color = System.Drawing.Color.Black;                    
                        g.FillRectangle(m_Brush, rc);
                        if (Select == true)
                            g.DrawRectangle(_FramePen, rc.Left, rc.Top, rc.Width, rc.Height);  
            g.Transform = m;
        }
        public  bool  IsIn(LogicalPoint pt)
        {
            // Invisible points are never hit.
            if (!Visible) return false;
            PointF pt1=Parent.Manager.LP2DP(pt);
            PointF p= Parent.Manager.LP2DP(point);
            // Compares in device pixels, with a tolerance of the full PointSize on each side. So
            // the hit area is about twice the drawn square: for PointSize 6 at device X 100, hits
            // span 94 to 106 while the square covers 97 to 103.
            return (pt1.X >=p.X-this.PointSize/1 &&
                    pt1.Y >=p.Y-this.PointSize/1 &&
                    pt1.X <=p.X+this.PointSize/1 &&
                    pt1.Y <=p.Y+this.PointSize/1);
        }
        public void MoveTo(LogicalPoint newPt)
        {
            // Points set to ddNone cannot be moved.
            if (this.DraggingDirection == enmDraggingDirection.ddNone)
                return;
            LogicalPoint oldPt = m_point;
            // While left-right objects run DoPointDragging, the point carries the new Y. Their X
            // movement is passed to their other points.
            m_point.Y = newPt.Y;
            foreach (CGraphicObject go in DockedLeftRightGraphicObjects)
            {
                go.DoPointDragging(this);
                for (int i = 0; i < go.ref2Points.Count; i++)
                {
                    if (go.ref2Points[i] == this)
                        continue;
                    // Each other point of the object is shifted by the X offset of the drag,
                    // keeping its Y. Example: old 10, other 4, new 15 gives 9.
                    go.ref2Points[i].m_point = new LogicalPoint(go.ref2Points[i].m_point.X - oldPt.X + newPt.X, go.ref2Points[i].m_point.Y);
                }
            }
            m_point = oldPt;
            // For top-bottom objects, m_point is taken from oldPt and given the new X during their
            // dragging step.
            m_point.X = newPt.X;
            foreach (CGraphicObject go in DockedTopBottomGraphicObjects)
            {
                go.DoPointDragging(this);
                for (int i = 0; i < go.ref2Points.Count; i++)
                {
                    if (go.ref2Points[i] == this)
                        continue;
                    // Same rule on Y: old 10, other 4, new 15 gives other Y = 9, X kept.
                    go.ref2Points[i].m_point = new LogicalPoint(go.ref2Points[i].m_point.X, go.ref2Points[i].m_point.Y - oldPt.Y + newPt.Y);
                }
            }
            m_point = oldPt;
            // Always-docked objects see the point at its full new position.
            m_point = newPt;
            foreach (CGraphicObject go in DockedAlwaysGraphicObjects)
            {
                go.DoPointDragging(this);
            }
            // The shifted objects get their bounds from their points in their final place.
            foreach (CGraphicObject go in DockedLeftRightGraphicObjects) go.CalcRect();
            foreach (CGraphicObject go in DockedTopBottomGraphicObjects) go.CalcRect();
        }
    }
}
