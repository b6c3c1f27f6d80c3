/*
 * Keeps an ordered list of gradient stops at logical positions 0 to 1 and edits them on a parent
 * control. Draw fills a LinearGradientBrush band between the first and last stop and marks each
 * stop; a left drag moves inner stops, and a right-click context menu adds, recolors or removes
 * stops depending on the brush type. Window x values reach logical positions through two CScale
 * objects, one built from TranslatePoint and the parent width, the other from the width times
 * Scale. Initialize must run first, since the scalers, Draw and GetPhysicalRange read the parent's
 * size. OnMouseDown leaves the pressed logical position in _PressedPoint for the menu handlers,
 * which reset it to -1.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace NormeVia
{

	 public class CBrushPointsManager
	{
		private Control _ParentCtrl = null;
		private Pen _CenterLinePen = new Pen(Color.Green, 8);
		private List<CBrushPoint> _BrushPoints = null;
		private ContextMenu _ContextMenu = new ContextMenu();
		private MenuItem _AddPointItem = new MenuItem();
		private MenuItem _SetColorPointItem = new MenuItem();
		private MenuItem _DeletePointItem = new MenuItem();
		private CBrush.BrushTypeEnumeration _BrushType = CBrush.BrushTypeEnumeration.Monotone;
		private double _TranslatePoint = 0;
		private double _Scale = 1;
		private CBrushPoint _DragablePoint = null;
		private CBrushPoint _ActivePoints = null;
		/// <summary>
		/// Logical position of the last press, or -1 when none is pending; each menu handler clears
		/// it after use.
		/// </summary>
		private double _PressedPoint = -1;
		private LinearGradientBrush _Brush = null;
		private SolidBrush PointBrush = new SolidBrush(Color.Black);
		private Pen PointFramePenBlack = new Pen(Color.Black, 1);
		private Pen PointFramePenWhite = new Pen(Color.White, 1);
		/// <summary>
		/// W2PhScaler is set from TranslatePoint and the parent width, and Ph2LogicalScaler maps
		/// logical 0..1 against 0..width*Scale; UpdateScalers rebuilds both.
		/// </summary>
		private CScale W2PhScaler = new CScale();
		private CScale Ph2LogicalScaler = new CScale();
		public List<CBrushPoint> BrushPoints
        {
            get { return _BrushPoints; }
            set { _BrushPoints = value;}
        }
	    /// <summary>
	    /// Creates the default one-pixel-wide gradient if there is none yet, then reapplies the
	    /// stop colors for the new type and repaints.
	    /// </summary>
	    public CBrush.BrushTypeEnumeration BrushType
	    {
	        set
	        {
	            _BrushType = value;
                if(_Brush==null)
				_Brush = new LinearGradientBrush(new Point(0, 0), new Point(1, 0), Color.FromArgb(128, 255, 255, 255), Color.FromArgb(255, 255, 0, 0));
                CBrush.UpdateColorParametersOfBrush(_Brush, _BrushPoints,_BrushType);
	            Refresh();
	        }
	    }

        public double TranslatePoint
        {
            get
            {
                return _TranslatePoint;
            }
            set
            {
                _TranslatePoint = value;
                // Setting this or Scale rebuilds the scalers, which reads _ParentCtrl, so
                // Initialize must have run.
                UpdateScalers();
            }
        }

        public double Scale
	    {
            get
            {
                return _Scale;
            }
            set
            {
                _Scale = value;
                UpdateScalers();
            }
	    }

        public void Initialize(Control Parent)
        {
            _ParentCtrl = Parent;
            _AddPointItem.Text = CLanguageSupport._G("AddPoint");
            _AddPointItem.Click += _AddPointItem_Click;
            _ContextMenu.MenuItems.Add(_AddPointItem);
            
            _SetColorPointItem.Text = CLanguageSupport._G("ChangeColor");
            _SetColorPointItem.Click += _SetColorPointItem_Click;
            _ContextMenu.MenuItems.Add(_SetColorPointItem);

            var Item = new MenuItem();
            Item.Text = "-----------------------";
            Item.Enabled = false;
            _ContextMenu.MenuItems.Add(Item);
            Item = new MenuItem();
            Item.Text = "-----------------------";
            Item.Enabled = false;
            _ContextMenu.MenuItems.Add(Item);
            Item = new MenuItem();
            Item.Text = "-----------------------";
            Item.Enabled = false;
            _ContextMenu.MenuItems.Add(Item);

            _DeletePointItem.Text = CLanguageSupport._G("RemovePoint");
            _ContextMenu.MenuItems.Add(_DeletePointItem);
            _DeletePointItem.Click += _DeletePointItem_Click;

            // Default stops are half-transparent blue at 0 and opaque red at 1; as the first and
            // last entries they are never dragged or removed.
            _BrushPoints = new List<CBrushPoint>();
            CBrushPoint cbp = new CBrushPoint();
            cbp.point = 0;
            cbp.PointColor = Color.FromArgb(128, 0, 0, 255);
            _BrushPoints.Add(cbp);
            cbp = new CBrushPoint();
            cbp.point = 1;
            cbp.PointColor = Color.FromArgb(255, 255, 0, 0);
            _BrushPoints.Add(cbp);
            // The gradient spans only (0,0) to (1,0), and Draw stretches it over the band with
            // transforms. The local shadows the field until it is assigned below.
            var _Brush = new LinearGradientBrush(new Point(0, 0), new Point(1, 0), Color.FromArgb(128, 255, 255, 255), Color.FromArgb(255, 255, 0, 0));
            CBrush.UpdateColorParametersOfBrush(_Brush, _BrushPoints,_BrushType);
            this._Brush = _Brush;
        }

        private void _DeletePointItem_Click(object sender, EventArgs e)
	    {
            if (_PressedPoint != -1)
            {
                RemovePoint(_PressedPoint);
            }
            _PressedPoint = -1;
	    }

	    private void _SetColorPointItem_Click(object sender, EventArgs e)
	    {
            if (_PressedPoint == -1||_Brush==null) return;
            int index = 0;
            CBrushPoint cbp = IsPointInObject(_PressedPoint);
            // For Monotone the first stop is recolored wherever the press landed.
            if (_BrushType == CBrush.BrushTypeEnumeration.Monotone) cbp = _BrushPoints[0];
            if (cbp != null)
            {
                ColorAdjustmentForm frm = new ColorAdjustmentForm();
                // ColorAdjustmentForm passes the color in and out through ForeColor.
                frm.ForeColor = cbp.PointColor;
                frm.Refresh();
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    index = _BrushPoints.IndexOf(cbp);
                    cbp.PointColor = frm.ForeColor;
                    CBrush.UpdateColorParametersOfBrush(_Brush, _BrushPoints,_BrushType);
                    Refresh();
                }
            }
            _PressedPoint = -1;
	    }

	    private void _AddPointItem_Click(object sender, EventArgs e)
        {
            if (_PressedPoint != -1)
            {
                AddPoint(_PressedPoint);
            }
            _PressedPoint = -1;

	    }
        public LinearGradientBrush UsingBrush
        {
            get { return _Brush; }
            set
            {
                // A null brush is allowed; Draw then draws only the stop markers.
                _Brush = value;
                if(_Brush!=null)
                {
                }
            }
        }

        public void Draw(Graphics g)
        {
            if (_BrushPoints == null) return;
            UpdateScalers();
            if (_Brush != null)
            {
				// The unit gradient is moved to the first stop's window x and 10 pixels down, then
				// stretched to the first-to-last pixel span and to the parent height less 20. For
				// example, stops at x 10 and 510 on an 80-pixel parent give a 500 by 60 band at
				// (10,10). This treats the first and last entries as the outermost stops.
				_Brush.ResetTransform();
				_Brush.TranslateTransform((int) LP2Wnd(_BrushPoints[0].point),10);
				_Brush.ScaleTransform((int)LP2Wnd(_BrushPoints[_BrushPoints.Count-1].point) - (int)LP2Wnd(_BrushPoints[0].point),_ParentCtrl.Height-20);
				g.FillRectangle(_Brush, new Rectangle((int)LP2Wnd(_BrushPoints[0].point),10,(int)LP2Wnd(_BrushPoints[_BrushPoints.Count-1].point) - (int)LP2Wnd(_BrushPoints[0].point),_ParentCtrl.Height-20));
            }
            for (int i = 0; i < _BrushPoints.Count; i++)
            {
                // Each marker is a 4-pixel bar centred on the stop and filled with its color at
                // alpha 128. It gets a black frame, or red for the hovered stop, with the pen
                // color restored afterwards, plus a white frame one pixel outside.
                PointBrush.Color = Color.FromArgb(128, _BrushPoints[i].PointColor);
                Rectangle rct = new Rectangle((int) LP2Wnd(_BrushPoints[i].point)-2, 2, 4, _ParentCtrl.Height-4);
				g.FillRectangle(PointBrush, rct);
                Color cColor = PointFramePenBlack.Color;
                if (_ActivePoints == _BrushPoints[i]) PointFramePenBlack.Color = Color.Red;
                g.DrawRectangle(PointFramePenBlack, rct);
				rct.Inflate(1, 1);
				g.DrawRectangle(PointFramePenWhite, rct);
                PointFramePenBlack.Color = cColor;
            }
        }

        public void OnMouseMove(object s, MouseEventArgs e)
        {

            if (_DragablePoint != null)
            {
                double Point = Wnd2LP(e.Location.X);
                int index = _BrushPoints.IndexOf(_DragablePoint);
                // Only inner stops move, and only to a spot strictly between their neighbours,
                // with a margin of 1% of the right neighbour's value on each side; e.g. neighbours
                // 0.2 and 0.6 allow 0.206 to 0.594. Colors are recomputed and repainted even when
                // the move is refused.
                if (index > 0 && index < _BrushPoints.Count - 1)
                {
                    double leftbound = _BrushPoints[index - 1].point;
                    double rightbord = _BrushPoints[index + 1].point;
                    if (Point > leftbound + rightbord*0.01 && Point < rightbord - rightbord*0.01)
                        _DragablePoint.MoveTo(Point);
                     CBrush.UpdateColorParametersOfBrush(_Brush, _BrushPoints,_BrushType);
                    Refresh();
                }
            }
            else
            {
                CBrushPoint Res = IsPointInObject(Wnd2LP(e.Location.X));
                // Repaints only when the hovered stop changes.
                if(_ActivePoints!=Res)
                {
                    _ActivePoints = Res;
                    Refresh();
                }
            }
        }

        public void OnMouseDown(object s, MouseEventArgs e)
        {
            _PressedPoint = Wnd2LP(e.Location.X);
            var Res = IsPointInObject(_PressedPoint);
            if (e.Button == MouseButtons.Right)
            {
                // Monotone allows only recoloring. Bilinear allows recoloring a hit stop and
                // nothing on a miss. Multilinear allows removing or recoloring a hit stop, or
                // adding one on a miss. PathGradient keeps the item states from the previous
                // right-click.
                switch(_BrushType)
                {
                    case CBrush.BrushTypeEnumeration.Monotone:
                        _AddPointItem.Enabled = false;
                        _DeletePointItem.Enabled = false;
                        _SetColorPointItem.Enabled = true;
                        break;
                    case CBrush.BrushTypeEnumeration.Bilinear:
                        if(Res!=null)
                        {
                            _AddPointItem.Enabled = false;
                            _DeletePointItem.Enabled = false;
                            _SetColorPointItem.Enabled = true;
                        }
                        else
                        {
                            _AddPointItem.Enabled = false;
                            _DeletePointItem.Enabled = false;
                            _SetColorPointItem.Enabled = false;
                        }
                        break;
                    case CBrush.BrushTypeEnumeration.Multilinear:
                        if(Res!=null)
                        {
                            _DeletePointItem.Enabled = true;
                            _AddPointItem.Enabled = false;
                            _SetColorPointItem.Enabled = true;
                        }
                        else
                        {
                            _AddPointItem.Enabled = true;
                            _DeletePointItem.Enabled = false;
                            _SetColorPointItem.Enabled = false;
                        }
                        break;
                    case CBrush.BrushTypeEnumeration.PathGradient:
                        break;
                }
              
                _ContextMenu.Show(_ParentCtrl, e.Location);
            }


            if (e.Button == MouseButtons.Left)
            {
                // IndexOf returns -1 on a miss, so this range check excludes misses as well as the
                // first and last stop.
                int index = _BrushPoints.IndexOf(Res);
                if (index > 0 && index < _BrushPoints.Count - 1)
                    if (Res != null) _DragablePoint = Res;
            }
        }

        public void OnMouseUp(object s, MouseEventArgs e)
        {
            _DragablePoint = null;
        }

        public void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            var pt = IsPointInObject(Wnd2LP(e.Location.X));
           
        }
        /// <summary>
        /// Returns the first stop in list order whose IsIn accepts the position, or null when
        /// nothing is hit or there is no list.
        /// </summary>
        public virtual CBrushPoint IsPointInObject(double pt)
        {
            if (_BrushPoints == null) return null;
            foreach (var p in _BrushPoints)
            {
                if (p.IsIn(pt))
                    return p;
            }
            return null;
			}
        /// <summary>
        /// Both scalers depend on the parent width, and Draw rebuilds them on every paint so
        /// resizes take effect.
        /// </summary>
        private void UpdateScalers()
        {
            W2PhScaler.Init(TranslatePoint, TranslatePoint + _ParentCtrl.Width, 0, _ParentCtrl.Width);
            Ph2LogicalScaler.Init(0, 1, 0, _ParentCtrl.Width * Scale);
        }

        public double Wnd2Ph(double wnd)
        {
            return W2PhScaler.DP2LP(wnd);
        }

        /// <summary>
        /// Window to logical runs window, then physical, then logical; LP2Wnd runs the same chain
        /// backwards.
        /// </summary>
        public double Wnd2LP(double wnd)
        {
            return Ph2LogicalScaler.DP2LP(Wnd2Ph(wnd));
        }

        public double Ph2Wnd(double ph)
        {
            return W2PhScaler.LP2DP(ph);
        }

        public double LP2Ph(double lp)
        {
            return Ph2LogicalScaler.LP2DP(lp);
        }

        public double LP2Wnd(double lp)
        {
            return Ph2Wnd(LP2Ph(lp));
        }

        /// <summary>
        /// Runs from 10% of the width below 0 to the scaled width less 90% of the width; e.g. width
        /// 500 gives -50 to 1050 at Scale 3 and -50 to 50 at Scale 1.
        /// </summary>
        public void GetPhysicalRange(out double PhMin, out double PhMax)
        {
            PhMin = 0;
            PhMax = 0;
            PhMin = -_ParentCtrl.Width *0.1;
            PhMax = _ParentCtrl.Width*Scale - _ParentCtrl.Width*0.9;
        }


        /// <summary>
        /// Does nothing before Initialize or after the parent is disposed; otherwise
        /// Control.Refresh repaints at once.
        /// </summary>
        public void Refresh()
        {
            if(_ParentCtrl!=null && !_ParentCtrl.IsDisposed)
            _ParentCtrl.Refresh();
        }

        private void AddPoint(double Coord)
        {
            // Only strictly interior positions are accepted, and nothing changes unless the color
            // dialog returns OK.
            if (Coord == 0 || Coord == 1 || Coord < 0 || Coord > 1) return;
            ColorAdjustmentForm frm = new ColorAdjustmentForm();
            if (frm.ShowDialog() == DialogResult.OK)
            {
                // Finds the first stop at or after Coord, relying on a sorted list whose last stop
                // is at or beyond Coord; e.g. stops 0, 0.5, 1 and Coord 0.7 give index 2,
                // inserting before 1. A Coord equal to an existing stop goes in front of it.
                int index = 0;
                while (Coord > _BrushPoints[index].point) index++;
                CBrushPoint p = new CBrushPoint();
                p.point = Coord;
                p.PointColor = frm.ForeColor;
                _BrushPoints.Insert(index, p);
                var _Brush = new LinearGradientBrush(new Point(0, 0), new Point(1, 0), Color.FromArgb(128, 255, 255, 255), Color.FromArgb(255, 255, 0, 0));
                CBrush.UpdateColorParametersOfBrush(_Brush, _BrushPoints,_BrushType);
                this._Brush = _Brush;
                Refresh();
            }
        }

        /// <summary>
        /// Removes the stop under the pressed position; the end stops are never removed.
        /// </summary>
        private void RemovePoint(double Coord)
        {
            if (Coord == 0 || Coord == 1 || Coord < 0 || Coord > 1) return;
            // A miss makes IndexOf return -1, so the next check rejects it along with the first
            // and last stop.
            int index = _BrushPoints.IndexOf(IsPointInObject(Coord));
            if (index <= 0 || index >= _BrushPoints.Count - 1) return;
            _BrushPoints.RemoveAt(index);
            var _Brush = new LinearGradientBrush(new Point(0, 0), new Point(1, 0), Color.FromArgb(128, 255, 255, 255), Color.FromArgb(255, 255, 0, 0));
            CBrush.UpdateColorParametersOfBrush(_Brush, _BrushPoints,_BrushType);
            this._Brush = _Brush;
            Refresh();
        }

        public void UpdateCBrushRef(CBrush updated_brush)
        {

        }

	}
}
