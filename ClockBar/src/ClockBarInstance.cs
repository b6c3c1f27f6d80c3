/*
 * Shows a clock in a docked bar at the bottom of the main window. InitInstance builds a colored
 * bar holding a bold white label sized to fit a time string, registers the bar with the main
 * frame, shows the time at once, and then starts a one-second timer whose ticks rewrite the label
 * through DoShowClock. ExitInstance disposes the bar and clears the reference.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using SCADATools;
using DalreVia;
using GarraLio;

namespace ClockBar
{
    public partial class ClockBarInstance : ExternalObject
    {
        private CSCADAApp App
        {
            get
            {
                // The cast throws InvalidCastException if the global application object is not a
                // CSCADAApp.
                return (CSCADAApp) CWinApp.App;
            }
        }

        private CSCADAMainFrame MainFrame
        {
            get
            {
                return (CSCADAMainFrame) App.MainWnd;
            }
        }

        public ClockBarInstance()
        {
            _Path = "";
        }

        #region Свойства
        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }
        #endregion



        #region Переопределяемые методы ExternalObject

        public override Guid GetGuid()
        {
            return new Guid("7331b848-8de8-4894-b136-af13f3a975f0");
        }

        public override Image GetImage()
        {
            return null;
        }

        public override string GetName()
        {
            return CLanguageSupport._G("Clock");
        }

        public override bool InitInstance()
        {
            _toolStrip = new DockedControl();
            _toolStrip.Visible = true;
            _ClockItem = new Label();
            _ClockItem.Visible = true;
            _ClockItem.Font = new Font("Arial Cyr", 15, FontStyle.Bold);
            Graphics gr = _ClockItem.CreateGraphics();
            // The label is sized from a sample eight-character string in its own font, so the
            // measuring must follow the font assignment.
            SizeF sz = gr.MeasureString("XX:XX:XX", _ClockItem.Font);
            // Measured floats are truncated: 101.7 by 24.4 gives a 101 by 27 label, with 3 pixels
            // added to the height.
            _ClockItem.Size = new Size((int)sz.Width, (int)sz.Height + 3);
            _ClockItem.ForeColor = Color.White;
            _ClockItem.BackColor = Color.Transparent;
            _ClockItem.TextAlign = ContentAlignment.MiddleCenter;
            _toolStrip.ForeColor = Color.White;
            _toolStrip.BackColor = Color.RoyalBlue;

            _toolStrip.Add(_ClockItem);
            MainFrame.AddControl2ToolStripContainer(_toolStrip, enmDockSite.Bottom, new Guid("f92df6a8-6704-4fce-b5ca-2a8cd83ed133"));

            // Filling the label now keeps it from staying blank until the first tick, one second
            // later.
            this.DoShowClock(null, null);
            _SecondTimer = new Timer();
            _SecondTimer.Tick += new EventHandler(DoShowClock);
            _SecondTimer.Interval = 1000;
            _SecondTimer.Start();

            return true;
        }

        public override void ExitInstance()
        {
            // This guard lets ExitInstance run before InitInstance, or run twice, without
            // disposing the bar again.
            if (this._toolStrip != null && !this._toolStrip.IsDisposed)
            {
                _toolStrip.Dispose();
            }
            _toolStrip = null;
        }

        #endregion

        #region Другие внутренние методы


        private void DoShowClock(Object o, EventArgs ea)
        {
            // The text follows the current culture's long time pattern.
            _ClockItem.Text = DateTime.Now.ToLongTimeString();
        }

        #endregion
    }
}
