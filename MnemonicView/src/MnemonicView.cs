/*
 * Shows a mnemonic diagram, loaded from a model file, on a double-buffered panel, and keeps its
 * indicators in step with the SCADA memory map. OnCreateControl loads the graphics manager and
 * resolves each register name to a section index, then subscribes to the application's alarm
 * event. Each alarm tick drives the sound state machine through DoAlert. On the falling phase it
 * also advances animation, picks each describer's active state from memory tests in
 * HasBeenUpdatedMemory, and repaints. OnPaint scales and centres the model rectangle inside the
 * client area.
 */
using System;
using System.IO.Ports;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using DalreVia;

using SCADATools;
using NormeVia;
using NormeVia.DoingDiscriber;
using System.Drawing.Drawing2D;

namespace MnemonicView
{
    public class MnemonicView : Panel
    {
        /// <summary>
        /// Holds designer components and is disposed in Dispose(bool).
        /// </summary>
        System.ComponentModel.Container components = null;
        /// <summary>
        /// Names the model file, looked up in the "ModelsDir" directory by OnCreateControl; a
        /// subclass overrides it to show another diagram.
        /// </summary>
        protected virtual string MnemonicName
        {
            get
            {
                return "mnemonic.m2d";
            }
        }
        protected bool m_bBlinkValue = false;
        protected bool bBlink
        {
            get { return m_bBlinkValue; }
            set { m_bBlinkValue = value; }
        }
        ArrayList _BlinkArray = new ArrayList();
        protected NormeVia.CGraphObjectsManager gManager = null;
        /// <summary>
        /// Reads the application object through an as-cast, so a host that is not a CSCADAApp gives
        /// a NullReferenceException here; the next two properties work the same way.
        /// </summary>
        protected FXMemoryMap MemoryMap
        {
            get
            {
                return (CWinApp.App as CSCADAApp).MemoryMap;
            }
        }
        protected CSoundManager SoundManager
        {
            get
            {
                return (CWinApp.App as CSCADAApp).SoundManager;
            }
        }
        protected CDirectoryManager DirectoryManager
        {
            get
            {
                return (CWinApp.App as CSCADAApp).DirectoryManager;
            }
        }
        public MnemonicView()
        {
            InitializeComponent();

            // The fixed GUID is passed to the application's ExternalObjectByGuid before any other
            // setup.
            System.Guid myGuid = new System.Guid("1276f3eb-e112-471d-943c-4d46a18e3b42");

            App.ExternalObjectByGuid(myGuid);

            Color c = new Color();
            // Создаем фоновую картинку
            c = Color.FromArgb(130, 130, 130);

            // If the bitmap is missing or unreadable the exception is swallowed and only the gray
            // BackColor set below remains.
            try
            {
                Bitmap b = new Bitmap(DirectoryManager.FilePath("PicturesDir", "Plastmass.bmp"));
                BackgroundImage = b;
            }
            catch
            {
            }

            BackColor = c;

            // Включаем двойную буферизацию
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            Disposed += new EventHandler(OnDisposed);
            // The enum field starts at its default, Start, so without this call the first DoAlert
            // would begin the looping alert sound.
            StopAlert();
            HasBeenUpdatedMemory(0);
        }
        protected bool FirstAlarmInit = false;
        protected CChildFrame ParentFrame
        {
            get
            {
                // A direct cast, so it throws InvalidCastException when the parent is not a
                // CChildFrame.
                return (CChildFrame)this.Parent;
            }
        }
        protected CDocument Document
        {
            get
            {
                return ParentFrame.Document;
            }
        }
        private void HasBeenUpdatedMemory(Int32 SectionIndex)
        {
            // The bInWork flag stops a nested call from scanning while a scan is running.
            if (bInWork) return;

            try
            {
                bInWork = true;

                // Перебираем, что нужно подымать. Устанавливаем индикаторам состояние
                for (Int32 j = 0; j < CDoingDiscriber.GetDiscribersCount(); j++)
                {
                    // Reset to -1 so that a describer whose states all fail ends with no active
                    // state.
                    CDoingDiscriber.GetDoingDiscriber(j).ActiveStateIndex = -1;
                    for (Int32 i = 0; i < CDoingDiscriber.GetDoingDiscriber(j).DiscribersState.Count; i++)
                    {
                        CDoingDiscriber dd = CDoingDiscriber.GetDoingDiscriber(j);
                        DiscriberState ds = dd.DiscribersState[i];
                        // Starts at 1 so that a state with no memory conditions matches at once.
                        Int32 bool_res = 1;
                        for (Int32 k = 0; k < ds.MemMapState.Count; k++)
                        {
                            Int32 SI = CDoingDiscriber.GetDoingDiscriber(j).DiscribersState[i].MemMapState[k].RegIndex;
                            if (MemoryMap.TestResults(SI,
                                CDoingDiscriber.GetDoingDiscriber(j).DiscribersState[i].MemMapState[k].AndMaskBytes,
                                CDoingDiscriber.GetDoingDiscriber(j).DiscribersState[i].MemMapState[k].ResultBytes))
                            {
                                bool_res = bool_res & 1;
                            }
                            else
                            {
                                // One failed mask test rules out the whole state, so the remaining
                                // conditions are skipped.
                                bool_res = 0;
                                break;
                            }
                        }
                        if (bool_res == 1)
                        {
                            // The first matching state in list order wins; later states are not
                            // tested.
                            CDoingDiscriber.GetDoingDiscriber(j).ActiveStateIndex = i;
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            // Runs after the catch, so an exception partway through still clears the flag but
            // leaves later describers with whatever index they already had.
            bInWork = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                (CWinApp.App as CSCADAApp).AlarmEvent -= new CSCADAApp.AlarmDelegate(OnAlarmEvent);
                // Runs before base.Dispose, which raises Disposed, so the closing sound played by
                // OnDisposed starts after this stop.
                SoundManager.Stop();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }



        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            if (gManager == null)
                return;
            // Guards against re-entrant painting; together with the size check it skips drawing
            // below 50 pixels.
            if (this._bPaintInProgress)
                return;
            if (Width < 50 || Height < 50)
                return;
            this._bPaintInProgress = true;
            base.OnPaint(e);
            Graphics g = e.Graphics;
            GraphicsState gg = g.Save();
            Size SCR = new Size();
            SCR.Width = ClientSize.Width;
            SCR.Height = ClientSize.Height;
            RectangleF Rect = gManager.Rect;
            float ascale = 1;
            // Only shrinks: for a 1000x500 model in an 800x600 client, ascale = 800/1000 = 0.8 and
            // 0.8*500 = 400 fits the height, so 0.8 is kept. A model that already fits keeps 1.
            if (Rect.Width > SCR.Width)
            {
                ascale = (float)SCR.Width / Rect.Width;
                float y = ascale * Rect.Height;
                if (y > SCR.Height)
                    ascale = (float)SCR.Height / Rect.Height;
            }
            else if (Rect.Height > SCR.Height)
            {
                ascale = (float)SCR.Height / Rect.Height;
                float y = ascale * Rect.Width;
                if (y > SCR.Width)
                    ascale = (float)SCR.Width / Rect.Width;

            }

            // Leaves a 4% margin; in the example 0.8 becomes 0.768.
            ascale = ascale * 0.96f;

            float oW = Rect.Width;
            float oH = Rect.Height;

            // The client size expressed in model units, e.g. 800/0.768 ≈ 1041.7 by 600/0.768 ≈
            // 781.3.
            float scrW = (float)SCR.Width / ascale;
            float scrH = (float)SCR.Height / ascale;

            // Centres the model and cancels its origin: X = (1041.7 - 1000)/2 - Left ≈ 20.8 -
            // Left, Y = (781.3 - 500)/2 - Top ≈ 140.6 - Top.
            PointF p = new PointF((scrW - oW) / 2 - Rect.Left, ((scrH - oH) / 2) - Rect.Top);
            gManager.Scale = new PointF(ascale, ascale);
            gManager.TranslatePoint = new Point((int)p.X, (int)p.Y);
            gManager.Draw(g);


            // Restores the transform so the notice text below is drawn in unscaled pixels.
            g.Restore(gg);

            String Str_To_Show = "All rights reserved by Sample Author, 2009 (c),  www.scada-vendor.example";

            Font DiagnosticFont = new Font("Arial", 8, System.Drawing.FontStyle.Bold);

            SizeF sf = g.MeasureString(Str_To_Show, DiagnosticFont);
            // Draws the fixed notice string in black, 10 pixels in from the right edge and 5
            // pixels up from the bottom edge.
            g.DrawString(Str_To_Show, DiagnosticFont,
                new SolidBrush(Color.FromArgb(255, 0, 0, 0)),
                new PointF(this.ClientRectangle.Width - sf.Width - 10, ClientRectangle.Height - sf.Height - 5));

            this._bPaintInProgress = false;
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            CChildFrame Frame = (CChildFrame)this.Parent;
            gManager = new CGraphObjectsManager();
            gManager.Parent = this;
            gManager.SetConverterStringFunction(new NormeVia.CGraphObjectsManager._GfnDelegate(DalreVia.CLanguageSupport._G));
            string FileName = DirectoryManager.FilePath("ModelsDir", MnemonicName);
            // Loads the model and fixes its bounds once with UpdateRect; AlwaysUpdateRect is then
            // turned off, so OnPaint scales against this stored rectangle.
            this.gManager.LoadFrom(FileName);
            this.gManager.ShowGrid = false;
            gManager.HidePoints();
            gManager.UpdateRect();
            gManager.AlwaysUpdateRect = false;

            // Перебираем, что нужно подымать. Устанавливаем индикаторам связь с адресом памяти
            for (Int32 j = 0; j < CDoingDiscriber.GetDiscribersCount(); j++)
            {
                for (Int32 i = 0; i < CDoingDiscriber.GetDoingDiscriber(j).DiscribersState.Count; i++)
                {
                    for (int k = 0; k < CDoingDiscriber.GetDoingDiscriber(j).DiscribersState[i].MemMapState.Count; k++)
                    {
                        // Resolves each register name to a section index once, so
                        // HasBeenUpdatedMemory can test by index on every tick.
                        int Section_Index = MemoryMap.GetSectionIndex(CDoingDiscriber.GetDoingDiscriber(j).DiscribersState[i].MemMapState[k].RegName);
                        CDoingDiscriber.GetDoingDiscriber(j).DiscribersState[i].MemMapState[k].RegIndex = Section_Index;
                    }
                }
            }

            // "подписываемся" на все изменения памяти
            (CWinApp.App as CSCADAApp).AlarmEvent += new CSCADAApp.AlarmDelegate(OnAlarmEvent);
        }

        /// <summary>
        /// The first event with phase false is ignored entirely; after that every event runs
        /// DoAlert, and only the false phase advances animation, re-evaluates states and repaints.
        /// </summary>
        private void OnAlarmEvent(bool phase)
        {
            if (this.FirstAlarmInit == false)
            {
                this.FirstAlarmInit = true;
                if (phase == false)
                    return;
            }
            this.DoAlert();
            if (phase == false)
            {
                // Обновляем анимацию
                CDoingDiscriber.IncrementAnimateCounter();
                HasBeenUpdatedMemory(0);
                this.Invalidate();
            }
        }
        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
        }

        StartAlertState _AlertState;
        /// <summary>
        /// Asks for the looping alert unless it is already playing; the sound starts on the next
        /// DoAlert.
        /// </summary>
        private void RunAlert()
        {
            if (_AlertState == StartAlertState.InWork)
                return;
            _AlertState = StartAlertState.Start;
        }
        /// <summary>
        /// Asks for silence unless it is already silent; the sound stops on the next DoAlert.
        /// </summary>
        private void StopAlert()
        {
            if (_AlertState == StartAlertState.InSleep)
                return;
            _AlertState = StartAlertState.Stop;
        }
        /// <summary>
        /// Acts only on the pending Start or Stop request and moves to InWork or InSleep, so
        /// repeated alarm ticks do not restart or re-stop the sound.
        /// </summary>
        private void DoAlert()
        {
            if (_AlertState == StartAlertState.Start)
            {
                _AlertState = StartAlertState.InWork;
                SoundManager.PlayLooping("Alert");
            }
            else if (_AlertState == StartAlertState.Stop)
            {
                _AlertState = StartAlertState.InSleep;
                SoundManager.Stop("Alert");
            }
        }

        CSCADAApp App
        {
            get
            {
                return (CWinApp.App as CSCADAApp);
            }
        }
        /// <summary>
        /// Has the EventHandler signature: it toggles bBlink and repaints so drawing can alternate
        /// on each call.
        /// </summary>
        protected void DoBlink(Object info, System.EventArgs myEventArgs)
        {
            bBlink = !bBlink;
            this.Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        protected void OnDisposed(Object o, System.EventArgs ea)
        {
            SoundManager.Play("CloseWindow");
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {


            base.OnMouseClick(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
        }

        bool bInWork = false;
        bool _bPaintInProgress = false;

    }


    /// <summary>
    /// Start and Stop are pending requests set by RunAlert and StopAlert; InWork and InSleep record
    /// that DoAlert has carried them out.
    /// </summary>
    enum StartAlertState
    {
        Start,
        Stop,
        InWork,
        InSleep
    }

}
