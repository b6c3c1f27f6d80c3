/*
 * Defines a fixed-layout external message record and its binary form: a 4-byte total length, a
 * 4-byte code, a 4-byte order, an 8-byte time, a 4-byte source character count, then two bytes per
 * source character. The writers fill a shared ByteConversion buffer one field at a time and copy
 * it out, locking that buffer for each step. The reader follows the same sequence and advances a
 * caller-held offset, so records can be read back to back from one array.
 */
using System;

namespace SCADATools
{
    public struct EXTMSG_STRUCT
    {
        public uint MSG_ORDER;
        public uint MSG_CODE;
        public Int64 TIME;
        /// <summary>
        /// The constructor sets this to 32 chars. After decoding, its length is whatever the
        /// record's count field said.
        /// </summary>
        public char[] SOURCE;       

        /// <summary>
        /// Copies at most 30 characters of source and leaves the rest zero. For a 40-character
        /// source, indexes 0–29 hold its first 30 chars and indexes 30–31 stay zero. A null source
        /// throws on source.Length.
        /// </summary>
        public EXTMSG_STRUCT(string source, uint code, uint order, Int64 time)
        {
            this.SOURCE = new char[32];            
            this.MSG_CODE = code;
            this.MSG_ORDER = order;
            this.TIME = time;
            // Clamping to 30 keeps imax + 1 at most 31, the last valid index of the 32-element
            // array.
            int imax = (source.Length > 30) ? 30 : source.Length;
            for (int i = 0; i < imax; i++) {
                this.SOURCE[i] = source[i];
            }
            // Readers stop at the first zero char. Index imax is already zero from the allocation,
            // so the text ends there.
            this.SOURCE[imax + 1] = (char)0;
        }

        /// <summary>
        /// Serialises one record into a new array of msg_len bytes. A constructor-built message
        /// with 32 chars gives 4 + 8 + 8 + 64 + 4 = 88 bytes, and the first 24 of them are header.
        /// A default struct has a null SOURCE and throws here.
        /// </summary>
        public static byte[] ConvertMSGSTRUCT2ByteArray(EXTMSG_STRUCT msg)
        {
            // Int32 (msg length in bytes) + UInt32 (code) + UInt32 (order) + Int64 (time) + UInt32 (source length) + source chars * 2
             
            int msg_len = 4 + 8 + 8 + msg.SOURCE.Length * 2 + 4;
            // Each value goes through a shared conversion buffer from ByteConversion, so each step
            // locks that buffer for the convert and the copy together.
            byte []msg_bytes=new byte[msg_len];

            int bytes_ofs=0;           

            // MSG_LENGTH
            lock(ByteConversion.BytesOfUintConversion)
            {
                // The length field counts the whole record, including these four bytes.
                ByteConversion.ConvertUint2ByteArray((uint)msg_len);                
                Buffer.BlockCopy(ByteConversion.BytesOfUintConversion, 0, msg_bytes, bytes_ofs, ByteConversion.BytesOfUintConversion.Length);
                bytes_ofs+=4;
            }

            // MSG_CODE

            lock(ByteConversion.BytesOfUintConversion)
            {
                ByteConversion.ConvertUint2ByteArray(msg.MSG_CODE);                
                Buffer.BlockCopy(ByteConversion.BytesOfUintConversion, 0, msg_bytes, bytes_ofs, ByteConversion.BytesOfUintConversion.Length);
                bytes_ofs+=4;
            }
            // MSG_ORDER

            lock(ByteConversion.BytesOfUintConversion)
            {
                ByteConversion.ConvertUint2ByteArray(msg.MSG_ORDER);                
                Buffer.BlockCopy(ByteConversion.BytesOfUintConversion, 0, msg_bytes, bytes_ofs, ByteConversion.BytesOfUintConversion.Length);
                bytes_ofs+=4;
            }

            // TIME

            lock(ByteConversion.BytesOfUlongConversion)
            {
                // The cast keeps the bit pattern, so a negative time comes back unchanged through
                // the reader's cast to Int64.
                ByteConversion.ConvertUlong2ByteArray((ulong)msg.TIME);
                System.Buffer.BlockCopy(ByteConversion.BytesOfUlongConversion, 0, msg_bytes, bytes_ofs, ByteConversion.BytesOfUlongConversion.Length);
                bytes_ofs+=8;
            }

            // SOURCE'S UNICODE CHAR LENGTH


            lock(ByteConversion.BytesOfUintConversion)
            {
                ByteConversion.ConvertUint2ByteArray((uint)msg.SOURCE.Length);
                System.Buffer.BlockCopy(ByteConversion.BytesOfUintConversion, 0, msg_bytes, bytes_ofs, ByteConversion.BytesOfUintConversion.Length);
                bytes_ofs+=4;
            }

            // SOURCE
            lock(ByteConversion.BytesOfCharConversion)
            {
                // Every char is written, including the trailing zeros, so the padding is sent too.
                for (int i = 0; i < msg.SOURCE.Length; i++)
                {
                    ByteConversion.ConvertChar2ByteArray(msg.SOURCE[i]);
                    System.Buffer.BlockCopy(ByteConversion.BytesOfCharConversion, 0, msg_bytes, bytes_ofs, ByteConversion.BytesOfCharConversion.Length);
                    bytes_ofs+=2;
                }
            }

            return msg_bytes;

        }

       

        /// <summary>
        /// Reads one record at ofs and leaves ofs just past it, so a caller can loop over
        /// consecutive records. The 24-byte header is not bounds-checked, so a short array makes
        /// Buffer.BlockCopy throw ArgumentException.
        /// </summary>
        public static EXTMSG_STRUCT ConvertByteArray2MSGSTRUCT(byte[] arr,ref int ofs)
        {            
          
            EXTMSG_STRUCT msg;
            msg = new EXTMSG_STRUCT();
           

            int source_char_len;

            // MSG_LENGTH (skipped)

            lock(ByteConversion.BytesOfUintConversion)
            {
                // The stored length is read only to step past it. The record's end comes from the
                // source count instead.
                Buffer.BlockCopy(arr, ofs, ByteConversion.BytesOfUintConversion, 0, ByteConversion.BytesOfUintConversion.Length);
                ByteConversion.ConvertByteArray2Uint();
                ofs += 4;
            }

           //  MSG_CODE
            
            lock(ByteConversion.BytesOfUintConversion)
            {
                Buffer.BlockCopy(arr, ofs, ByteConversion.BytesOfUintConversion, 0, ByteConversion.BytesOfUintConversion.Length);
                msg.MSG_CODE = ByteConversion.ConvertByteArray2Uint();
                ofs += 4;
            }

            // MSG_ORDER

            lock(ByteConversion.BytesOfUintConversion)
            {        
                Buffer.BlockCopy(arr, ofs, ByteConversion.BytesOfUintConversion, 0, ByteConversion.BytesOfUintConversion.Length);
                msg.MSG_ORDER= ByteConversion.ConvertByteArray2Uint();
                ofs +=4;
            }

            // TIME

            lock(ByteConversion.BytesOfUlongConversion)
            {           
                Buffer.BlockCopy(arr, ofs, ByteConversion.BytesOfUlongConversion, 0, ByteConversion.BytesOfUlongConversion.Length);
                msg.TIME = (Int64)ByteConversion.ConvertByteArray2Ulong();
                ofs+=8;
            }

     

            // SOURCE CHAR LENGTH
            source_char_len = 0;

            lock(ByteConversion.BytesOfUintConversion)
            {           
                Buffer.BlockCopy(arr, ofs, ByteConversion.BytesOfUintConversion, 0, ByteConversion.BytesOfUintConversion.Length);
                // A count above int.MaxValue turns negative in this cast, and the check below
                // catches it.
                source_char_len = (int)ByteConversion.ConvertByteArray2Uint();               
                ofs+=4;
      
            }

            // Rejects counts that would read past the array. For example, with 10 bytes left, at
            // most 5 chars are allowed.
            if (source_char_len < 0 || source_char_len > (arr.Length - ofs) / 2)
            {
                throw new ArgumentException("Source length exceeds the remaining message data.", "arr");
            }

            lock(ByteConversion.BytesOfCharConversion)
            {          
                // SOURCE gets exactly the sent length, so a decoded message need not have 32 chars
                // or a zero terminator.
                msg.SOURCE = new char[source_char_len];
                for (int i = 0; i < source_char_len; i++)
                {
                    Buffer.BlockCopy(arr, ofs, ByteConversion.BytesOfCharConversion, 0, ByteConversion.BytesOfCharConversion.Length);
                    msg.SOURCE[i] = ByteConversion.ConvertByteArray2Char();
                    ofs+=2;
                }
            }

            return msg;
        }

        /// <summary>
        /// Writes records back to back into arr from index 0, using the single-record layout. arr
        /// is never resized, so it must hold the sum of all record lengths. Otherwise
        /// Buffer.BlockCopy throws partway, after the earlier records are already written.
        /// </summary>
        public static void ConvertMSGSTRUCT2ByteArray(EXTMSG_STRUCT[] msg, ref byte[] arr) {

            int offset = 0;

            for(int i=0;i<msg.Length;i++) {
                // Int32 (msg length in bytes) + UInt32 (code) + UInt32 (order) + Int64 (time) + UInt32 (source length) + source chars * 2

                // MSG LEN

                int msg_len = 4 + 8 + 8 + msg[i].SOURCE.Length * 2 + 4;

                lock (ByteConversion.BytesOfUintConversion) {
                    ByteConversion.ConvertUint2ByteArray((uint)msg_len);
                    Buffer.BlockCopy(ByteConversion.BytesOfUintConversion, 0, arr, offset, ByteConversion.BytesOfUintConversion.Length);
                    offset += 4;
                }

                // MSG_CODE

                lock (ByteConversion.BytesOfUintConversion) {
                    ByteConversion.ConvertUint2ByteArray(msg[i].MSG_CODE);
                    Buffer.BlockCopy(ByteConversion.BytesOfUintConversion, 0, arr, offset, ByteConversion.BytesOfUintConversion.Length);
                    offset += 4;
                }
                // MSG_ORDER

                lock (ByteConversion.BytesOfUintConversion) {
                    ByteConversion.ConvertUint2ByteArray(msg[i].MSG_ORDER);
                    Buffer.BlockCopy(ByteConversion.BytesOfUintConversion, 0, arr, offset, ByteConversion.BytesOfUintConversion.Length);
                    offset += 4;
                }

                // TIME

                lock (ByteConversion.BytesOfUlongConversion) {
                    ByteConversion.ConvertUlong2ByteArray((ulong)msg[i].TIME);
                    Buffer.BlockCopy(ByteConversion.BytesOfUlongConversion, 0, arr, offset, ByteConversion.BytesOfUlongConversion.Length);
                    offset += 8;
                }

                // SOURCE'S UNICODE CHAR LENGTH

                lock (ByteConversion.BytesOfUintConversion) {
                    ByteConversion.ConvertUint2ByteArray((uint)msg[i].SOURCE.Length);
                    Buffer.BlockCopy(ByteConversion.BytesOfUintConversion, 0, arr, offset, ByteConversion.BytesOfUintConversion.Length);
                    offset += 4;
                }

                // SOURCE
                for (int j = 0; j < msg[i].SOURCE.Length; j++) {
                    
                   
                    // The lock is taken per character, so other threads may use the char buffer
                    // between characters.
                    lock (ByteConversion.BytesOfCharConversion) {
                        ByteConversion.ConvertChar2ByteArray(msg[i].SOURCE[j]);
                        Buffer.BlockCopy(ByteConversion.BytesOfCharConversion, 0, arr, offset, ByteConversion.BytesOfCharConversion.Length);
                        offset += 2;
                    }
                   
                }
            }



        }
    }
}
