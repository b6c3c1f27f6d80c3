/*
 * Wraps a native memory-map library for one map instance. The constructor registers that instance,
 * and its index is passed to every native call. Sections are declared by name, byte size and
 * buffer count, either singly through AddSection or from a text file through Load. Load then
 * resizes a managed MemoryStream to the native FullSize, and that stream's array holds the map's
 * bytes. The accessors pin the array, ask the native side for a section offset, and read or write
 * at that offset. SetBit writes at the empty-buffer address and can advance the section's write
 * counter. GetByte, GetUInt16, GetUlong64 and TestResults read at the full-buffer address.
 * IsSectionWasUpdated tells whether the counter moved.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

using System.Collections.Generic;
using System.IO;
using DalreVia;
using ZenroRel;

namespace SCADATools 
{
    // FXMemMap class

    public enum enmFXMemoryMapErrors
    {
        /// <summary>
        /// Of these codes, AddSection in this class returns only fmMMOK or
        /// fmMMInvalidSectionLength.
        /// </summary>
        fmMMOK = 0,
        fmMMAddressIntersected,
        fmMMFieldAlreadyPresent,
        fmMMInvalidAddress,
        fmMMInvalidSectionLength,
        fmMMUpdateInProgress
    }
    public sealed class FXMemoryMap
    {

        /// <summary>
        /// Every import below binds to this one library path, so all map state created through
        /// these calls lives in that single native module.
        /// </summary>
        const string DLL_NAME = @"./MemMap.wl";
        [DllImport(DLL_NAME, EntryPoint = @"XCHG_BYTES_IN_WORDS")]
        public unsafe static extern void XCHG_BYTES_IN_WORDS(byte* pArr, int sz);

        
        /// <summary>
        /// Entry points ending in _s identify the section by its name, passed as a char array;
        /// their counterparts take the section index instead.
        /// </summary>
        [DllImport(DLL_NAME, EntryPoint = @"PreCopyBufferToCurrentIPTR")]
        public unsafe static extern void PreCopyBufferToCurrentIPTR(int MemMapIndex, int SectionIndex, Byte* pMemMapArray);
        [DllImport(DLL_NAME, EntryPoint = @"PreCopyBufferToCurrentIPTR_s")]
        public unsafe static extern void PreCopyBufferToCurrentIPTR_s(int MemMapIndex, Char[]Name, Byte *pMemMapArray);


        [DllImport(DLL_NAME, EntryPoint = @"SetBit")]
        private unsafe static extern void SetBit(Byte* pArr, int bit, Byte val);
        [DllImport(DLL_NAME, EntryPoint = @"TestBit")]
        private unsafe static extern Byte TestBit(Byte* pArr, int bit);
        [DllImport(DLL_NAME, EntryPoint = @"DestroyAllMemMaps")]
        public static extern void DestroyAllMemMaps();

        [DllImport(DLL_NAME, EntryPoint = @"AddSection")]
        public static extern void AddSection(int MemMapIndex, Char[] pName, int byteSize, int BufQuantity);
        [DllImport(DLL_NAME, EntryPoint = @"CreateAndAddMemMapExemplar")]
        public static extern int CreateAndAddMemMapExemplar();
        [DllImport(DLL_NAME, EntryPoint = @"GetSectionAddr_s")]
        public static extern int GetSectionAddr_s(int MemMapIndex, Char[]pName);
        [DllImport(DLL_NAME, EntryPoint = @"GetSectionAddr")]
        public static extern int GetSectionAddr(int MemMapIndex, int SecIndex);
        
        [DllImport(DLL_NAME, EntryPoint = @"GetSectionFullBufferAddr")]
        public static extern uint GetSectionFullBufferAddr(int MemMapIndex, int SecIndex );
        [DllImport(DLL_NAME, EntryPoint = @"GetSectionEmptyBufferAddr")]
        public static extern uint GetSectionEmptyBufferAddr(int MemMapIndex, int SecIndex );

        [DllImport(DLL_NAME, EntryPoint = @"GetSectionIndex")]
        public static extern int GetSectionIndex(int MemMapIndex, Char[] pName);
        [DllImport(DLL_NAME, EntryPoint = @"GetCurrentSectionPointer_s")]
        public static extern int GetCurrentSectionPointer_s(int MemMapIndex, Char[] pName);
        [DllImport(DLL_NAME, EntryPoint = @"GetCurrentSectionPointer")]
        public static extern int GetCurrentSectionPointer(int MemMapIndex, int sec_number);
        [DllImport(DLL_NAME, EntryPoint = @"GetFreshDataSize")]
        public static extern int GetFreshDataSize(int MemMapIndex, int sec_number, int old_ptr);
        [DllImport(DLL_NAME, EntryPoint = @"GetFreshDataSize_s")]
        public static extern int GetFreshDataSize_s(int MemMapIndex, Char[] pName, int old_ptr);
        [DllImport(DLL_NAME, EntryPoint = @"GetFreshData_s")]
        public static extern unsafe void GetFreshData_s(int MemMapIndex, Char[] pName, Byte *pMemMapArray, int old_ptr, Byte* pOutArray);
        [DllImport(DLL_NAME, EntryPoint = @"GetFreshData")]
        public static extern unsafe void GetFreshData(int MemMapIndex, int sec_number, Byte* pMemMapArray, int old_ptr, Byte* pOutArray);
        [DllImport(DLL_NAME, EntryPoint = @"Inc_iPtr")]
        public static extern void Inc_iPtr(int MemMapIndex, int sec_number);
        [DllImport(DLL_NAME, EntryPoint = @"Inc_iPtr_s")]
        public static extern void Inc_iPtr_s(int MemMapIndex, Char[] pName);
        
        [DllImport(DLL_NAME, EntryPoint = @"FillMemMapTransparentlyFull")]
        public static extern unsafe void FillMemMapTransparentlyFull(int MemMapIndex, Byte* pSrcArray, Byte *pMemMapArray, int sz);
        [DllImport(DLL_NAME, EntryPoint = @"FillMemMapTransparentlyFrom")]
        public static extern unsafe void FillMemMapTransparentlyFrom(int MemMapIndex,int SecIndex,  Byte* pSrcArr, Byte* pMemMapArray, int sz);
        [DllImport(DLL_NAME, EntryPoint = @"FillMemMapTransparentlyFrom_s")]
        public static extern unsafe void FillMemMapTransparentlyFrom_s(int MemMapIndex, Char []SecName,  Byte* pSrcArr, Byte* pMemMapArray, int sz);
 
        [DllImport(DLL_NAME, EntryPoint = @"FillSection")]
        public static extern unsafe void FillSection(int MemMapIndex, int index, int sec_offs, Byte* pArr, int sz, bool bInc_iPtr, Byte* pMemMapArray );

        [DllImport(DLL_NAME, EntryPoint = @"CopyOnlyMomentaryDataToArray")]
        public static extern unsafe bool CopyOnlyMomentaryDataToArray( 
                                     int MemMapIndex, 
                                     Byte* pMemMapArray,
                                     Byte* pOutArr);

        [DllImport(DLL_NAME, EntryPoint = @"MomentarySize")]
        public static extern int MomentarySize(int MemMapIndex);
        [DllImport(DLL_NAME, EntryPoint = @"FullSize")]
        public static extern int FullSize(int MemMapIndex);

        [DllImport(DLL_NAME, EntryPoint = @"pGetBufferFromPtr")]
        public static extern unsafe Byte* pGetBufferFromPtr(int MemMapIndex, int SectionIndex, int iPtr, Byte *pMemMapArray);
        [DllImport(DLL_NAME, EntryPoint = @"CopyBufferFromPtr")]
        public static extern unsafe void CopyBufferFromPtr(int MemMapIndex, int SectionIndex, int iPtr, Byte *pMemMapArray, Byte *pBuf);

        [DllImport(DLL_NAME, EntryPoint = @"GetSectionSize")]
        public static extern int GetSectionSize(int MemMapIndex, int SectionIndex);
        [DllImport(DLL_NAME, EntryPoint = @"GetRealSectionPtr")]
        public static extern int GetRealSectionPtr(int MemMapIndex, int SecIndex);

        /// <summary>
        /// Asks the native map for the byte size of the section at SectionIndex; TestResults uses
        /// this to check the mask length.
        /// </summary>
        public int SectionSize(int SectionIndex)
        {
            return GetSectionSize(MemMapIndex, SectionIndex);
        }
        public void IncrementSectionBufferPtr(int SecIndex)
        {
            Inc_iPtr(MemMapIndex, SecIndex);
        }

        /// <summary>
        /// Resolves the name to an index through the native lookup, then advances that section's
        /// write counter.
        /// </summary>
        public void IncrementSectionBufferPtr(String SecName)
        {
            IncrementSectionBufferPtr(GetSectionIndex(MemMapIndex, SecName.ToCharArray()));
        }


        /// <summary>
        /// The stream's array is pinned only while the native call runs, so the native code must
        /// not keep the pointer after it returns.
        /// </summary>
        public unsafe void PreCopyLastDataBuffer(int SectionIndex)
        {
            fixed (Byte* pArr = _MemStream.GetBuffer())
                PreCopyBufferToCurrentIPTR(MemMapIndex, SectionIndex, pArr);
        }

        
        public void PreCopyLastDataBuffer(String SectionName)
        {
            PreCopyLastDataBuffer(GetSectionIndex(MemMapIndex, SectionName.ToCharArray()));
        }

        /// <summary>
        /// Looks the name up in this instance's native map. FillMemMapByArrayFromSection and
        /// GetByte treat a negative result as "no such section".
        /// </summary>
        public int GetSectionIndex(String SecName)
        {
            return GetSectionIndex(MemMapIndex, SecName.ToCharArray());
        }

        public delegate void DoUpdateSectionDelegate(int SectionIndex);

        //*************************************
        ///массив, задающий начальный старт, длину секций, счетчик записи  в  массива и счетчик чтения из него
        System.IO.MemoryStream _MemStream = new System.IO.MemoryStream();

        Hashtable m_MemorySections = new Hashtable();
        ArrayList _IndexedSection = new ArrayList();
 
        int _MemMapIndex = 0;

        private CGuid m_Guid;

        public CGuid GUID
        {
            get { return m_Guid; }

        }


        /// <summary>
        /// Returns the stream's underlying array, not a copy. Its length can exceed the stream
        /// length, and it stays empty until Load sets the size.
        /// </summary>
        public byte[] GetBuffer()
        {
            return _MemStream.GetBuffer();
        }


        public int Count { get { return m_MemorySections.Count; } }


        public int MemMapIndex
        {
            get
            {
                return _MemMapIndex;
            }
        }
        /// <summary>
        /// Reports the fixed structure constant FX_MEMORY_MAP_VERSION (0x23), not the version read
        /// from a file by Load.
        /// </summary>
        public uint Version { get { return FX_MEMORY_MAP_VERSION; } }
        





        //version of map structure

private const uint FX_MEMORY_MAP_VERSION = 0x23;
        /// <summary>
        /// Each instance gets a fresh Guid, which is what IsEqualStructure compares.
        /// CreateAndAddMemMapExemplar supplies the native index that every later call uses.
        /// </summary>
        public FXMemoryMap()
        {
            
            m_Guid = new CGuid(Guid.NewGuid());
            _MemMapIndex = CreateAndAddMemMapExemplar();
        }

        /// <summary>
        /// AddSection создает новую запись в таблице виртуальной памяти.
        /// </summary>
        /// <param name="name">Имя секции памяти</param>
        /// <param name="length">выделяемая память</param>
        /// <param name="buf_quantity">буфферизация памяти</param>
        /// <returns>Возвращает код ошибки</returns>
        public enmFXMemoryMapErrors AddSection(string name, long length, int buf_quantity)
        {
             // A negative length is rejected before any native call is made.
             if(length < 0)
                return enmFXMemoryMapErrors.fmMMInvalidSectionLength;
             // The checked cast throws OverflowException for lengths above int.MaxValue, e.g.
             // 3000000000. Once the call returns, fmMMOK is returned without any further check.
             AddSection(MemMapIndex, name.ToCharArray(), checked((int)length), buf_quantity);
             return enmFXMemoryMapErrors.fmMMOK;
        }

        ///<summary>
        ///Функция SectionAddr() возвращает начальный адрес секции по её имени.
        ///</summary>
        ///<param name="name">Имя секции</param>
        ///<returns>функция возвращает  начальный адрес секции памяти</returns>
        public UInt32 SectionAddr(String name)
        {
            // The checked cast to uint throws OverflowException if the native call returns a
            // negative address.
            return checked((uint)GetSectionAddr_s(MemMapIndex, name.ToCharArray()));
        }
        public UInt32 SectionAddr(int SecIndex)
        {
            return checked((uint)GetSectionAddr(MemMapIndex, SecIndex));
        }

        ///<summary>
        ///Функция TestResults() проверяет, что байты секции после наложения маски AndMask равны Results.
        ///</summary>
        ///<param name="AndMask">AndMask</param>
        ///<param name="Results">Results</param>
        ///<returns></returns>
        public unsafe bool TestResults(int SectionIndex, Byte[] AndMask, Byte[] Results)
        {
            // The first test forces equal mask and result lengths, so the second amounts to the
            // section size differing from the mask length.
            int SectionSize = this.SectionSize(SectionIndex);
            if (AndMask.Length != Results.Length || SectionSize != AndMask.Length && SectionSize != Results.Length)
                return false;
            // Bytes are read from the section's full-buffer address, so the test sees published
            // data, not the buffer that SetBit writes into.
            uint Start = GetSectionFullBufferAddr(MemMapIndex, SectionIndex);
            fixed (Byte* pMemMapArray = _MemStream.GetBuffer())
            {

                for (int i = 0; i < AndMask.Length; i++)
                {
                    // Example: stored byte 0x35 with mask 0x0F gives 0x05, which matches a result
                    // of 0x05. The first mismatching byte ends the loop with false.
                    if ((pMemMapArray[Start + i] & AndMask[i]) != Results[i])
                        return false;
                }
            }
            return true;
        }

        ///<summary>
        ///IsSectionWasUpdated(string name, int old_ptr)
        ///Функция возвращает true, если текущий счетчик записи секции отличается от old_ptr.
        ///</summary>
        ///<param name="name">название секции (входные аргументы)</param>
        ///<param name="old_ptr">прежнее значение счетчика записи (входные аргументы)</param>
        ///<returns></returns>
        public bool IsSectionWasUpdated(string name, int old_ptr)
        {
            // Any difference counts, not only a larger value. A counter that has wrapped around or
            // moved backwards is still reported as updated.
            if (GetCurrentSectionPointer_s(MemMapIndex, name.ToCharArray()) != old_ptr)
                return true;
            else
                return false;
        }

        public bool IsSectionWasUpdated(int index, int old_ptr)
        {
            // Same test as the name overload, but with the section index, so no name lookup is
            // done.
            if (GetCurrentSectionPointer(MemMapIndex, index) != old_ptr)
                return true;
            else
                return false;
        }

        ///<summary>
        ///GetRealPtr(int SecIndex)
        ///вы дает реальное смещение мемориальной секции с начала буфера
        ///</summary>
        ///<param name="SecIndex">номер мемориальной секции</param>
        ///<returns></returns>
        public int GetRealPtr(int SecIndex)
        {
            // Passes the native real offset through unchanged.
            return GetRealSectionPtr(MemMapIndex, SecIndex);
        }
        ///<summary>
        ///GetSectionPtr(String name)
        ///Функция GetSectionPtr() извлекает значение счетчика записи по имени секции.
        ///</summary>
        ///<param name="name">Имя секции (входные аргументы)</param>
        ///<returns></returns>
        public int GetSectionPtr(String name)
        {
            // The returned counter is meant to be stored by the caller and later passed to
            // IsSectionWasUpdated as old_ptr.
            return GetCurrentSectionPointer_s(MemMapIndex, name.ToCharArray());
        }
        ///<summary>
        ///GetSectionPtr(int index)
        ///Функция GetSectionPtr() извлекает значение счетчика записи по индексу секции.
        ///</summary>
        ///<param name="index">Индекс секции (входные аргументы)</param>
        ///<returns></returns>
        public int GetSectionPtr(int index)
        {
            return GetCurrentSectionPointer(MemMapIndex, index);
        }
        ///<summary>
        ///GetBufferFromPtr(int SectionIndex, int iPtr)
        ///</summary>
        ///<param name="SectionIndex">Номер секции</param>
        ///<param name="iPtr">номер буфера в кольцефом буфере секции</param>
        ///<returns></returns>

        unsafe public byte* GetBufferFromPtr(int SectionIndex, int iPtr)
        {
            // The returned pointer outlives this call, so the map's array stays pinned (pinned
            // again when the stream gets a new array) and the pointer stays valid.
            if (!_BufferPin.IsAllocated || _BufferPin.Target != _MemStream.GetBuffer())
            {
                // Before re-pinning, the previous handle is freed, because the stream may have
                // replaced its array, for instance after SetLength in Load.
                if (_BufferPin.IsAllocated)
                    _BufferPin.Free();
                _BufferPin = GCHandle.Alloc(_MemStream.GetBuffer(), GCHandleType.Pinned);
            }
            // The native side computes the buffer address from the pinned base, so the result is
            // valid only while _BufferPin keeps this array pinned.
            return pGetBufferFromPtr(MemMapIndex, SectionIndex, iPtr, (byte*)_BufferPin.AddrOfPinnedObject());
        }
        /// <summary>
        /// Keeps the pin alive between calls. It is freed only when GetBufferFromPtr has to pin a
        /// new array.
        /// </summary>
        GCHandle _BufferPin;
        ///<summary>
        ///CopyBufferFromPtr(int SectionIndex, int iPtr, byte* pBuf)
        ///<param name="pBuf">буффер назначения</param>
        ///</summary>

        public unsafe void CopyBufferFromPtr(int SectionIndex, int iPtr, byte *pBuf)
        {
            // Unlike GetBufferFromPtr, the native copy completes inside the fixed block, so a
            // temporary pin is enough; pBuf must be large enough for one buffer of the section.
            fixed(byte *pMemMapArr = _MemStream.GetBuffer())
              CopyBufferFromPtr(MemMapIndex,SectionIndex, iPtr, pMemMapArr, pBuf);
        }
        ///<summary>
        /// Проверка объектов этого типа
        /// </summary>
        public bool IsEqualStructure(Object obj)
        {
            // Two maps count as equal only when their GUIDs compare equal with ==, so two
            // separately constructed maps with the same sections do not match.
            if (obj is FXMemoryMap)
            {
                FXMemoryMap map = (FXMemoryMap)obj;

                return (map.GUID == GUID);
            }
            return false;
        }
        public bool IsUpdateLocked { get { return _bUpdateLockFlag; } }
        bool _bUpdateLockFlag = false;

        /// <summary>
        /// Заполняет карту памяти данными из массива Array, начиная с указанной секции
        /// </summary>
        /// <param name="FromSectionIndex"></param>
        /// <param name="Array"></param>
        /// <param name="quantity"></param>
        unsafe public void FillMemMapByArrayFromSection(int FromSectionIndex, byte[] Array, int quantity)
        {
            // Both arrays stay pinned for the whole native call. quantity bytes are taken from
            // Array, starting at the section given by FromSectionIndex.
            fixed (byte* pThis = GetBuffer())
            fixed (byte* pArray = Array)
            {
                FillMemMapTransparentlyFrom(this.MemMapIndex, FromSectionIndex, pArray, pThis, quantity);
            }
        }
        /// <summary>
        /// Заполняет карту памяти данными из массива Array, начиная с указанной секции
        /// </summary>
        /// <param name="FromSectionName"></param>
        /// <param name="Array"></param>
        /// <param name="quantity"></param>
        public void FillMemMapByArrayFromSection(string FromSectionName, byte[] Array, int quantity)
        {
            // An unknown name gives a negative index, and the call then returns without writing
            // anything.
            int FromSectionIndex = this.GetSectionIndex(FromSectionName);
            if (FromSectionIndex < 0)
                return;
            FillMemMapByArrayFromSection(FromSectionIndex, Array, quantity);


        }
        unsafe public byte GetByte(string SectionName, uint RelativeByteAddr)
        {
            int SectionIndex = this.GetSectionIndex(SectionName);
            // An unknown section name yields 0, which a caller cannot tell apart from a stored
            // zero byte.
            if (SectionIndex < 0)
                return 0;
            uint IOStart = GetSectionFullBufferAddr(MemMapIndex, SectionIndex);
            byte ret = 0;
            fixed (byte* pBuff = _MemStream.GetBuffer())
            {
                // The addition is checked and throws on uint overflow. The pointer read itself has
                // no bounds check, so RelativeByteAddr must lie inside the section.
                ret = pBuff[(int)checked(IOStart + RelativeByteAddr)];

            }
            return ret;

        }
        unsafe public byte GetByte(int SectionIndex, uint RelativeByteAddr)
        {
            // Unlike the name overload, the index is not validated here; the caller must pass an
            // existing section.
            uint IOStart = GetSectionFullBufferAddr(MemMapIndex, SectionIndex);
            byte ret = 0;
            fixed (byte* pBuff = _MemStream.GetBuffer())
            {
                ret = pBuff[(int)checked(IOStart + RelativeByteAddr)];

            }
            return ret;

        }

        /// <summary>
        /// The two bytes are reinterpreted in machine byte order. On a little-endian host, bytes
        /// 0x34 then 0x12 give 0x1234.
        /// </summary>
        unsafe public ushort GetUInt16(int SectionIndex, uint RelativeByteAddr)
        {
            uint IOStart = GetSectionFullBufferAddr(MemMapIndex, SectionIndex);
            fixed (byte* pBuff = _MemStream.GetBuffer())
                return *(ushort*)(pBuff + (int)checked(IOStart + RelativeByteAddr));
        }
        /// <summary>
        /// Reads eight bytes at the offset in machine byte order, with the same range rule as
        /// GetByte: the whole value must fit inside the section.
        /// </summary>
        unsafe public ulong GetUlong64(int SectionIndex, uint RelativeByteAddr)
        {
            uint IOStart = GetSectionFullBufferAddr(MemMapIndex, SectionIndex);
            fixed (byte* pBuff = _MemStream.GetBuffer())
                return *(ulong*)(pBuff + (int)checked(IOStart + RelativeByteAddr));
        }
        /// <summary>
        /// Sets (val != 0) or clears a bit of the buffer being written (PreCopyLastDataBuffer fills it
        /// with the last data first); IncPtr then publishes it, as FillSection does.
        /// </summary>
        unsafe public void SetBit(int SectionIndex, int bit, int val, bool IncPtr)
        {
            // The bit is written at the empty-buffer address, whereas the Get* readers and
            // TestResults use the full-buffer address.
            uint IOStart = GetSectionEmptyBufferAddr(MemMapIndex, SectionIndex);
            fixed (byte* pBuff = _MemStream.GetBuffer())
                SetBit(pBuff + IOStart, bit, (byte)(val != 0 ? 1 : 0));
            if (IncPtr)
                Inc_iPtr(MemMapIndex, SectionIndex);
        }

        /// <summary>
        /// Загрузка данных межблочного интерфейса из файла
        /// </summary>
        /// <param name="fname"></param>
        public bool Load(string fname)
        {

            // Sections are added to the existing native map, so loading twice appends the file's
            // sections a second time.
            int bufQuantity = 0;
            string line;
            try
            {
                using (StreamReader sr = new StreamReader(fname))
                {
                    string name, sVersion;
                    // The first line is read and ignored; the second line supplies the format
                    // version in its second field.
                    line = sr.ReadLine();
                    line = sr.ReadLine();
                    CSCADAApp.GetSParams(line, out name, out sVersion);
                    // The version field is compared as an exact double, parsed with the point as
                    // decimal separator whatever the current culture.
                    if (double.Parse(sVersion, System.Globalization.CultureInfo.InvariantCulture) == 0.1)
                    {
                        // Format 0.1: every following line gives a name and a length, and each
                        // section gets a fixed 50 buffers.
                        while (sr.EndOfStream == false)
                        {
                            CSCADAApp.GetSParams(sr.ReadLine(), out name, out sVersion);
                            bufQuantity = 50;
                            // long.Parse throws on a malformed length, and the catch below then
                            // turns that into a false result.
                            this.AddSection(name, long.Parse(sVersion), bufQuantity);
                        }

                    }
                    else
                        if (double.Parse(sVersion, System.Globalization.CultureInfo.InvariantCulture) == 0.26)
                        {
                            // Format 0.26: the second field holds "length,buffers". For example,
                            // "120,8" gives 120 bytes and 8 buffers. Any other version adds no
                            // sections but still returns true.
                            while (sr.EndOfStream == false)
                            {
                                line = sr.ReadLine();
                                // Lines shorter than five characters are skipped, which covers
                                // blank and near-empty lines.
                                if (line.Length < 5)
                                    continue;
                                CSCADAApp.GetSParams(line, out name, out sVersion);
                                // Leading and trailing spaces and tabs are removed from the name,
                                // so indented lines give the same section name.
                                if (name.Length > 0)
                                    while (name.Length > 0 && (name[0] == ' ' || name[0] == '\t'))
                                        name = name.Remove(0, 1);
                                if (name.Length > 0)                                
                                     while (name.Length > 0 &&
                                            (name[name.Length-1] == ' ' || name[name.Length - 1] == '\t'))
                                        name = name.Remove(name.Length-1, 1);


                                // The value is split at the first comma. Without a comma, IndexOf
                                // returns -1, Substring throws, and the load ends with false.
                                int index = sVersion.IndexOf(',');
                                string strLength = sVersion.Substring(0, index);
                                sVersion = sVersion.Remove(0, index + 1);
                                int length = int.Parse(strLength);


                                bufQuantity = int.Parse(sVersion);
                                this.AddSection(name, length, bufQuantity);

                            }
                        }
                    

                }
            }
            catch 
            {
                // Any exception ends the load. Sections added before the failure stay in the
                // native map, and the stream is not resized.
                return false;
            }
            // Only a successful load sizes the stream to the native total. Until then GetBuffer
            // returns an array too small for the pointer accessors.
            int full = FullSize(this.MemMapIndex);
            _MemStream.SetLength(full);
            return true;
        }
    }
}
