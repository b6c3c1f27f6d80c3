/*
 * Keeps a process-wide registry of controls that implement IDragAndDropable, and starts a drag by
 * giving a registered control mouse capture. A control must be registered with AddControl before
 * StartDrag will accept it.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;


namespace DalreVia
{
    public class CDragAndDropManager
    {
        protected static Hashtable m_ControlsMap;

        static CDragAndDropManager()
        {
            m_ControlsMap = new Hashtable();
        }

        public static bool AddControl(Control cntrl)
        {
            if(cntrl is IDragAndDropable == false)
                return false;
            try
            {
                // Hashtable.Add throws on a duplicate key, so registering the same control twice
                // returns false.
                m_ControlsMap.Add(cntrl, cntrl);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static void RemoveControl(Control cntrl)
        {
            m_ControlsMap.Remove(cntrl);            
        }

        public static bool StartDrag(Control cntrl)
        {
            Control cntrlDrag = (Control)m_ControlsMap[cntrl];
            if(cntrlDrag==null)
                return false;
            cntrl.Capture = true;

            return true;
        }
    }
}
