/*
 * Tracks the open documents, the active document, and the registered view types grouped by
 * document type. m_2DListAttrByDocs is a list of lists. Each inner list holds the view attributes
 * of one document type, and they all share a single document attribute object. CreateChildFrame
 * resolves a view attribute and, when no document is given, creates one by reflection. It then
 * creates the view control, wraps it in a CChildFrame placed in the main window's dock client
 * area, and makes the document active. Documents enter the list through their own constructor and
 * leave when their last frame is removed.
 */
using System;
using System.Collections;
using System.Windows.Forms;


namespace DalreVia
{
    public class CDocManager
    {
        protected ArrayList m_vDocuments;
        protected CDocument m_ActiveDocument;
        protected ArrayList m_2DListAttrByDocs;
 
        public CDocManager()
        {
            m_vDocuments = new ArrayList();
            m_ActiveDocument = null;

            m_2DListAttrByDocs = new ArrayList();
        }


        /// <summary>
        /// Searches every group by view guid alone and returns the first match.
        /// </summary>
        public CMDIViewAttribute GetViewAttribute(Guid g)
        {
            for (int i = 0; i < m_2DListAttrByDocs.Count; i++)
            {
                ArrayList lst = (ArrayList)m_2DListAttrByDocs[i];
                for (int j = 0; j < lst.Count; j++)
                {
                    CMDIViewAttribute att = (CMDIViewAttribute)lst[j];

                    if (att.GetGuid() == g)
                    {
                        return att;
                    }
                }
            }
            return null;
        }//GetViewAttribute(Guid g)

        public CMDIViewAttribute GetViewAttribute(Guid DocGuid, Guid ViewGuid)
        {
            for (int i = 0; i < m_2DListAttrByDocs.Count; i++)
            {
                ArrayList lst = (ArrayList)m_2DListAttrByDocs[i];
                // Inner lists are never empty, because RemoveViewAttribute drops a list instead of
                // emptying it, so the first element's DocAttribute stands for the whole group.
                CMDIViewAttribute camdiva = (CMDIViewAttribute)lst[0];

                if (camdiva.DocAttribute.GetGuid() == DocGuid)
                {
                    for (int j = 0; j < lst.Count; j++)
                    {
                        camdiva = (CMDIViewAttribute)lst[j];
                        if (camdiva.GetGuid() == ViewGuid)
                        {
                            return camdiva;
                        }//if get
                    }
                }//if find document
            }
            return null;
        }//GetViewAttribute(Guid DocGuid, Guid ViewGuid)

        public ArrayList Get2DListAttrByDoc()
        {
            // Only the outer list is copied; the inner lists are shared with the manager.
            return new ArrayList(m_2DListAttrByDocs);
        }


        public bool AddViewAttribute(object AttrInOBJ)
        {
            //Check attribute type
            //---------------------------------------
            if (!(AttrInOBJ is CMDIViewAttribute))
                return false;

            CMDIViewAttribute NewAttr = (CMDIViewAttribute)AttrInOBJ;

            //Check if attribute already there
            //---------------------------------------
            NewAttr = GetViewAttribute(NewAttr.GetGuid());
            if (NewAttr != null)
                return false;

            NewAttr = (CMDIViewAttribute)AttrInOBJ;

            //Check if 2DArray is empty
            //---------------------------------------
            if (m_2DListAttrByDocs.Count == 0)
            {
                ArrayList lstfirst = new ArrayList();
                lstfirst.Add(NewAttr);
                m_2DListAttrByDocs.Add(lstfirst);
                return true;
            }//if (m_2DListAttrByDocs.Count == 0)


            //Check if corrensponding document type already there
            //---------------------------------------
            for (int i = 0; i < m_2DListAttrByDocs.Count; i++)
            {
                ArrayList lst = (ArrayList)m_2DListAttrByDocs[i];
                for (int j = 0; j < lst.Count; j++)
                {
                    CMDIViewAttribute att = (CMDIViewAttribute)lst[j];

                    // Every member of a group shares one document type, so the first element
                    // already decides whether the group matches.
                    if (att.DocAttribute.GetDocumentType() == NewAttr.DocAttribute.GetDocumentType())
                    {
                        lst.Add(NewAttr);
                        // The new attribute is pointed at the group's shared document attribute,
                        // so lookups by document guid through lst[0] cover it too.
                        NewAttr.DocAttribute = att.DocAttribute;//refernce to doc attribute
                        return true;
                    }
                }
            }//for 

            //---------------------------------------
            //return true if document type isn't presented in list
            //---------------------------------------
            ArrayList lstnew = new ArrayList();
            lstnew.Add(NewAttr);
            m_2DListAttrByDocs.Add(lstnew);
            return true;

        }//AddViewAttribute(object AttrInOBJ)


        public void RemoveViewAttribute(Guid g)
        {
            for (int i = 0; i < m_2DListAttrByDocs.Count; i++)
            {
                ArrayList lst = (ArrayList)m_2DListAttrByDocs[i];
                for (int j = 0; j < lst.Count; j++)
                {
                    CMDIViewAttribute att = (CMDIViewAttribute)lst[j];

                    if (att.GetGuid() == g)
                    {
                        // Removing a group's last view removes the group, which keeps the
                        // non-empty rule that GetViewAttribute(Guid, Guid) relies on.
                        if (lst.Count == 1)
                        {
                            //remove array list at all
                            m_2DListAttrByDocs.RemoveAt(i);
                            return;
                        }

                        //remove only View attribute
                        lst.RemoveAt(j);
                        return;
                    }
                }
            }//for 
        }//RemoveViewAttribute(Guid g)






        public CDocument ActiveDocument
        {
            set { m_ActiveDocument = value; }
            get { return m_ActiveDocument; }
        }

        protected bool IsDocPresent(CDocument doc)
        {
            return (m_vDocuments.Contains(doc));
        }//IsDocPresent


        public CDocument[] GetDocuments()
        {
            return (CDocument[])m_vDocuments.ToArray(typeof(CDocument));
        }

        public void AddDocument(CDocument doc)
        {
            if(!IsDocPresent(doc))
                m_vDocuments.Add(doc);
        }//AddDocument

        public void RemoveDocument(CDocument doc)
        {
            if (IsDocPresent(doc))
            {
                // OnDestroy runs while the document is still in the list.
                doc.OnDestroy();
                m_vDocuments.Remove(doc);
            }

            // The active document is cleared only when no documents remain.
            if (m_vDocuments.Count == 0)
                ActiveDocument = null;
        }//RemoveDocument


        public CChildFrame CreateChildFrame(CDocument doc, Guid g, bool bShow)
        {
            CMDIViewAttribute va = null;
            if (doc != null)
                va = GetViewAttribute(doc.guid, g);
            else
                va = GetViewAttribute(g);

            if (va == null)
                return null;

            return CreateChildFrame(doc, va, bShow);
        }//CChildFrame CreateChildFrame


        public CChildFrame CreateChildFrame(CDocument doc, CMDIViewAttribute va, bool bShow)
        {
            if (va == null) return null;
            CMDIDocumentAttribute da = va.DocAttribute;

            bool bCreateNew = false;
            if (doc == null)
            {
                try
                {
                    if (da == null) throw new Exception("Could not create the document, document attribute is null !!!");
                    // The CDocument constructor registers the new instance with this manager, so
                    // it is already listed here; any failure while creating it returns null.
                    doc = (CDocument)Activator.CreateInstance(da.GetDocumentType());
                    doc.guid = va.DocAttribute.GetGuid();  
                }
                catch
                {
                    return null;
                }

                bCreateNew = true;
            }


            Type reqDocumentType = doc.GetType();
            // Requires the exact runtime type, so an instance of a subclass is rejected.
            if (reqDocumentType != da.GetDocumentType()) return null;

            Control view = null;
            try
            {
                view = (Control)Activator.CreateInstance(va.GetViewType());
            }
            catch
            {
                // A document made above for this frame leaves the manager again.
                if (bCreateNew)
                    m_vDocuments.Remove(doc);
                return null;
            }

            CChildFrame mdiChild = new CChildFrame();
            // Initialize also adds the frame to the document's frame list.
            mdiChild.Initialize(va.GetGuid(), doc, view);
            mdiChild.Parent = CWinApp.App.MainWnd.Dock_Manager.ClientControl;
            CWinApp.App.MainWnd.Dock_Manager.ClientControl.Controls.Add(mdiChild);
            ActiveDocument = doc;

            // OnCreate runs only for a document made here, after it has a frame and has become
            // active.
            if (bCreateNew)
                doc.OnCreate();

            if (bShow)
                mdiChild.Show();

            return mdiChild;
        }//CChildFrame CreateChildFrame(Document doc, viewAttributes va, bool bShow)


        /// <summary>
        /// Overload for a document attribute: true if a document of this attribute is open, which
        /// it stays only while it has a frame.
        /// </summary>
        public bool IsFramePresent(CMDIDocumentAttribute va)
        {
            foreach (CDocument doc in m_vDocuments)
            {
                // Compares the document's guid with the attribute's guid, which is the value
                // CreateChildFrame gives new documents.
                if (doc.guid == va.GetGuid())
                    return true;
            }//foreach

            return false;
        }

        public bool IsFramePresent(Guid g)
        {
            foreach (CDocument doc in m_vDocuments)
            {
                // Looks for a frame with this view guid across every open document.
                if (doc.GetFrame(g) != null)
                    return true;
            }//foreach

            return false;
        }//IsFramePresent
    }//CDocManager
}
