/*
 * Ties a control to a background worker that starts as soon as the manager is built. The
 * constructor subscribes to the control's mouse enter and leave events and starts the worker,
 * whose DoWork loops without end and sleeps 25 ms on each pass. The ProgressChanged handler builds
 * a Region from an empty GraphicsPath.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace NormeVia
{
    public class PictureFormManager
    {
        Control _Ctl = null;
        BackgroundWorker _bgw = new BackgroundWorker();
        PictureForm _pform = new PictureForm();

        int operation_counter = 0;

        bool bStop = false;
        bool bStart = false;

        enum enmMousePositionEvent
        { 
            Enter,
            Leave,
            None
        }

        private enmMousePositionEvent MousePositionEvent;

        Point MousePos;

        /// <summary>
        /// ctl must be non-null, and its events are wired before RunWorkerAsync starts the loop.
        /// </summary>
        public PictureFormManager(Control ctl)
        {
            this._Ctl = ctl;
            this._Ctl.MouseEnter += new EventHandler(ctl_MouseEnter);
            this._Ctl.MouseLeave += new EventHandler(ctl_MouseLeave);
            this._bgw = new BackgroundWorker();
            this._bgw.ProgressChanged += new ProgressChangedEventHandler(this._bgw_ProgressChanged);
            this._bgw.DoWork += new DoWorkEventHandler(this.bgw_DoWork);
            this._bgw.RunWorkerAsync();
        }

        private void ctl_MouseEnter(object sender, EventArgs e)
        {
        }

        private void ctl_MouseLeave(object sender, EventArgs e)
        {
        }




        #region 工作线程

        private void _bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            GraphicsPath path = new GraphicsPath();
            Region region = new Region(path);
        }

        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            // This local counter hides the field of the same name, which the loop does not touch.
            int operation_counter = 0;
            while (true)
            {
                System.Threading.Thread.Sleep(25); // 每25ms渲染控件数据变化　
            }
        }



        #endregion

    }
}
