/*
 * CPrompt holds a control's hover-prompt settings (text, delay and showing time) together with the
 * delegates the manager attaches to that control. CPromptManager maps each attached control to its
 * CPrompt and subscribes to the control's mouse and Disposed events. On mouse enter it copies the
 * prompt text into one shared prompt window and starts a timer with the prompt's delay; on leave
 * it stops the timer and hides the window. Mouse moves record the pointer in screen coordinates.
 * Attach and Detach reach the manager through CWinApp.App.PromptManager.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;

namespace DalreVia
{

    public class CPrompt
    {

        protected int m_ShowingTime = -1;
        /// <summary>
        /// Used as the timer interval in milliseconds, so the default is one second.
        /// </summary>
        protected int m_TimeToShow = 1000;
        protected Control m_UserControl;
        protected String m_Text = "";

        /// <summary>
        /// The delegates are stored so RemoveControl can unsubscribe the same handlers that
        /// AddControl subscribed.
        /// </summary>
        private EventHandler m_MouseEnterHandler;
        private EventHandler m_MouseLeaveHandler;
        private MouseEventHandler m_MouseMoveHandler;
        private EventHandler m_DisposeHandler;


        public CPrompt()
        {
           
        }//CPrompt() 


        public bool Attach(Control ctrl)
        {
            // Returns false when the control is already attached.
            return CWinApp.App.PromptManager.AddControl(ctrl, this);
        }

        public void Detach(Control ctrl)
        {
           CWinApp.App.PromptManager.RemoveControl(ctrl);
        }


        public int ShowingTime 
        {
            get
            {
                return m_ShowingTime;
            }
            set
            {
                m_ShowingTime = value;
            }
        }

        public int TimeToShow
        {
            get
            {
                return m_TimeToShow;
            }
            set
            {
                m_TimeToShow = value;
            }
        }

        public Control UserControl
        {
            get
            {
                return m_UserControl;
            }
            set
            {
                m_UserControl = value;
            }
        }
        public String Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
            }
        }

        public EventHandler MouseEnterHandler
        {
            set
            {
                m_MouseEnterHandler = value;
            }
            get
            {
                return m_MouseEnterHandler;
            }
        }

        public EventHandler MouseLeaveHandler
        {
            set
            {
                m_MouseLeaveHandler = value;
            }
            get
            {
                return m_MouseLeaveHandler;
            }
        }

        public MouseEventHandler MouseMoveHandler
        {
            set
            {
                m_MouseMoveHandler = value;
            }
            get
            {
                return m_MouseMoveHandler;
            }
        }

        public EventHandler DisposeHandler
        {
            set
            {
                m_DisposeHandler = value;
            }
            get
            {
                return m_DisposeHandler;
            }
        }

    }//class CPrompt

    //Class prompt manager client control(s) manage
    public class CPromptManager
    {
        private CPromptWnd m_PromptWnd;
        private Hashtable m_ControlsMap;
        private System.Timers.Timer m_Timer;

        private ElapsedEventHandler m_TimerEventHandler;
        private Point MousePoint;

        public CPromptManager()
        {
            //Create controls map
            m_ControlsMap = new Hashtable();


            //Create timer
            m_Timer = new System.Timers.Timer();

            //Create prompt window

            m_PromptWnd = new CPromptWnd();
            m_PromptWnd.CreateControl();
            m_PromptWnd.Visible = true;
            m_PromptWnd.Visible = false;

            m_TimerEventHandler = new ElapsedEventHandler(OnTimer);
            m_Timer.Elapsed += m_TimerEventHandler;

            //Disable timer
            m_Timer.Enabled = false;


        }//CPromptManager()

      

        //Access members...

        private CPromptWnd PromptWnd
        {
            set
            {
                m_PromptWnd = value;
            }
            get
            {
                return m_PromptWnd;
            }
        }

        private Control m_ActiveControl;
        private Control ActiveControl 
        {
            set
            {
                m_ActiveControl = value;
            }
            get
            {
                return m_ActiveControl;
            }
        }
        private bool m_bTimeToShow;
        private bool bTimeToShow
        {
            set
            {
                m_bTimeToShow = value;
            }
            get
            {
                return m_bTimeToShow;
            }
        }

        public bool AddControl(Control ctrl, CPrompt attr)
        {
            CPrompt castr = null;
            // The Hashtable indexer returns null for a missing key, so null means the control is
            // not yet attached; Add would throw on a duplicate.
            castr = (CPrompt)m_ControlsMap[ctrl];
            if (castr != null)
                return false;
            
            m_ControlsMap.Add(ctrl, attr);

            attr.MouseEnterHandler = new EventHandler(OnMouseEnter);
            attr.MouseLeaveHandler = new EventHandler(OnMouseLeave);
            attr.MouseMoveHandler = new MouseEventHandler(this.OnMouseMove);
            attr.DisposeHandler = new EventHandler(OnDisposedCtrl);

            ctrl.MouseEnter += attr.MouseEnterHandler;
            ctrl.MouseLeave += attr.MouseLeaveHandler;
            ctrl.MouseMove += attr.MouseMoveHandler;
            // Disposal runs OnDisposedCtrl, which detaches the control, so disposed controls leave
            // the map.
            ctrl.Disposed += attr.DisposeHandler;
            

            return true;

        }//AddControl()


        public void RemoveControl(Control ctrl)
        {
            CPrompt castr = null;
            castr = (CPrompt)m_ControlsMap[ctrl];
            if (castr == null)
                return;

            ctrl.MouseEnter -= castr.MouseEnterHandler;
            ctrl.MouseLeave -= castr.MouseLeaveHandler;
            ctrl.MouseMove -= castr.MouseMoveHandler;
            ctrl.Disposed -= castr.DisposeHandler;


            m_ControlsMap.Remove(ctrl);

        }//RemoveControl()

        //Organize handlers...
        protected void OnMouseEnter(Object sender, EventArgs e)
        {
            CPrompt castr = null;
            // Events from controls that are no longer in the map are ignored.
            castr = (CPrompt)m_ControlsMap[sender];
            if (castr == null)
                return;

            //Set active control
            ActiveControl = (Control)sender;    

            //Copy text from control to prompt
            PromptWnd.Text = castr.Text;

            //Start timer
            m_Timer.Interval = castr.TimeToShow;
            m_Timer.Enabled = true;
            bTimeToShow = true;

        }//OnMouseEnter()

        protected void OnMouseLeave(Object sender, EventArgs e)
        {
            // Leave events are not checked against the map, and any leave stops the timer and
            // hides the window.
            ActiveControl = null;

            m_Timer.Enabled = false;

            PromptWnd.Visible = false;


        }//OnMouseLeave()


        protected void OnMouseMove(Object sender, MouseEventArgs e)
        {
            Control ctrl = (Control)sender;

            MousePoint.X = e.X;
            MousePoint.Y = e.Y;
            // Converts the control-relative position into screen coordinates.
            MousePoint = ctrl.PointToScreen(MousePoint);
 
        }//OnMouseMove()


        /// <summary>
        /// The timer has no SynchronizingObject, so Elapsed is raised on a thread-pool thread, not
        /// on the UI thread.
        /// </summary>
        protected void OnTimer(Object sender, ElapsedEventArgs e)
        {
        }

        protected void OnDisposedCtrl(Object sender, EventArgs e)
        {
            RemoveControl((Control)sender);
        }


    }//class CPromptManager

}
