/*
 * Draws an editable polyline, or a smoothed curve when SplinedCurve is set, through the points in
 * ref2Points. CalcRect rebuilds the shared GraphicsPath _MYGP and the hit region from those
 * points, and Draw and IsPointInObject depend on it having run after any point change. Placement
 * runs through OnCapturedMouseDown and OnDoLocationThisObjectInProgress: the first left click
 * creates an object with two points at the click, mouse moves drag the last point, each further
 * left click appends a point, and a right click finishes or leaves the drawing mode. The spline
 * flag is saved as a "#Splined" line and read back in HandleParameters.
 */
#region

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
#endregion

namespace NormeVia
{
  /// <summary>
  /// Класс, описывающий ломаную
  /// </summary>
  public sealed class CCurveObject : CGraphicObject
  {
    #region Поля и свойства

    private bool _bSplinedCurve = false;
    public bool SplinedCurve
    {
      get
      {
        return _bSplinedCurve;
      }
      set
      {
        // Setting the flag rebuilds the path at once, so switching between lines and spline
        // redraws the shape without any point changing.
        _bSplinedCurve = value;
        CalcRect();
      }
    }


    /// <summary>
    /// Outline built by CalcRect from the points. It is reset and refilled on each CalcRect call,
    /// not replaced.
    /// </summary>
    private GraphicsPath _MYGP = new GraphicsPath();


    /// <summary>
    /// Holds a meaningful value only between StartDragging and EndDragging.
    /// </summary>
    Color m_SaveColor; //цвет объекта  (необходим для мигания при выделении)

    #region Конструкторы

    /// <summary>
    /// Конструктор
    /// </summary>
    public CCurveObject()
    {
      //присваиваем уникальный номер объекту
      int ObjectNumber = StartObjectsNumber;
      // Each instance takes the current value of the shared counter and then advances it, so
      // objects created one after another get consecutive numbers, for example 7 and then 8.
      StartObjectsNumber++;
      this.ObjectNumber = (uint)ObjectNumber;
      ConnectPoints = true; //Точки соединены

    }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="man">Менеджер объектов, управляющий инициализируемым объектом</param>
    public CCurveObject(CGraphObjectsManager man)
      : this()
    {
      Initialize(man);
    }

    #endregion

    #endregion



    /// <summary>
    /// Adds a toolbar button for drawing this shape. A missing icon leaves the button without an
    /// image, any other failure is swallowed, and the method returns true in every case.
    /// </summary>
    internal override bool InitializeLocationService()
    {
      base.InitializeLocationService();

      try
      {
        _Button = new System.Windows.Forms.ToolStripButton();
        _Button.Click += new EventHandler(_Button_Click);

        _Button.Name = CLanguageSupport._G("BrokenLine");
        _Button.ToolTipText = CLanguageSupport._G("DrawBrokenLine");

        string fileName = System.Windows.Forms.Application.ExecutablePath;
        int idx = fileName.LastIndexOf(string.Format("{0}", Path.DirectorySeparatorChar));
        // Drops the executable's file name and keeps its folder. The icon is then looked for in a
        // Pictures subfolder of that folder.
        fileName = fileName.Substring(0, idx);
        fileName = fileName + string.Format("{0}Pictures{0}CurveLine.png", Path.DirectorySeparatorChar);

        try { _Button.Image = new Bitmap(fileName); }
        catch
        {

        }

        Manager.GraphicObjectsToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { _Button });
      }
      catch { }

      return true;
    }
    /// <summary>
    /// Moves only the first and last points. The first stays at the placement start and the last
    /// follows the cursor, while points fixed by earlier clicks keep their places.
    /// </summary>
    protected override void LocatePoints(LogicalPoint CurPnt)
    {
      ref2Points[0].point = _StartPoint;//Устанавливаем 0-ю точку согласно начальному положению фигуры
      ref2Points[ref2Points.Count - 1].point = CurPnt; //текущее положение фигуры, которая на данный момент размещается
      CalcRect(); //Обновляем координаты объекта
    }

    protected override CGraphicObject CreateObject()
    {
      return new CCurveObject(Manager);
    }

    /// <summary>
    /// Runs on mouse moves during placement. An object with no points leaves the mode waiting;
    /// otherwise its last point is dragged to the cursor and the canvas is repainted.
    /// </summary>
    public override enmLocalizationMode OnDoLocationThisObjectInProgress(MouseEventArgs mea)
    {
      if (_ТекущийРежимРазмещения != enmLocalizationMode.ExitFromDislocationMode)
      {
        if (_ТекущийРазмещаемыйОбъект != null)
        {
          if (_ТекущийРазмещаемыйОбъект.ref2Points.Count == 0) return enmLocalizationMode.InDislocationMode;

          ((CCurveObject)_ТекущийРазмещаемыйОбъект).LocatePoints(new LogicalPoint(mea.Location.X, mea.Location.Y));
          Manager.Parent.Invalidate();
          return enmLocalizationMode.DislocationProcessInProgress;
        }
        return enmLocalizationMode.InDislocationMode;
      }
      return enmLocalizationMode.ExitFromDislocationMode;
    }

    public override void OnCapturedMouseDown(MouseEventArgs mea)
    {
      if ((mea.Button & System.Windows.Forms.MouseButtons.Left) == System.Windows.Forms.MouseButtons.Left)
      {
        switch (_ТекущийРежимРазмещения)
        {
          case enmLocalizationMode.InDislocationMode:
            {
              //Если текущий размещаемый объект пуст, то создать объект, если нет, то ничего не делать
              if (_ТекущийРазмещаемыйОбъект == null)
              {
                _ТекущийРазмещаемыйОбъект = CreateObject();
                if (_ТекущийРазмещаемыйОбъект == null) return;
                _StartPoint = new LogicalPoint(mea.Location.X, mea.Location.Y);
                ((CCurveObject)_ТекущийРазмещаемыйОбъект)._StartPoint = _StartPoint;
                // Both points start at the click. The first is the fixed start, and the second is
                // the one LocatePoints drags with the mouse until the next click fixes it.
                _ТекущийРазмещаемыйОбъект.AddPoint(_StartPoint, enmDraggingDirection.ddAlways);
                _ТекущийРазмещаемыйОбъект.AddPoint(_StartPoint, enmDraggingDirection.ddAlways);
                // The object is registered with the manager only once, so it is drawn while it is
                // still being built.
                if(Manager.IsObjectPresents(_ТекущийРазмещаемыйОбъект) == false)
                  Manager.AddObject(_ТекущийРазмещаемыйОбъект);
              }
              _ТекущийРежимРазмещения = enmLocalizationMode.DislocationProcessInProgress;
            }
            break;
          case enmLocalizationMode.DislocationProcessInProgress:
            {
              // Each later left click appends a point at the cursor. The next mouse move then
              // drags this new point, and the previous last point stays where it was clicked.
              _ТекущийРазмещаемыйОбъект.AddPoint(new LogicalPoint(mea.Location.X, mea.Location.Y), enmDraggingDirection.ddAlways);
            }
            break;
          // A left click in any other mode resets to waiting and drops the reference to the object
          // being placed.
          default:
            {
              _ТекущийРежимРазмещения = enmLocalizationMode.InDislocationMode;
              _ТекущийРазмещаемыйОбъект = null;
            }
            break;
        }
      }
      if ((mea.Button & System.Windows.Forms.MouseButtons.Right) == System.Windows.Forms.MouseButtons.Right)
      {

        if (_ТекущийРежимРазмещения == enmLocalizationMode.DislocationProcessInProgress)
        {
          if (_ТекущийРазмещаемыйОбъект != null)
          {
            _ТекущийРежимРазмещения = enmLocalizationMode.InDislocationMode;

            // With more than two points, the moving last point is detached and the curve is kept.
            // With only the start and the moving point, nothing has been fixed since the first
            // click, so ExitInstance is called on the object.
            if (_ТекущийРазмещаемыйОбъект.ref2Points.Count > 2)
              _ТекущийРазмещаемыйОбъект.UndockFromPoint(_ТекущийРазмещаемыйОбъект.ref2Points[_ТекущийРазмещаемыйОбъект.ref2Points.Count - 1]);
            else
              _ТекущийРазмещаемыйОбъект.ExitInstance();
            Manager.Parent.Invalidate();
            _ТекущийРазмещаемыйОбъект = null;


          }
        }
        else
        {
          // A right click outside an active placement leaves the drawing mode and calls the
          // toolbar button handler, just as a button click would.
          _ТекущийРежимРазмещения = enmLocalizationMode.ExitFromDislocationMode;
          _ТекущийРазмещаемыйОбъект = null;
          _Button_Click(null, null);
        }
      }
    }

    #region Методы


    /// <summary>
    /// Инициализация фигуры
    /// </summary>
    /// <param name="manager">Объект, который будет управлять всеми объектами на рисунке</param>
    public override void Initialize(CGraphObjectsManager manager)
    {
      _Manager = manager;
      Name = "Curve";
      // Defaults for a new curve: it is drawn as an outline with points and has no solid fill.
      BackColor = Color.FromArgb(255, 64, 128, 255);
      ForeColor = Color.FromArgb(255, 255, 255, 255);
      FillMode = enmFillMode.fmWire | enmFillMode.fmPoint;
      base.Initialize(manager);
    }


    /// <summary>
    /// Прорисовка
    /// </summary>
    /// <param name="g">Поверхность для рисования</param>
    public override void Draw(Graphics g)
    {
      if (!Visible)
        return;

      RectangleF my_Rect = ObjectRectangle; //Прямоугольник, в котором должен быть размещен объект


      g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
      g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

      // The pen width is kept in logical units. It is converted to screen units only for this draw
      // and restored afterwards, so repeated draws do not compound the conversion.
      float OldLineWidth = m_CurrPen.Width;
      m_CurrPen.Width = (float)ConvertLogicalSize2PhysicalX(m_CurrPen.Width);

      //заливка 
      if ((FillMode & enmFillMode.fmSolid) == enmFillMode.fmSolid)
      {
        FillBrush.ReinitBrushRectForDraw(my_Rect);
        // With fmSolid set, the inside of the path is filled through ObjectRegion, which CalcRect
        // builds from the same path.
        g.FillRegion(FillBrush.UsingBrush, ObjectRegion);
      }

      //отрисовка линии
      if ((FillMode & enmFillMode.fmWire) == enmFillMode.fmWire || (FillMode & enmFillMode.fmPoint) == enmFillMode.fmPoint)
      {
        ShapeBrush.ReinitBrushRectForDraw(my_Rect);
        m_CurrPen.Brush = ShapeBrush.UsingBrush;
        //Рисуем объект
        g.DrawPath(m_CurrPen, _MYGP);
      }


      m_CurrPen.Width = OldLineWidth;

      //отрисовка точек для изменения размера
      for (int i = 0; i < ref2Points.Count; i++)
        ref2Points[i].Draw(g);

      //отрисовка контрола заливки и границы
      if (FillBrush != null) FillBrush.Draw(g);
      if (ShapeBrush != null) ShapeBrush.Draw(g);
    }

    /// <summary>
    /// перемещение объекта
    /// </summary>
    /// <param name="p">Куда перемещать объект</param>
    public override void MoveTo(LogicalPoint p)
    {
      // Shifts every point by the same amount so that the top-left corner of the bounding
      // rectangle lands on p. For example, with the rectangle at (10, 20), a point at (15, 30) and
      // p = (100, 100), the point moves to (105, 110).
      RectangleF r1 = ObjectRectangle;

      List<CDragablePoint> ps = new List<CDragablePoint>();
      int i = 0;
      for (i = 0; i < ref2Points.Count; i++)
        ps.Add(ref2Points[i]);

      // All new positions are computed from r1, which is taken before any point moves.
      List<LogicalPoint> pns = new List<LogicalPoint>();
      for (i = 0; i < ref2Points.Count; i++)
        pns.Add(new LogicalPoint((ps[i].point.X - r1.Left) + p.X,
                                     (ps[i].point.Y - r1.Top) + p.Y));

      for (i = 0; i < ref2Points.Count; i++)
        ref2Points[i].point = pns[i];
      CalcRect();
      base.MoveTo(p);
    }

    public override void DoPointDragging(CDragablePoint pt)
    {
      // The path is rebuilt before the base class handles the drag, so it matches the dragged
      // point.
      CalcRect();
      base.DoPointDragging(pt);
    }


    /// <summary>
    /// Проверить точку на принадлежность объекту
    /// </summary>
    /// <param name="pt">Точка</param>
    /// <returns>Если точка принадлежит объекту - объект, если не принадлежит объекту - null</returns>
    public override object IsPointInObject(LogicalPoint pt)
    {
      if (ObjectRegion.IsVisible(pt)) return this;
      // The region is only the inside of the path, empty for a straight line, so the line itself
      // is hit within 5 units of it.
      using (Pen hit = new Pen(Color.Black, 10))
        if (_MYGP.IsOutlineVisible(pt, hit)) return this;

      return null;

    }

    /// <summary>
    /// Определить габариты прямоугольника объекта
    /// </summary>
    public override void CalcRect()
    {
      base.CalcRect();

      // The path is cleared first, so an object with no points ends up with an empty path.
      _MYGP.Reset();
      if (ref2Points.Count == 0) return;
      PointF[] ps = new PointF[ref2Points.Count];

      for (int i = 0; i < ref2Points.Count; i++)
        ps[i] = ref2Points[i].point;
      if (SplinedCurve)
      {
        // A closed spline needs at least three points. With fewer points it is drawn as an open
        // curve.
        if (Closed && ps.Length > 2) _MYGP.AddClosedCurve(ps);
        else _MYGP.AddCurve(ps);
      }
      else
      {
        _MYGP.AddLines(ps);

        // A closed polyline gets an extra segment joining its first and last points. A single
        // point gets no extra segment.
        if (Closed && ps.Length > 1)
          _MYGP.AddLine(ps[0], ps[ps.Length - 1]);
      }

      // Emptying the region and then XOR-ing it with the path leaves the region equal to the area
      // the path encloses. That region is used for the solid fill and for hit testing.
      ObjectRegion.MakeEmpty();
      ObjectRegion.Xor(_MYGP);
    }

    private void DoNormalize()
    {
    }

    public override void StartDragging()
    {
      // While the object is dragged, its BackColor is shown with alpha 128. EndDragging restores
      // the saved color, so the two calls must come in pairs.
      m_SaveColor = BackColor;
      BackColor = Color.FromArgb(128, BackColor);
    }

    public override void EndDragging()
    {
      BackColor = m_SaveColor;
    }


    /// <summary>
    /// Скопировать объект
    /// </summary>
    /// <param name="obj">Объект, который будет скопирован в данный объект</param>
    public override void DoCloneFrom(object obj)
    {
      // Closed is set to true before the base copy runs.
      Closed = true;
      base.DoCloneFrom(obj);
      // Copying the flag through the property also rebuilds the path from the points the base copy
      // brought over.
      this.SplinedCurve = (obj as CCurveObject).SplinedCurve;
    }

    public override bool LoadFrom(System.IO.StreamReader sr)
    {
      bool bload = base.LoadFrom(sr);
      DoNormalize();
      return bload;
    }

    protected override bool SaveOwnedParameters(StreamWriter sw)
    {
      // Written as, for example, "#Splined = True". HandleParameters reads the value back with
      // bool.Parse.
      sw.WriteLine("#Splined = " + SplinedCurve.ToString());
      return true;
    }




    protected override void HandleParameters(string ParamName, string sValue)
    {
      switch (ParamName)
      {
        // A value that is not boolean text makes bool.Parse throw. Every parameter, including this
        // one, is still passed on to the base class afterwards.
        case "#Splined": this.SplinedCurve = bool.Parse(sValue); break;
      }
      base.HandleParameters(ParamName, sValue);
    }

    #endregion
  }
}
