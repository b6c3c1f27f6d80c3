/*
 * A graphic object with several states. Each state holds a list of frame objects and a list of
 * memory sections, each section an AND mask with expected result bytes. It draws only the active
 * state's frame, chosen by a shared static counter. Instances register themselves in a static list
 * when built, and one of them can be made the static active discriminator. Saving writes the frame
 * objects first and then a line-based record of the states. Loading rebuilds the states from those
 * lines in order and pulls the frame objects back out of the graphics manager by their object
 * numbers. Bounds, hit tests and moves cover the frames of every state, not just the active one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using System.Windows.Forms;

namespace NormeVia.DoingDiscriber
{
    public class CDoingDiscriber : CGraphicObject
    {
        private int _ActiveStateIndex = -1;//активный отображаемый стейт(индекс в _DiscribersState)
        private int _DefaultStateIndex = -1;
        /// <summary>
        /// Each entry is one state; its GraphicsObjects are the frames cycled by Draw, held here
        /// after being taken out of the graphics manager.
        /// </summary>
        private List<DiscriberState> _DiscribersState = new List<DiscriberState>();

        public List<DiscriberState> DiscribersState
        {
            get { return _DiscribersState; }
        }
        public CDoingDiscriber()
        {
            this.Name = "DoingDiscriber";
            // Registration matches on Text, so if a listed instance already has the same Text this
            // one stays unlisted and the false result is ignored.
            AddDiscriber(this);
            Visible = true;
        }

        public CDoingDiscriber(CGraphObjectsManager man)
            : this()
        {
            Initialize(man);
            Visible = true;
        }
        public int ActiveStateIndex
        {
            get { return _ActiveStateIndex; }
            set { _ActiveStateIndex = value; }
        }
        public int DefaultStateIndex
        {
            get { return _DefaultStateIndex; }
            set { _DefaultStateIndex = value; }
        }
        /// <summary>
        /// Shared by every instance: Draw takes it modulo the frame count, so one increment moves
        /// all discriminators to their next frame together.
        /// </summary>
        private static UInt64 _AnimateCounter = 0;
        public static UInt64 AnimateCounter
        {
            get { return CDoingDiscriber._AnimateCounter; }
        }
        public static void IncrementAnimateCounter()
        {
            CDoingDiscriber._AnimateCounter++;
        }

        private static List<CDoingDiscriber> _GlobalDiscribersList = new List<CDoingDiscriber>();
        public static CDoingDiscriber GetDoingDiscriber(int i)
        {
            if (i < _GlobalDiscribersList.Count) return _GlobalDiscribersList[i];
            else return null;
        }
        public static CDoingDiscriber GetDoingDiscriber(string name)
        {
            // Linear search by Text returning the first match, or null when none matches.
            for (int i = 0; i < _GlobalDiscribersList.Count; i++)
                if (_GlobalDiscribersList[i].Text == name) return _GlobalDiscribersList[i];
            return null;
        }
        public static int GetDiscribersCount()
        {
            return _GlobalDiscribersList.Count;
        }
        public static bool AddDiscriber(CDoingDiscriber discr)
        {
            if (discr == null) return false;
            // Rejects an instance already in the list, and also one whose Text matches the Text of
            // an instance already listed.
            if (_GlobalDiscribersList.Contains(discr) || ((discr != null) && (GetDoingDiscriber(discr.Text) != null))) return false;
            else
            {
                _GlobalDiscribersList.Add(discr);
                return true;
            }
        }
        public static void RemoveDiscriber(string s)//удаляем именно этот ДД указанный в параметре
        {
            // A name with no match gives null here, which the overload below simply ignores.
            RemoveDiscriber(GetDoingDiscriber(s));
        }
        public static void RemoveDiscriber(CDoingDiscriber discr)
        {
            if (discr == null) return;
            if (_GlobalDiscribersList.Contains(discr))
            {
                _GlobalDiscribersList.Remove(discr);
                // Also takes the object out of its Manager, which therefore must be set for any
                // listed instance.
                discr.Manager.RemoveObject(discr);
            }
        }
        public static void RemoveAllDiscribers()
        {
            // Only empties the registry; managers keep their objects and ActiveDiscriber is left
            // as it was.
            _GlobalDiscribersList.Clear();
        }

        private static CDoingDiscriber _ActiveDiscriber = null;//активный дискриминатор. если null - значит к графическому процессору не прикреплен ни один дискриминатор

        public static CDoingDiscriber ActiveDiscriber
        {
            get { return CDoingDiscriber._ActiveDiscriber; }
        }

        public static void Activate(CDoingDiscriber dd)
        {
            _ActiveDiscriber = dd;
        }
        public void Activate()
        {
            _ActiveDiscriber = this;
        }
        #region ReadWriteToTextFile

        /// <summary>
        /// Frame objects of every state are written before base.SaveTo, so they come earlier in the
        /// stream than the object numbers that refer to them; HandleParameters finds them by number
        /// in the manager when reading.
        /// </summary>
        public override bool SaveTo(System.IO.StreamWriter sw)
        {
            //сохраняем объекты, из которых строим дискриминатор
            for (int i = 0; i < DiscribersState.Count; i++)
            {
                for (int j = 0; j < DiscribersState[i].GraphicsObjects.Count; j++)
                    DiscribersState[i].GraphicsObjects[j].SaveTo(sw);
            }
            return base.SaveTo(sw);
        }
        protected override bool SaveOwnedParameters(StreamWriter sw)
        {
            //сохраняем состояния дискриминатора - группы объектов и структуру с битовыми масками
            string stemp = "";
            // Per state the record is a #Row=START line, the space-separated ObjectNumber list,
            // then for each memory section its START line, register name and both byte arrays as
            // decimal numbers; frames 3 and 7 give "#ObjectsNumbers = 3 7", a two-byte mask gives
            // "#AndMaskBytes=255 0".
            for (int i = 0; i < DiscribersState.Count; i++)
            {
                sw.WriteLine("#Row=START");
                stemp = "";
                for (int j = 0; j < DiscribersState[i].GraphicsObjects.Count; j++)
                { stemp += DiscribersState[i].GraphicsObjects[j].ObjectNumber.ToString() + (j == DiscribersState[i].GraphicsObjects.Count - 1 ? "" : " "); }
                sw.WriteLine("#ObjectsNumbers = " + stemp);
                for (int j = 0; j < DiscribersState[i].MemMapState.Count; j++)
                {
                    MemMapMaker.SECTIONSTRUCT sec = DiscribersState[i].MemMapState[j];
                    sw.WriteLine("#MemSection=START");
                    sw.WriteLine("#RegName=" + sec.RegName);
                    stemp = "";
                    for (int k = 0; k < sec.AndMaskBytes.Length; k++) stemp += sec.AndMaskBytes[k].ToString() + (k == sec.AndMaskBytes.Length - 1 ? "" : " ");
                    sw.WriteLine("#AndMaskBytes=" + stemp);
                    stemp = "";
                    for (int k = 0; k < sec.ResultBytes.Length; k++) stemp += sec.ResultBytes[k].ToString() + (k == sec.ResultBytes.Length - 1 ? "" : " ");
                    sw.WriteLine("#ResultBytes=" + stemp);
                }
                // The same value is written after each state, so when loading the last of these
                // lines read sets it.
                sw.WriteLine("#ActiveStateIndex=" + this.ActiveStateIndex.ToString());//активное состояние
            }

            return true;
        }
        /// <summary>
        /// Lines must arrive in the order SaveOwnedParameters writes them: #Row adds a state,
        /// #MemSection adds a section to the latest state, and the other keys fill in the latest
        /// state or section, so a key arriving before its #Row or #MemSection indexes an empty list
        /// and throws. Unknown keys go to the base class.
        /// </summary>
        protected override void HandleParameters(string ParamName, string sValue)
        {
            string snum = "";
            switch (ParamName)
            {
                case "#ObjectsNumbers":
                    snum = "";
                    List<int> objnums = new List<int>();
                    // Splits on single spaces: "3 7 12" yields 3, 7 and 12, and an empty value
                    // yields no numbers; every token must parse as an int, so an empty token
                    // between two spaces throws.
                    while (true)
                    {
                        int i = sValue.IndexOf(' ');
                        if (i < 0 && sValue.Length == 0) break;
                        if (i < 0) { snum = sValue.Substring(0, sValue.Length); sValue = sValue.Remove(0, sValue.Length); }
                        else { snum = sValue.Substring(0, i); sValue = sValue.Remove(0, i); sValue = sValue.Remove(0, 1); }
                        objnums.Add(int.Parse(snum));
                    }
                    DiscriberState ds = DiscribersState[DiscribersState.Count - 1];
                    for (int i = 0; i < objnums.Count; i++)
                    {
                        // The object is found by its number and moved out of the manager into the
                        // latest state, so it belongs to this discriminator from then on.
                        CGraphicObject obj = this.Manager.ObjectByItselfNumber(objnums[i]);
                        this.Manager.RemoveObject(obj);
                        ds.GraphicsObjects.Add(obj);
                    }
                    return;
                case "#Row":
                    {
                    DiscriberState discstate = new DiscriberState();
                    DiscribersState.Add(discstate);
                    return;
                    }
                case "#MemSection":
                    {
                    DiscriberState discstate = DiscribersState[DiscribersState.Count - 1];
                        MemMapMaker.SECTIONSTRUCT tt = new MemMapMaker.SECTIONSTRUCT();
                    discstate.MemMapState.Add(tt);
                    return;
                    }
                case "#RegName":
                {
                    DiscriberState discstate = DiscribersState[DiscribersState.Count - 1];
                    MemMapMaker.SECTIONSTRUCT tt = discstate.MemMapState[discstate.MemMapState.Count - 1];
                    tt.RegName = sValue;
                    return;
            }
                case "#AndMaskBytes":
                {
                    DiscriberState discstate = DiscribersState[DiscribersState.Count - 1];
                    MemMapMaker.SECTIONSTRUCT tt = discstate.MemMapState[discstate.MemMapState.Count - 1];
                    snum = "";
                    List<byte> bts = new List<byte>();
                    // Same single-space splitting as for object numbers, with each token parsed as
                    // a byte, so values must lie between 0 and 255.
                    while (true)
                    {
                        int i = sValue.IndexOf(' ');
                        if (i < 0 && sValue.Length == 0) break;
                        if (i < 0) { snum = sValue.Substring(0, sValue.Length); sValue = sValue.Remove(0, sValue.Length); }
                        else { snum = sValue.Substring(0, i); sValue = sValue.Remove(0, i); sValue = sValue.Remove(0, 1); }
                        bts.Add(byte.Parse(snum));
                    }
                    tt.AndMaskBytes = bts.ToArray();
                    return;
            }
                case "#ResultBytes":
                {
                    DiscriberState discstate = DiscribersState[DiscribersState.Count - 1];
                    MemMapMaker.SECTIONSTRUCT tt = discstate.MemMapState[discstate.MemMapState.Count - 1];
                    snum = "";
                    List<byte> bts = new List<byte>();
                    while (true)
                    {
                        int i = sValue.IndexOf(' ');
                        if (i < 0 && sValue.Length == 0) break;
                        if (i < 0) { snum = sValue.Substring(0, sValue.Length); sValue = sValue.Remove(0, sValue.Length); }
                        else { snum = sValue.Substring(0, i); sValue = sValue.Remove(0, i); sValue = sValue.Remove(0, 1); }
                        bts.Add(byte.Parse(snum));
                    }
                    tt.ResultBytes = bts.ToArray();
                    return;
            }
                case "#ActiveStateIndex":
                    this.ActiveStateIndex = int.Parse(sValue);
                    return;
            }
            base.HandleParameters(ParamName, sValue);
        }
        #endregion

        #region ObjectAbstractMethods

        /// <summary>
        /// Draws one frame of the active state only: with 3 frames and AnimateCounter 7 the frame
        /// is 7 % 3 = 1; an index of -1 or an empty state draws nothing.
        /// </summary>
        public override void Draw(Graphics g)
        {
            if (ActiveStateIndex != -1)//если активное состояние указано
            if (DiscribersState[ActiveStateIndex].GraphicsObjects.Count != 0)
            DiscribersState[ActiveStateIndex].GraphicsObjects[(int)(AnimateCounter % (UInt64)DiscribersState[ActiveStateIndex].GraphicsObjects.Count)].Draw(g);
        }

        /// <summary>
        /// Hit-tests the frames of every state, not only the shown one, and returns this
        /// discriminator rather than the frame that was hit.
        /// </summary>
        public override object IsPointInObject(LogicalPoint pt)
        {
            for (int i=0;i<DiscribersState.Count;i++)
                for (int j = 0; j < DiscribersState[i].GraphicsObjects.Count; j++)
                    if (DiscribersState[i].GraphicsObjects[j].IsPointInObject(pt) is CGraphicObject
                    || DiscribersState[i].GraphicsObjects[j].IsPointInObject(pt) is CDragablePoint)
                return this;
            return null;
        }

        public override void CalcRect()
        {
            // Width and height start negative; with no frames in any state this inverted rectangle
            // is what ObjectRectangle receives.
            RectangleF rnow = new RectangleF(1e+09f, 1e+09f, -1e+09f, -1e+09f);
            for (int i = 0; i < DiscribersState.Count; i++)
                for (int j = 0; j < DiscribersState[i].GraphicsObjects.Count; j++)
            {
                RectangleF rnown = DiscribersState[i].GraphicsObjects[j].ObjectRectangle;
                // The first frame replaces the inverted start; each later one widens the union.
                rnow = rnow.Width < 0 ? rnown : RectangleF.Union(rnow, rnown);
            }
            ObjectRectangle = rnow;
        }
        /// <summary>
        /// Shifts every frame of every state so the union's top-left lands on p while each frame
        /// keeps its offset from it: with r.Left 10, a frame at Left 30 and p.X 100, the frame goes
        /// to 120.
        /// </summary>
        public override void MoveTo(LogicalPoint p)
        {
            RectangleF r = ObjectRectangle;
            for (int i = 0; i < DiscribersState.Count; i++)
                for (int j = 0; j < DiscribersState[i].GraphicsObjects.Count; j++)
            {
                CGraphicObject obj = DiscribersState[i].GraphicsObjects[j];
                RectangleF rnow = obj.ObjectRectangle;
                obj.MoveTo(new LogicalPoint(rnow.Left - r.Left + p.X, rnow.Top - r.Top + p.Y));
            }
            // Rebuilds the union from the moved frames.
            CalcRect();
        }
        #endregion
    }
}
