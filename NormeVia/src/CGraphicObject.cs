using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace NormeVia
{
    /// <summary>
    /// Base drawable object. It owns its draggable points, fill and shape brushes and child
    /// objects, and drives its own interactive placement from a toolbar button.
    /// </summary>
    public class CGraphicObject
    {
        /// <summary>
        /// Делегат обработки события выбора объекта
        /// </summary>
        public delegate void OnSelectedDelegate();

        private Guid m_guid;

        /// <summary>
        /// Начальная точка размещения объекта
        /// </summary>
        protected LogicalPoint _StartPoint;

        public uint ObjectNumber
        {
            get { return m_ObjectNumber; }
            set { m_ObjectNumber = value; }
        }

        /// <summary>
        /// Менеджер, рисующий эти объекты
        /// </summary>
        
        [System.Xml.Serialization.XmlIgnore]
        public CGraphObjectsManager Manager { get { return _Manager; } }

        protected uint m_ObjectNumber = 0;
        /// <summary>
        /// Видимость этого объекта
        /// </summary>
        private bool m_bVisible = true;
        
        /// <summary>
        /// Менеджер, рисующий нам объекты
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        protected CGraphObjectsManager _Manager = null;

        /// <summary>
        /// Массив точек объекта
        /// </summary>
        protected List<CDragablePoint> m_ref2DragablePoints = new List<CDragablePoint>();

        /// <summary>
        ///Список графических объектов - дочерние объекты
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        protected List<CGraphicObject> _childsList = new List<CGraphicObject>();

        /// <summary>
        /// Использую ли я ключи в виде строк идентификаторов вместо ключей по-умолчанию - в виде номеров
        /// </summary>
        private bool _bUseStringsIdentifyers = false;

        /// <summary>
        /// Закрытая фигура - нужно соединить последнюю точку с первой, а-ля - паралелограмм
        /// </summary>
        private bool m_bClosedFigure = false;
        /// <summary>
        /// Признак того, что объект в процессе Drag and Drop  -Перенесения точек
        /// </summary>
        private bool m_bInDragMode = false;
        /// <summary>
        /// Признак того, что между точками надо рисовать линии (по-умолчанию FALSE)
        /// </summary>
        private bool m_bPointsByLinesConnect = false;

        // Определяет как рисовать и рисовать ли данный объект (самая дефолтовая)
        /// <summary>
        /// Способ рисования объекта (способ заполнения)
        /// </summary>
        private enmFillMode m_FillMode = enmFillMode.fmWire;
  
        /// <summary>
        /// Цвет объекта
        /// </summary>
        private Color m_ForeColor = Color.FromArgb(255, 200, 200, 200);

        /// <summary>
        /// Задний цвет объекта
        /// </summary>
        private Color m_BackColor = Color.FromArgb(255, 200, 200, 200);
        /// <summary>
        /// Цвет выбора
        /// </summary>
        private Color m_SelectColor = Color.FromArgb(255, 0, 0);
        /// <summary>
        /// Карандаш для отрисовки
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        protected Pen m_CurrPen = new Pen(Color.FromArgb(255, 200, 200, 200), 1);


        /// <summary>
        /// Выбран ли элемент
        /// </summary>
        private bool m_bSelect = false;


        /// <summary>
        /// Владелец этого объекта, если его объект не является главным
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private CGraphicObject _OwnerObject = null;
        /// <summary>
        /// Брашь для заливки
        /// </summary>
        private CBrush _FillBrush = null;
        /// <summary>
        /// Брашь для отрисовки контура объекта
        /// </summary>
        private CBrush _ShapeBrush = null;
        /// <summary>
        /// Делегат обработки события успешного выбора нашего объекта
        /// </summary>
        protected OnSelectedDelegate _OnSelect = null;
       
        /// <summary>
        /// Масштаб штриховки
        /// </summary>
        protected float _DashPatternScale = 1;

        /// <summary>
        /// Штриховка линий
        /// </summary>
        protected float[] _DashPattern = new float[] { 1 };
        // Отображать ли точки на графическом объекте?
        /// <summary>
        /// Отображатать ли точки на графическом объекте?
        /// </summary>
        private bool m_ShowPoints = true;
        // Имя объекта
        /// <summary>
        /// Имя данного объекта (для поиска и работы - типа "объект 14", "объект 6" и т.п.)
        /// </summary>
        private string m_Name = "untitled.object";
        private string m_Text = "";

        ///  Матрица Transform (3x3) - присутствует у всех графических объектов
        /// <summary>
        /// Матрица трансформации
        /// </summary>
        private Matrix3x3 _Transform = new Matrix3x3();
        
        //Параметры вращения нашего объекта (если, конечно, они вращаются)
        /// <summary>
        /// Угол поворота
        /// </summary>
        private float _RotateAngle = 0;
        /// <summary>
        /// Точка, вокруг которой мы поворачиваем
        /// </summary>
        private LogicalPoint _RotateOverPoint = new LogicalPoint();

        //Размеры описанного объекта
        /// <summary>
        /// Описанный прямоугольник вокруг объекта
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private RectangleF _ObjectRectangle = new Rectangle(0, 0, 0, 0);

        //Видимый регион объекта
        /// <summary>
        /// Регион объекта - "как бы, описанный объект", только включительно, если надо
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private Region _ObjectRegion = new Region();

        /// <summary>
        /// Shared by every instance of every subclass. It is the next ObjectNumber to hand out.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        protected static int _NextObjectNumber = 5000;

        /// <summary>
        /// Добавить точку в объект
        /// </summary>
        /// <param name="pnt"></param>
        /// <param name="dd"></param>
        /// <returns></returns>
        public CDragablePoint AddPoint(PointF pnt, enmDraggingDirection dd)
        {
            // A new point is created for this object, docked to it, and registered in the global
            // AllPoints list.
            CDragablePoint m = new CDragablePoint(pnt, this);
            ref2Points.Add(m);
            m.DockGraphicObject(this, dd);
            CGraphObjectsManager.AllPoints.Add(m);
            return m;
        }
        /// <summary>
        /// Удалить точку объекта
        /// </summary>
        /// <param name="pnt"></param>
        public void RemovePoint(CDragablePoint pnt)
        {
            ref2Points.Remove(pnt);
            pnt.UndockGraphicObject(this);
            // The point leaves the global list only when no object is docked to it any more.
            if (pnt.IsEmpty) CGraphObjectsManager.AllPoints.Remove(pnt);
        }
        /// <summary>
        /// Удалить все точки объекта
        /// </summary>
        public void RemoveAllObjectPoints()
        {
            while (ref2Points.Count > 0) RemovePoint(ref2Points[0]);
        }
        /// <summary>
        /// Тоже, что и AddPoint
        /// </summary>
        /// <param name="drp"></param>
        /// <param name="dd"></param>
        public void Dock2Point(CDragablePoint drp, enmDraggingDirection dd)
        {
            // Attaches an existing, possibly shared point. Unlike AddPoint it does not register
            // the point in AllPoints.
            ref2Points.Add(drp);
            drp.DockGraphicObject(this, dd);
        }
        /// <summary>
        /// Тоже что и RemovePoint
        /// </summary>
        /// <param name="drp"></param>
        public void UndockFromPoint(CDragablePoint drp)
        {
            // Points not held by this object are ignored.
            if (!ref2Points.Contains(drp)) return;
            ref2Points.Remove(drp);
            drp.UndockGraphicObject(this);
            if (drp.IsEmpty) CGraphObjectsManager.AllPoints.Remove(drp);
        }
        /// <summary>
        /// Заменить одну точку на другую
        /// </summary>
        /// <param name="dstPt"></param>
        /// <param name="srcPt"></param>
        public void ReplacePoint(CDragablePoint dstPt, CDragablePoint srcPt)
        {
            // Only the slot in this object's list is replaced, keeping point order. Docking of
            // either point is not changed here.
            if (!ref2Points.Contains(dstPt)) return;
            int ind = ref2Points.IndexOf(dstPt);
            ref2Points[ind] = srcPt;
        }
        /// <summary>
        /// Массив точек
        /// Только чтение
        /// </summary>
        
        public List<CDragablePoint> ref2Points
        {
            get { return m_ref2DragablePoints; }
        }
        /// <summary>
        /// Список дочерних графических объектов
        /// Только чтение
        /// </summary>
        
        [System.Xml.Serialization.XmlIgnore]
        public List<CGraphicObject> ChildsList
        {
            get { return _childsList; }
        }
        /// <summary>
        /// Использую ли я ключи в виде строк идентификаторов, а не просто ключи по-умолчанию - номера
        /// </summary>
        public bool UseStringsIdenifyers
        {
            get { return _bUseStringsIdentifyers; }
            set { _bUseStringsIdentifyers = value; }
        }
        public Color ForeColor
        {
            get { return m_ForeColor; }
            set { m_ForeColor = value; }
        }
        public Color BackColor
        {
            get { return m_BackColor; }
            set { m_BackColor = value; }
        }
        public Color SelectColor
        {
            get { return m_SelectColor; }
            set { m_SelectColor = value; }
        }
        public float PenThickness
        {
            // Needs ShapeBrush, which exists only after Initialize or a clone from an object that
            // has one.
            get { return ShapeBrush.Width; }
            set { ShapeBrush.Width = value; }
        }
        /// <summary>
        /// Способ (мод) заливки (заполнения) нашего объекта
        /// </summary>
        
        public enmFillMode FillMode
        {
            get { return m_FillMode; }
            set { m_FillMode = value; }
        }
        /// <summary>
        /// Соединяются ли точки графического объекта пунктиром?
        /// </summary>
        public bool ConnectPoints
        {
            get { return m_bPointsByLinesConnect; }
            set { m_bPointsByLinesConnect = value; }
        }
        /// <summary>
        /// Владелец объекта. if OwnerObject==null then object is main object
        /// </summary>
        public CGraphicObject OwnerObject
        {
            set
            {
                // The object is detached from its old owner before being attached to the new one,
                // so it sits in at most one child list. Null makes it a top-level object.
                if (_OwnerObject != null) _OwnerObject.ChildsList.Remove(this);
                _OwnerObject = value;
                if (_OwnerObject != null) _OwnerObject.ChildsList.Add(this);
            }
            get
            {
                return _OwnerObject;
            }
        }
        /// <summary>
        /// Заливка (brush) для объекта. - для непрямых линий есть одна - FillBrush,
        /// для прямых линий есть 2 брашь: FillBrush и ShapeBrush
        /// </summary>
        public virtual CBrush FillBrush
        {
            get { return _FillBrush; }
            set
            {
                // The previous brush is always ExitInstance'd, even when the same brush is
                // assigned again, so ownership of a brush passes to this object.
                if (_FillBrush != null) _FillBrush.ExitInstance();
                _FillBrush = value;
            }
        }
        /// <summary>
        /// Кисть для рисования контура элемента (для прямых линий)
        /// </summary>
        public virtual CBrush ShapeBrush
        {
            get { return _ShapeBrush; }
            set
            {
                if (_ShapeBrush != null) _ShapeBrush.ExitInstance();
                _ShapeBrush = value;
            }
        }

        /// <summary>
        /// Делегат, зовущийся при выборе объекта
        /// </summary>
        
        public event OnSelectedDelegate OnSelect
        {
            add { _OnSelect += value; }
            remove { _OnSelect -= value; }
        }

        /// <summary>
        /// Зовем объект - при выборе (если таковой один)
        /// </summary>
        private void FireOnSelect()
        {
            if (_OnSelect != null) _OnSelect();
        }

        /// <summary>
        /// Состоянии выбора объекта
        /// </summary>
        public virtual bool Select
        {
            get
            {
                return m_bSelect;
            }
            set
            {
                m_bSelect = value;
                // Selecting shows every point and any brush marked ShowBrushOnSelect. Deselecting
                // hides all points and both brushes.
                if (m_bSelect)
                {
                    m_CurrPen.Color = SelectColor;
                    foreach (CDragablePoint dp in ref2Points)
                    {
                        dp.Select = true;
                    }
                    //Если кисти должны только показываться при выборе - показываем их
                    if (FillBrush != null)
                        if (FillBrush.ShowBrushOnSelect) FillBrush.Visible = true;
                    if (ShapeBrush != null)
                        if (ShapeBrush.ShowBrushOnSelect) ShapeBrush.Visible = true;
                    foreach (CDragablePoint dp in ref2Points)
                    {
                        dp.Visible = true;
                    }
                }
                else
                {
                    m_CurrPen.Color = ForeColor;
                    foreach (CDragablePoint dp in ref2Points)
                    {
                        dp.Select = false;
                        dp.Visible = false;
                    }
                    //При снятии выбора кисти скрываем
                    if (FillBrush != null)
                        FillBrush.Visible = false;
                    if (ShapeBrush != null)
                        ShapeBrush.Visible = false;
                }
                // OnSelect is raised on every assignment, including deselection and an unchanged
                // value.
                FireOnSelect();
            }
        }
        /// <summary>
        /// Масштаб штриховки
        /// </summary>
        public float DashPatternScale
        {
            get { return _DashPatternScale; }
            set
            {
                _DashPatternScale = value;
                if (_DashPattern != null)
                {
                    // A pattern of zero or one value draws a solid line. Longer patterns switch
                    // the pen to a custom dash scaled in a copy, so the stored pattern is never
                    // altered by the pen. The pen's DashPattern getter returns a copy too, so the
                    // scaled copy is handed to the pen whole.
                    if (_DashPattern.Length <= 1)
                        m_CurrPen.DashStyle = DashStyle.Solid;
                    else
                    {
                        m_CurrPen.DashStyle = DashStyle.Custom;
                        float[] scaled = (float[])_DashPattern.Clone();
                        for (int i = 0; i < scaled.Length; i++) scaled[i] *= _DashPatternScale;
                        m_CurrPen.DashPattern = scaled;
                    }
                }
            }
        }
        /// <summary>
        /// Шаблон штриховки графических линий
        /// </summary>
        
        public float[] DashPattern
        {
            get { return _DashPattern; }
            set
            {
                // A null pattern is ignored. Reassigning DashPatternScale to itself pushes the new
                // pattern into the pen.
                if (value != null)
                {
                    _DashPattern = (float[])value.Clone();
                    DashPatternScale = DashPatternScale;
                }
            }
        }
        /// <summary>
        /// Показывать ли точки объекта?
        /// </summary>
        
        public bool ShowPoints
        {
            get { return m_ShowPoints; }
            set
            {
                m_ShowPoints = value;
                for (int i = 0; i < ref2Points.Count; i++)
                {
                    CDragablePoint m = ref2Points[i];
                    m.Visible = m_ShowPoints;
                }
            }
        }
        /// <summary>
        /// Закрыт ли нашего объект.Если FALSE, то объект не является 
        /// полностью закрытым (от CloseConnected)
        /// </summary>
        
        public bool Closed
        {
            get
            {
                return m_bClosedFigure;
            }
            set
            {
                m_bClosedFigure = value;
            }
        }
        /// <summary>
        /// Имя объекта. Для поиска конкретного объекта
        /// </summary>
        
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }
        /// <summary>
        /// Текст объекта (ТЕКСТ под объектом, а не свойства объекта!)
        /// </summary>
        
        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
        /// <summary>
        /// Матрица преобразования объекта
        /// </summary>
        
        public Matrix3x3 Transform
        {
            get { return _Transform; }
            set { _Transform = value; }
        }
        /// <summary>
        /// Угол поворота объекта
        /// </summary>
        
        public float Rotate
        {
            get { return _RotateAngle; }
            set { _RotateAngle = value; }
        }
        /// <summary>
        /// Точка вращения объекта
        /// </summary>
        
        public LogicalPoint RotateOverPoint
        {
            get { return _RotateOverPoint; }
            set { _RotateOverPoint = value; }
        }
        public static int StartObjectsNumber
        {
            get { return _NextObjectNumber; }
            set { _NextObjectNumber = value; }
        }
        /// <summary>
        /// Производит копирование атрибутов объекта
        /// </summary>
        /// <param name="obj">объект, с которого копируют</param>
        public virtual void DoCloneFrom(object obj)
        {
            // Brushes are cloned and re-owned, while the manager is shared. ObjectNumber is not
            // copied; the clone keeps the number its constructor drew.
            CGraphicObject go = (CGraphicObject)obj;
          
            if (go.FillBrush != null)
            {
                FillBrush = go.FillBrush.Clone();
                FillBrush.OwnerObject = this;
            }
            if (go.ShapeBrush != null)
            {
                ShapeBrush = go.ShapeBrush.Clone();
                ShapeBrush.OwnerObject = this;
            }
            _Manager = go.Manager;                                                                      
            Name = go.Name;                                                                            
            FillMode = go.FillMode;
            SelectColor = go.SelectColor;                                                              
            ForeColor = go.ForeColor;                                                                
            BackColor = go.BackColor;
            ConnectPoints = go.ConnectPoints;                                                          
            Closed = go.Closed;
            foreach (CDragablePoint drp in go.ref2Points)
            {
                CDragablePoint d2 = new CDragablePoint(drp, this);
                ref2Points.Add(d2);
            }

            for (int i = 0; i < go.ChildsList.Count; i++)
            {
                // Each child is rebuilt through the parameterless constructor of its runtime type,
                // so every child type needs one.
                CGraphicObject gop = (CGraphicObject)Activator.CreateInstance(go.ChildsList[i].GetType());
                gop.DoCloneFrom(go.ChildsList[i]);
                this.ChildsList.Add(gop);
            }

            GC.Collect();
        }

        public CGraphicObject(){
            // Each new object takes the next number from the counter shared by all subclasses. The
            // first object gets 5000 and the next 5001.
            int num=StartObjectsNumber;
            StartObjectsNumber++;
            ObjectNumber = (uint)num;
        }

        public CGraphicObject(CGraphObjectsManager man)
            : this()
        {
            _Manager = man;
        }
        /// <summary>
        /// Обработчик заполнения объекта данными.
        /// </summary>
        /// <param name="manager">менеджер объектов</param>
        public virtual void Initialize(CGraphObjectsManager manager)
        {
            _Manager = manager;  //Регистрируем наш объект в менеджере (для дальнейших манипуляций)
            // Assigning a new brush exits any brush this object held before.
            FillBrush = new CBrush();  //Создаем кисть для рисования нашего объекта
            FillBrush.Initialize(manager);  //и инициализируем ее
            FillBrush.OwnerObject = this;  //регистрируем нашего владельца
            ShapeBrush = new CBrush();  //Создаем кисть для рисования контура нашего объекта 
            ShapeBrush.Initialize(manager);  //и инициализируем данные
            ShapeBrush.OwnerObject = this;  //регистрируем нашего владельца
        }

        /// <summary>
        /// Конвертируем логичсекие координаты в физические
        /// </summary>
        /// <param name="LogicalSz">лог. измерение</param>
        /// <returns></returns>
        protected double ConvertLogicalSize2PhysicalX(float LogicalSz)
        {
            // Subtracting the converted origin cancels the view translation, leaving only the
            // scaled length. Example: if LP2DP maps x to 2x + 100, a size of 30 gives 160 - 100 =
            // 60.
            PointF pf1 = Manager.LP2DP(new PointF(LogicalSz, 0));  //конвертируем точку в физических единицах, запоминаем
            PointF pf2 = Manager.LP2DP(new PointF(0, 0));          //конвертируем точку 0,0 вля сравнения, запоминаем
            return pf1.X - pf2.X;      //возвращаем разность
        }

        /// <summary>
        /// Дорисовка графического объекта в битмэп
        /// </summary>
        /// <returns>конвертированный битмэп</returns>
        public virtual Image DrawToBitmap()
        {
            // Points are hidden, and the manager's translation and scale are saved, before
            // anything changes. Each is restored after drawing, so the editor view is left exactly
            // as it was.
            bool bSP = ShowPoints;
            ShowPoints = false;
            CalcRect();

            PointF pf = Manager.TranslatePoint;
            Manager.TranslatePoint = new PointF(0, 0);
            PointF pf2 = Manager.Scale;
            Manager.Scale = new PointF(1, 1);

            // With translation zeroed and scale 1 the logical size converts directly into pixels.
            // The object rectangle comes from CalcRect just above, so it is always widened to at
            // least twice the grid step.
            Bitmap bm = new Bitmap((int)ConvertLogicalSize2PhysicalX(ObjectRectangle.Width), (int)ConvertLogicalSize2PhysicalX(ObjectRectangle.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bm);

            float fLeft = ObjectRectangle.Left;
            float fTop = ObjectRectangle.Top;

            // The object is drawn at the origin so it lands at the bitmap's top-left corner. It is
            // then moved back to its saved left/top corner, so its position on the screen is
            // unchanged afterwards.
            MoveTo(new LogicalPoint(0, 0));
            Draw(g);
            MoveTo(new LogicalPoint(fLeft, fTop));

            ShowPoints = bSP;

            Manager.Scale = pf2;
            Manager.TranslatePoint = pf;


            return bm;
        }
        /// <summary>
        /// Отрисовка графического объекта в контексте графики g
        /// </summary>
        /// <param name="g">контекст графики</param>
        public virtual void Draw(Graphics g)
        {


            CDragablePoint drp = null, drp2 = null;
            // FillMode is a flag set, so each mode is tested by bit. Segments join consecutive
            // points only when ConnectPoints is set and the wire or solid bit is on.
            if (ref2Points.Count > 2)
            {
                if ((FillMode & enmFillMode.fmWire) == enmFillMode.fmWire || (FillMode & enmFillMode.fmSolid) == enmFillMode.fmSolid)
                {
                    float fPenThickness_ = m_CurrPen.Width;
                    m_CurrPen.Width = m_CurrPen.Width;
                    if (ConnectPoints)
                    {
                        for (int i = 0; i < ref2Points.Count - 1; i++)
                        {
                            drp = ref2Points[i];
                            drp2 = ref2Points[i + 1];
                            g.DrawLine(m_CurrPen, drp.point, drp2.point);
                        }

                    }

                    m_CurrPen.Width = fPenThickness_;

                }

                if (FillBrush != null)
                    FillBrush.Draw(g);

                if (ShapeBrush != null)
                    ShapeBrush.Draw(g);

            }
            else if (ref2Points.Count == 2)
            {
                // With exactly two points the line is drawn with ShapeBrush's brush, so ShapeBrush
                // must not be null here. This path returns before the closing segment.
                ShapeBrush.ReinitBrushRectForDraw(ObjectRectangle);
                m_CurrPen.Brush = ShapeBrush.UsingBrush as Brush;

                float fPenThickness_ = m_CurrPen.Width;
                m_CurrPen.Width = m_CurrPen.Width;
                drp = ref2Points[0];
                drp2 = ref2Points[1];
                g.DrawLine(m_CurrPen, drp.point, drp2.point);

                foreach (CDragablePoint dp in ref2Points)
                {
                    dp.Draw(g);
                }
                m_CurrPen.Width = fPenThickness_;

                return;
            }


            // The closing segment joins the last point to the first and needs Closed,
            // ConnectPoints and the wire or solid bit.
            if (Closed && ((FillMode & enmFillMode.fmWire) == enmFillMode.fmWire || (FillMode & enmFillMode.fmSolid) == enmFillMode.fmSolid))
            {
                float fPenThickness_ = m_CurrPen.Width;
                m_CurrPen.Width = m_CurrPen.Width;
                drp = ref2Points[ref2Points.Count - 1];
                drp2 = ref2Points[0];
                if (ConnectPoints)
                    g.DrawLine(m_CurrPen, drp.point, drp2.point);
                m_CurrPen.Width = fPenThickness_;
            }

            if ((m_FillMode & enmFillMode.fmWire) == enmFillMode.fmWire || (m_FillMode & enmFillMode.fmSolid) == enmFillMode.fmSolid)
            {
                foreach (CDragablePoint dp in ref2Points)
                {
                    dp.Draw(g);
                }
            }

        }
        /// <summary>
        /// Видимость объекта.Смена видимости. FALSE - становится невидимым
        /// </summary>
        
        public virtual bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;
                // Hiding skips shared points that CanHideThisPoint refuses to hide, so another
                // visible object keeps its points.
                if (!m_bVisible)
                {
                    foreach (CDragablePoint drp in ref2Points)
                    {
                        if (drp.CanHideThisPoint(this))
                            drp.Visible = false;
                    }
                    if (FillBrush != null)
                        FillBrush.Visible = false;
                    if (ShapeBrush != null)
                        ShapeBrush.Visible = false;
                    foreach (CGraphicObject go in ChildsList)
                    {
                        go.Visible = false;
                    }
                }
                else
                {
                    foreach (CDragablePoint drp in ref2Points)
                    {
                        drp.Visible = true;
                    }
                    foreach (CGraphicObject go in ChildsList)
                    {
                        go.Visible = true;
                    }
                    // When shown, brushes marked ShowBrushOnSelect stay hidden; Select shows them.
                    if (FillBrush != null)
                        if (FillBrush.ShowBrushOnSelect) FillBrush.Visible = false;
                    if (ShapeBrush != null)
                        if (ShapeBrush.ShowBrushOnSelect) ShapeBrush.Visible = false;
                }
            }
        }
        /// <summary>
        /// Команда объекту, отправляющая его на самый нижний уровень отображения.
        /// </summary>
        public void BringToBack()
        {
            Manager.BringToBack(this);
        }
        /// <summary>
        /// Команда объекту, отправляющая его на самый верхний уровень отображения.
        /// </summary>
        public void BringToFront()
        {
            Manager.BringToFront(this);
        }
        /// <summary>
        /// Взять растояние до линии.
        /// </summary>
        /// <param name="p">точка, в к-ой мы смотрим исключительно ее часть (лог.)</param>
        /// <param name="lp">лог. точка 1 линии, проходящей через данную точку</param>
        /// <param name="lp2">лог. точка 2 линии, проходящей через данную точку</param>
        /// <returns>Растояние до данной линии</returns>
        protected double GetDistanceToLine(LogicalPoint p, LogicalPoint lp, LogicalPoint lp2)
        {
            // Divides the cross product of (p - lp) and (lp2 - lp) by the length of lp-lp2. The
            // result is the perpendicular distance to the infinite line through lp and lp2, not to
            // the segment between them. Example: lp (0,0), lp2 (4,0), p (1,3) gives res = 3*4 -
            // 1*0 = 12 and sqrsum = 16, so the result is sqrt(144/16) = 3. When lp equals lp2, res
            // and sqrsum are both 0 and the result is NaN.
            double y2 = (p.Y - lp.Y);
            double x2 = (lp2.X - lp.X);
            double xc = (p.X - lp.X);
            double yc = (lp2.Y - lp.Y);
            double res = y2 * x2 - xc * yc;

            double sqrsum = Math.Pow((lp2.X - lp.X), 2) + Math.Pow((lp2.Y - lp.Y), 2);

            double reslin = Math.Sqrt(res * res / sqrsum);
            return (reslin);
        }

        /// <summary>
        /// Попадает ли наш объект в определенную точку?
        /// </summary>
        /// <param name="pt">эта точка</param>
        /// <returns></returns>
        public virtual Object IsPointInObject(LogicalPoint pt)
        {
            //Сначала проверяем свои интерактивные точки
            foreach (CDragablePoint drp in ref2Points)
            {
                // Points are tested before brushes, so a point under the cursor wins. The fill
                // brush is tested before the shape brush. Null means nothing was hit.
                if (drp.IsIn(pt)) return drp;
            }
            Object OBJ = null;

            if (FillBrush != null)
                OBJ = FillBrush.IsPointInObject(pt);

            if (ShapeBrush != null)
                if (OBJ == null)
                    OBJ = ShapeBrush.IsPointInObject(pt);

            return OBJ;
        }

        /// <summary>
        /// Описанный прямоугольник объекта
        /// </summary>
        
        public RectangleF ObjectRectangle
        {
            get { return _ObjectRectangle; }
            set { _ObjectRectangle = value; }
        }
        /// <summary>
        /// Регион нашего объекта
        /// </summary>
        
        public Region ObjectRegion
        {
            get { return _ObjectRegion; }
            set { _ObjectRegion = value; }
        }
        /// <summary>
        /// Сменить значения описанного квадрата, площади...
        /// </summary>
        public virtual void CalcRect()
        {
            // Without a manager there is no grid step, and the previous rectangle is kept
            // unchanged.
            if (Manager == null) return;
            float xmin, ymin, xmax, ymax;
            xmin = 1e14f; ymin = 1e14f; xmax = -1e14f; ymax = -1e14f;
            foreach (CDragablePoint drp in ref2Points)
            {
                if (drp.point.X < xmin) xmin = drp.point.X;
                if (drp.point.X > xmax) xmax = drp.point.X;
                if (drp.point.Y < ymin) ymin = drp.point.Y;
                if (drp.point.Y > ymax) ymax = drp.point.Y;
            }
            // A span narrower than one grid step is widened by one step on each side, so a line or
            // a single point still gets a rectangle with area. Example: x from 10 to 12 with
            // GridStep 5 becomes 5..17, a width of 12.
            if (xmax - xmin < Manager.GridStep)
            {
                xmin -= Manager.GridStep;
                xmax += Manager.GridStep;
            }
            if (ymax - ymin < Manager.GridStep)
            {
                ymin -= Manager.GridStep;
                ymax += Manager.GridStep;
            }
            ObjectRectangle = new RectangleF(xmin, ymin, xmax - xmin, ymax - ymin);
        }
        /// <summary>
        /// Сохранение собственных параметров объекта в поток.
        /// </summary>
        /// <param name="sw">поток</param>
        /// <returns>успешно/неуспешно</returns>
        protected virtual bool SaveOwnedParameters(StreamWriter sw)
        {
            return true;
        }
        /// <summary>
        /// Сохранение объекта (данные) в поток ввода/вывода
        /// </summary>
        /// <param name="sw">Поток ввода/вывода</param>
        /// <returns>Успешно?</returns>
        public virtual bool SaveTo(StreamWriter sw)
        {
            if (IsThisExemplarNotSavable) return false;
            // #ManagerInfo and #Object both carry Name. #GUID carries ObjectNumber.
            sw.WriteLine("#ManagerInfo=" + Name);
            sw.WriteLine("#Object=" + Name);
            sw.WriteLine("#Type=");

            sw.WriteLine("#ClosedLines=" + Closed.ToString());
            sw.WriteLine("#FillMode=" + ((int)FillMode).ToString());
            sw.WriteLine("#GUID=" + ObjectNumber.ToString());
            sw.WriteLine("#ForeColor=" + ForeColor.ToArgb().ToString());
            sw.WriteLine("#BackColor=" + BackColor.ToArgb().ToString());
            sw.WriteLine("#DashPatternScale=" + DashPatternScale.ToString());
            sw.WriteLine("#DashPattern=" + string.Join(" ", Array.ConvertAll(DashPattern, f => f.ToString())));

            int i = 0;
            for (; i < ref2Points.Count; i++)
            {
                CDragablePoint drp = ref2Points[i];
                // Each point is written as two lines, coordinates first and direction second. The
                // loader applies the direction to the last point it added, so this order must not
                // change.
                // The comma separates the coordinates, so they are written with the invariant
                // culture's decimal point, whatever the current culture.
                sw.WriteLine("X,Y=" + drp.point.X.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + drp.point.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                sw.WriteLine("DraggingDirecton=" + drp.DraggingDirection);
            }


            if (FillBrush != null)
            {
                sw.WriteLine("#FillBrush = START");
                FillBrush.SaveTo(sw);
                sw.WriteLine("#FillBrush = END");
            }


            if (ShapeBrush != null)
            {
                sw.WriteLine("#ShapeBrush = START");
                ShapeBrush.SaveTo(sw);
                sw.WriteLine("#ShapeBrush = END");
            }
            // Newlines and carriage returns are escaped as backslash plus 'n' or 'r' so the text
            // stays on one line of the file. HandleParameters reverses this when the file is read.
            String s = Text;
            for (int j = 0; j < s.Length; j++)
                if (s[j] == '\n' || s[j] == '\r')
                {
                    String esc = s[j] == '\n' ? "\\n" : "\\r";
                    s = s.Remove(j, 1);
                    s = s.Insert(j, esc);
                }
            sw.WriteLine("#Text = " + s);
            sw.WriteLine("#Visible = " + Visible.ToString());
            sw.WriteLine("#UseStringsIdenifyers = " + UseStringsIdenifyers.ToString());
            // Subclass lines go before #EndObject so LoadFrom hands them to HandleParameters
            // before the object ends.
            SaveOwnedParameters(sw);
            sw.WriteLine("#EndObject");
            return true;
        }


        /// <summary>
        /// Получение параметра и его значения из строки, вида параметр=имя
        /// </summary>
        /// <param name="sIn">Входная строка</param>
        /// <param name="sParam">Имя параметра (first)</param>
        /// <param name="sName">Значение параметра (second)</param>
        protected void GetSParams(String sIn, out String sParam, out String sName)
        {
            sParam = null; sName = null;
            // The split is at the first '=', so the value may itself contain '='. Both parts are
            // then trimmed of spaces and tabs. Example: "#FillBrush = START" gives "#FillBrush"
            // and "START".
            int i = sIn.IndexOf("=");
            if (i >= 0)
            {
                sParam = sIn.Substring(0, i);
                sName = sIn.Remove(0, i + 1);
            }
            //Убираем пробелы в начале
            if (sParam.Length > 0)
            {
                while (sParam[0] == ' ' || sParam[0] == '\t') sParam = sParam.Remove(0, 1);
                while (sParam.Length > 0 && (sParam[sParam.Length - 1] == ' ' || sParam[sParam.Length - 1] == '\t')) sParam = sParam.Remove(sParam.Length - 1, 1);
            }

            if (sName.Length > 0)
            {
                while (sName.Length > 0 && (sName[0] == ' ' || sName[0] == '\t')) sName = sName.Remove(0, 1);
                while (sName.Length > 0 && (sName[sName.Length - 1] == ' ' || sName[sName.Length - 1] == '\t')) sName = sName.Remove(sName.Length - 1, 1);
            }

        }
        /// <summary>
        /// Получить необходимые параметры из потока
        /// </summary>
        /// <param name="ParamName">Имя параметра</param>
        /// <param name="sValue">Искомое значение</param>
        protected virtual void HandleParameters(String ParamName, String sValue)
        {
            switch (ParamName)
            {
                case "#Object":
                    Name = sValue;
                    break;
                case "#Type":
                    break;
                // The two characters backslash and 'n' or 'r' written by SaveTo become a real
                // newline or carriage return again, restoring multi-line text.
                case "#Text":
                    String s = sValue;
                    for (int i = 0; i + 1 < s.Length; i++)
                        if (s[i] == '\\' && (s[i + 1] == 'n' || s[i + 1] == 'r'))
                        {
                            String ch = s[i + 1] == 'n' ? "\n" : "\r";
                            s = s.Remove(i, 2);
                            s = s.Insert(i, ch);
                        }
                    Text = s;
                    break;
                case "#ClosedLines":
                    Closed = bool.Parse(sValue);
                    break;
                case "#Visible":
                    Visible = bool.Parse(sValue);
                    break;
                case "#ForeColor":
                    ForeColor = Color.FromArgb(int.Parse(sValue));
                    break;
                case "#BackColor":
                    BackColor = Color.FromArgb(int.Parse(sValue));
                    break;
                case "#FillMode":
                    FillMode = (enmFillMode)int.Parse(sValue);
                    break;
                // The value is "x,y", optionally followed by more comma-separated text. x is the
                // text up to the first comma, y is the text up to the next comma or the end; both
                // are read with the invariant culture SaveTo writes them in.
                // Example: "12.5,30" gives the point (12.5,30).
                case "X,Y":
                    int j;
                    float x, y;
                    j = sValue.IndexOf(",");
                    x = float.Parse(sValue.Substring(0, j), System.Globalization.CultureInfo.InvariantCulture);
                    sValue = sValue.Remove(0, j + 1);
                    j = sValue.IndexOf(",");
                    if (j > 0)
                        y = float.Parse(sValue.Substring(0, j), System.Globalization.CultureInfo.InvariantCulture);
                    else
                        y = float.Parse(sValue.Substring(0, sValue.Length), System.Globalization.CultureInfo.InvariantCulture);
                    AddPoint(new PointF(x, y), enmDraggingDirection.ddNone);
                    break;
                case "DraggingDirecton":
                    // Each direction line belongs to the point added by the X,Y line just before
                    // it, so SaveTo writes the pair in that order. A direction line with no point
                    // read before it fails here. An unknown direction name leaves ddNone from
                    // AddPoint.
                    CDragablePoint drap = ref2Points[ref2Points.Count - 1]; 
                    switch (sValue)
                    {
                        case "ddLeftRight": drap.DraggingDirection = enmDraggingDirection.ddLeftRight; break;
                        case "ddTopBottom": drap.DraggingDirection = enmDraggingDirection.ddTopBottom; break;
                        case "ddAlways": drap.DraggingDirection = enmDraggingDirection.ddAlways; break;
                        case "ddNone": drap.DraggingDirection = enmDraggingDirection.ddNone; break;
                    }
                    break;
                case "#GUID":
                    // The saved number replaces the one assigned by the constructor. The counter
                    // itself is not changed.
                    ObjectNumber = uint.Parse(sValue);
                    break;
                case "#DashPatternScale":
                    DashPatternScale = float.Parse(sValue);
                    break;
                case "#DashPattern":
                    DashPattern = StringPattern2FloatArray(sValue);
                    break;
                case "#UseStringsIdenifyers":
                    UseStringsIdenifyers = bool.Parse(sValue);
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Преобразование строки в набор целых чисел
        /// </summary>
        /// <param name="s">входная строка</param>
        /// <returns>масиив целых чисел, составленный по всем числам входной строки(разграниченным пробелом)</returns>
        public static float[] StringPattern2FloatArray(String s)
        {
            // Numbers are separated by spaces, and leading spaces are skipped. Reading stops at
            // the first token float.Parse rejects, keeping the numbers before it. Example: "4 2 x
            // 1" gives {4, 2}. An empty or blank string gives an empty array. Parsing follows the
            // current culture.
            List<Double> fl = new List<Double>();
            int i;
            while (true)
            {
                while (s.Length > 0 && s[0] == ' ') s = s.Remove(0, 1);
                i = s.IndexOf(" ");
                if (i < 0) i = s.Length;
                String SS; float sttm;
                if (s.Length == 0)
                {
                    break;
                }
                SS = s.Substring(0, i);
                sttm = 0;
                try
                {
                    sttm = float.Parse(SS);
                }
                catch
                {
                    break;
                }
                fl.Add(sttm);
                if (i == s.Length)
                {
                    break;
                }
                s = s.Remove(0, i);
            }

            float[] fm = new float[fl.Count];
            for (int j = 0; j < fm.Length; j++)
                fm[j] = (float)fl[j];

            return fm;
        }
        /// <summary>
        /// Загрузка из потока
        /// </summary>
        /// <param name="sr">Входной поток</param>
        /// <returns>Успешно \ не успешно</returns>
        public virtual bool LoadFrom(StreamReader sr)
        {
            if (IsThisExemplarNotSavable) return false;
            string str = sr.ReadLine();
            // If the first line is not an #Object line, nothing is read and only the recalculation
            // below runs.
            if (str.Contains("#Object="))
            {
                ref2Points.Clear();
                String ss, ss2;
                GetSParams(str, out ss, out ss2);
                HandleParameters(ss, ss2);
                while (true)
                {
                    str = sr.ReadLine();
                    // Reading continues until a line equal to "#EndObject" exactly.
                    if (str == "#EndObject")
                    {
                        break;
                    }
                    GetSParams(str, out ss, out ss2);
                    // A brush block is read by the brush itself, up to its own END line. The brush
                    // must already exist, which Initialize ensures.
                    if (ss == "#FillBrush" && ss2 == "START") FillBrush.LoadFrom(sr);
                    else if (ss == "#ShapeBrush" && ss2 == "START") ShapeBrush.LoadFrom(sr);
                    else HandleParameters(ss, ss2);
                }
            }
            // Points and brushes change during loading, so the rectangle and the brush geometry
            // are rebuilt only after the whole object has been read.
            CalcRect();
            Update();
            if (FillBrush != null)
            {
                FillBrush.UpdateLinearBrushPointsList(FillBrush.BrushPoints);
                FillBrush.Update();
                FillBrush.CalcRect();
            }
            if (ShapeBrush != null)
            {
                ShapeBrush.UpdateLinearBrushPointsList(ShapeBrush.BrushPoints);
                ShapeBrush.Update();
                ShapeBrush.CalcRect();
            }
            return true;
        }
        /// <summary>
        /// Входит ли объект в прямоугольник?
        /// </summary>
        /// <param name="rect">прямоугольник с логическими точками</param>
        /// <returns>истина или ложь</returns>
        public bool IsObjectInRect(RectangleF rect)
        {
            RectangleF r2 = ObjectRectangle;
            // True only when the object rectangle lies wholly inside rect; touching edges count as
            // inside.
            if (rect.X <= r2.X && rect.Y <= r2.Y && rect.X + rect.Width >= r2.X + r2.Width && rect.Y + rect.Height >= r2.Y + r2.Height)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Функция движения объекта в лог. точку
        /// </summary>
        /// <param name="pt">точка в логическом представлении</param>
        public virtual void MoveTo(LogicalPoint pt)
        {
            // The base class moves only the brushes.
            if (FillBrush != null)
                FillBrush.MoveTo(pt);
            if (ShapeBrush != null)
                ShapeBrush.MoveTo(pt);
        }

        /// <summary>
        /// Движение точки объекта
        /// </summary>
        /// <param name="pt">Передвигаемая точка объекта</param>
        public virtual void DoPointDragging(CDragablePoint pt)
        {
            if (FillBrush != null)
                FillBrush.Update();
            if (ShapeBrush != null)
                ShapeBrush.Update();
        }
        /// <summary>
        /// Зовем при начале перетаскивания
        /// </summary>
        public virtual void StartDragging()
        {

        }
        /// <summary>
        /// Зовем при окончании перетаскивания
        /// </summary>
        public virtual void EndDragging()
        {

        }
        /// <summary>
        /// Обновили что-то в объекте
        /// </summary>
        public virtual void Update()
        {

        }

        /// <summary>
        /// "Очищение" объекта - удаление ненужных ссылок и проч.
        /// </summary>
        /// <param name="Killer">убийца - "я, сам", vs "нормальный"...</param>
        public virtual void Dispose(Object Killer)
        {

            if (FillBrush != null)
            {
                ChildsList.Remove(FillBrush);
                FillBrush.ExitInstance();
                FillBrush.Dispose(this);
            }
            if (ShapeBrush != null)
            {
                ChildsList.Remove(ShapeBrush);
                ShapeBrush.ExitInstance();
                ShapeBrush.Dispose(this);
            }
            FillBrush = null;
            ShapeBrush = null;

            // Only the manager or the owning object may tear this object down. Any other Killer
            // releases just the brushes above and leaves the points, children and manager
            // registration in place.
            if (Killer == Manager || OwnerObject == Killer)
            {
                // A top-level object, or one whose owner is the killer, fully removes itself.
                // Children are disposed with this object as Killer, so they take this same branch.
                // This branch never removes a child from its owner's ChildsList, so the foreach
                // over ChildsList below is not changed by the children's own Dispose calls.
                if (OwnerObject == null || OwnerObject == Killer)
                {
                    //Вы - хозяин
                    Manager.RemoveObject(this);
                    foreach (CDragablePoint drp in ref2Points)
                    {
                        // A point shared with another object is left registered and docked, so the
                        // other object keeps it. Only points with fewer than two owners are
                        // unregistered from AllPoints and detached.
                        if (drp.NumberOfOwners < 2)
                        {
                            CGraphObjectsManager.AllPoints.Remove(drp);
                            drp.UndockGraphicObject(this);
                            drp.Parent = null;
                            GC.SuppressFinalize(drp);
                        }
                    }
                    ref2Points.Clear();
                    foreach (CGraphicObject go in ChildsList)
                    {
                        go.ExitInstance();
                        go.Dispose(this);
                    }
                    ChildsList.Clear();
                    ExitInstance();
                }
                else
                {
                    //Вы - слуга
                    if (OwnerObject.FillBrush == this || OwnerObject.ShapeBrush == this)
                    {
                        return;
                    }
                    else
                    {
                        // Any other owned object first leaves its owner's child list and then
                        // cleans up the same way as a top-level object.
                        OwnerObject.ChildsList.Remove(this);
                        foreach (CDragablePoint drp in ref2Points)
                        {
                            if (drp.NumberOfOwners < 2)
                            {
                                CGraphObjectsManager.AllPoints.Remove(drp);
                                drp.UndockGraphicObject(this);
                                drp.Parent = null;
                                GC.SuppressFinalize(drp);
                            }
                        }

                        ref2Points.Clear();
                        foreach (CGraphicObject go in ChildsList)
                        {
                            go.ExitInstance();
                            go.Dispose(this);
                        }
                        ChildsList.Clear();
                        ExitInstance();
                    }
                }

            }
            GC.SuppressFinalize(this);
        }


        // работа с конструкторами   
#region Object working


        /// <summary>
        /// Задается статическим свойством для каждого объекта на этапе инициализации его (IsThisExemplarNotSavable)
        /// </summary>
        private bool _bNotSavableExemplar = false;
        /// <summary>
        /// Возвращает TRUE в том случае, если данный объект нельзя сохранить в StreamWriter (или загрузить из StreamReader)
        /// </summary>
        protected bool IsThisExemplarNotSavable
        {
            get
            {
                return _bNotSavableExemplar;
            }
        }

        /// <summary>
        /// Кнопка панели инструментов для размещения объекта
        /// </summary>
        protected ToolStripButton _Button = null;

        internal virtual bool InitializeLocationService()
        {
            // An instance prepared this way is refused by SaveTo and LoadFrom.
            _bNotSavableExemplar = true;
            return true;
        }

        /// <summary>
        /// Removes the toolbar button, the manager registration and every point of this object.
        /// </summary>
        internal virtual void ExitInstance()
        {
            if (Manager != null)
            {
                Manager.GraphicObjectsToolStrip.Items.Remove(_Button);
            }
            if (_Button != null) _Button.Dispose();
            Manager.RemoveObject(this);
            RemoveAllObjectPoints();
            _Button = null;
        }


        protected void EnableAllAnotherToolbarButtons(bool bEnableButtons)
        {
            foreach (ToolStripButton tsb in Manager.GraphicObjectsToolStrip.Items) if (tsb != _Button) tsb.Enabled = bEnableButtons;
        }

        public void _Button_Click(Object sender, EventArgs e)
        {
            // Each click toggles placement mode. While checked, every other toolbar button is
            // disabled. The placement state is reset to InDislocationMode either way. A right
            // click outside placement calls this handler with null arguments, which it never
            // reads.
            _Button.Checked ^= true;
            if (_Button.Checked)
            {
                _Manager.StartLocationObject(this);
                EnableAllAnotherToolbarButtons(false);
            }
            else
            {
                _Manager.StartLocationObject(null);
                EnableAllAnotherToolbarButtons(true);
            }
            _ТекущийРежимРазмещения = enmLocalizationMode.InDislocationMode;
        }
       
        /// <summary>
        /// Создает объект для размещения
        /// </summary>
        /// <returns></returns>
        protected virtual CGraphicObject CreateObject()
        {
            // Returning null makes OnCapturedMouseDown ignore the click, so no placement starts.
            return null;
        }

        protected virtual void LocatePoints(LogicalPoint CurPnt)
        {
        }
        /// <summary>
        /// Тип перечисления для локализации объекта
        /// </summary>
        public enum enmLocalizationMode : int
        {
            NotInMode = 0,//Не находится в ожидании размещения объекта
            ExitFromDislocationMode = 1,//Выход из режима размещения объекта
            InDislocationMode = 2,//Находится в режиме размещения
            DislocationProcessInProgress = 3//Создается процесс размещения объекта
        }

        /// <summary>
        /// Instances start ready to place, so the first left click begins placement.
        /// </summary>
        protected enmLocalizationMode _ТекущийРежимРазмещения = enmLocalizationMode.InDislocationMode;
        protected CGraphicObject _ТекущийРазмещаемыйОбъект = null;

        public virtual enmLocalizationMode OnDoLocationThisObjectInProgress(MouseEventArgs mea)
        {
            // Runs on mouse move. The object being placed follows the cursor only after
            // CreatePoints has given it at least one point.
            if (_ТекущийРежимРазмещения != enmLocalizationMode.ExitFromDislocationMode)
            {
                if (_ТекущийРазмещаемыйОбъект != null)
                {
                    if (_ТекущийРазмещаемыйОбъект.ref2Points.Count == 0) return enmLocalizationMode.InDislocationMode;

                    _ТекущийРазмещаемыйОбъект.LocatePoints(new LogicalPoint(mea.Location.X, mea.Location.Y));
                    if (_ТекущийРазмещаемыйОбъект.FillBrush != null) _ТекущийРазмещаемыйОбъект.FillBrush.Update();
                    if (_ТекущийРазмещаемыйОбъект.ShapeBrush != null) _ТекущийРазмещаемыйОбъект.ShapeBrush.Update();
                    Manager.Parent.Invalidate();

                    return enmLocalizationMode.DislocationProcessInProgress;
                }
                else return enmLocalizationMode.InDislocationMode;
            }
            else return enmLocalizationMode.ExitFromDislocationMode;
        }

        protected virtual void CreatePoints(LogicalPoint CurPoint)
        {
        }
        public virtual void OnCapturedMouseDown(MouseEventArgs mea)
        {
            if ((mea.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                switch (_ТекущийРежимРазмещения)
                {
                    case enmLocalizationMode.InDislocationMode:
                        // The first left click creates a new object at the cursor and adds it to
                        // the manager once. The second left click fixes it in place and clears it,
                        // so the next click starts another object.
                        _ТекущийРазмещаемыйОбъект = CreateObject();
                        if (_ТекущийРазмещаемыйОбъект == null) return;
                        _StartPoint = new LogicalPoint(mea.Location.X, mea.Location.Y);
                        _ТекущийРазмещаемыйОбъект._StartPoint = _StartPoint;
                        _ТекущийРазмещаемыйОбъект.CreatePoints(_StartPoint);
                        if (!Manager.IsObjectPresents(_ТекущийРазмещаемыйОбъект)) Manager.AddObject(_ТекущийРазмещаемыйОбъект);
                        _ТекущийРежимРазмещения = enmLocalizationMode.DislocationProcessInProgress;
                        break;
                    case enmLocalizationMode.DislocationProcessInProgress:
                        _ТекущийРежимРазмещения = enmLocalizationMode.InDislocationMode;
                        _ТекущийРазмещаемыйОбъект = null;
                        break;
                    default:
                        _ТекущийРежимРазмещения = enmLocalizationMode.InDislocationMode;
                        _ТекущийРазмещаемыйОбъект = null;
                        break;
                }
            }

            if ((mea.Button & MouseButtons.Right) == MouseButtons.Right)
            {
                // A right click during placement disposes the unfinished object with the manager
                // as killer. Any other right click leaves placement mode and unchecks the toolbar
                // button.
                if (_ТекущийРежимРазмещения == enmLocalizationMode.DislocationProcessInProgress)
                {
                    if (_ТекущийРазмещаемыйОбъект != null)
                    {
                        _ТекущийРежимРазмещения = enmLocalizationMode.InDislocationMode;
                        _ТекущийРазмещаемыйОбъект.Dispose(Manager);
                        Manager.Parent.Invalidate();
                        _ТекущийРазмещаемыйОбъект = null;
                    }

                }
                else
                {
                    _ТекущийРежимРазмещения = enmLocalizationMode.ExitFromDislocationMode;
                    _ТекущийРазмещаемыйОбъект = null;
                    _Button_Click(null, null);
                }
            }
        }
        public virtual void OnCapturedMouseUp(MouseEventArgs mea)
        {
        }
        
        #endregion

    }
}
