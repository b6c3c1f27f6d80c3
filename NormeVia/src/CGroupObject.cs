#region

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Collections.Generic;
using NormeVia.DoingDiscriber;

#endregion

namespace NormeVia
{
  /// <summary>
  /// Класс, описывающий группу фигур
  /// </summary>
  public sealed class CGroupObject : CGraphicObject
  {
    internal override bool InitializeLocationService()
    {
      base.InitializeLocationService();

      return true;
    }
    /// <summary>
    /// A group has no placement points of its own and no toolbar placement.
    /// </summary>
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

    /// <summary>
    /// Добавить в группу фигуру
    /// </summary>
    /// <param name="obj">Объект, который будет добавлен в группу</param>
    public void AddObject(CGraphicObject obj)
    {

      // Objects of type CDoingDiscriber are never grouped. Only objects the manager currently
      // holds can join, and they are taken out of the manager so that they are owned by the group
      // alone.
      if (obj is CDoingDiscriber) return;
      if (Manager.IsObjectPresents(obj) == false) return;
      Manager.RemoveObject(obj);
      ChildsList.Add(obj);
      CalcRect();
    }


    /// <summary>
    /// Passes the group's selection state to every member.
    /// </summary>
    private void CGroupObject_OnSelect()
    {
      for (int i = 0; i < ChildsList.Count; i++)
      {
        CGraphicObject oo = ChildsList[i];
        oo.Select = Select;
      }
    }

    public CGroupObject(): base()
    {
      //присваиваем уникальный номер объекту
      int ObjectNumber = StartObjectsNumber;
      // The group takes the next number from the shared counter, as every object does.
      StartObjectsNumber++;
      this.ObjectNumber = (uint)ObjectNumber;
      OnSelect += CGroupObject_OnSelect;
    }


    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="man">Менеджер объектов, управляющий инициализируемым объектом</param>
    public CGroupObject(CGraphObjectsManager man) : this()
    {
      Initialize(man);

    }


    #region Методы


    /// <summary>
    /// Инициализация группы
    /// </summary>
    /// <param name="manager">Объект, который будет управлять всеми объектами на рисунке</param>
    public override void Initialize(CGraphObjectsManager manager)
    {
      // The base Initialize is not called here.
      _Manager = manager;
      Name = "Group";
    }


    /// <summary>
    /// Прорисовка
    /// </summary>
    /// <param name="g">Поверхность для рисования</param>
    public override void Draw(Graphics g)
    {
      if (!Visible) return;
      for (int i = 0; i < this.ChildsList.Count; i++)
      {
        // Members are drawn from last to first.
        CGraphicObject o = this.ChildsList[this.ChildsList.Count - 1 - i];
        o.Draw(g);


      }
    }

    /// <summary>
    /// перемещение объекта
    /// </summary>
    /// <param name="p">Куда перемещать объект</param>
    public override void MoveTo(LogicalPoint p)
    {
      RectangleF r1 = ObjectRectangle;

      // Each member keeps its offset from the group's corner. A member at (120,40) in a group at
      // (100,30) that is moved to (0,0) ends up at (20,10).
      for (int i=0; i< ChildsList.Count; i++)
      {
        CGraphicObject o = ChildsList[i];
        RectangleF rc = o.ObjectRectangle;
        o.MoveTo(new LogicalPoint((rc.Left - r1.Left) + p.X, (rc.Top - r1.Top) + p.Y));
      }
      CalcRect();
    }




    /// <summary>
    /// Проверить точку на принадлежность объекту
    /// </summary>
    /// <param name="pt">Точка</param>
    /// <returns>Если точка принадлежит объекту - объект, если не принадлежит объекту - null</returns>
    public override object IsPointInObject(LogicalPoint pt)
    {
      for (int i = 0; i < ChildsList.Count; i++)
      {
        // Any member hit, whether the member itself or one of its drag points, reports the group
        // as the hit.
        if (ChildsList[i].IsPointInObject(pt) is CGraphicObject || ChildsList[i].IsPointInObject(pt) is CDragablePoint)
          return this;
      }
      return null;
    }

    /// <summary>
    /// Скопировать объект
    /// </summary>
    /// <param name="obj">Объект, который будет скопирован в данный объект</param>
    public override void DoCloneFrom(object obj)
    {
      base.DoCloneFrom(obj);
    }

    /// <summary>
    /// Определить габариты прямоугольника объекта
    /// </summary>
    public override void CalcRect()
    {

      // The bounds start at opposite extremes. With no visible members, they stay that way and the
      // resulting rectangle is meaningless.
      double minx = 9.99999999999E+11;
      double maxx = -minx;

      double miny = 9.99999999999E+11;
      double maxy = -miny;

      for (int i = 0; i < ChildsList.Count; i++)
      {
        ChildsList[i].CalcRect();

        // Every member is recalculated, but hidden members do not widen the bounds.
        if (ChildsList[i].Visible == false) continue;

        if (ChildsList[i].ObjectRectangle.Left < minx) minx = ChildsList[i].ObjectRectangle.Left;
        if (ChildsList[i].ObjectRectangle.Top < miny) miny = ChildsList[i].ObjectRectangle.Top;
        if (ChildsList[i].ObjectRectangle.Right > maxx) maxx = ChildsList[i].ObjectRectangle.Right;
        if (ChildsList[i].ObjectRectangle.Bottom > maxy) maxy = ChildsList[i].ObjectRectangle.Bottom;
      }

      ObjectRectangle = new RectangleF((float)(int)minx, (float)(int)miny, (float)((int)maxx - (int)minx),
                                   (float)((int)maxy - (int)miny));
    }

    /// <summary>
    /// Сохранить группу в файл
    /// </summary>
    /// <param name="sw">Поток записи</param>
    public override bool SaveTo(StreamWriter sw)
    {
      // Members are written before the group, so that the group line can refer to their numbers,
      // which are already known when it is read.
      for (int i = 0; i < ChildsList.Count; i++)
        ChildsList[i].SaveTo(sw);
      return base.SaveTo(sw);
    }

    /// <summary>
    /// Сохранить дополнительные параметры
    /// </summary>
    /// <param name="sw">Поток записи</param>
    /// <returns>удачно ли сохранен объект</returns>
    protected override bool SaveOwnedParameters(StreamWriter sw)
    {
      string objNumbers = "";
      for (int i = 0; i < ChildsList.Count; i++)
        objNumbers = objNumbers + ChildsList[i].ObjectNumber.ToString() + (i==ChildsList.Count - 1?"":" ");
      sw.WriteLine("#ObjectsNumbers = " + objNumbers);
      return true;
    }

    /// <summary>
    /// Обработать параметры объекта, считанные из файла
    /// </summary>
    /// <param name="ParamName">ключевое слово</param>
    /// <param name="sValue">значение</param>
    protected override void HandleParameters(string ParamName, string sValue)
    {
      string nc = string.Empty;
      List<int> numbers;
      int pos;
      switch (ParamName)
      {
        case "#ObjectsNumbers":
          nc = ""; numbers = new List<int>();
          // Splits on single spaces. Two spaces in a row produce an empty item, and int.Parse then
          // throws.
          while (true)
          {
            pos = sValue.IndexOf(' ');
            if (pos < 0 && sValue.Length == 0) break;
            if (pos < 0)
            {
              nc = sValue.Substring(0, sValue.Length);
              sValue = sValue.Remove(0, sValue.Length );
            }
            else
            {
              nc = sValue.Substring(0, pos);
              sValue = sValue.Remove(0, pos + 1);
            }
            numbers.Add(int.Parse(nc));
          }
          // The manager gathers the listed objects into this group.
          Manager.OnDoGroup(this, numbers);
          return;
      }
      base.HandleParameters(ParamName, sValue);
    }

    #endregion
  }
}
