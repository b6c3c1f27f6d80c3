/*
 * Base document holding the frames that show it, a modified flag, a guid, a name, a title and
 * virtual hooks for subclasses. The constructor registers the document with
 * CWinApp.App.DocManager, so the application object must exist first. Frames join through AddFrame
 * while they initialize and leave through RemoveFrame when disposed; losing the last frame removes
 * the document from the manager. PreActivate switches the manager's active document, calling
 * Deactivate on the old one and Activate on the new.
 */
using System;
using System.Collections;
using System.Windows.Forms;


namespace DalreVia
{
    public class CDocument
    {
        protected ArrayList  m_vFrames;
        protected bool       m_bModified;
        protected Guid       m_guid;
        protected string     m_sName ;
        protected string     m_sTitle;
      

        public bool IsModify()
        {
            return m_bModified;
        }//IsModify
        public void SetModifyFlag(bool bVal)
        {
            m_bModified = bVal;
        }

        public Guid guid
        {
            set
            {
                m_guid = value;
            }
            get
            {
                return m_guid;
            }

        }
 
        public static CDocument GetActiveDocument()
        {
            return CWinApp.App.DocManager.ActiveDocument;
        }//GetActiveDocument


       //Поле доступно для записи и чтения
        //-----------------------------------------
        public string Name {
            get
            {
                return m_sName;
            }
            set
            {
                this.m_sName = value;
            }
        }

       //Поле доступно для записи и чтения
        //-----------------------------------------
        public string Title 
        {
            get
            {
                return m_sTitle;
            }
            set
            {
                this.m_sTitle = value;
            }
        }


        public virtual bool SaveState()
        {
            return true;
        }//SaveState()


        public virtual bool LoadState()
        {
            return true;
        }//LoadState()


         public void PreActivate(CChildFrame frmSender)
        {
            // Already-active documents skip this, so switching among frames of one document does
            // not rerun Activate.
            if (CDocument.GetActiveDocument() != this)
            {
                if(CDocument.GetActiveDocument() != null)
                    CDocument.GetActiveDocument().Deactivate(null);

                // Set before Activate so that IsActive is already true inside the hook.
                CWinApp.App.DocManager.ActiveDocument = this;
                Activate(frmSender);
            }
        }//PreActivate


        public virtual void Activate(CChildFrame frmSender)
        {

        }//Activate


        public virtual void Deactivate(CChildFrame frmSender)
        {

        }//Deactivate

        public bool IsActive()
        {
           return (CDocument.GetActiveDocument() == this);
        }//IsActive

        public virtual bool OnCreate()
        {
   
            return true;
        }//OnCreate()

        public virtual bool OnDestroy()
        {
  
            return true;
        }//OnDestroy()

        public virtual void OnAddFrame(CChildFrame frm)
        {

        }//OnAddFrame(ChildFrame frm)

        public virtual void OnRemoveFrame(CChildFrame frm)
        {

        }//OnRemoveFrame(CChildFrame frm)

        protected bool IsFramePresent(CChildFrame frm)
        {
            int index = m_vFrames.IndexOf(frm);
            if (index >= 0) return true;
            return false;
        }//IsFramePresent


        public void AddFrame(CChildFrame frm)
        {
            if (IsFramePresent(frm)) return;
 
            m_vFrames.Add(frm);

            OnAddFrame(frm);
        }//AddFrame

        public void RemoveFrame(CChildFrame frm)
        {
            if(IsFramePresent(frm))
            {
                // OnRemoveFrame runs while the frame is still in the list.
                OnRemoveFrame(frm);
      
                m_vFrames.Remove(frm);        
            }

            // Checked even when the frame was not present, so the call also removes a document
            // that has no frames.
            if (m_vFrames.Count == 0)
                CWinApp.App.DocManager.RemoveDocument(this);
        }//RemoveFrame


        public virtual bool UpdateAllViews(CChildFrame frmSender)
        {
            IEnumerator etor = m_vFrames.GetEnumerator();
            while (etor.MoveNext())
            {
                CChildFrame frm = (CChildFrame)etor.Current;

                // The sender is skipped because it started the change; every other frame repaints
                // its view.
                if (frm != frmSender)
                {
                    frm.UpdateSelfViews();
                }
            }

            return true;
        }//UpdateAllViews

        public CChildFrame GetFrame(Guid g)
        {
            CChildFrame frmReq = null;
            IEnumerator etor = m_vFrames.GetEnumerator();
            while (etor.MoveNext())
            {
                CChildFrame frm = (CChildFrame)etor.Current;

                if(frm.guid == g)
                {
                    return frm;
                }
            }

            // Null when no frame has this guid.
            return frmReq;
        }//GetFrame


        public Control GetView(Guid g)
        {
            Control view = null;
            CChildFrame frm = GetFrame(g);
            if (frm != null)
                view = frm.View;

            return view;
        }

        public CDocument()
        {
            m_vFrames = new ArrayList();
            m_bModified = false;
            // Needs CWinApp.App to exist, or this line throws.
            CWinApp.App.DocManager.AddDocument(this);

        }//CDocument()

        public virtual void Close(CChildFrame frmSender)
        {
            // Iterates over a copy because disposing a frame runs RemoveFrame, which changes
            // m_vFrames; the sender frame stays open.
            IEnumerator etor = new ArrayList(m_vFrames).GetEnumerator();
            while (etor.MoveNext())
            {
                CChildFrame frm = (CChildFrame)etor.Current;

                if(frm != frmSender)
                {
                    frm.Dispose();
                }
            }
        }//Close()
    }//class CDocument
}
