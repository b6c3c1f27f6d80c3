using System;
using System.Collections;
using System.Linq;
using SCADATools;
using DalreVia;
using GarraLio;
using System.Windows.Forms;
using System.Data;

using System.Drawing;
using System.ComponentModel;

namespace MessageView
{
    /// <summary>
    /// Класс - обеспечивает доступ к просмотру сообщений 
    /// </summary>
    public class MSGViewEnvironment : ExternalObject
    {
        private SCADATools.CSCADAApp App { get { return (SCADATools.CSCADAApp)CWinApp.App; } }
        private SCADATools.CSCADAMainFrame MainWnd { get { return ((SCADATools.CSCADAMainFrame)App.MainWnd); } }
        private MsgView msgview;

        private Splitter _Splitter = new Splitter();


        //=======================================================================
        public MSGViewEnvironment()
        {

        }
        //=======================================================================
        public override Guid GetGuid()
        {
            // This is a constant, so every call returns the same identifier.
            return new Guid("EA5C8CC7-ED58-45ca-9B24-482580064198");
        }

        public override string GetName()
        {
            return CLanguageSupport._G("MessagesView");
        }

        public override bool InitInstance()
        {

            FXMemoryMap memoryMap = App.MemoryMap;

            m_NewPointerSectionIndex = memoryMap.GetSectionIndex("NewPointer");
            m_EventsSectionIndex = memoryMap.GetSectionIndex("Events");
            m_Time_Hi_SectionIndex = memoryMap.GetSectionIndex("Time_Hi");
            m_Time_Lo_SectionIndex = memoryMap.GetSectionIndex("Time_Lo");

            m_iPtrNewPointer = memoryMap.GetSectionPtr(m_NewPointerSectionIndex);
            m_iPtrEvents = memoryMap.GetSectionPtr(m_EventsSectionIndex);
            m_iPtrTime_Hi = memoryMap.GetSectionPtr(m_Time_Hi_SectionIndex);
            m_iPtrTime_Lo = memoryMap.GetSectionPtr(m_Time_Lo_SectionIndex);

            System.ComponentModel.ComponentResourceManager rc = new System.ComponentModel.ComponentResourceManager(typeof(MessageView.MsgView));

            // The icon resource comes from MsgView's resources and is converted to a bitmap for
            // the status-bar button.
            Bitmap bmp_icon = ((System.Drawing.Icon)(rc.GetObject("$this.AdobeFolder"))).ToBitmap();
            _DropDownListButton = new DockedControlButton(CLanguageSupport._G("MessagesView"), "", bmp_icon, 0);
            _DropDownListButton.Click += new EventHandler(OnMessageListPressed);
            MainWnd.MainStatusStrip.Add(new Control[] { _DropDownListButton });



            rc = new System.ComponentModel.ComponentResourceManager(typeof(MessageView.MsgView));
            bmp_icon = ((System.Drawing.Icon)(rc.GetObject("$this.AdobeFolder"))).ToBitmap();
            _ConfirmationButton = new DockedControlButton(CLanguageSupport._G("Confirmation"), CLanguageSupport._G("ConfirmAllMessages"), bmp_icon, 0);
            _ConfirmationButton.ToolTipText = CLanguageSupport._G("ConfirmAllMessages");
            MainWnd.MainStatusStrip.Add(new Control[] { _ConfirmationButton });



            msgview = new MsgView(this);

            // Column widths are set from the panel width at this point.
            msgview.InitColumnsWidth();

            msgview.Dock = DockStyle.Bottom;

            // The panel is docked at the bottom of the dock manager's client area. It starts with
            // the height loaded in its constructor.
            MainWnd.Dock_Manager.ClientControl.Controls.Add(msgview);


            App.AlarmEvent += new SCADATools.CSCADAApp.AlarmDelegate(App_AlarmEvent);


            return true;
        }

        //=======================================================================
        private int m_iPtrNewPointer = 0;
        private int m_iPtrEvents = 0;
        private int m_iPtrTime_Hi = 0;
        private int m_iPtrTime_Lo = 0;
        private int m_NewPointerSectionIndex = 0;
        private int m_EventsSectionIndex = 0;
        private int m_Time_Hi_SectionIndex = 0;
        private int m_Time_Lo_SectionIndex = 0;

        byte[] _CopyMemMap;
        byte[] _ChangedMap;



        private void App_AlarmEvent(bool phase)
        {
            FXMemoryMap memoryMap = App.MemoryMap;
            lock (memoryMap)
            {
                // This runs under a lock on the memory map, so the pointer check and the slot
                // reads are never interleaved with other code holding the same lock.
                if (memoryMap.GetSectionPtr(m_NewPointerSectionIndex) != m_iPtrNewPointer)
                {
                    OnEventPointerChanged();
                    // The stored pointer is updated only after the new slots have been processed.
                    m_iPtrNewPointer = memoryMap.GetSectionPtr(m_NewPointerSectionIndex);
                }
            }
        }
        //=======================================================================
        public override void ExitInstance()
        {
        }

        //=======================================================================

        private DockedControlButton _DropDownListButton;
        private DockedControlButton _ConfirmationButton;


        public override Image GetImage()
        {
            return base.GetImage();
        }



        private void OnMessageViewClick(object sender, EventArgs ea)
        {
        }


        //=======================================================================
        public void GetJournalMessage(string code, string source, out string source_name, out string sMessage, out Color Clr)
        {
            source_name = "";
            sMessage = "";
            Clr = Color.Black;
            string s_TableName;
            DataTable SourcesTable = App.DBManager.Data_Set.Tables["SOURCES"];
            if (SourcesTable == null) return;
            // Single quotes are doubled so the value stays one string literal in the
            // DataTable.Select filter. A null source is treated as an empty string.
            string condition = "SOURCE='" + (source ?? "").Replace("'", "''") + "'";
            DataRow[] DataRows = SourcesTable.Select(condition);
            DataRow SmpRow;
            if (DataRows.Length > 0)
            {
                SmpRow = DataRows[0];
                source_name = SmpRow["NAME"].ToString();
                s_TableName = SmpRow["TABLE"].ToString();
            }
            else
            {
                // For an unknown source, the outputs keep their defaults: empty name, empty
                // message and black.
                return;
            }

            DataTable MessagesTable = App.DBManager.Data_Set.Tables[s_TableName];
            if (MessagesTable == null) return;
            condition = "CODE='" + (code ?? "").Replace("'", "''") + "'";
            DataRow[] MessageRows = MessagesTable.Select(condition);

            if (MessageRows.Length > 0)
            {
                SmpRow = MessageRows[0];
                sMessage = SmpRow["MESSAG"].ToString();
                // The unboxing cast requires the FORECOLOR column to hold a double. Going through
                // uint keeps all 32 ARGB bits. For example, 4294901760 becomes 0xFFFF0000, which
                // is opaque red.
                double bclr = (double)SmpRow["FORECOLOR"];
                Clr = Color.FromArgb((int)(uint)bclr);
            }
        }

        //=======================================================================
        // обработка нового события
        private ushort OldEventPointer;
        private ushort NewEventPointer;
        private void OnEventPointerChanged()
        {
            NewEventPointer = App.MemoryMap.GetUInt16(m_NewPointerSectionIndex, 0);

            // The event area is a ring of 40 slots. The pointer is wrapped before each comparison,
            // so reading goes on past slot 39 into slot 0. For example, old 38 and new 2 reads
            // slots 38, 39, 0 and 1. When old already equals new, nothing is read.
            while ((OldEventPointer = (ushort)(OldEventPointer % 40)) != NewEventPointer)
            {
                // Each slot holds a 16-bit word, so the byte offset is the slot number times 2.
                // The Time_Hi and Time_Lo sections below use the same layout.
                ushort msg = App.MemoryMap.GetUInt16(m_EventsSectionIndex, (uint)OldEventPointer * 2);

                string sMessage;
                Color clr;
                string source_name;

                // Events from the memory map are looked up under the source "&&". If no row is
                // found, the message stays empty and the slot is skipped.
                GetJournalMessage(msg.ToString(), "&&", out source_name, out sMessage, out clr);
                if (sMessage != "")
                {
                    ushort time_hi = App.MemoryMap.GetUInt16(m_Time_Hi_SectionIndex, (uint)OldEventPointer * 2);
                    ushort time_lo = App.MemoryMap.GetUInt16(m_Time_Lo_SectionIndex, (uint)OldEventPointer * 2);

                    DateTime dt;
                    // The high and low 16-bit words are joined into one value. For example, hi 1
                    // and lo 5 give 65541.
                    UInt64 Time = (UInt64)(((uint)time_hi << 16) | time_lo);
                    try
                    {
                        dt = App.Sec2Date(Time);
                    }
                    catch
                    {
                        // If the conversion throws, this fixed date is used so the loop still
                        // reaches the next slot.
                        dt = new DateTime(2006, 01, 1, 0, 0, 0);
                    }
                    // The event goes to the journal and the panel with the next message flush.
                    App.AddMessage("&&", msg, dt);
                }
                OldEventPointer++;
            }
        }

        private void OnMessageListPressed(object sender, EventArgs ea)
        {

            // Each press toggles the panel's visibility.
            if (msgview.Visible == false)
            {
                msgview.Visible = true;
            }
            else
            {
                msgview.Visible = false;
            }
            return;
        }
    }
}
