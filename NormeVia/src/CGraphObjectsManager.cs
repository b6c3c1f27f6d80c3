/*
 * Keeps the list of drawable objects for one canvas control, converts between device pixels and
 * logical coordinates with a translate and scale matrix pair, and turns mouse input into
 * selection, dragging, copying, panning and band selection. Mouse handlers first map the event
 * position through DP2LP and usually snap it to GridStep, then send it to the object being
 * located, or act on SelectedObjects, m_DragableObjects and the frozen points held in
 * CoordDetector. Draw paints the grid, then the objects from the end of the list to its start, so
 * index 0 is on top and is also the first hit in ObjectByMouse. Toolbar buttons built in the
 * constructor call handlers that regroup, restack or restyle the current selection. SaveTo and
 * LoadFrom write and read a text model of header lines and per-object blocks, and the static
 * AllPoints and parent-object lists are shared by every instance.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.IO;
using NormeVia;
using NormeVia.MemMapMaker;
using NormeVia.DoingDiscriber;

namespace NormeVia
{
	public sealed class CGraphObjectsManager
	{
        #region MemMap
        /// <summary>
        /// Name of the loaded memory map file; the class only stores it for other code.
        /// </summary>
        private string _MemMapFileName = "";
        public string MemMapFileName
        {
            get
            {
                return _MemMapFileName;
            }
            set
            {
                _MemMapFileName = value;
            }
        }
        /// <summary>
        /// Section list of the loaded memory map; OnMouseDoubleClick refuses to open the discriber
        /// adjustment dialog while this list is empty.
        /// </summary>
        private List<SECTIONSTRUCT> _MemMapSectionsList = new List<SECTIONSTRUCT>();
        public List<SECTIONSTRUCT> MemMapSectionsInfo
        {
            get
            {
                return _MemMapSectionsList;
            }
        }
        #endregion
        #region GraphicObjectContainers
        /// <summary>
        /// While set, OnMouseDown, OnMouseMove and OnMouseUp send all mouse input to this object
        /// instead of doing selection or panning; OnMouseMove clears it when the object reports
        /// ExitFromDislocationMode.
        /// </summary>
        private CGraphicObject _ObjectWhichDoLocationNow = null;
        /// <summary>
        /// True by default, so every read of Rect recomputes the bounds through UpdateRect.
        /// </summary>
        protected bool m_bAlwaysUpdateRect = true;
		protected RectangleF m_gRect;
		/// <summary>
		/// Z-ordered object list: index 0 is drawn last (topmost) and is tested first for hits, and
		/// the last index is drawn first (bottom).
		/// </summary>
		protected System.Collections.Generic.List<CGraphicObject> ListOfObjects = new System.Collections.Generic.List<CGraphicObject>();
        //Класс функций обратного вызова, который может использоваться для языкового поиска подходящей строки
        public delegate string _GfnDelegate(string s);
        /// <summary>
        /// Looks the text up through the converter set by SetConverterStringFunction and returns
        /// "????" while none is set; the constructor uses CLanguageSupport._G instead, not this
        /// method.
        /// </summary>
        public string _G(string s)
        {
            if (_ConvertStringsFn == null)
            {
                return "????";
            }
            else
            {
                return _ConvertStringsFn(s);
            }
        }
        private _GfnDelegate _ConvertStringsFn = null;
        public void SetConverterStringFunction(_GfnDelegate fn)
        {
            _ConvertStringsFn = fn;
        }
        /// <summary>
        /// Adds the object to the static parent list only when InitializeLocationService returns
        /// true, but hides an object that was not already listed even when that call fails; an
        /// object already in the list is left untouched.
        /// </summary>
        public static void AddParentObject(CGraphicObject go)
        {
            if (!_ParentObjectsList.Contains(go))
            {
                if (go.InitializeLocationService())
                    _ParentObjectsList.Add(go);
                go.Visible = false;
            }
        }
        /// <summary>
        /// Does nothing for an object that is not in the static list; otherwise removes it and
        /// calls its Dispose with the object itself as the argument.
        /// </summary>
        public static void RemoveParentObject(CGraphicObject go)
        {
            if (_ParentObjectsList.Contains(go))
            {
                _ParentObjectsList.Remove(go);
                go.Dispose(go);
            }
        }
        /// <summary>
        /// Bounds of the visible objects in logical units, recomputed on each read while
        /// AlwaysUpdateRect is true and otherwise the value from the last UpdateRect call.
        /// </summary>
        public RectangleF Rect
        {
            [DebuggerStepThrough()]
			get
			{
                if (AlwaysUpdateRect)
                    UpdateRect();
                return m_gRect;
			}
        }
		public bool AlwaysUpdateRect
		{
			[DebuggerStepThrough()]
			get
			{
				return m_bAlwaysUpdateRect;
			}
			[DebuggerStepThrough()]
			set
			{
				m_bAlwaysUpdateRect = value;
			}
		}
		protected Control m_ParentControl = null;
		public Control Parent
		{
            [DebuggerStepThrough()]
			get
			{
                return m_ParentControl;
			}
            [DebuggerStepThrough()]
			set
			{
				// Setting a non-null control registers the shared tooltip on it with empty text
				// and 300 ms delays; OnMouseMove later shows text on it with explicit positions.
				m_ParentControl = value;
                if (m_ParentControl != null)
                {
                    //Создаем всплывающие подсказки
                    _ElementToolTip.SetToolTip(Parent, "");
                    _ElementToolTip.UseFading = true;
                    _ElementToolTip.AutomaticDelay = 300;
                    _ElementToolTip.AutoPopDelay = 300;
                }
			}
		}
        /// <summary>
        /// Grid spacing in logical units, used both to draw the grid and to snap mouse positions;
        /// with the constructor's scale of 2, a step of 8 is 16 pixels on screen.
        /// </summary>
        protected int m_GridStep = 8;
        private ToolTip _ElementToolTip = new ToolTip();
        /// <summary>
        /// __TippedObject remembers the object whose tooltip is showing so that moving over the
        /// same object does not show the tooltip again.
        /// </summary>
        private bool __TipIsOnScreen = false;
        private object __TippedObject = null;
        protected bool m_bShowGrid = true;
        public int GridStep
        {
            [DebuggerStepThrough()]
            get
            {
                return m_GridStep;
            }
            [DebuggerStepThrough()]
            set
            {
                m_GridStep = value;
            }
        }
        /// <summary>
        /// Brushes are refused with false; any other object is appended, which puts it at the
        /// bottom of the z-order, and the same object can be added twice.
        /// </summary>
        public bool AddObject(CGraphicObject obj)
		{
            if (obj is CBrush)
                return false;
			this.ListOfObjects.Add(obj);
			return true;
		}

		/// <summary>
		/// Always returns true, whether or not the object was in the list.
		/// </summary>
		public bool RemoveObject(CGraphicObject obj)
		{
			ListOfObjects.Remove(obj);
			return true;
		}
        /// <summary>
        /// Выкидывает все объекты из диспетчера графических объектов
        /// </summary>
        /// <returns></returns>
        public bool RemoveAllObjects()
        {
            // Also clears the static AllPoints list, which every manager shares, and removes all
            // discribers; the static parent-object list is left as it is.
            ListOfObjects.Clear();
            AllPoints.Clear();
            CDoingDiscriber.RemoveAllDiscribers();
            return true;
        }
        /// <summary>
        /// Возвращает объект по его номеру в списке объектов
        /// </summary>
        /// <param name="i">Порядковый номер объекта</param>
        /// <returns></returns>
		public CGraphicObject GetObject(int i)
		{
			// Index 0 is the topmost object; an index outside 0..ObjectsQuantity()-1 throws
			// ArgumentOutOfRangeException from the list indexer.
			return ListOfObjects[i];
		}
        /// <summary>
        /// Есть ли объект в списке объектов на канве
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
		public bool IsObjectPresents(CGraphicObject obj)
		{
			return ListOfObjects.Contains(obj);
		}
        /// <summary>
        /// Количество объектов на канве
        /// </summary>
        /// <returns></returns>
		public int ObjectsQuantity()
		{
			return ListOfObjects.Count;
		}

        /// <summary>
        /// Вставляет графический объект, учитывая уровни
        /// </summary>
        /// <param name="index">Порядковый номер уровня на который нужно вставить объект</param>
        /// <param name="obj">Объект который нужно вставить</param>
		public void InsertObject(int index, CGraphicObject obj)
		{
            // Brushes are silently ignored here, matching AddObject, so a brush never enters the
            // z-ordered list.
            if (obj is CBrush)
            {
            }
            else
            	ListOfObjects.Insert(index, obj);
		}

        /// <summary>
        /// Возвращает порядковый номер графического объекта obj из списка ListOfObjects
        /// </summary>
        /// <param name="obj">Искомый объект</param>
        /// <returns>Порядковый номер найденного объекта или -1 когда объект не найден в списке graphObjectManager'a</returns>
		public int IndexOfObject(CGraphicObject obj)
		{
			return ListOfObjects.IndexOf(obj);
		}
        #endregion
        #region Selection
		/// <summary>
		/// Null means no drag is in progress (InDragMode); during a drag it holds either the cloned
		/// selection or a single CDragablePoint.
		/// </summary>
		protected ArrayList m_DragableObjects = null;
		protected bool InDragMode
		{
			get
			{
				return m_DragableObjects != null;
			}
		}
		/// <summary>
		/// One offset per entry of m_DragableObjects, in the same order: the snapped cursor
		/// position at mouse down minus the object's top-left corner.
		/// </summary>
		protected List<SizeF> m_DragStartOffset = new List<SizeF>();
        /// <summary>
        /// Band-selection rectangle in logical units: X and Y are the snapped press point, and
        /// Width and Height may be negative when the band is dragged up or left; zero width or
        /// height means no band.
        /// </summary>
        private RectangleF m_complexSelectionRect;

        public bool ShowGrid
        {
            [DebuggerStepThrough()]
            get
            {
                return m_bShowGrid;
            }
            [DebuggerStepThrough()]
            set
            {
                m_bShowGrid = value;
            }
        }
        /// <summary>
        /// Static, so every manager instance sees and changes the same point list; ObjectByMouse
        /// tests these points before any object.
        /// </summary>
        private static List<CDragablePoint> _AllPoints = new List<CDragablePoint>();
        public static List<CDragablePoint> AllPoints
        {
            get
            {
                return _AllPoints;
            }
        }
        /// <summary>
        /// SingleSelection makes a left drag on empty space pan the canvas, and ComplexSelection
        /// makes it draw a selection band.
        /// </summary>
        private WorkMode _WorkMode = WorkMode.SingleSelection;
        public WorkMode WorkingMode
        {
            [DebuggerStepThrough()]
            get
            {
                return _WorkMode;
            }
            [DebuggerStepThrough()]
            set
            {
                _WorkMode = value;
            }
        }
        protected ArrayList m_SelectedObjects = new ArrayList();
        /// <summary>
        /// Calling Clear or Add on the list returned here bypasses the setter, so the objects'
        /// Select flags stay as they were.
        /// </summary>
        public ArrayList SelectedObjects
        {
            [DebuggerStepThrough()]
            get
            {
                return m_SelectedObjects;
            }
            [DebuggerStepThrough()]
            set
            {
                ArrayList t = value;
                CGraphicObject obj;
                // Assigning null clears every current Select flag and empties the list in place.
                if (t == null)
                {
                    foreach (object o in m_SelectedObjects)
                    {
                        obj = (CGraphicObject)o;
                        obj.Select = false;
                    }
                    m_SelectedObjects.Clear();
                }
                else
                {
                    // A non-null list is shallow-copied after the old items are deselected, so the
                    // caller's list is not aliased; items in both lists end up with Select set to
                    // true.
                    foreach (object o in m_SelectedObjects)
                    {
                        obj = (CGraphicObject)o;
                        obj.Select = false;
                    }
                    m_SelectedObjects = (ArrayList)t.Clone();
                    foreach (object o in m_SelectedObjects)
                    {
                        obj = (CGraphicObject)o;
                        obj.Select = true;
                    }
                }
            }
        }
        /// <summary>
        /// Finds every pair of points with exactly equal X and Y where neither point is
        /// Unsplitable, and docks the second point of each pair to the first through
        /// DockPoint2ThisPoint; three coincident points A, B, C give the pairs (A,B), (A,C) and
        /// (B,C).
        /// </summary>
        public void SplitPoints()
        {
            List<List<CDragablePoint>> IdenticalPoints = new List<List<CDragablePoint>>();
            List<CGraphicObject> ParentsOfPoints = new List<CGraphicObject>();
            // Each unordered pair is visited once, so the work grows with the square of the point
            // count.
            for (int i = 0; i < AllPoints.Count - 1; i++)
            {
                for (int j = i + 1; j < AllPoints.Count; j++)
                {
                    if ((AllPoints[i].point.X == AllPoints[j].point.X) && (AllPoints[i].point.Y == AllPoints[j].point.Y))
                    {
                        if (AllPoints[i].Unsplitable || AllPoints[j].Unsplitable)
                            continue;
                        List<CDragablePoint> t = new List<CDragablePoint>();
                        t.Add(AllPoints[i]);
                        t.Add(AllPoints[j]);
                        IdenticalPoints.Add(t);
                    }
                }
            }
            for (int i = 0; i < IdenticalPoints.Count; i++)
            {
                List<CDragablePoint> t = IdenticalPoints[i];
                for (int j = 1; j < t.Count; j++)
                {
                    t[j].DockPoint2ThisPoint(t[j - 1]);
                }
                //Удаляем все кроме последнего
                t.RemoveRange(0, t.Count - 1);
            }
        }
        #endregion
        #region ToolsPane
        /// <summary>
        /// Toolbars the constructor fills: the tools strip gets the selection, z-order, curve,
        /// zoom, help and discriber buttons, and the transform strip gets the group and path
        /// buttons.
        /// </summary>
        private ToolStrip _GraphicObjectsToolStrip = new ToolStrip();
        public ToolStrip GraphicObjectsToolStrip
        {
            get
            {
                return _GraphicObjectsToolStrip;
            }
        }
        private ToolStrip _GraphicToolsToolStrip = new ToolStrip();
        public ToolStrip GraphicToolsToolStrip
        {
            get
            {
                return _GraphicToolsToolStrip;
            }
        }
        private ToolStrip _GraphicTransformToolStrip = new ToolStrip();
        public ToolStrip GraphicTransformToolStrip
        {
            get
            {
                return _GraphicTransformToolStrip;
            }
        }
        private ToolStripButton _SingleSelectionModeButton = new ToolStripButton();
        private ToolStripButton _ComplexSelectionModeButton = new ToolStripButton();
        #endregion
		#region TransformMatrix
        /// <summary>
        /// SaveTranslatePointOfs, SaveTranslatePoint and _SaveMouseCoord are only initialised in
        /// the code shown.
        /// </summary>
        protected PointF SaveTranslatePointOfs = new Point(0, 0);
        protected PointF SaveTranslatePoint = new Point(0, 0);
		/// <summary>
		/// Snapshot of _DP2LP taken at the start of a pan, so converting the mouse delta does not
		/// change while TranslatePoint is being updated during the same drag.
		/// </summary>
		protected Matrix3x3 __copyOfDP2LP = null;
		protected PointF _SaveMouseCoord = new Point(0, 0);

        public PointF TranslatePoint
        {
            get
            {
                // The translation is read from the third column of the translate matrix; the
                // setter goes through DoTranslate so both conversion matrices are rebuilt.
                return new PointF(_TranslateMatrix.Elements[0][2], _TranslateMatrix.Elements[1][2]);
            }
            set
            {
                DoTranslate(value.X, value.Y);
            }
        }

        /// <summary>
        /// _LP2DP maps logical to device coordinates and _DP2LP is its inverse; both are rebuilt
        /// together in DoTranslate and DoScale so they never disagree.
        /// </summary>
        private Matrix3x3 _ScaleMatrix = new Matrix3x3();
        private Matrix3x3 _TranslateMatrix = new Matrix3x3();
        private Matrix3x3 _RotateMatrix = new Matrix3x3();
        private Matrix3x3 _LP2DP = new Matrix3x3();
        private Matrix3x3 _DP2LP = new Matrix3x3();
        /// <summary>
        /// Scratch matrix shared by LP2DP, DP2LP and APPLY_MATRIX_CONVERSION; each call overwrites
        /// it, so those calls must not run at the same time.
        /// </summary>
        private Matrix3x3 tempMatrix = new Matrix3x3();
        public PointF Scale
        {
            get
            {
                // Reads the scale factors from the diagonal of the scale matrix; the setter
                // rebuilds the conversion pair through DoScale.
                return new PointF(_ScaleMatrix.Elements[0][0], _ScaleMatrix.Elements[1][1]);
            }
            set
            {
                DoScale(value.X, value.Y);
            }
        }
        /// <summary>
        /// Sets the translation, then recomputes _LP2DP from the translate and scale matrices and
        /// inverts a copy into _DP2LP; OnMouseMove passes an absolute value computed from the
        /// frozen start of a pan.
        /// </summary>
        public void DoTranslate(float X, float Y)
        {
            _RotateMatrix.Rotate(0);
            _TranslateMatrix.Translate(X, Y);

            _LP2DP.CopyFrom(_TranslateMatrix);
            _LP2DP.MultiplyMxTHIS(_ScaleMatrix);

            _DP2LP.CopyFrom(_LP2DP);
            _DP2LP.Invert();
        }
        /// <summary>
        /// Same rebuild as DoTranslate after changing the scale; the constructor calls
        /// DoTranslate(0, 0) first so the translate matrix is set before the first combination.
        /// </summary>
        protected void DoScale(float X, float Y)
        {
            _RotateMatrix.Rotate(0);
            _ScaleMatrix.Scale(X, Y);

            _LP2DP.CopyFrom(_TranslateMatrix);
            _LP2DP.MultiplyMxTHIS(_ScaleMatrix);

            _DP2LP.CopyFrom(_LP2DP);
            _DP2LP.Invert();
        }
        /// <summary>
        /// Packs the point as the column (x, y, 1) in the first column of the scratch matrix,
        /// multiplies it by _LP2DP and reads the mapped point back from that column; with zero
        /// translation and scale 2, logical (10, 5) becomes device (20, 10).
        /// </summary>
        public PointF LP2DP(PointF p)
        {
            tempMatrix.Elements[0][0] = p.X;
            tempMatrix.Elements[0][1] = 0;
            tempMatrix.Elements[0][2] = 0;

            tempMatrix.Elements[1][0] = p.Y;
            tempMatrix.Elements[1][1] = 0;
            tempMatrix.Elements[1][2] = 0;

            tempMatrix.Elements[2][0] = 1;
            tempMatrix.Elements[2][1] = 0;
            tempMatrix.Elements[2][2] = 1;

            tempMatrix.MultiplyMxVector(_LP2DP);
            return new PointF(tempMatrix.Elements[0][0], tempMatrix.Elements[1][0]);
        }
        public PointF LP2DP(Point p)
        {
            return LP2DP(new PointF(p.X, p.Y));
        }
        /// <summary>
        /// Maps the top-left and bottom-right corners separately and rebuilds the rectangle from
        /// them, so a negative width or height stays negative.
        /// </summary>
        public RectangleF LP2DP(ref RectangleF rect)
        {
            PointF p1 = LP2DP(rect.Location);
            PointF p2 = LP2DP(new PointF(rect.Right, rect.Bottom));
            return new RectangleF(p1.X, p1.Y, (p2.X - p1.X), (p2.Y - p1.Y));
        }
        /// <summary>
        /// Same as LP2DP(ref RectangleF) but each coordinate and the size are truncated toward zero
        /// by the int casts.
        /// </summary>
        public Rectangle LP2DP_r(ref RectangleF rect)
        {
            PointF p1 = LP2DP(rect.Location);
            PointF p2 = LP2DP(new PointF(rect.Right, rect.Bottom));
            return new Rectangle((int)p1.X, (int)p1.Y, (int)(p2.X - p1.X), (int)(p2.Y - p1.Y));
        }
        /// <summary>
        /// Inverse of LP2DP through _DP2LP, using the same column layout in the scratch matrix;
        /// with zero translation and scale 2, device (20, 10) becomes logical (10, 5).
        /// </summary>
        public LogicalPoint DP2LP(PointF p)
        {
            tempMatrix.Elements[0][0] = p.X;
            tempMatrix.Elements[0][1] = 0;
            tempMatrix.Elements[0][2] = 0;

            tempMatrix.Elements[1][0] = p.Y;
            tempMatrix.Elements[1][1] = 0;
            tempMatrix.Elements[1][2] = 0;

            tempMatrix.Elements[2][0] = 1;
            tempMatrix.Elements[2][1] = 0;
            tempMatrix.Elements[2][2] = 1;

            tempMatrix.MultiplyMxVector(_DP2LP);
            return new LogicalPoint(tempMatrix.Elements[0][0], tempMatrix.Elements[1][0]);
        }
        /// <summary>
        /// Same conversion with a caller-supplied matrix; OnMouseMove uses it with the pan snapshot
        /// __copyOfDP2LP.
        /// </summary>
        public PointF APPLY_MATRIX_CONVERSION(PointF p, Matrix3x3 matrix)
        {
            tempMatrix.Elements[0][0] = p.X;
            tempMatrix.Elements[0][1] = 0;
            tempMatrix.Elements[0][2] = 0;

            tempMatrix.Elements[1][0] = p.Y;
            tempMatrix.Elements[1][1] = 0;
            tempMatrix.Elements[1][2] = 0;

            tempMatrix.Elements[2][0] = 1;
            tempMatrix.Elements[2][1] = 0;
            tempMatrix.Elements[2][2] = 1;

            tempMatrix.MultiplyMxVector(matrix);
            return new PointF(tempMatrix.Elements[0][0], tempMatrix.Elements[1][0]);
        }
        public LogicalPoint DP2LP(Point p)
        {
            return DP2LP(new PointF(p.X, p.Y));
        }

        public RectangleF DP2LP(ref RectangleF rect)
        {
            PointF p1 = (PointF)DP2LP(rect.Location);
            PointF p2 = (PointF)DP2LP(new PointF(rect.Right, rect.Bottom));
            return new RectangleF(p1.X, p1.Y, (p2.X - p1.X), (p2.Y - p1.Y));
        }

        public Matrix3x3 LP2DP_MATRIX
        {
            get
            {
                return _LP2DP;
            }
        }
        public Matrix3x3 DP2LP_MATRIX
        {
            get
            {
                return _DP2LP;
            }
        }
        /// <summary>
        /// Stores named frozen points: "CopyByMouseOperation" for Ctrl-drag copying, and
        /// "MouseTranslateClickCoordinate" with "TranslatePoint" for panning.
        /// </summary>
        protected CoordinateChangeDetector _CoordDetector = new CoordinateChangeDetector();
        protected CoordinateChangeDetector CoordDetector
        {
            get
            {
                return _CoordDetector;
            }
        }
		#endregion
		/// <summary>
		/// The first DoTranslate and DoScale calls set up the conversion matrices before anything
		/// else, and the final clone gives __copyOfDP2LP a valid snapshot before the first pan.
		/// </summary>
		public CGraphObjectsManager()
		{
            DoTranslate(0, 0);
            DoScale(2, 2);
            // Any exception while building the buttons stops adding the remaining ones but still
            // reaches the snapshot below.
            try
            {
                ToolStripButton _btn;
                //1. Кнопка выбора одиночных объекьтов
                _SingleSelectionModeButton.Name = CLanguageSupport._G("SingleSelectionObjectMode");
                _SingleSelectionModeButton.ToolTipText = CLanguageSupport._G("SelectObject");
                _SingleSelectionModeButton.Click += OnOneObjectSelectionMode;
                string ExePath = System.Windows.Forms.Application.ExecutablePath;
                // Cuts the executable path at its last directory separator to get the folder that
                // holds the Pictures subfolder.
                int index = ExePath.LastIndexOf(string.Format("{0}", Path.DirectorySeparatorChar));
                ExePath = ExePath.Substring(0, index);
                string ResPath = ExePath;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}SelectOneObject.png", Path.DirectorySeparatorChar);
                // A missing or unreadable image is ignored and leaves the button without an image;
                // the same pattern repeats for every button below.
                try
                {
                    _SingleSelectionModeButton.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                // The button's Name is set to the localized text, so lookups by Name depend on the
                // current language.
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _SingleSelectionModeButton });
                //2. Кнопка выбора множественных объектов
                _ComplexSelectionModeButton.Name = CLanguageSupport._G("ComplexSelectionObject");
                _ComplexSelectionModeButton.ToolTipText = CLanguageSupport._G("SelectGroupOfObjects");
                _ComplexSelectionModeButton.Click += OnMultipleObjectSelectionMode;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}SelectGroupObject.png", Path.DirectorySeparatorChar);
                try
                {
                    _ComplexSelectionModeButton.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _ComplexSelectionModeButton });
                //3. Удаление объекта
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("RemoveSelectedObjects");
                _btn.ToolTipText = CLanguageSupport._G("RemoveObjects");
                _btn.Click += OnRemoveObjects;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}RemoveObject.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //4. На самый верх
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("PlaceObjectAtTop");
                _btn.ToolTipText = CLanguageSupport._G("MoveOnTop");
                _btn.Click += OnPlaceOverAllObjects;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}PlaceObjectOverAll.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //5. На самый низ
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("PlaceUnderAll");
                _btn.ToolTipText = CLanguageSupport._G("UnderAll");
                _btn.Click += OnPlaceUnderAllObjects;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}PlaceObjectUnderAll.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //6. На 1-у ступень вниз
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("PlaceObjectOnLevelDown");
                _btn.ToolTipText = CLanguageSupport._G("OnLevelDown");
                _btn.Click += OnPlaceObjectLevelDown;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}PlaceObjectLevelDown.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //7. На 1-у ступень вверх
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("PlaceObjectOnLevelUp");
                _btn.ToolTipText = CLanguageSupport._G("OnLevelUp");
                _btn.Click += OnPlaceObjectLevelUp;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}PlaceObjectLevelUp.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //8. Делает линию гладкой
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("MakeLineSmooth");
                _btn.ToolTipText = CLanguageSupport._G("MakeLineSmooth");
                _btn.Click += OnMakeCurveSmooth;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}Splined.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //9. Делает линию ломаной
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("MakeLineBroken");
                _btn.ToolTipText = CLanguageSupport._G("MakeLineBroken");
                _btn.Click += OnMakeCurvePolylined;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}Lomanaya.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //10. Делает линию замкнутый
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("CloseLine");
                _btn.ToolTipText = CLanguageSupport._G("CloseLine");
                _btn.Click += OnCloseCurve;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}Close.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //11. Делает линию НЕ замкнутой
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("UncloseLine");
                _btn.ToolTipText = CLanguageSupport._G("UncloseLine");
                _btn.Click += OnUnCloseCurve;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}Unclose.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //12. Масштаб
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("Zoom");
                _btn.ToolTipText = CLanguageSupport._G("Zoom");
                _btn.Click += OnZoom;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}Linse.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //13. Справка
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("Help");
                _btn.ToolTipText = CLanguageSupport._G("Help");
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}Help.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //14. Активация Doing - Дискриберов
                _btn = new ToolStripButton();
                _btn.Click += OnActivateDoingDiscriber;
                _btn.Name = CLanguageSupport._G("ActivateDoingDiscriber");
                _btn.ToolTipText = CLanguageSupport._G("ActivateDoingDiscriber");
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}ActivateDD.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicToolsToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //15. Создать группу
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("GropingObjects");
                _btn.ToolTipText = CLanguageSupport._G("DoGroupingObjects");
                _btn.Click += OnDoGroup;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}MakeGroup.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                // The group and path buttons go to the transform strip, not the tools strip.
                _GraphicTransformToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //16. Разгруппировать
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("DoUngroupObjects");
                _btn.ToolTipText = CLanguageSupport._G("DoUngroupObjects");
                _btn.Click += OnDoUngroup;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}UnGroup.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicTransformToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //17. Сделать путь
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("GraphicalPath");
                _btn.ToolTipText = CLanguageSupport._G("GraphicalPath");
                _btn.Click += OnDoPath;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}Path.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicTransformToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
                //18. Разрушить путь
                _btn = new ToolStripButton();
                _btn.Name = CLanguageSupport._G("DoUnpath");
                _btn.ToolTipText = CLanguageSupport._G("DoUnpath");
                _btn.Click += OnDoUnPath;
                ExePath = ResPath +
                          string.Format("{0}Pictures{0}UnPath.png", Path.DirectorySeparatorChar);
                try
                {
                    _btn.Image = new Bitmap(ExePath);
                }
                catch
                {
                }
                _GraphicTransformToolStrip.Items.AddRange(new ToolStripItem[] { _btn });
            }
            catch
            {
            }
            __copyOfDP2LP = _DP2LP.Clone();
        }
        /// <summary>
        /// Включает или выключает режим Doing - Дискриберов
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnActivateDoingDiscriber(object sender, EventArgs e)
        {
            // Turning the mode on needs the lock dialog to return OK; turning it off needs no
            // confirmation and deactivates any active discriber.
            if (!_bActivateDoingDiscriber)
            {
                DoingDiscriberLockForm LockForm = new DoingDiscriberLockForm(this);
                if (LockForm.ShowDialog() == DialogResult.OK)
                {
                    _bActivateDoingDiscriber = true;
                }
            }
            else
            {
                _bActivateDoingDiscriber = false;
                CDoingDiscriber.Activate(null);
            }
        }
        private bool _bActivateDoingDiscriber = false;
        private void OnOneObjectSelectionMode(object sender, EventArgs e)
        {
            // The two mode buttons are kept mutually exclusive by setting both Checked flags on
            // each click.
            WorkingMode = WorkMode.SingleSelection;
            _ComplexSelectionModeButton.Checked = false;
            _SingleSelectionModeButton.Checked = true;
        }
        private void OnMultipleObjectSelectionMode(object sender, EventArgs e)
        {
            WorkingMode = WorkMode.ComplexSelection;
            _SingleSelectionModeButton.Checked = false;
            _ComplexSelectionModeButton.Checked = true;
        }
        private void OnRemoveObjects(object sender, EventArgs e)
        {
            // Discribers in the selection are skipped and not disposed; the other selected objects
            // are disposed with this manager as the argument.
            foreach(CGraphicObject Go in SelectedObjects)
                if(!(Go is CDoingDiscriber))
                    Go.Dispose(this);
            // Cleared through the getter, so no Select flags are touched on the disposed objects.
            SelectedObjects.Clear();
            Parent.Invalidate();
        }
        private void OnPlaceOverAllObjects(object sender, EventArgs e)
        {
            if (SelectedObjects.Count != 0)
            {
                // Each selected object is moved to index 0 in selection order, so the last
                // selected one ends topmost; with A then B selected, B is drawn over A.
                foreach (CGraphicObject go in SelectedObjects)
                    BringToFront(go);
                Parent.Invalidate();
            }
        }
        private void OnPlaceUnderAllObjects(object sender, EventArgs e)
        {
            if (SelectedObjects.Count != 0)
            {
                // Each selected object is moved to the end in selection order, so the last
                // selected one ends at the very bottom.
                foreach (CGraphicObject go in SelectedObjects)
                    BringToBack(go);
                Parent.Invalidate();
            }
        }
        private void OnPlaceObjectLevelDown(object sender, EventArgs e)
        {
            if (SelectedObjects.Count != 0)
            {
                // One step toward the end of the list, which is one level further from the viewer;
                // the last object stays where it is.
                foreach (CGraphicObject go in SelectedObjects)
                    BringOneLevelDown(go);
                Parent.Invalidate();
            }
        }
        private void OnPlaceObjectLevelUp(object sender, EventArgs e)
        {
            if (SelectedObjects.Count != 0)
            {
                // One step toward index 0, which is one level closer to the viewer; the object at
                // index 0 stays where it is.
                foreach (CGraphicObject go in SelectedObjects)
                    BringOneLevelUp(go);
                Parent.Invalidate();
            }
        }
        private void OnZoom(object sender, EventArgs e)
        {
        }
        private void OnMakeCurveSmooth(object sender, EventArgs e)
        {
            // Only curve objects are affected; anything else in the selection is skipped, as in
            // the next three handlers.
            foreach (CGraphicObject go in SelectedObjects)
                if (go is CCurveObject)
                    (go as CCurveObject).SplinedCurve = true;
            Parent.Invalidate();
        }
        private void OnMakeCurvePolylined(object sender, EventArgs e)
        {
            foreach (CGraphicObject go in SelectedObjects)
                if (go is CCurveObject)
                    (go as CCurveObject).SplinedCurve = false;
            Parent.Invalidate();
        }
        private void OnCloseCurve(object sender, EventArgs e)
        {
            foreach (CGraphicObject go in SelectedObjects)
                if (go is CCurveObject)
                    (go as CCurveObject).Closed = true;
            Parent.Invalidate();
        }
        private void OnUnCloseCurve(object sender, EventArgs e)
        {
            foreach (CGraphicObject go in SelectedObjects)
                if (go is CCurveObject)
                    (go as CCurveObject).Closed = false;
            Parent.Invalidate();
        }
        private void OnDoGroup(object sender, EventArgs e)
        {
            // Grouping needs at least two selected objects; a single selection is left alone.
            if (SelectedObjects.Count < 2)
                return;
            CGroupObject groupObj = new CGroupObject(this);
            List<int> numbersOfObjects = new List<int>();
            //Для  графических объектов
            for (int i = 0; i < ObjectsQuantity(); i++)
            {
                // Walks the object list rather than the selection so the numbers are collected in
                // z-order; selected items that are not in the list, such as points, are skipped.
                if (SelectedObjects.Contains(GetObject(i)))
                {
                    numbersOfObjects.Add((int)GetObject(i).ObjectNumber);
                }
            }
            OnDoGroup(groupObj, numbersOfObjects);
            // The group is added to the list only when it received children; the selection is
            // replaced with it either way, bypassing the setter.
            if (groupObj.ChildsList.Count != 0)
                AddObject(groupObj);
            SelectedObjects.Clear();
            SelectedObjects.Add(groupObj);
        }
        /// <summary>
        /// Public overload that fills an existing group from object numbers; fewer than two numbers
        /// or a null list leave the group empty.
        /// </summary>
        public void OnDoGroup(CGroupObject groupObj, List<int> objectsNumbers)
        {
            if (objectsNumbers == null)
                return;
            if (objectsNumbers.Count < 2)
                return;
            //Заполняем массив графических объектов
            List<CGraphicObject> cgraphicObjectsList = new List<CGraphicObject>();
            // Objects are collected in list order, and every object whose number matches is taken,
            // so duplicate numbers would add more than one object.
            for (int j = 0; j < ObjectsQuantity(); j++)
            {
                CGraphicObject go = GetObject(j);
                if (go != null)
                    for (int i = 0; i < objectsNumbers.Count; i++)
                    {
                        if (go.ObjectNumber == objectsNumbers[i])
                        {
                            cgraphicObjectsList.Add(go);
                            break;
                        }
                    }
            }
            //Добавляем графические элеметны в группу
            for (int i = 0; i < cgraphicObjectsList.Count; i++)
                groupObj.AddObject(cgraphicObjectsList[i]);
        }
        private void OnDoUngroup(object sender, EventArgs e)
        {
            // Each child of a selected group is deselected and appended to the end of the list
            // (brushes are refused by AddObject), then the group's child list is emptied before
            // ExitInstance.
            foreach (CGraphicObject go in SelectedObjects)
            {
                if (go is CGroupObject)
                {
                    //Разваливаем группу
                    for (int i = 0; i < (go as CGroupObject).ChildsList.Count; i++)
                    {
                        (go as CGroupObject).ChildsList[i].Select = false;
                        AddObject((go as CGroupObject).ChildsList[i]);
                    }
                    (go as CGroupObject).ChildsList.Clear();
                    go.ExitInstance();
                }
            }
            // Cleared through the getter, so the Select flags of the ungrouped groups are not
            // reset here.
            SelectedObjects.Clear();
            Parent.Invalidate();
        }
        private void OnDoPath(object sender, EventArgs e)
        {
            //Групировка в путь
            if (SelectedObjects.Count < 2)
                return;
            // Children are added to the path in z-order, and the path is appended to the end of
            // the list, so it starts at the bottom of the z-order.
            CGraphicPath graphPath = new CGraphicPath(this);
            List<CGraphicObject> graphicObjectsList = new List<CGraphicObject>();
            for (int i = 0; i < ObjectsQuantity(); i++)
            {
                if (SelectedObjects.Contains(GetObject(i)))
                {
                    graphicObjectsList.Add(GetObject(i));
                }
            }
            for (int i = 0; i < graphicObjectsList.Count; i++)
                graphPath.AddObject(graphicObjectsList[i]);
            SelectedObjects.Clear();
            SelectedObjects.Add(graphPath);
            AddObject(graphPath);
            Parent.Invalidate();
        }
        private void OnDoUnPath(object sender, EventArgs e)
        {
            // Works like ungrouping, and also sets each child of the path visible before appending
            // it.
            foreach (CGraphicObject go in SelectedObjects)
            {
                if (go is CGraphicPath)
                {
                    //Разваливаем путь
                    for (int i = 0; i < (go as CGraphicPath).ChildsList.Count; i++)
                    {
                        (go as CGraphicPath).ChildsList[i].Select = false;
                        (go as CGraphicPath).ChildsList[i].Visible = true;
                        AddObject((go as CGraphicPath).ChildsList[i]);
                    }
                    (go as CGraphicPath).ChildsList.Clear();
                    go.ExitInstance();
                }
            }
            SelectedObjects.Clear();
            Parent.Invalidate();
        }
        /// <summary>
        /// Помещает графический объект на самый задний план
        /// </summary>
        /// <param name="obj">Графический объект</param>
        public void BringToBack(CGraphicObject obj)
        {
            //Поместить данный объект на самое заднее место.
            if (IsObjectPresents(obj))
            {
                // After removal ObjectsQuantity() is one past the last index, so the object goes
                // to the end and is drawn first.
                RemoveObject(obj);
                InsertObject(ObjectsQuantity(), obj);
            }
        }
        /// <summary>
        /// Помещает графический объект на один уровень вверх (ближе к ползоветелю)
        /// </summary>
        /// <param name="obj">Графический объект</param>
        public void BringOneLevelUp(CGraphicObject obj)
        {
            if (IsObjectPresents(obj))
            {
                // Example: with the object at index 3, it is removed and inserted at index 2, one
                // level nearer the top.
                int index = IndexOfObject(obj);
                if (index == 0)
                    return;
                index--;
                RemoveObject(obj);
                InsertObject(index, obj);
            }
        }
        /// <summary>
        /// Поместить графический объект на самый передний план
        /// </summary>
        /// <param name="obj">Графический объект</param>
        public void BringToFront(CGraphicObject obj)
        {
            // Index 0 is drawn last and hit-tested first, so this is the front.
            if (IsObjectPresents(obj))
            {
                RemoveObject(obj);
                InsertObject(0, obj);
            }
        }
        /// <summary>
        /// Помещает графический объекм на один уровень вниз (от пользоветеля)
        /// </summary>
        /// <param name="obj">Графический объект</param>
        public void BringOneLevelDown(CGraphicObject obj)
        {
            if (IsObjectPresents(obj))
            {
                // Example: with the object at index 3 of 6, it is removed and inserted at index 4;
                // at index 5 (the last) nothing changes.
                int index = IndexOfObject(obj);
                if (index == ObjectsQuantity() - 1)
                    return;
                index++;
                RemoveObject(obj);
                InsertObject(index, obj);
            }
        }
        /// <summary>
        /// Starts from huge sentinels and takes the min and max over visible objects only, then
        /// truncates the edges to whole numbers; boxes (10.6, 5)-(30, 20) and (-4.2, 8)-(12, 40)
        /// give left -4, top 5, width 34, height 35.
        /// </summary>
        public void UpdateRect()
        {
            double xl = 0.999999999999e12;
            double xr = -0.999999999999e12;
            double yb = 0.999999999999e12;
            double yu = -0.999999999999e12;
            int i = 0;
            while (i < ListOfObjects.Count)
            {
                if (!ListOfObjects[i].Visible)
                {
                    i++;
                    continue;
                }
                if (ListOfObjects[i].ObjectRectangle.Left < xl)
                    xl = ListOfObjects[i].ObjectRectangle.Left;
                if (ListOfObjects[i].ObjectRectangle.Top < yb)
                    yb = ListOfObjects[i].ObjectRectangle.Top;
                if (ListOfObjects[i].ObjectRectangle.Right > xr)
                    xr = ListOfObjects[i].ObjectRectangle.Right;
                if (ListOfObjects[i].ObjectRectangle.Bottom > yu)
                    yu = ListOfObjects[i].ObjectRectangle.Bottom;
                i++;
            }
            m_gRect = new RectangleF((int)xl, (int)yb, (int)xr - (int)xl, (int)yu - (int)yb);
        }
        /// <summary>
        /// Returns the first object in list order whose ObjectNumber matches, or null when none
        /// does.
        /// </summary>
        public CGraphicObject ObjectByItselfNumber(int ObjectSelfNumber)
        {
            //Ищем объект на основе его собственного номера
            for (int i = 0; i < ObjectsQuantity(); i++)
                if (GetObject(i).ObjectNumber == ObjectSelfNumber)
                    return GetObject(i);
            return null;
        }
        /// <summary>
        /// Hides or shows every point in the static list, including points of other managers, and
        /// repaints this manager's control only.
        /// </summary>
        public void HidePoints()
        {
            foreach (CDragablePoint dp in _AllPoints)
                dp.Visible = false;
            Parent.Invalidate();
        }
        public void ShowPoints()
        {
            foreach (CDragablePoint dp in _AllPoints)
                dp.Visible = true;
            Parent.Invalidate();
        }
        /// <summary>
        /// Рисует объекты на графическом контексте g
        /// </summary>
        /// <param name="g">Графический контекст</param>
		public void Draw(Graphics g)
		{
            // Grid lines start at the visible logical origin truncated to a multiple of GridStep:
            // with step 8, a left edge of 20.5 starts at 16, and -13 starts at -8 because the cast
            // truncates toward zero.
            if (ShowGrid)
            {
                Pen p = new Pen(Color.FromArgb(90, Color.FromArgb(102, 102, 102)));
                PointF mayPt = (PointF)DP2LP(new PointF(0, 0));
                PointF mayPt2 = (PointF)DP2LP(new PointF(Parent.Width, Parent.Height));
                mayPt.X = (float)(int)(mayPt.X / GridStep);
                mayPt.X *= GridStep;
                mayPt.Y = (float)(int)(mayPt.Y / GridStep);
                mayPt.Y *= GridStep;
                PointF c;
                for (float x = mayPt.X; x < mayPt2.X; x += GridStep)
                {
                    c = LP2DP(new PointF(x, 0));
                    g.DrawLine(p, (int)c.X, 0, (int)c.X, Parent.Height);
                }
                for (float y = mayPt.Y; y < mayPt2.Y; y += GridStep)
                {
                    c = LP2DP(new PointF(0, y));
                    g.DrawLine(p, 0, (int)c.Y, Parent.Width, (int)c.Y);
                }
            }
            // Objects draw in logical coordinates through a GDI+ matrix built from _LP2DP's scale
            // and translation entries; the previous transform is restored afterwards, so the
            // selection band below is drawn in device space.
            Matrix savedMatrix = g.Transform;
            g.Transform = new Matrix(LP2DP_MATRIX.Elements[0][0], LP2DP_MATRIX.Elements[0][1], LP2DP_MATRIX.Elements[1][0], LP2DP_MATRIX.Elements[1][1], LP2DP_MATRIX.Elements[0][2], LP2DP_MATRIX.Elements[1][2]);
            //**********************************************************************
            CGraphicObject go;
            for (int i = 0; i < ObjectsQuantity(); i++)
            {
                // Drawing runs from the last index down to 0, so index 0 is painted last and
                // appears on top.
                go = GetObject(ObjectsQuantity() - 1 - i);
                if (go is CDoingDiscriber)
                {
                    Console.Write("");
                }
                go.Draw(g);
            }
            //***********************************************************************
            g.Transform = savedMatrix;
            // The band is drawn only while both sides are non-zero and is normalized with Min and
            // Abs because it may have been dragged up or left.
            if ((m_complexSelectionRect.Width != 0) && (m_complexSelectionRect.Height != 0))
            {
                RectangleF r = LP2DP(ref m_complexSelectionRect);
                g.DrawRectangle(new Pen(Color.Yellow), Math.Min(r.Left, r.Right), Math.Min(r.Top, r.Bottom), Math.Abs(r.Width), Math.Abs(r.Height));
            }
		}

		/// <summary>
		/// Does nothing unless obj is in the list; if another object already holds num, the two
		/// numbers are swapped, e.g. obj 4 and holder 9 become 9 and 4, and StartObjectsNumber is
		/// then reset to the maximum number plus one.
		/// </summary>
		public void SetNumber2Object(CGraphicObject obj, uint num)
		{
			//Присвоим номер объекту obj
			if (!IsObjectPresents(obj))
				return;
            //1. Если объект с таким номером уже есть
			CGraphicObject go, obj1 = null;
			for (int i = 0; i < ObjectsQuantity(); i++)
			{
				go = GetObject(i);
				if (go.ObjectNumber == num)
				{
					obj1 = go;
					break;
				}
			}
			// Also true when obj already holds the requested number, which leaves everything
			// unchanged.
			if (obj1 == obj)
				return;
			CGraphicObject obj2 = obj;
			if (obj1 == null)
				obj2.ObjectNumber = num;
			else
			{
				uint objNum2 = obj1.ObjectNumber;
				obj1.ObjectNumber = obj2.ObjectNumber;
				obj2.ObjectNumber = objNum2;
			}
			CGraphicObject.StartObjectsNumber = (int)FindMaxObjectNumber() + 1;
		}
        /// <summary>
        /// Запускает процедуру позиционирования графического объекта на заготовке 
        /// </summary>
        /// <param name="go">Заготовка, на которой нужно установить говорящий тег</param>
        public void StartLocationObject(CGraphicObject go)
        {
            // From now on mouse events go to this object until OnMouseMove sees it report
            // ExitFromDislocationMode.
            _ObjectWhichDoLocationNow = go;
        }
		public void OnMouseMove(MouseEventArgs e)
		{
            Trace.WriteLine("e.Location(real) = " + e.Location.ToString());
            // ms keeps the device position for the tooltip and the pan delta, while e is rebuilt
            // below in logical units.
            PointF ms = e.Location;
            LogicalPoint np = DP2LP(e.Location);
            e = new MouseEventArgs(e.Button, e.Clicks, (int)np.X, (int)np.Y, e.Delta);
            // Holding Shift turns snapping off; otherwise the logical point snaps to GridStep and
            // the device point snaps to the on-screen size of one step, e.g. 16 pixels for step 8
            // at scale 2.
            if (!((Control.ModifierKeys & Keys.Shift) == Keys.Shift))
            {
				Point p = TruncateByStep(e.Location, new Point(GridStep, GridStep));
                e = new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);

                PointF eps = LP2DP(new PointF(GridStep, GridStep));
				PointF eps0 = LP2DP(new PointF(0, 0));
				eps.X -= eps0.X;
				eps.Y -= eps0.Y;

				ms = TruncateByStepF(ms, eps);
			}

            if (_ObjectWhichDoLocationNow != null)
            {
                // The object being located receives the snapped logical event and decides when
                // locating ends.
                if (_ObjectWhichDoLocationNow.OnDoLocationThisObjectInProgress(e) == CGraphicObject.enmLocalizationMode.ExitFromDislocationMode)
                    _ObjectWhichDoLocationNow = null;
            }
            else
            {
                //Паралельное перемещение и копирование - обработка сдвига выделленных объектов
                if (CoordDetector.IsMovementPresent("CopyByMouseOperation") && ((Control.ModifierKeys & Keys.Control) == Keys.Control) && (m_DragableObjects != null))
                {
                    if (CoordDetector.CheckMovement("CopyByMouseOperation", new PointF(np.X, np.Y)))
                    {
                        Parent.Cursor = Cursors.Cross;
                        m_DragableObjects.Clear();
                        for (int i = 0; i < SelectedObjects.Count; i++)
                        {
                            CGraphicObject go = (CGraphicObject)SelectedObjects[i];
                            // Each selected object is cloned through its parameterless constructor
                            // and DoCloneFrom, then inserted at the selected item's position so
                            // the copies sit on top.
                            CGraphicObject newGo = (CGraphicObject)Activator.CreateInstance(go.GetType());
                            newGo.DoCloneFrom(go);
                            InsertObject(i, newGo);                                     //Важно, а то никак не уничтожить скопированные объекты
                            m_DragableObjects.Add(newGo);
                        }
                        // The clones take over both the drag and the selection; their order
                        // matches m_DragStartOffset, so the offsets still line up.
                        SelectedObjects = m_DragableObjects;
                    }
                    CoordDetector.RemoveMovement("CopyByMouseOperation");
                }
                // Panning: the new translation is the translation frozen at mouse down plus the
                // device drag converted to logical units through the snapshot; the origin's image
                // is subtracted to drop the translation part, so at scale 2 a 20-pixel drag gives
                // 10.
                if (!InDragMode && ((e.Button & MouseButtons.Left) == MouseButtons.Left) && (WorkingMode == WorkMode.SingleSelection))
                {
                    //Трансляция канвы в пространстве
                    PointF OfsTranslatePt = CoordDetector.GetMovement("TranslatePoint");
                    PointF MouseDeltaMove = CoordDetector.GetMovementDelta("MouseTranslateClickCoordinate", ms).ToPointF();  //получаем дельта-смещение курсора
                    MouseDeltaMove = APPLY_MATRIX_CONVERSION(MouseDeltaMove, __copyOfDP2LP);
                    PointF MouseOrigin = APPLY_MATRIX_CONVERSION(new PointF(0, 0), __copyOfDP2LP);
                    MouseDeltaMove.X -= MouseOrigin.X;
                    MouseDeltaMove.Y -= MouseOrigin.Y;
                    PointF NewTranslatePt = new PointF(OfsTranslatePt.X + MouseDeltaMove.X, OfsTranslatePt.Y + MouseDeltaMove.Y);
                    TranslatePoint = NewTranslatePt;
                    Parent.Invalidate();
                    return;
                }
                else if (!InDragMode && ((e.Button & MouseButtons.Left) == MouseButtons.Left) && (WorkingMode == WorkMode.ComplexSelection))
                {
                    // The band end snaps to the grid again, and width and height are measured from
                    // the press point, so they go negative when dragged up or left.
                    Point p = TruncateByStep(e.Location, new Point(GridStep, GridStep));
                    m_complexSelectionRect.Width = p.X - m_complexSelectionRect.X;
                    m_complexSelectionRect.Height = p.Y - m_complexSelectionRect.Y;
                    Parent.Invalidate();
                }
                else
                {
                    // Hit testing for the tooltip; the tooltip is shown only when the hit object
                    // differs from the last one tipped and is hidden when nothing is under the
                    // cursor.
                    ArrayList pp = null;
                    if (!InDragMode)
                        pp = ObjectByMouse(new LogicalPoint(e.Location.X, e.Location.Y));
                    if ((pp != null) && (pp.Count != 0))
                    {
                        if (pp[0] is CGraphicObject)
                        {
                            if (pp[0] != __TippedObject)
                            {
                                string tooltip = CLanguageSupport._G("Object") + ": " + (pp[0] as CGraphicObject).Name + ", ";
                                string obj_name = CLanguageSupport._G("Name") + ": " + (pp[0] as CGraphicObject).Text + ", № = " + (pp[0] as CGraphicObject).ObjectNumber.ToString();
                                _ElementToolTip.Show(tooltip + obj_name, Parent, (int)ms.X, (int)ms.Y);
                                __TippedObject = pp[0];
                            }
                        }
                    }
                    else
                    {
                        __TippedObject = null;
                        _ElementToolTip.Hide(Parent);
                    }
                    if ((m_DragableObjects != null) && (m_DragableObjects.Count > 0))
                    {
                        if (((m_DragableObjects[0] is CDragablePoint) || (m_DragableObjects[0] is CGraphicObject)) && !InDragMode)
                            Parent.Cursor = Cursors.Hand;
                        else if (InDragMode)
                        {
                            // A dragged point follows the snapped cursor directly.
                            if (m_DragableObjects[0] is CDragablePoint)
                            {
                                CDragablePoint dp = (CDragablePoint)m_DragableObjects[0];
                                dp.MoveTo(new LogicalPoint(e.Location.X, e.Location.Y));
                                Parent.Cursor = Cursors.Hand;
                            }
                            else
                            {
                                // Each dragged object keeps its offset from the cursor taken at
                                // mouse down: offset (8, 16) with the cursor at (56, 48) moves the
                                // object's corner to (48, 32).
                                for (int i = 0; i < m_DragableObjects.Count; i++)
                                {
                                    SizeF sz = m_DragStartOffset[i];
                                    if (m_DragableObjects[i] is CGraphicObject)
                                    {
                                        CGraphicObject go = (CGraphicObject)m_DragableObjects[i];
                                        go.MoveTo(new LogicalPoint(e.Location.X - sz.Width, e.Location.Y - sz.Height));
                                        Parent.Cursor = Cursors.Hand;
                                    }
                                }

                            }
                            Parent.Invalidate();
                        }
                    }
                    else
                    {
                        Parent.Cursor = Cursors.Arrow;
                    }
                }
            }
		}
		/// <summary>
		/// Rounds to the nearest multiple of the step; Math.Round sends halves to even, so with
		/// step 16 a coordinate of 24 gives 32 and 8 gives 0.
		/// </summary>
		protected PointF TruncateByStepF(PointF coord, PointF step)
		{
			return new PointF((float)Math.Round(coord.X / step.X) * step.X, (float)Math.Round(coord.Y / step.Y) * step.Y);
		}
		/// <summary>
		/// Integer form of the same rounding: with step 8, 13 gives 16, 11 gives 8, 12 gives 16 and
		/// 4 gives 0.
		/// </summary>
		protected Point TruncateByStep(Point coord, Point step)
		{
			return new Point((int)Math.Round((double)coord.X / step.X) * step.X, (int)Math.Round((double)coord.Y / step.Y) * step.Y);
		}
		public void OnMouseDown(MouseEventArgs e)
		{
			PointF orig = (PointF)e.Location;
			LogicalPoint np = DP2LP(e.Location);
			e = new MouseEventArgs(e.Button, e.Clicks, (int)np.X, (int)np.Y, e.Delta);
            Point p;
            if (_ObjectWhichDoLocationNow != null)
            {
                // While an object is being located, the press is only snapped and forwarded, and
                // no selection takes place.
                p = TruncateByStep(e.Location, new Point(GridStep, GridStep));
                e = new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
                _ObjectWhichDoLocationNow.OnCapturedMouseDown(e);
            }
            else
            {
                if (e.Button == MouseButtons.Left)
                {
                    ArrayList pp = ObjectByMouse(new LogicalPoint(e.Location.X, e.Location.Y));
                    // ObjectByMouse returns null or a one-item list, so pp[0] is safe once pp is
                    // not null.
                    if ((pp != null) && (pp[0] is CGraphicObject))
                    {
                        //Находим object если бы клавиша Сtrl не была бы нажата, если этого объекта не было бы в уже выделенном - делаем ObjectByMouse множеством выделенных
                        if (((Control.ModifierKeys & Keys.Control) == Keys.Control) || SelectedObjects.Contains(pp[0]))
                        {
                            // Ctrl, or pressing on an already selected object, adds the hit to the
                            // selection and marks every selected item, so a multi-selection can be
                            // dragged as a whole.
                            foreach (object o in pp)
                            {
                                if (!SelectedObjects.Contains(o))
                                    SelectedObjects.Add(o);
                            }
                            for (int i = 0; i < SelectedObjects.Count; i++)
                                if (SelectedObjects[i] is CGraphicObject)
                                    (SelectedObjects[i] as CGraphicObject).Select = true;
                        }
                        else
                            SelectedObjects = pp;

                        p = TruncateByStep(e.Location, new Point(GridStep, GridStep));
                        e = new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
                        //Если выделились графические объекты
                        m_DragableObjects = (ArrayList)SelectedObjects.Clone();
                        if ((SelectedObjects.Count > 0) && (SelectedObjects[0] is CGraphicObject))
                        {
                            RectangleF rc;
                            GetObjectsRect(SelectedObjects, out rc);
                            m_DragStartOffset.Clear();
                            for (int i = 0; i < SelectedObjects.Count; i++)
                            {
                                RectangleF r1 = ((CGraphicObject)SelectedObjects[i]).ObjectRectangle;
                                // Offsets are taken from the snapped cursor to each object's
                                // top-left corner and are used by OnMouseMove to keep the objects'
                                // relative layout.
                                m_DragStartOffset.Add(new SizeF(e.Location.X - r1.Left, e.Location.Y - r1.Top));
                            }
                            // The copy start is frozen only once per gesture; OnMouseMove makes
                            // the copy and removes it.
                            if (((Control.ModifierKeys & Keys.Control) == Keys.Control) && !CoordDetector.IsMovementPresent("CopyByMouseOperation"))
                            {
                                CoordDetector.FreezeMovement("CopyByMouseOperation", new PointF(np.X, np.Y));
                            }
                            foreach (CGraphicObject go in SelectedObjects)
                                go.StartDragging();
                            Parent.Invalidate();
                            return;
                        }
                    }
                    else if ((pp != null) && (pp[0] is CDragablePoint))
                    {
                        // Clicking a point first clears the old selection, then selects the
                        // point's owner object while the point alone is dragged.
                        SelectedObjects = null;
                        ArrayList ar = new ArrayList();
                        ar.Add(((CDragablePoint)pp[0]).Parent);
                        SelectedObjects = ar;
                        m_DragableObjects = pp;
                    }
                    else
                    {
                        // Empty space: the selection is cleared, the device click point and the
                        // current translation are frozen for panning, the conversion snapshot is
                        // retaken, and a zero-size band is started at the snapped logical point.
                        p = TruncateByStep(e.Location, new Point(GridStep, GridStep));
                        e = new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);

                        //Мы ничего не выделили
                        PointF epsOP = LP2DP(new PointF(GridStep, GridStep));
                        PointF epsOP0 = LP2DP(new PointF(0, 0));
                        epsOP.X -= epsOP0.X;
                        epsOP.Y -= epsOP0.Y;
                        orig = TruncateByStepF(orig, epsOP);
                        SelectedObjects = null;
                        // Old frozen values are removed before freezing new ones so that every
                        // press starts a fresh pan.
                        if (CoordDetector.IsMovementPresent("MouseTranslateClickCoordinate"))
                            CoordDetector.RemoveMovement("MouseTranslateClickCoordinate");
                        CoordDetector.FreezeMovement("MouseTranslateClickCoordinate", orig);
                        if (CoordDetector.IsMovementPresent("TranslatePoint"))
                            CoordDetector.RemoveMovement("TranslatePoint");
                        CoordDetector.FreezeMovement("TranslatePoint", TranslatePoint);
                        __copyOfDP2LP = _DP2LP.Clone();
                        m_complexSelectionRect.X = e.Location.X;
                        m_complexSelectionRect.Y = e.Location.Y;
                        m_complexSelectionRect.Width = 0;
                        m_complexSelectionRect.Height = 0;
                        Parent.Invalidate();
                    }
                }
                else
                    if (e.Button == MouseButtons.Right)
                    {
                        //Показать/Скрыть точки для объекта (контекстное меню)
                        ArrayList pp = ObjectByMouse(new LogicalPoint(e.Location.X, e.Location.Y));
                        // A right click on an object toggles the display of its points; a right
                        // click on a point or on empty space does nothing.
                        if (pp != null)
                        {
                            if (pp[0] is CGraphicObject)
                            {
                                CGraphicObject go = pp[0] as CGraphicObject;
                                go.ShowPoints = !go.ShowPoints;
                                Parent.Invalidate();
                            }
                        }
                    }
            }
		}
        /// <summary>
        /// Обработка окончания операции позиционирования графического элемента
        /// </summary>
        /// <param name="e">Аргументы мыши</param>
		public void OnMouseUp(MouseEventArgs e)
		{
			// The control is repainted on every release, before any other handling.
			Parent.Invalidate();
            if (_ObjectWhichDoLocationNow != null)
            {
                _ObjectWhichDoLocationNow.OnCapturedMouseUp(e);
            }
            else
            {
                // Only the left button ends a drag; the cursor is reset for any button.
                if (e.Button == MouseButtons.Left)
                    StopDragOperation();
                Parent.Cursor = Cursors.Arrow;
                // A band with non-zero size replaces the selection only when it encloses at least
                // one object; an empty result keeps the old selection, and the band is cleared in
                // both cases.
                if (WorkingMode == WorkMode.ComplexSelection)
                    if ((m_complexSelectionRect.Width != 0) && (m_complexSelectionRect.Height != 0))  //Если это был щелчок мыши, то все короче простым - проверим не нулевые ли Ширина и высота
                    {
                        ArrayList objects = GetObjectsByRect(m_complexSelectionRect);
                        if (objects.Count > 0)
                            SelectedObjects = objects;
                        m_complexSelectionRect.Width = 0;
                        m_complexSelectionRect.Height = 0;
                        Parent.Invalidate();
                    }
                // Drag state is cleared even when the release was not the left button.
                m_DragableObjects = null;
            }
		}
        /// <summary>
        /// Показывает параметры объекта/точки
        /// </summary>
        /// <param name="e">Аргументы нажатия кнопки мыши</param>
		public void OnMouseDoubleClick(MouseEventArgs e)
		{
			LogicalPoint np = DP2LP(e.Location);
			e = new MouseEventArgs(e.Button, e.Clicks, (int)np.X, (int)np.Y, e.Delta);
			ArrayList pp = ObjectByMouse(new LogicalPoint(e.Location.X, e.Location.Y));
			if (pp != null)
			{
				if (e.Button == MouseButtons.Left)
				{
					// Double-clicking a point opens a color dialog for it, and the point's color
					// changes only when the dialog returns OK.
					if (pp[0] is CDragablePoint)
					{
						ColorAdjustmentForm cnf = new ColorAdjustmentForm();
						cnf.ForeColor = (pp[0] as CDragablePoint).ForeColor;
						cnf.Refresh();
						if (cnf.ShowDialog() == DialogResult.OK)
						{
							(pp[0] as CDragablePoint).ForeColor = cnf.ForeColor;
						}
					}
					else
					if ((pp[0] is CGraphicObject) && (!(pp[0] is CGroupObject)))
					{
						ObjectsStyleSettingsForm osf = new ObjectsStyleSettingsForm();
                        // A brush is redirected to its owner object, and a brush without an owner
                        // opens no dialog.
                        if (pp[0] is CBrush)
                        {
                            if ((pp[0] as CBrush).OwnerObject == null)
                                return;
                            pp[0] = (pp[0] as CBrush).OwnerObject;
                        }
						osf.AttachToObjectsParameters(pp[0] as CGraphicObject);
						if (osf.ShowDialog() == DialogResult.OK)
						{
							;
						}
                    }
				}
				else
				if (e.Button == MouseButtons.Right)
				{
                    // A right double-click opens the discriber settings for the hit item only
                    // while a discriber is active and a memory map has been loaded.
                    if (CDoingDiscriber.ActiveDiscriber != null)
                    {
                        if (MemMapSectionsInfo.Count == 0)
                        {
                            MessageBox.Show(CLanguageSupport._G("ThereisnoLoadedMemmap"));
                            return;
                        }
                        DoingDiscriberAdjustmentForm AdjForm = new DoingDiscriberAdjustmentForm(this, (pp[0] as CGraphicObject));
                        AdjForm.ShowDialog();
                    }
				}
			}
		}
        private ArrayList GetObjectsByRect(RectangleF rect)
        {
            ArrayList objectsInRect = new ArrayList();
            // A band dragged up or left has a negative width or height; it is taken with its
            // corners swapped.
            rect = RectangleF.FromLTRB(Math.Min(rect.Left, rect.Right), Math.Min(rect.Top, rect.Bottom), Math.Max(rect.Left, rect.Right), Math.Max(rect.Top, rect.Bottom));
            for (int i = 0; i < ObjectsQuantity(); i++)
            {
                CGraphicObject go = GetObject(i);
                // An empty rectangle matches nothing, so a band that collapses to a line selects
                // no object.
                if (go.IsObjectInRect(rect) && !rect.IsEmpty)
                {
                    //Галка на выделение
                    objectsInRect.Add(go);
                }
            }
            return objectsInRect;
        }
		/// <summary>
		/// Ends dragging for every object in the drag list; points get no EndDragging call, and the
		/// list is set to null even when no drag was running.
		/// </summary>
		public void StopDragOperation()
		{
			if (InDragMode)
			{
                foreach (object o in m_DragableObjects)
                    if (o is CGraphicObject)
                    {
                        CGraphicObject go = (CGraphicObject)o;
                        go.EndDragging();
                    }
				m_DragableObjects = null;
				Parent.Cursor = Cursors.Arrow;
				Parent.Invalidate();
			}
            m_DragableObjects = null;
		}
        /// <summary>
        /// Ищет представителя графических объектов, в которых точка pt попадает.Возвращает null если нету такого объекта
        /// </summary>
        /// <param name="pt">Логическая точка</param>
        /// <returns></returns>
        public ArrayList ObjectByMouse(LogicalPoint pt)
        {
            // Visible points win over objects, and among objects the list order (index 0 first,
            // the topmost) decides, so the front object is hit first.
            for (int i = 0; i < AllPoints.Count; i++)
                if (AllPoints[i].IsIn(pt) && AllPoints[i].Visible)
                {
                    ArrayList o = new ArrayList();
                    o.Add(AllPoints[i]);
                    return o;
                }
            for (int i = 0; i < ObjectsQuantity(); i++)
            {
                CGraphicObject go = GetObject(i);
                if (!go.Visible)
                    continue;
                // The object decides what was hit, and the returned item may be the object itself
                // or something it owns, such as a brush.
                object oo = go.IsPointInObject(pt);
                if (oo != null)
                {
                    ArrayList result = new ArrayList();
                    result.Add(oo);
                    return result;
                }
            }
            return null;
        }
        /// <summary>
        /// Starts from the first object's rectangle and widens it over the others; with an empty
        /// list it returns the initial placeholder rectangle.
        /// </summary>
        private void GetObjectsRect(ArrayList al, out RectangleF rc)
        {
            rc = new RectangleF(1e9f, 1e8f, -1e9f, -1e9f);
            if (al.Count == 0)
                return;
            rc = ((CGraphicObject)al[0]).ObjectRectangle;
            foreach (CGraphicObject c in al)
            {
                RectangleF r = c.ObjectRectangle;
                if (r.X < rc.X)
                    rc.X = r.X;
                if (r.X + r.Width > rc.X + rc.Width)
                    rc.Width = r.Width;
                if (r.Y < rc.Y)
                    rc.Y = r.Y;
                if (r.Y + r.Height > rc.Y + rc.Height)
                    rc.Height = r.Height;
            }
        }
		protected float GetVersion()
		{
			return 0.62f;
		}
		/// <summary>
		/// Writes three header lines, then each object's own block in list order (or only the
		/// objects whose Select flag is set), then the "#End Model" terminator that LoadFrom stops
		/// at.
		/// </summary>
		public void SaveTo(string s, bool bSelectedObjectsOnly)
		{
			using (StreamWriter fs = new StreamWriter(s))
			{
				fs.WriteLine("#DateTime=" + DateTime.Now);
				// The version written is 0.62 as formatted by the current culture; LoadFrom parses
				// it back with double.Parse.
				fs.WriteLine("#Version=" + GetVersion().ToString());
				fs.WriteLine("#Rights=" + ("Copyrights: All Rights Reserved by John Sample, 2007 (C) "));
				for (int i = 0; i < ObjectsQuantity(); i++)
				{
					CGraphicObject go = GetObject(i);
					if (bSelectedObjectsOnly)
					{
						if (go.Select)
							go.SaveTo(fs);
					}
					else
						go.SaveTo(fs);
				}
				fs.WriteLine("#End Model");
			}
		}
		/// <summary>
		/// Splits at the first '=', so "#Version=0.62" gives "#Version" and "0.62", and "a=b=c"
		/// gives "a" and "b=c"; with no '=' both outputs are null.
		/// </summary>
		protected void GetSParams(string sIn, out string sParam, out string sName)
		{
			sParam = sName = null;
			int eqPos = sIn.IndexOf("=");
			if (eqPos >= 0)
			{
				sParam = sIn.Substring(0, eqPos);
				sName = sIn.Remove(0, eqPos + 1);
			}
		}
		/// <summary>
		/// Values are parsed and then dropped, so the header changes nothing, but a date or version
		/// that cannot be parsed throws and LoadFrom reports FILE_FORMAT_ERROR.
		/// </summary>
		protected void HandleParameters(string sParam, string sValue)
		{
			switch (sParam)
			{
				case "#DateTime":
					DateTime dt = new DateTime();
					dt = DateTime.Parse(sValue);
					break;
				case "#Version":
					double ver = double.Parse(sValue);
					break;
				case "#Rights":
					string rights = sValue;
					break;
			}
		}
		public enum LoadingResult
		{
			OK,
			FILE_NOT_FOUND,
			FILE_FORMAT_ERROR
		}
		/// <summary>
		/// Loaded objects are appended to the current list, which is not cleared first; a missing
		/// file is reported before anything is read.
		/// </summary>
		public LoadingResult LoadFrom(string s)
		{
			if (!File.Exists(s))
				return LoadingResult.FILE_NOT_FOUND;

			try
			{
				using (StreamReader fs = new StreamReader(s))
				{
					// The first three lines are always handled as header lines; a missing line
					// reaches GetSParams as null, which throws and ends in FILE_FORMAT_ERROR.
					string sLine = fs.ReadLine();
					string sParam, sName;
					GetSParams(sLine, out sParam, out sName);
					HandleParameters(sParam, sName);
					sLine = fs.ReadLine();
					GetSParams(sLine, out sParam, out sName);
					HandleParameters(sParam, sName);
					sLine = fs.ReadLine();
					GetSParams(sLine, out sParam, out sName);
					HandleParameters(sParam, sName);
					CGraphicObject go=null;
					while (true)
					{
						sLine = fs.ReadLine();                              
						// Reaching end of file without "#End Model" makes ReadLine return null,
						// which throws in GetSParams; objects already added remain in the list.
						if (sLine == "#End Model")                          
						{
							break;
						}
						GetSParams(sLine, out sParam, out sName);
						// Each object block has to begin with a #ManagerInfo line that names its
						// type. Any other line stops loading quietly and keeps what was loaded so
						// far. A block of an unknown type is skipped up to its #EndObject line.
						if (sParam == "#ManagerInfo")                       
						{
							switch (sName)
							{
								case "Line2d":
									go = new CLineObject(this);
									break;
								case "Rectangle":
									go = new CRectangleObject(this, new RectangleF(0, 0, 0, 0));
									break;
								case "Ellipse":
									go = new CEllipseObject(this, new RectangleF(0, 0, 0, 0));
									break;
								case "Text2d":
									go = new CTextObject(this, new RectangleF(0, 0, 0, 0));
									break;
								case "Curve":
									go = new CCurveObject(this);
									break;
								case "Group":
									go =new CGroupObject(this);
									break;
								case "Path":
									go = new CGraphicPath(this);
									break;
                                case "DoingDiscriber":
                                    go = new CDoingDiscriber(this);
                                    break;
                                default:
                                    go = null;
                                    while (!fs.EndOfStream && fs.ReadLine() != "#EndObject") ;
                                    break;
							}
						}
						else
						{
							break;
						}
						try
						{
							if (go != null)
							{
								// The object reads its own lines from the shared reader, and its
								// rectangle is computed only after its data are in.
								go.LoadFrom(fs);
                                go.CalcRect();
							}
						}
						catch
						{
							// A block that fails to load is skipped up to its "#EndObject" and
							// dropped, and loading continues with the next block.
							while(!fs.EndOfStream)
							{
								sLine = fs.ReadLine();                              //Пропустим все строки, что не разшифровали
								if (sLine == "#EndObject")
								{
									break;
								}
							}
							go = null;
						}
                        // A group that loaded with no children is dropped instead of being added.
                        if ((go is CGroupObject) && ((go as CGroupObject).ChildsList.Count==0))
                        {
                            ;//Группа испоганена
                        }
                        else
                        if (go != null)
                        {
							// Loaded objects are appended in file order and start with their
							// points hidden.
							AddObject(go);
                            go.ShowPoints = false;
                        }
					}
				}
				// New objects are numbered from one past the highest loaded number: numbers 3, 7
				// and 5 give 8; on a format error this update and the repaint are skipped.
				CGraphicObject.StartObjectsNumber = (int)FindMaxObjectNumber()+1;
			}
			catch
			{
				return LoadingResult.FILE_FORMAT_ERROR;
			}
            Parent.Invalidate();
			return LoadingResult.OK;
		}
		/// <summary>
		/// Returns 0 for an empty list, so numbering then restarts at 1.
		/// </summary>
		protected uint FindMaxObjectNumber()
		{
			if (ObjectsQuantity() > 0)
			{
				uint m = 0;
				for (int i = 0; i < ObjectsQuantity(); i++)
					if (GetObject(i).ObjectNumber > m)
						m = GetObject(i).ObjectNumber;
				return m;
			}
			else
				return 0; //Если ни одного объекта не существует - отчет начинаем с нуля
		}
        /// <summary>
        /// Static list filled by AddParentObject and emptied by RemoveParentObject;
        /// RemoveAllObjects does not touch it.
        /// </summary>
        private static System.Collections.Generic.List<CGraphicObject> _ParentObjectsList = new
            System.Collections.Generic.List<CGraphicObject>();
	}
}
