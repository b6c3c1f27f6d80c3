/*
 * Holds simple descriptor types. DLLRename pairs a name with a string-to-string dictionary that
 * the caller passes in. CMDIViewAttribute and CMDIDocumentAttribute are base descriptors whose
 * virtual members return defaults for subclasses to override: the type Object, a null name, and an
 * image from the CChildFrame resources. A view descriptor can carry its document descriptor
 * through DocAttribute.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DalreVia
{
    internal class DLLRename
    {
        private string _Name;
        /// <summary>
        /// Stored as given, not copied, so later changes the caller makes to the dictionary show
        /// through DllsDic; it stays null when the parameterless constructor is used.
        /// </summary>
        private Dictionary<string, string> _Dlls;

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        public Dictionary<string, string> DllsDic
        {
            get
            {
                return _Dlls;
            }
        }


        public DLLRename()
        {

        }

        public DLLRename(string name, Dictionary<string, string> dlls_dic)
        {
            _Dlls = dlls_dic;
            Name = name;
        }
    }

    public class CMDIViewAttribute
    {
        protected Guid m_guid;
        protected CMDIDocumentAttribute m_DocumentAttribute;
        public CMDIViewAttribute()
        {
            // Every instance gets the same fixed GUID, so a subclass must assign m_guid itself if
            // views are to be told apart by GetGuid.
            m_guid = new Guid("aaaaaaaa-aaaa-aaaa-aaaa-aaaaaaaaaaaa");
        }
        public virtual Type GetViewType()
        {
            return typeof(Object);
        }

        public Guid GetGuid()
        {
            return m_guid;
        }

        public virtual string GetName()
        {
            return null;
        }

        public virtual Image GetImage()
        {
            // Builds a new resource manager on each call and reads the image stored under
            // $this.FrameImg in the resources compiled for CChildFrame.
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DalreVia.CChildFrame));
            return (Bitmap)resources.GetObject("$this.FrameImg");
        }

        public CMDIDocumentAttribute DocAttribute
        {
            get
            {
                return m_DocumentAttribute;
            }
            set
            {
                m_DocumentAttribute = value;
            }
        }

    }

    public class CMDIDocumentAttribute
    {
        protected Guid m_guid;
        public CMDIDocumentAttribute()
        {
            m_guid = new Guid("aaaaaaaa-aaaa-aaaa-aaaa-aaaaaaaaaaaa");
        }
        public Guid GetGuid()
        {
            return m_guid;
        }
        public virtual Image GetImage()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DalreVia.CChildFrame));
            return (Bitmap)resources.GetObject("$this.DocImg");
        }

        public virtual Type GetDocumentType()
        {
            return typeof(Object);
        }

        public virtual string GetName()
        {
            return null;
        }

    }
}
