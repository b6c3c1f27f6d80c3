using System;
using GarraLio;
using SCADATools;

namespace MDIArhitech
{
    /// <summary>
    /// The runtime's main window: the SCADA frame with the top toolbar that plug-ins (the trends
    /// manager, the time synchroniser) add their buttons to.
    /// </summary>
    public class MyMainFrame : CSCADAMainFrame
    {
        public MyMainFrame()
        {
            AddControl2ToolStripContainer(new DockedControl(), enmDockSite.Top, new Guid("5cd8d2fe-f86d-4d15-84d9-2c4bfcffdd21"));
        }
    }
}
