#region

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

#endregion

namespace NormeVia
{
  /// <summary>
  /// Текстовая метка
  /// </summary>
  public sealed class CTextObject : CGraphicObject
  {
    #region Поля и свойства

    /// <summary>
    ///  цвет объекта (необходим для мигания при выделении)
    /// </summary>
    private Color m_SaveColor;

    /// <summary>
    /// Шрифт метки
    /// </summary>
    private Font m_Font = null;

    /// <summary>
    /// Font used for drawing the text. CalcRect rebuilds it from TextFont on each call, and Draw
    /// skips the text while it is still null.
    /// </summary>
    private Font _ccTextFont = null;

    /// <summary>
    /// Font values gathered by HandleParameters while loading. LoadFrom builds TextFont from them
    /// only after the base loader returns, so a key missing from the file keeps these defaults.
    /// </summary>
    private string localFontName = "Arial";
    private float localFontSize = 20;
    private FontStyle localFontStyle = FontStyle.Bold;

    /// <summary>
    /// Свойство, шрифт метки
    /// </summary>
    public Font TextFont
    {
      get { return m_Font; }
      set { m_Font = value; }
    }

    /// <summary>
    /// Свойство, горизонтальное выравнивание метки
    /// </summary>
    protected enmHorizAlign _HAlign;

    /// <summary>
    /// Свойство, горизонтальное выравнивание метки
    /// </summary>
    public enmHorizAlign HAlign
    {
      get { return _HAlign; }
      set { _HAlign = value; }
    }


    /// <summary>
    /// Свойство, вертикальное выравнивание метки
    /// </summary>
    protected enmVertAlign _VAlign;

    /// <summary>
    /// Свойство, вертикальное выравнивание метки
    /// </summary>
    public enmVertAlign VAlign
    {
      get { return _VAlign; }
      set { _VAlign = value; }
    }

    /// <summary>
    /// Stays at the origin after every Draw. CalcRect therefore runs again only while the manager
    /// maps the logical origin to some other device point.
    /// </summary>
    private PointF _oldPnt;

    #endregion

    #region Конструкторы

    /// <summary>
    /// Конструктор метки без привязки
    /// </summary>
    public CTextObject()
    {
      Closed = true;
    }

    /// <summary>
    /// Конструктор метки
    /// </summary>
    /// <param name="man"></param>
    /// <param name="rect">Положение</param>
    public CTextObject(CGraphObjectsManager man, RectangleF rect)
    {
      // The anchor point of the label. It cannot be dragged and is not drawn, so the label is
      // moved as a whole through MoveTo.
      CDragablePoint p = new CDragablePoint(rect.Left, rect.Top, this);
      p.DraggingDirection = enmDraggingDirection.ddNone; //не перетаскивается
      p.Visible = false; //не рисуется
      ref2Points.Add(p);

      Name = "Text2d";
      Initialize(man);
      Closed = true; //Замкнутый
    }

    public CTextObject(CGraphObjectsManager man)
    {
      Name = "Text2d";
      Initialize(man);
      Closed = true; //Замкнутый
    }

    #endregion

    /// <summary>
    /// Adds the toolbar button for placing labels. Every failure is swallowed, and true is returned
    /// regardless, so a missing image or toolstrip leaves the editor running.
    /// </summary>
    internal override bool InitializeLocationService()
    {
      base.InitializeLocationService();

      try
      {
        _Button = new System.Windows.Forms.ToolStripButton();
        _Button.Click += new EventHandler(_Button_Click);

        _Button.Name = CLanguageSupport._G("Text");
        _Button.ToolTipText = CLanguageSupport._G("PlaceText");

        // The icon path is built from the folder of the executable plus a Pictures subfolder.
        string fileName = System.Windows.Forms.Application.ExecutablePath;
        int idx = fileName.LastIndexOf(string.Format("{0}", Path.DirectorySeparatorChar));
        fileName = fileName.Substring(0, idx);
        fileName = fileName + string.Format("{0}Pictures{0}Text.png", Path.DirectorySeparatorChar);

        // A missing or unreadable icon leaves the button without an image.
        try { _Button.Image = new Bitmap(fileName); }
        catch
        {

        }

        Manager.GraphicObjectsToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { _Button });

      }
      catch { }

      return true;
    }


    protected override void LocatePoints(LogicalPoint CurPnt)
    {
      // The anchor follows the cursor while the label is being placed.
      ref2Points[0].point = CurPnt; //Устанавливаем 0-ю точку согласно положению курсора
      CalcRect(); //Обновляем координаты объекта
    }

    protected override void CreatePoints(LogicalPoint CurPoint)
    {
      // Only one point is ever created, so a repeated call cannot add a second anchor.
      if (ref2Points.Count == 0)
      {
        //Добавляем в объект точки
        AddPoint(new PointF(CurPoint.X, CurPoint.Y), enmDraggingDirection.ddAlways);
      }
    }

    protected override CGraphicObject CreateObject()
    {
      return new CTextObject(Manager);
    }

    /// <summary>
    /// Инициализация элемента
    /// </summary>
    /// <param name="manager">Менеджер объектов, которым будет управлять данный элемент</param>
    public override void Initialize(CGraphObjectsManager manager)
    {
      _Manager = manager;
      Name = "Text2d";
      BackColor = Color.FromArgb(255, 255, 255, 255);
      ForeColor = Color.FromArgb(255, 255, 255, 255);
      SelectColor = Color.FromArgb(255, 0, 0);
      FillMode = enmFillMode.fmSolid;
      Text = "Simple Text";
      TextFont = new Font("Arial Cyr", 20);
      base.Initialize(manager);
    }

    /// <summary>
    /// Прорисовка элемента
    /// </summary>
    /// <param name="g">Поверхность для рисования</param>
    public override void Draw(Graphics g)
    {
      if (!Visible)
        return;

      // A pan or zoom shifts the device origin away from the stored value, which forces the
      // rectangle and region to be recomputed.
      if (_oldPnt != Manager.LP2DP(new PointF(0.0f, 0.0f)))
      {
        CalcRect();
      }

      RectangleF my_Rect = ObjectRectangle;

      //заливка
      if ((FillMode & enmFillMode.fmSolid) == enmFillMode.fmSolid)
      {
        g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

        this.FillBrush.ReinitBrushRectForDraw(my_Rect);
        //заливка прямоугольника 
        if (this.Text != "")
        {
          if ((FillMode & enmFillMode.fmSolid) == enmFillMode.fmSolid)
          {
            // The text is skipped until CalcRect has built _ccTextFont at least once. It is
            // drawn from the corner of the object rectangle, which CalcRect places by the
            // alignment.
            if (_ccTextFont != null)
            {
              if (!UseStringsIdenifyers)
                g.DrawString(this.Text, _ccTextFont, this.FillBrush.UsingBrush, my_Rect.Location);
              else
                g.DrawString(Manager._G(this.Text), _ccTextFont, this.FillBrush.UsingBrush, my_Rect.Location);
            }
          }
        }
        else g.DrawRectangle(this.m_CurrPen, new Rectangle((int)my_Rect.Left, (int)my_Rect.Top, (int)my_Rect.Width, (int)my_Rect.Height));
      }

      if ((FillMode & enmFillMode.fmWire) == enmFillMode.fmWire)
      {

      }

      // Compared at the start of the next Draw.
      _oldPnt = new PointF(0.0f, 0.0f);

      if (Select)
        g.DrawRectangle(this.m_CurrPen, new Rectangle((int)my_Rect.Left, (int)my_Rect.Top, (int)my_Rect.Width, (int)my_Rect.Height));

      base.Draw(g); //отрисовка всех вложенных контролов
    }

    /// <summary>
    /// перемещение объекта
    /// </summary>
    /// <param name="p">Куда перемещать объект</param>
    public override void MoveTo(LogicalPoint p)
    {
      CDragablePoint point = ref2Points[0];
      RectangleF r1 = ObjectRectangle;

      // Keeps the anchor's offset from the rectangle corner. For example, with the anchor at
      // (110,50), the rectangle left at 100, top at 50, and the target (200,80), the anchor lands
      // at (210,80).
      LogicalPoint p1 = new LogicalPoint((point.point.X - r1.Left) + p.X,
                                   (point.point.Y - r1.Top) + p.Y);

      point.point = p1;

      CalcRect();
      base.MoveTo(p);
    }


    /// <summary>
    /// Проверить точку на принадлежность объекту
    /// </summary>
    /// <param name="pt">Точка</param>
    /// <returns>Если точка принадлежит объекту - объект, если не принадлежит объекту - null</returns>
    public override object IsPointInObject(LogicalPoint pt)
    {
      object obj = base.IsPointInObject(pt);
      if (obj == null)
      {
        if (ObjectRectangle.Contains(pt))
          return this;
      }

      return obj;
    }


    public override void DoPointDragging(CDragablePoint drpt)
    {
      base.DoPointDragging(drpt);
    }

    /// <summary>
    /// The background is made half transparent (alpha 128) while dragging, and EndDragging restores
    /// the saved color.
    /// </summary>
    public override void StartDragging()
    {
      m_SaveColor = BackColor;
      BackColor = Color.FromArgb(128, BackColor);
    }

    public override void EndDragging()
    {
      BackColor = m_SaveColor;
    }

    public override void DoCloneFrom(object obj)
    {
      CTextObject ctobj = (CTextObject)obj;
      Closed = ctobj.Closed;

      Text = ctobj.Text;
      // The font is cloned so the copy does not share a Font instance with the source. This throws
      // if the source has no font.
      TextFont = (Font)ctobj.TextFont.Clone();
      HAlign = ctobj.HAlign;
      VAlign = ctobj.VAlign;


      UseStringsIdenifyers = ctobj.UseStringsIdenifyers;

      base.DoCloneFrom(obj);
    }

    /// <summary>
    /// Вычислить новый размер и координаты объекта
    /// </summary>
    public override void CalcRect()
    {
      // Without an anchor there is nothing to position.
      if (ref2Points.Count == 0) return;
      CDragablePoint p = ref2Points[0];
      Graphics g;
      // Measuring needs a Graphics for the parent window's handle.
      lock (Manager.Parent)
      {
        g = Graphics.FromHwnd(Manager.Parent.Handle);
      }

      SizeF s;
      // Empty text is measured as a fixed sample string, so an empty label still has a box to
      // click and to draw.
      if (Text == "" || Text == null) s = g.MeasureString("Hello World", TextFont);
      else if (UseStringsIdenifyers == false) s = g.MeasureString(Text, TextFont);
      else s = g.MeasureString(Manager._G(Text), TextFont);
      g.Dispose();

      //исходя из данных расчитываем положение исходной точки
      float newX = p.point.X;
      float newY = p.point.Y;
      if (HAlign == enmHorizAlign.haLeft) newX = p.point.X;
      // The alignment sets which point of the box sits at the anchor. For a centred label 80 wide
      // with the anchor at X=100, the left edge is at 60.
      if (HAlign == enmHorizAlign.haCenter) newX -= s.Width / 2;
      if (HAlign == enmHorizAlign.haRight) newX -= s.Width;

      if (VAlign == enmVertAlign.vaTop) newY = p.point.Y;
      if (VAlign == enmVertAlign.vaCenter) newY -= s.Height / 2;
      if (VAlign == enmVertAlign.vaBottom) newY -= s.Height;
      // Width and height are truncated to whole units.
      ObjectRectangle = new RectangleF(newX, newY, (float)(int)s.Width, (float)(int)s.Height);

      GraphicsPath gp = new GraphicsPath();

      var _ch = this.ObjectRectangle;
      // The outline for hit testing is built in device coordinates.
      var prect = this.Manager.LP2DP(ref _ch);


      System.Drawing.StringFormat sf = new StringFormat();
      sf.Alignment = StringAlignment.Center;

      sf.FormatFlags = StringFormatFlags.NoClip;

      _ccTextFont = new Font(TextFont.FontFamily, TextFont.Size, TextFont.Style);
      gp.AddString(Text, TextFont.FontFamily, (int)TextFont.Style, TextFont.Size,
        prect, sf);

      ObjectRegion = new Region(gp);
    }

    /// <summary>
    /// Сохранить дополнительные параметры
    /// </summary>
    /// <param name="sw">Поток записи</param>
    /// <returns>удачно ли сохранен объект</returns>
    protected override bool SaveOwnedParameters(StreamWriter sw)
    {
      // One line per key, in the form "#Key=value". HandleParameters reads these same keys back.
      sw.WriteLine("#" + "FontName" + "=" + this.TextFont.Name.ToString());
      sw.WriteLine("#" + "FontSize" + "=" + this.TextFont.Size.ToString());
      sw.WriteLine("#" + "FontStyle" + "=" + this.TextFont.Style.ToString());
      sw.WriteLine("#" + "HorizAlign" + "=" + this.HAlign.ToString());
      sw.WriteLine("#" + "VertAlign" + "=" + this.VAlign.ToString());


      return true;
    }

    /// <summary>
    /// Обработать параметры объекта, считанные из файла
    /// </summary>
    /// <param name="sParam">ключевое слово</param>
    /// <param name="sValue">значение</param>
    protected override void HandleParameters(string sParam, string sValue)
    {
      switch (sParam)
      {
        case "#FontName":
          {
            localFontName = sValue;
            break;
          }
        case "#FontSize":
          {
            // This uses the current culture, the same culture that float.ToString uses when
            // saving.
            localFontSize = float.Parse(sValue);
            break;
          }
        case "#FontStyle":
          {
            // Only single style names are recognised. A combined style such as "Bold, Italic"
            // matches none of the cases and keeps the previous value.
            switch (sValue)
            {
              case "Regular":
                localFontStyle = FontStyle.Regular;
                break;
              case "Italic":
                localFontStyle = FontStyle.Italic;
                break;
              case "Bold":
                localFontStyle = FontStyle.Bold;
                break;
              case "Underline":
                localFontStyle = FontStyle.Underline;
                break;
              case "Strikeout":
                localFontStyle = FontStyle.Strikeout;
                break;
            }
            break;
          }
        case "#HorizAlign":
          {
            switch (sValue)
            {
              case "haLeft": HAlign = enmHorizAlign.haLeft; break;
              case "haRight": HAlign = enmHorizAlign.haRight; break;
              case "haCenter": HAlign = enmHorizAlign.haCenter; break;
            }
            break;
          }
        case "#VertAlign":
          {
            switch (sValue)
            {
              case "vaTop": VAlign = enmVertAlign.vaTop; break;
              case "vaCenter": VAlign = enmVertAlign.vaCenter; break;
              case "vaBottom": VAlign = enmVertAlign.vaBottom; break;
            }
            break;
          }
        default: base.HandleParameters(sParam, sValue); break;
      }
    }

    public override bool LoadFrom(StreamReader sr)
    {
      bool lf = base.LoadFrom(sr);
      // The font is rebuilt only after every parameter has been read, because name, size and style
      // arrive as separate lines.
      TextFont = new Font(localFontName, localFontSize, localFontStyle);
      return lf;

    }

  }

  /// <summary>
  ///   Класс занимается хранением и пересчетом координат объектов на дисплее и в режиме проектирования.
  /// </summary>
  public class CScale
  {
    /// <summary>
    ///  Максимальная координата в режиме работы
    /// </summary>
    public double Max_DP = 0;

    /// <summary>
    ///  Минимальная координата в режиме работы.
    /// </summary>
    public double Min_DP = 0;
    /// <summary>
    /// Максимальная координата в режиме проектирования
    /// </summary>
    public double Max_LP = 0;
    /// <summary>
    /// Минимальная координата в режиме проектирования
    /// </summary>
    public double Min_LP = 0;

    /// <summary>
    /// Конструктор
    /// </summary>
    public CScale()
    {
    }

    /// <summary>
    /// Инициализация
    /// </summary>
    /// <param name="MinLP">Минимальная логическая координата</param>
    /// <param name="MaxLP">Максимальная логическая координата</param>
    /// <param name="MinDP">Минимальная координата экрана</param>
    /// <param name="MaxDP">Максимальная координата экрана</param>
    public void Init(double MinLP, double MaxLP, double MinDP, double MaxDP)
    {
      Max_DP = MaxDP;
      Min_DP = MinDP;
      Max_LP = MaxLP;
      Min_LP = MinLP;
    }
    /// <summary>
    /// Перевод логической координаты в координату экрана
    /// </summary>
    /// <param name="Y">Координата, которую надо перевести</param>
    /// <returns>Координата на экране</returns>
    public double LP2DP(double Y)
    {
      // Linear mapping from the logical range onto the screen range. With logical 0..100 and
      // screen 0..500, a value of 20 becomes 100. Equal Min_LP and Max_LP give a division by zero.
      double MinY_DP = Min_DP;
      double MaxY_DP = Max_DP;
      double MinY_LP = Min_LP;
      double MaxY_LP = Max_LP;

      //Координата на экране
      double dY = (MaxY_DP - MinY_DP) * (Y - MinY_LP) / (MaxY_LP - MinY_LP) + MinY_DP;
      return dY;
    }

    /// <summary>
    /// Перевод координаты экрана в логическую координату
    /// </summary>
    /// <param name="X">Координата, которую надо пересчитать</param>
    /// <returns>Логическая координата</returns>
    public double DP2LP(double X)
    {
      // The inverse of LP2DP. With screen 0..500 and logical 0..100, a value of 100 becomes 20.
      double MinX_DP = Min_DP;
      double MaxX_DP = Max_DP;
      double MinX_LP = Min_LP;
      double MaxX_LP = Max_LP;

      //Логическая координата
      double dX = (MaxX_LP - MinX_LP) * (X - MinX_DP) / (MaxX_DP - MinX_DP) + MinX_LP;
      return dX;
    }
  }
}
