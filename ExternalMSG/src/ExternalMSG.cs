/*
 * Queues external message records and forwards them as internal application messages. The add
 * methods lock the pending list. The byte-array overload also decodes new records, then drains the
 * whole list into the application's message buffer, tagging each record with the current user's
 * nick. Records queued by the other overloads wait for the next byte-array call.
 */
using System;
using SCADATools;
using System.Collections.Generic;
using System.Windows.Forms;


namespace SCADATools {
    public sealed class ExternalMSG : CoreComponent {
        private int _iExternalMessagesPtr = 0;
        public List<EXTMSG_STRUCT> _ExternalMessages = new List<EXTMSG_STRUCT>();

        #region Constructors
        public ExternalMSG()    {
            // Preallocates room for 500000 records so adds seldom reallocate.
            _ExternalMessages.Capacity = 500000;
        }
        #endregion
        public override bool InitInstance() {
            return true;
        }
        public override void ExitInstance() {
            base.ExitInstance ();
        }
        public override System.Windows.Forms.Control GetAdjustmentControl() {
            return null;
        }
        public override Guid GetGuid() {
            return new Guid("24d618a6-1187-4f8e-a7ea-e519806575b0");
        }
        public override System.Drawing.Image GetImage() {
            return null;
        }
        public override string GetName() {
            return "MSG COMPONENT";
        }
        public override bool HandleParameters(string param, string value1, string value2) {
            return true;
        }
        public override bool PostInitialize() {
            return true;
        }
        public override bool Update() {
            return true;
        }
        public override string  GetAdjustmentNodeName() {
            return "Unknown";
        }
 
        public void AddExternalMessage(EXTMSG_STRUCT msg) {
            lock(_ExternalMessages) // synchronize
            {
                _ExternalMessages.Add(msg);
            }
        }

        public void AddExternalMessages(EXTMSG_STRUCT[] msg) {
            lock(_ExternalMessages) // synchronize
            {
                for (int i = 0; i < msg.Length; i++) {
                    _ExternalMessages.Add(msg[i]);
                   
                }
            }
        }

        /// <summary>
        /// Decodes records from msg_bytes starting at ofs for len bytes. Returns the MSG_ORDER of
        /// the last record decoded, or 0 if none was decoded.
        /// </summary>
        public uint AddExternalMessages(byte[] msg_bytes,int ofs,int len) {
            uint lastMsgOrder = 0;

            lock(_ExternalMessages) // synchronize
            {
                try
                {
                    int start = ofs;
                    // A record that starts inside the range is read whole, even if it runs past
                    // start + len.
                    while (ofs < len + start)
                    {
                        // Any decoding exception ends the loop. Records decoded before it stay
                        // queued and are still forwarded below.
                        EXTMSG_STRUCT msg = EXTMSG_STRUCT.ConvertByteArray2MSGSTRUCT(msg_bytes,ref  ofs);
                        _ExternalMessages.Add(msg);
                        lastMsgOrder = msg.MSG_ORDER;
                    }
 
                }
                catch
                {
                }

                string user = SCADATools.CSCADAApp.App.DBManager.GetCurrentUserNick();

                for(int z=0;z<_ExternalMessages.Count;z++)
                {
                    string source = "";
                    bool exit = false;
                    int i = 0;
                    // Collects source text up to the first zero char, reading at most 32 chars
                    // even if SOURCE is longer.
                    while (exit == false && i <= 31 && i < _ExternalMessages[z].SOURCE.Length)
                    {
                        if (_ExternalMessages[z].SOURCE[i] != 0)
                        {
                            source += _ExternalMessages[z].SOURCE[i];
                        }
                        else
                        {
                            exit = true;
                        }
                        i++;
                    }

                    source = source.Trim();
                
                    // This lock is taken while _ExternalMessages is still held.
                    lock(SCADATools.CSCADAApp.App._MessageBufferList)
                    {
                        // TIME is interpreted with DateTime.FromBinary.
                        SCADATools.CSCADAApp.App._MessageBufferList.Add(new CSCADAApp.INTERNAL_MSG_STRUCT(user, source, (int)(_ExternalMessages[z].MSG_CODE), DateTime.FromBinary(_ExternalMessages[z].TIME)));
                    }
                }
                // Clearing under the same lock forwards each queued record once.
                _ExternalMessages.Clear();
                
            }
            return lastMsgOrder;
        }
    }
}
