/*
 * Application singleton. The constructor stores the instance in a static field and throws if one
 * already exists, making CWinApp.App the shared route to the document manager, prompt manager,
 * directories and main window. Run shows a language dialog and then calls InitInstance. It runs
 * the message loop on MainWnd when one is set and finishes with ExitInstance. A static field
 * records which operating system the program runs under.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace DalreVia
{
    public class CWinApp
    {
        public enum enmUnderOS_Running
        {
            Unknown,
            UnderLinux,
            UnderWidows,
            UnderMacOS,
            UnderSolaris,
            UnderFreeBSD,
        }

        static enmUnderOS_Running _UnderOS;
        public static void SetOSRunning(enmUnderOS_Running osr)
        {
            _UnderOS = osr;
        }

        public static enmUnderOS_Running UnderOSRunning
        {
            get
            {
                return _UnderOS;
            }
        }


        private CDirectoryManager _DirectoryManager = new CDirectoryManager();

        protected CMainFrame m_MainWnd;
        protected static CWinApp m_App;
        protected CDocManager m_DocumentManager;
        protected CPromptManager m_PromptManager;

        public CDirectoryManager DirectoryManager
        {
            get { return _DirectoryManager; }
        }  

        public CWinApp()
        {
            if (m_App != null)
            {
                throw new ApplicationException("Application already exists!!!");
            }

            m_App = this;

            // Created before any CDocument can exist, since documents register through
            // App.DocManager in their constructor.
            m_DocumentManager = new CDocManager();
            m_MainWnd = null;
        }//CWinApp()

  
        public virtual void Exit()
        {

        }//Exit

        public virtual bool InitInstance()
        {
            return true;
        }//InitInstance

        public virtual bool ExitInstance()
        {
            if (MainWnd != null && !MainWnd.IsDisposed)
                MainWnd.Close();
            return true;
        }//ExitInstance

  
        public bool Run()
        {
            CrossPlatformRun languageDialog = new CrossPlatformRun();

            // Builds the startup path with a separator and "Language" appended, for example
            // "...\Language" on Windows.
            languageDialog.StartDirectory = String.Format(Application.StartupPath + "{0}Language", Path.DirectorySeparatorChar);
            languageDialog.FileName = "Language.txt";
            // Cancelling returns false without calling InitInstance or ExitInstance.
            if (languageDialog.ShowDialog() == DialogResult.Cancel)
               return false;

            if (!InitInstance())
                return ExitInstance();

            // A subclass must set MainWnd during InitInstance; otherwise no message loop runs and
            // Run returns at once.
            if (MainWnd != null && !MainWnd.IsDisposed)
                Application.Run(MainWnd);


            return ExitInstance();
        }//Run



        public CMainFrame MainWnd
        {
            get { return m_MainWnd; }
            set { m_MainWnd = value; }
        }

        public static CWinApp App
        {
            get { return m_App; }
        }


        public CDocManager DocManager
        {
            get { return m_DocumentManager; }
        }
        public CPromptManager PromptManager
        {
            get { return m_PromptManager; }
        }

        protected bool AddViewAttribute(object va)
        {
            return DocManager.AddViewAttribute(va);
        }

        public CMDIViewAttribute GetViewAttribute(Guid ID)
        {
            return DocManager.GetViewAttribute(ID);
        }


        public virtual void DoUpdateData()
        {

        }

    }//class CWinApp
}
