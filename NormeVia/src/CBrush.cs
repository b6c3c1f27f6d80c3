/*
 * Models a gradient fill attached to an owner shape. CBrushPoint holds one colour stop, an ARGB
 * colour plus a position along the gradient axis, and CBrush keeps a list of such stops together
 * with two draggable reference points that set the axis on screen. Stops are normalized to 0..1
 * and turned into a GDI+ ColorBlend on one LinearGradientBrush, whose transform
 * ReinitBrushRectForDraw rebuilds from the reference points before drawing. The reference points
 * are also stored as fractions of the owner's rectangle: DoPointDragging turns dragged positions
 * into fractions, and Update turns fractions back into positions when the owner changes. State is
 * saved and loaded as "#Name = value" lines, and a load ends by normalizing the stops and calling
 * Update.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace NormeVia
{
    /// <summary>
    /// One colour stop of a gradient: an ARGB colour and a position along the gradient axis, where
    /// 0 is the start reference point and 1 the end once the list has been normalized.
    /// </summary>
    [StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]

    public class CBrushPoint
    {
        private Color _PointColor;
        /// <summary>
        /// Position of the stop along the axis; values read from a file can be in any range until
        /// UpdateLinearBrushPointsList shifts and scales them into 0..1.
        /// </summary>
        private double _LPX;



        public Color PointColor
        {

            get { return _PointColor; }

            set { _PointColor = value; }
        }

        public double point
        {

            get { return _LPX; }

            set { _LPX = value; }
        }

        /// <summary>
        /// Half-width of the hit window used by IsIn, fixed at 0.001 in axis units.
        /// </summary>
        public double Threshold
        {
            get
            {
                return 0.001d;
            }
        }

        public CBrushPoint(CBrushPoint br)
        {
            _PointColor = br.PointColor;
            _LPX = br.point;
        }
        public CBrushPoint()
        {
        }



        public void Draw(System.Drawing.Graphics g)
        {

        }



        /// <summary>
        /// Both bounds are strict, so with the stop at 0.5 a test value of 0.5005 hits while 0.501
        /// does not.
        /// </summary>
        public bool IsIn(double pt)
        {
            return pt > point - Threshold && pt < point + Threshold;
        }


        public void MoveTo(double newPt)
        {

            point = newPt;

        }

        public CBrushPoint Clone()
        {
            return new CBrushPoint(this);
        }

        /// <summary>
        /// Writes the colour as a signed ARGB integer, then a space, then the position;
        /// HandleParameters reads '#BrushPoints' back as these pairs, and both sides format and
        /// parse numbers with the current culture.
        /// </summary>
        public override string ToString()
        {
            return _PointColor.ToArgb().ToString() + " " + _LPX.ToString();
        }


    };

    /// <summary>
    /// Gradient brush of an owner object; ref2Points[0] and ref2Points[1] mark the start and end of
    /// the gradient axis, and several methods index both points directly, so Initialize must have
    /// created them first.
    /// </summary>
    public sealed class CBrush: CGraphicObject
        {

            #region Types

            public enum BrushTypeEnumeration : int
            {
                Monotone = 1,
                Bilinear = 2,
                Multilinear = 3,
                Texture = 4,
                Hatch = 5,
                PathGradient = 6,

            };
            #endregion

            #region Variables Declaration
            /// <summary>
            /// Colour stops of the gradient; cleared on load and on ExitInstance, and rewritten in
            /// place by UpdateLinearBrushPointsList.
            /// </summary>
            private List<CBrushPoint> _BrushPoints = new List<CBrushPoint>();
            /// <summary>
            /// The brush handed out through UsingBrush for filling; it points at the linear brush
            /// or the path-gradient field depending on BrushType, and may be null.
            /// </summary>
            private System.Drawing.Brush _UsingBrush = null;
            private System.Drawing.Drawing2D.LinearGradientBrush _LinearBrush = null;
            private System.Drawing.Drawing2D.PathGradientBrush _PathGradientBrush = null;
            /// <summary>
            /// Positions of the two reference points as fractions of the owner's rectangle: Width
            /// holds the X fraction and Height the Y fraction, so (0,0) is the top-left corner and
            /// (1,1) the bottom-right.
            /// </summary>
            private SizeF[] _persentOffsPoint = new SizeF[2];
            private BrushTypeEnumeration _BrushType = BrushTypeEnumeration.Monotone;
            /// <summary>
            /// Length and angle in radians of the axis from the last ReinitBrushRectForDraw; Draw
            /// uses them to place the arrowhead, so they stay zero until that method has run once.
            /// </summary>
            private float _arrow_angle = 0f;
            private float _arrow_radius = 0f;
            private float _Width = 1.0F;
            private bool _bShowBrushOnSelect = true;
            #endregion

            #region Public Properties

            public List<CBrushPoint> BrushPoints
            {
                get { return _BrushPoints; }
            }

            public BrushTypeEnumeration BrushType
            {
                get { return _BrushType; }
                // Monotone, Bilinear and Multilinear all draw with the linear brush and
                // PathGradient with the path-gradient field; Texture and Hatch leave the current
                // brush as it was. Setting the type does not rebuild the colour blend.
                set
                {
                    _BrushType = value;
                    switch (BrushType)
                    {
                        case BrushTypeEnumeration.Monotone:
                        case BrushTypeEnumeration.Bilinear:
                        case BrushTypeEnumeration.Multilinear:
                            _UsingBrush = _LinearBrush;
                            break;
                        case BrushTypeEnumeration.PathGradient:
                            _UsingBrush = _PathGradientBrush;
                            break;
                    }
                }
            }

            public System.Drawing.Brush UsingBrush
            { get { return _UsingBrush; } }

            public float Width
            {
                get { return _Width; }
                set { _Width = value; }
            }

            public bool ShowBrushOnSelect
            {

                get { return (_bShowBrushOnSelect); }

                // Turning this off also hides the brush at once; turning it on does not show it.
                set
                {
                    _bShowBrushOnSelect = value;
                    if (!ShowBrushOnSelect) Visible = false;
                }
            }

            #endregion

            #region Constructors
            /// <summary>
            /// A new brush starts hidden with an empty stop list until Initialize or a load fills
            /// it.
            /// </summary>
            public CBrush():
            base()
            {
                Visible = false;
            }

            /// <summary>
            /// Initialize first builds a fresh linear brush, two reference points and default
            /// stops; the stops are then replaced with clones and the fractions copied, while the
            /// reference point positions keep their defaults until Update maps the copied fractions
            /// onto an owner.
            /// </summary>
            public CBrush(CBrush br):
            this()
            {
                Initialize(br.Manager);
                Width = br.Width;

                _BrushPoints.Clear();
                for (int i = 0; i < br._BrushPoints.Count; i++) _BrushPoints.Add(br._BrushPoints[i].Clone());
                for (int i = 0; i < br._persentOffsPoint.Length; i++) _persentOffsPoint[i] = br._persentOffsPoint[i];
                BrushType = br.BrushType;
                // Re-normalizing the copied stops also rebuilds the blend on this brush's own
                // linear brush and makes it the brush in use.
                if (br._UsingBrush is LinearGradientBrush)
                {
                    UpdateLinearBrushPointsList(_BrushPoints);

                }
            }



            /// <summary>
            /// Same copying as the copy constructor, plus visibility, but applied to an existing
            /// brush; Initialize runs only when no reference points exist yet, so repeated copies
            /// do not add more points.
            /// </summary>
            public void CopyFrom(CBrush br)
            {
                if (ref2Points.Count == 0)
                    Initialize(br.Manager);


                Width = br.Width;
                _BrushPoints.Clear();
                for (int i = 0; i < br._BrushPoints.Count; i++) _BrushPoints.Add(br._BrushPoints[i].Clone());
                for (int i = 0; i < br._persentOffsPoint.Length; i++) _persentOffsPoint[i] = br._persentOffsPoint[i];
                BrushType = br.BrushType;

                Visible = br.Visible;
                if (br._UsingBrush is LinearGradientBrush)
                {
                    UpdateLinearBrushPointsList(_BrushPoints);

                }
            }


            /// <summary>
            /// The linear brush is built on the unit segment from (0,0) to (1,0) so that
            /// ReinitBrushRectForDraw can stretch, turn and move it onto the real axis with one
            /// matrix; the stops and blend set here are the defaults a fresh brush shows.
            /// </summary>
            public override void Initialize(CGraphObjectsManager manager)
            {
                _Manager = manager;
                // Создаем заранее кисть и две точки в своем списке точек на основе базового


                _LinearBrush = new LinearGradientBrush(new PointF(0, 0), new PointF(1, 0), Color.Black, Color.White);

                // The reference points are created hidden and unsplittable at (0,0) and (100,100);
                // their real places come later from Update.
                CDragablePoint dpt = AddPoint(new System.Drawing.Point(0, 0), enmDraggingDirection.ddAlways);
                dpt.Unsplitable = true;
                dpt.Visible = false;

                dpt = AddPoint(new System.Drawing.Point(100, 100), enmDraggingDirection.ddAlways);
                dpt.Unsplitable = true;
                dpt.Visible = false;
                BrushType = BrushTypeEnumeration.Bilinear;

                CBrushPoint bpt = new CBrushPoint();
                bpt.point = 0.0;
                bpt.PointColor = Color.Red;
                _BrushPoints.Add(bpt);

                bpt = new CBrushPoint();
                bpt.point = 1.0;
                // The end stop is green with alpha 60 of 255, so the default gradient fades from
                // opaque red to mostly transparent green.
                bpt.PointColor = Color.FromArgb(60, 0, 255, 0);

                _BrushPoints.Add(bpt);

                // Needs both stops already in the list, since the Bilinear case reads the first
                // and last entries.
                UpdateColorParametersOfBrush(_LinearBrush, _BrushPoints, BrushTypeEnumeration.Bilinear);
                // Default fractions put the axis from the owner's top-left corner to its
                // bottom-right corner.
                _persentOffsPoint[0] = new SizeF(0f, 0f);
                _persentOffsPoint[1] = new SizeF(1f, 1f);
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// Turns a stop list into the InterpolationColors of a linear brush; any other kind of
            /// brush, or a null list, is left untouched. Being static, it can be applied to any
            /// linear brush and list.
            /// </summary>
            public static void UpdateColorParametersOfBrush(Object objBrush, List<CBrushPoint> bpList, BrushTypeEnumeration brush_type)
            {



                if (bpList == null) return;
                if (objBrush is System.Drawing.Drawing2D.LinearGradientBrush)
                {
                    LinearGradientBrush br = objBrush as LinearGradientBrush;

                    // Stays 1 only for a type value outside the enumeration; every named type sets
                    // it below.
                    int PointsToSet = 1;

                    switch (brush_type)
                    {
                        case BrushTypeEnumeration.Monotone:
                            PointsToSet = 2; break;
                        case BrushTypeEnumeration.Bilinear:
                            PointsToSet = 2; break;
                        // Texture, Hatch and PathGradient have no blend of their own; the linear
                        // brush takes every point, as for Multilinear.
                        case BrushTypeEnumeration.Multilinear:
                        case BrushTypeEnumeration.Texture:
                        case BrushTypeEnumeration.Hatch:
                        case BrushTypeEnumeration.PathGradient:
                            PointsToSet = bpList.Count; break;
                    }

                    // Monotone and Bilinear copy the first two stops, so they need at least two in
                    // the list; the other types copy every stop with its own position.
                    System.Drawing.Color[] CompositeColorArray = new Color[PointsToSet];
                    float[] CompositePositionsArray = new float[PointsToSet];
                    for (int i = 0; i < PointsToSet; i++)
                    {
                        CompositeColorArray[i] = bpList[i].PointColor;
                        CompositePositionsArray[i] = (float)(bpList[i].point);
                    }

                    // Both two-stop cases pin the positions to 0 and 1; Monotone repeats the first
                    // colour for a flat fill, and Bilinear pairs the first colour with the last
                    // stop's colour, skipping any stops in between. For example, with stops red,
                    // blue, green, Bilinear blends red straight to green.
                    switch (brush_type)
                    {
                        case BrushTypeEnumeration.Monotone:
                            // Устанавливаем все цвета кисти в первый цвет, и делаем позиции на концах, собственно это и есть монотонная заливка
                            CompositeColorArray[1] = CompositeColorArray[0];
                            CompositePositionsArray[0] = 0.0f;
                            CompositePositionsArray[1] = 1.0f;
                            break;

                        case BrushTypeEnumeration.Bilinear:
                            CompositeColorArray[1] = bpList[bpList.Count - 1].PointColor;
                            CompositePositionsArray[0] = 0.0f;
                            CompositePositionsArray[1] = 1.0f;
                            break;
                    }

                    // GDI+ rejects a blend whose positions do not start at 0 and end at 1, so
                    // lists used for Multilinear and the other all-stop types must be normalized
                    // first, which UpdateLinearBrushPointsList does.
                    ColorBlend newColors = new ColorBlend();
                    newColors.Colors = CompositeColorArray;
                    newColors.Positions = CompositePositionsArray;
                    br.InterpolationColors = newColors;
                }
            }

            /// <summary>
            /// Resizes the own stop list to match the given one, copies colours and positions, then
            /// shifts and scales all positions into 0..1 and rebuilds the blend on the linear
            /// brush, making it the brush in use. Callers may pass the own list, in which case the
            /// copy changes nothing and only the normalizing and rebuild take effect.
            /// </summary>
            public void UpdateLinearBrushPointsList(List<CBrushPoint> bplist)
            {
                // Если элементов в полученном списке больше, увеличиваем кол-во в текущем
                if (bplist.Count > _BrushPoints.Count)
                {
                    int toAdd = bplist.Count - _BrushPoints.Count;
                    for (int i = 0; i < toAdd; i++)
                        _BrushPoints.Add(new CBrushPoint());

                }
                else // если меньше - убираем лишнее
                    if (bplist.Count < _BrushPoints.Count)
                {

                    // Extra stops are removed from the front of the list; the copy below
                    // overwrites every remaining entry anyway.
                    _BrushPoints.RemoveRange(0, _BrushPoints.Count - bplist.Count);

                }



                // Copying values instead of storing the given objects keeps this brush's stops
                // separate from the caller's list.
                for (int i = 0; i < bplist.Count; i++)
                {
                    _BrushPoints[i].PointColor = bplist[i].PointColor;
                    _BrushPoints[i].point = bplist[i].point;


                }

                // Производим предварительные вычисления для установки правильных точек преобразований, т.е.
                // анализируем координаты крайних точек
                double MaxPos = -1.0;
                // Start values for the search of the smallest and largest position.
                double MinPos = 9999999999.0;
                double PosDist = 1.0;
                for (int i = 0; i < bplist.Count; i++)
                {
                    if (_BrushPoints[i].point > MaxPos) MaxPos = _BrushPoints[i].point;
                    if (_BrushPoints[i].point < MinPos) MinPos = _BrushPoints[i].point;
                }
                // For example, positions 2, 5 and 8 give MinPos 2 and PosDist 6, so the loop below
                // maps them to 0, 0.5 and 1.
                PosDist = MaxPos - MinPos;

                // Устанавливаем в начало отрезка минимальное значение
                for (int i = 0; i < bplist.Count; i++)
                {
                    _BrushPoints[i].point -= MinPos;
                    _BrushPoints[i].point /= PosDist;
                }


                // После установки правильного положения точек на осях координат - вычисляем собственно параметры кисти
                UpdateColorParametersOfBrush(_LinearBrush, _BrushPoints, BrushType);
                _UsingBrush = _LinearBrush;
            }


            /// <summary>
            /// Rebuilds the linear brush transform so that its unit segment lands on the axis from
            /// the first to the second reference point; the rectangle argument is not read. Draw
            /// relies on the radius and angle stored here for the arrowhead.
            /// </summary>
            public void ReinitBrushRectForDraw(RectangleF newRect)
            {
                if (UsingBrush is LinearGradientBrush)
                {
                    // Starting from identity keeps transforms from piling up over repeated draws.
                    _LinearBrush.ResetTransform();

                    PointF p1 = ref2Points[0].point;
                    PointF p2 = ref2Points[1].point;
                    float dx = p2.X - p1.X, dy = p2.Y - p1.Y;
                    float dlen = (float)System.Math.Sqrt((double)(dx * dx + dy * dy));
                    // Acos gives only 0 to pi, so the next line mirrors the angle for axes
                    // pointing up the screen, where dy is negative. For example, p1 (0,0) and p2
                    // (0,-10) give dlen 10 and acos(0) = pi/2, then 2*pi - pi/2 = 3*pi/2, or 270
                    // degrees.
                    float angl = (float)System.Math.Acos((double)(dx / dlen));
                    if (dy < 0) angl = (float)(System.Math.PI * 2.0 - System.Math.Abs(angl));
                    System.Drawing.Drawing2D.Matrix Transform = new System.Drawing.Drawing2D.Matrix();
                    // With equal scale on both axes the scaling and the rotation commute, so the
                    // matrix maps the unit point (1,0) onto p2: stretched to dlen, turned by the
                    // angle, then moved to p1.
                    Transform.Scale(dlen, dlen, System.Drawing.Drawing2D.MatrixOrder.Append);
                    Transform.Rotate((float)(180.0 * angl / System.Math.PI));
                    Transform.Translate(p1.X, p1.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
                    _LinearBrush.Transform = Transform;

                    _arrow_radius = dlen;
                    _arrow_angle = angl;

                    _UsingBrush = _LinearBrush;
                }
            }
            /// <summary>
            /// Основная функция отображения объекта
            /// </summary>
            /// <param name="g"></param>
            public override void Draw(System.Drawing.Graphics g)
            {

                // Draws only the axis arrow from the first to the second reference point and the
                // reference points themselves; the gradient fill is not painted here.
                if (!Visible) return;

                CDragablePoint pt1 = null;
                CDragablePoint pt2 = null;


                if (ref2Points.Count == 2)
                {

                    // The pen's width and colour are saved here and put back once the arrow is
                    // drawn.
                    float defPenW = m_CurrPen.Width;

                    m_CurrPen.Width = (float)ConvertLogicalSize2PhysicalX(m_CurrPen.Width);

                    pt1 = ref2Points[0];
                    pt2 = ref2Points[1];

                    if (_LinearBrush == null) return;

                    System.Drawing.Drawing2D.LinearGradientBrush br = _LinearBrush;

                    // Пока что просто рисуем линию
                    Color dCol = m_CurrPen.Color;
                    // Each line is drawn twice, a 4-pixel white line under a 2-pixel blue one, so
                    // the arrow shows a white edge around a blue core.
                    m_CurrPen.Color = Color.White;
                    m_CurrPen.Width = 4;
                    g.DrawLine(m_CurrPen, pt1.point, pt2.point);

                    m_CurrPen.Color = Color.Blue;
                    m_CurrPen.Width = 2;
                    g.DrawLine(m_CurrPen, pt1.point, pt2.point);
                    // рисуем вспомогательные линии стрелки
                    System.Drawing.PointF p1 = new PointF((float)((_arrow_radius - 20) * System.Math.Cos(_arrow_angle - 7f / _arrow_radius) + pt1.point.X), (float)((_arrow_radius - 20) * System.Math.Sin(_arrow_angle - 7f / _arrow_radius) + pt1.point.Y));
                    // Together with the point above, this places the arrowhead ends at radius
                    // minus 20 from the start, turned by plus or minus 7/radius radians. For a
                    // radius of 100 that is 80 units out at an offset of 0.07 rad, about 5.6 units
                    // to each side.
                    System.Drawing.PointF p2 = new PointF((float)((_arrow_radius - 20) * System.Math.Cos(_arrow_angle + 7f / _arrow_radius) + pt1.point.X), (float)((_arrow_radius - 20) * System.Math.Sin(_arrow_angle + 7f / _arrow_radius) + pt1.point.Y));
                    m_CurrPen.Width = 4;
                    m_CurrPen.Color = Color.White;
                    g.DrawLine(m_CurrPen, p1, pt2.point);
                    g.DrawLine(m_CurrPen, p2, pt2.point);

                    m_CurrPen.Width = 2;
                    m_CurrPen.Color = Color.Blue;
                    g.DrawLine(m_CurrPen, p1, pt2.point);
                    g.DrawLine(m_CurrPen, p2, pt2.point);

                    m_CurrPen.Color = dCol;
                    m_CurrPen.Width = defPenW;
                }


                // The reference points draw themselves, even when the arrow is skipped.
                foreach (CDragablePoint pt in ref2Points) pt.Draw(g);
            }

            /// <summary>
            /// Recomputes both fractions from the current reference point positions after the
            /// owner's rectangle has been refreshed, so a later Update puts them back at the same
            /// relative place. For example, an owner at X 100 with width 50 and a point at X 125
            /// gives a fraction of 0.5.
            /// </summary>
            public override void DoPointDragging(CDragablePoint pt)
            {
                OwnerObject.CalcRect();
                _persentOffsPoint[0].Width = (ref2Points[0].point.X - OwnerObject.ObjectRectangle.X) / OwnerObject.ObjectRectangle.Width;
                _persentOffsPoint[0].Height = (ref2Points[0].point.Y - OwnerObject.ObjectRectangle.Y) / OwnerObject.ObjectRectangle.Height;

                _persentOffsPoint[1].Width = (ref2Points[1].point.X - OwnerObject.ObjectRectangle.X) / OwnerObject.ObjectRectangle.Width;
                _persentOffsPoint[1].Height = (ref2Points[1].point.Y - OwnerObject.ObjectRectangle.Y) / OwnerObject.ObjectRectangle.Height;

            }

            /// <summary>
            /// The target point is ignored: moving the brush means re-deriving the reference points
            /// from the owner's rectangle and then recomputing the own bounds.
            /// </summary>
            public override void MoveTo(LogicalPoint pt)
            {
                Update();
                CalcRect();
            }

            /// <summary>
            /// A hit on a reference point returns that point so it can be dragged; otherwise a
            /// point within 5 units of the axis and inside the bounds grown by 5 on each side
            /// returns the brush, and anything else returns null.
            /// </summary>
            public override object IsPointInObject(LogicalPoint pt)
            {
                foreach (CDragablePoint _pt in ref2Points)
                {
                    if (_pt.IsIn(pt))
                        return _pt;
                }

                int extDist = 5;


                //проверяем не попала ли точка вблизи линии кисти


                RectangleF R = ObjectRectangle;
                R.Inflate(extDist, extDist);



                for (int i = 0; i < ref2Points.Count - 1; i++)
                {

                    // Определяем, не попала ли точка вблизи линий фрагмента

                    if (GetDistanceToLine(pt, (LogicalPoint)ref2Points[i], (LogicalPoint)ref2Points[i + 1]) < extDist && R.Contains(pt)) return this;
                }

                return null;
            }

            /// <summary>
            /// Without an owner there is nothing to measure against, and the points are left where
            /// they are.
            /// </summary>
            public override void Update()
            {
                if (OwnerObject == null) return;

                // Coordinates are truncated to whole units; for example, an owner at X 10 with
                // width 200 and a fraction of 0.25 gives X 60.
                LogicalPoint newPnt = new LogicalPoint((int)(OwnerObject.ObjectRectangle.X + OwnerObject.ObjectRectangle.Width * _persentOffsPoint[0].Width),
                    (float)(int)(OwnerObject.ObjectRectangle.Y + OwnerObject.ObjectRectangle.Height * _persentOffsPoint[0].Height));

                ref2Points[0].point = newPnt;

                newPnt = new LogicalPoint((int)(OwnerObject.ObjectRectangle.X + OwnerObject.ObjectRectangle.Width * _persentOffsPoint[1].Width),
                    (float)(int)(OwnerObject.ObjectRectangle.Y + OwnerObject.ObjectRectangle.Height * _persentOffsPoint[1].Height));

                ref2Points[1].point = newPnt;

                base.Update();
            }

            /// <summary>
            /// Selecting or deselecting the brush does the same to its owner, so both show the same
            /// state.
            /// </summary>
            public override bool Select
            {
                get
                {
                    return base.Select;
                }
                set
                {
                    base.Select = value;
                    if (OwnerObject != null) OwnerObject.Select = value;
                }
            }

            #endregion //Methods

            #region IUnknown Members

            /// <summary>
            /// Clears the stops before the base class releases the rest.
            /// </summary>
            internal override void ExitInstance()
            {
                BrushPoints.Clear();
                base.ExitInstance();
            }

            #endregion

            #region Clonning Functions
            /// <summary>
            /// A full copy made through the copy constructor, with its own stops and a new linear
            /// brush.
            /// </summary>
            public CBrush Clone()
            {
                return new CBrush(this);
            }


            #endregion //Clonning Functions

            #region Load\Save functions
            /// <summary>
            /// Reads '#Name = value' lines until one whose value is END, handing each to
            /// HandleParameters; the stop list is emptied first so the stops read replace the old
            /// ones instead of adding to them.
            /// </summary>
            public override bool LoadFrom(System.IO.StreamReader sr)
            {
                BrushPoints.Clear();

                String sParam, sValue;

                for (; ; )
                {

                    string t = sr.ReadLine();

                    GetSParams(t, out sParam, out sValue);

                    if (sValue == "END")
                    {
                        break;
                    }

                    HandleParameters(sParam, sValue);

                }

                // Raw positions from the file are normalized and the blend rebuilt only when the
                // brush in use is the linear one, as it is after a Monotone, Bilinear or
                // Multilinear type line.
                if (_UsingBrush is LinearGradientBrush) UpdateLinearBrushPointsList(_BrushPoints);

                // Update then moves the reference points to the loaded fractions, which overrides
                // '#Coordinates' whenever an owner is set.
                Update();
                return true;
            }


            protected override void HandleParameters(String ParamName, String sValue)
            {
                switch (ParamName)
                {

                    // Сначала - параметры, определяющие вид кисти
                    case "#BrushPoints":
                        String newParam;
                        System.Int32 pos;

                        // The value alternates colour and position tokens separated by single
                        // spaces, as written by CBrushPoint.ToString; each pass consumes one pair
                        // and adds one stop. For example, '-65536 0 -16711936 1' gives opaque red
                        // at 0 and opaque green at 1.
                        while (sValue.Length > 0)
                        {
                            pos = sValue.IndexOf(' '); if (pos < 0 && sValue.Length == 0) break;
                            if (pos < 0) pos = 1;
                            newParam = sValue.Substring(0, pos);
                            sValue = sValue.Remove(0, pos + 1);

                            CBrushPoint bpt = new CBrushPoint();
                            bpt.PointColor = Color.FromArgb(int.Parse(newParam));

                            pos = sValue.IndexOf(' '); if (pos < 0 && sValue.Length == 0) break;
                            if (pos < 0) newParam = sValue.Substring(0, sValue.Length); else newParam = sValue.Substring(0, pos);
                            if (pos < 0) sValue = sValue.Remove(0, sValue.Length); else sValue = sValue.Remove(0, pos + 1);
                            bpt.point = double.Parse(newParam);

                            BrushPoints.Add(bpt);
                        }
                        break;

                    // The names match BrushTypeEnumeration.ToString as SaveTo writes it; an
                    // unknown name leaves the type unchanged.
                    case "#BrushType":
                        if (sValue == "Monotone") BrushType = BrushTypeEnumeration.Monotone;
                        if (sValue == "Multilinear") BrushType = BrushTypeEnumeration.Multilinear;
                        if (sValue == "Bilinear") BrushType = BrushTypeEnumeration.Bilinear;
                        if (sValue == "Hatch") BrushType = BrushTypeEnumeration.Hatch;
                        if (sValue == "PathGradient") BrushType = BrushTypeEnumeration.PathGradient;
                        if (sValue == "Texture") BrushType = BrushTypeEnumeration.Texture;
                        break;


                    case "#Width":
                        Width = System.Single.Parse(sValue);
                        break;

                    // Any value other than the exact text true counts as false, which also hides
                    // the brush.
                    case "#ShowBrushOnSelect":
                        if (sValue == "true") ShowBrushOnSelect = true;
                        else ShowBrushOnSelect = false;
                        break;

                    // Теперь - параметры, определяющие положение заливки
                    case "#PersentOffsPoints":
                        // Pairs of X and Y fractions; the array is replaced by what was read, so
                        // its length follows the file.
                        List<SizeF> newPoints = new List<SizeF>();

                        float x, y;
                        while (sValue.Length > 0)
                        {
                            pos = sValue.IndexOf(' '); if (pos < 0 && sValue.Length == 0) break;
                            if (pos < 0) pos = 1;
                            newParam = sValue.Substring(0, pos);
                            sValue = sValue.Remove(0, pos + 1);

                            x = float.Parse(newParam);

                            pos = sValue.IndexOf(' '); if (pos < 0 && sValue.Length == 0) break;
                            if (pos < 0)
                            {
                                newParam = sValue.Substring(0, sValue.Length);
                                sValue = sValue.Remove(0, sValue.Length);
                            }
                            else
                            {
                                newParam = sValue.Substring(0, pos);
                                sValue = sValue.Remove(0, pos + 1);

                            }
                            y = float.Parse(newParam);


                            newPoints.Add(new SizeF(x, y));

                        }

                        _persentOffsPoint = newPoints.ToArray();
                        break;

                    // At most two X Y pairs, written straight onto the two reference points;
                    // parsing stops early if the value runs out.
                    case "#Coordinates":

                        int i = 0;

                        while (i < 2)
                        {

                            pos = sValue.IndexOf(' '); if (pos < 0 && sValue.Length == 0) break;
                            if (pos < 0) pos = 1;
                            newParam = sValue.Substring(0, pos);
                            sValue = sValue.Remove(0, pos + 1);

                            x = float.Parse(newParam);

                            pos = sValue.IndexOf(' '); if (pos < 0 && sValue.Length == 0) break;
                            if (pos < 0)
                            {
                                newParam = sValue.Substring(0, sValue.Length);
                                sValue = sValue.Remove(0, sValue.Length);
                            }
                            else
                            {
                                newParam = sValue.Substring(0, pos);
                                sValue = sValue.Remove(0, pos + 1);

                            }
                            y = float.Parse(newParam);
                            ref2Points[i].point = new LogicalPoint(x, y);
                            i++;
                        }
                        break;

                    //Далее -- параметры, присущие любой кисти

                    case "#Visibility":
                        // Boolean.Parse accepts the True or False that SaveTo writes, in any
                        // letter case.
                        Visible = Boolean.Parse(sValue);
                        break;
                }

            }

            /// <summary>
            /// Writes the settings as '#Name = value' lines in the format HandleParameters parses;
            /// a null writer returns false and writes nothing.
            /// </summary>
            public override bool SaveTo(System.IO.StreamWriter sw)
            {
                if (sw == null) return false;

                String s0 = "Unknown";

                // Пишем параметры, определяющие вид кисти


                s0 = "";
                // Stops are joined by single spaces with none after the last, giving colour,
                // position, colour, position and so on.
                for (int i = 0; i < BrushPoints.Count; i++) s0 = s0 + BrushPoints[i].ToString() + (i == BrushPoints.Count - 1 ? "" : " ");

                sw.WriteLine("#BrushPoints = " + s0);

                s0 = BrushType.ToString();

                sw.WriteLine("#BrushType = " + s0);

                sw.WriteLine("#Width = " + Width.ToString());

                sw.WriteLine("#ShowBrushOnSelect = " + (ShowBrushOnSelect ? "true" : "false"));

                // Пишем параметры, определяющие положение заливки

                s0 = "";
                for (int i = 0; i < _persentOffsPoint.Length; i++)
                    s0 = s0 + _persentOffsPoint[i].Width.ToString() + " " + _persentOffsPoint[i].Height.ToString() + (i == _persentOffsPoint.Length - 1 ? "" : " ");

                sw.WriteLine("#PersentOffsPoints = " + s0);

                // Coordinates are written for both reference points, but on load Update replaces
                // them from the fractions when an owner is set.
                s0 = ref2Points[0].point.X.ToString() + " " + ref2Points[0].point.Y.ToString() + " " + ref2Points[1].point.X.ToString() + " " + ref2Points[1].point.Y.ToString();
                sw.WriteLine("#Coordinates = " + s0);

                // Пишем параметры, присущие любой кисти

                sw.WriteLine("#Visibility = " + (Visible.ToString()));



                return true;
            }
            #endregion

        };


    }
