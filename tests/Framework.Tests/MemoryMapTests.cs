/*
 * Tests FXMemoryMap, a memory map loaded from a text file of named sections, each given as an
 * element length and a buffer count. FillMemMapByArrayFromSection writes data into the next buffer
 * of a section's ring and moves the section's write pointer. Data is read back by section name or
 * index with typed getters, raw copies and buffer pointers. Other tests cover which file versions
 * load, loading under a comma-decimal culture, masked comparisons with TestResults, and SetBit
 * after PreCopyLastDataBuffer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using SCADATools;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The memory map through FXMemoryMap and the native MemMap.wl, written the way the driver
    /// writes and read the way the views read.
    /// </summary>
    public class MemoryMapTests
    {
        /// <summary>
        /// Writes the text to a temporary file, loads it and deletes the file; the test fails if
        /// Load returns false.
        /// </summary>
        static FXMemoryMap LoadMap(string text)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            FXMemoryMap map = new FXMemoryMap();
            bool ok = map.Load(file);
            File.Delete(file);
            Assert.True(ok);
            return map;
        }

        /// <summary>
        /// A version 0.26 map: sections of 8, 4 and 16 bytes with 10, 5 and 10 buffers. The middle
        /// name has spaces and a tab around it, and loading trims them, since it is found by its
        /// bare name.
        /// </summary>
        const string Map026 = "map\nversion=0.26\nNOTP=8,10\n  м1ш \t=4,5\nGraphBuffer1=16,10\n";

        [Fact]
        public void LoadsSectionsOfAMapFile()
        {
            FXMemoryMap map = LoadMap(Map026);
            Assert.Equal(0, map.GetSectionIndex("NOTP"));
            Assert.Equal(1, map.GetSectionIndex("м1ш"));
            Assert.Equal(2, map.GetSectionIndex("GraphBuffer1"));
            Assert.Equal(-1, map.GetSectionIndex("Missing"));
            Assert.Equal(4, map.SectionSize(1));
            // The buffer holds every ring: 80 + 20 + 160 = 260 bytes.
            Assert.Equal(8 * 10 + 4 * 5 + 16 * 10, map.GetBuffer().Length);
        }

        [Fact]
        public void LoadsUnderACultureWithADecimalComma()
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // version=0.26 must parse the same way under a culture whose decimal separator is a
            // comma.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                Assert.Equal(2, LoadMap(Map026).GetSectionIndex("GraphBuffer1"));
            }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        /// <summary>
        /// Version 0.1 accepts a section given only by its length, 0.26 rejects it, and a version
        /// that is not a number is refused.
        /// </summary>
        [Theory]
        [InlineData("map\nversion=0.1\nNOTP=8\n", true)]
        [InlineData("map\nversion=0.26\nNOTP=8\n", false)]   // 0.26 needs "length,buffers"
        [InlineData("map\nversion=abc\n", false)]
        public void LoadAcceptsOnlyItsFormats(string text, bool expected)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            Assert.Equal(expected, new FXMemoryMap().Load(file));
            File.Delete(file);
        }

        [Fact]
        public unsafe void DriverWriteIsReadBackByViews()
        {
            FXMemoryMap map = LoadMap(Map026);
            int notp = map.GetSectionIndex("NOTP");
            int before = map.GetSectionPtr("NOTP");
            // Modbus registers arrive big-endian; the driver swaps bytes in words before filling.
            byte[] reply = { 0x12, 0x34, 0x00, 0x05, 0xAB, 0xCD, 0x00, 0x01 };
            fixed (byte* p = reply)
                FXMemoryMap.XCHG_BYTES_IN_WORDS(p, reply.Length);
            map.FillMemMapByArrayFromSection("NOTP", reply, reply.Length);

            // The write moved NOTP's pointer, so the value taken before it counts as updated,
            // while the current pointer does not.
            Assert.True(map.IsSectionWasUpdated("NOTP", before));
            Assert.False(map.IsSectionWasUpdated(notp, map.GetSectionPtr(notp)));
            Assert.Equal(0x1234, map.GetUInt16(notp, 0));
            Assert.Equal(5, map.GetUInt16(notp, 2));
            // Byte 0 is the low byte of 0x1234 after the swap; an unknown section reads as 0.
            Assert.Equal(0x34, map.GetByte("NOTP", 0));
            Assert.Equal(0, map.GetByte("Missing", 0));
        }

        [Fact]
        public void FillSpreadsOverTheFollowingSections()
        {
            FXMemoryMap map = LoadMap(Map026);
            byte[] data = new byte[12];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i + 1);
            // Twelve bytes go into the 8-byte NOTP section: values 1..8 fill NOTP, and 9..12 spill
            // into the first four bytes of the next section.
            map.FillMemMapByArrayFromSection("NOTP", data, data.Length);
            int m = map.GetSectionIndex("м1ш");
            Assert.Equal(8, map.GetByte("NOTP", 7));
            Assert.Equal(9, map.GetByte(m, 0));
            Assert.Equal(12, map.GetByte(m, 3));
        }

        [Fact]
        public unsafe void EightByteWordsAndRingBuffers()
        {
            FXMemoryMap map = LoadMap(Map026);
            int g = map.GetSectionIndex("GraphBuffer1");
            byte[] data = new byte[16];
            BitConverter.GetBytes(1234567890123UL).CopyTo(data, 0);
            BitConverter.GetBytes(42UL).CopyTo(data, 8);
            map.FillMemMapByArrayFromSection(g, data, data.Length);
            Assert.Equal(1234567890123UL, map.GetUlong64(g, 0));
            Assert.Equal(42UL, map.GetUlong64(g, 8));
            // the buffer just written is the one before the write pointer in the section's ring
            int written = (map.GetSectionPtr(g) + 9) % 10;
            byte[] copy = new byte[16];
            fixed (byte* p = copy)
                map.CopyBufferFromPtr(g, written, p);
            Assert.Equal(data, copy);
        }

        /// <summary>The pointer is kept on the heap, as a reader that holds it does (not on the stack, where it pins).</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static unsafe void KeepBufferPointer(FXMemoryMap map, int section, long[] keep)
        {
            // Stores the address of the last written buffer as a long in the array, so the only
            // copy of it outlives this frame.
            keep[0] = (long)map.GetBufferFromPtr(section, (map.GetSectionPtr(section) + 9) % 10);
        }

        [Fact]
        public unsafe void BufferPointerStaysOnTheMapAfterACollection()
        {
            FXMemoryMap map = LoadMap(Map026);
            int g = map.GetSectionIndex("GraphBuffer1");
            map.FillMemMapByArrayFromSection(g, new byte[16], 16);
            long[] keep = new long[1];
            KeepBufferPointer(map, g, keep);
            // The address must stay valid after a collection: ten more writes go once round the
            // ring of 10 and land on that buffer again, so its first and last bytes must read 7.
            GC.Collect();
            // ten writes later the ring is back at that buffer
            for (int i = 0; i < 10; i++)
                map.FillMemMapByArrayFromSection(g, new byte[] { 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7, 7 }, 16);
            Assert.Equal(7, ((byte*)keep[0])[0]);
            Assert.Equal(7, ((byte*)keep[0])[15]);
        }

        [Theory]
        [InlineData(new byte[] { 0x0F, 0, 0, 0 }, new byte[] { 0x0A, 0, 0, 0 }, true)]
        [InlineData(new byte[] { 0xFF, 0, 0, 0 }, new byte[] { 0x0A, 0, 0, 0 }, false)]
        [InlineData(new byte[] { 0x0F, 0, 0, 0 }, new byte[] { 0x0B, 0, 0, 0 }, false)]
        [InlineData(new byte[] { 0x0F, 0, 0 }, new byte[] { 0x0A, 0, 0 }, false)]       // not the section's length
        [InlineData(new byte[] { 0x0F, 0, 0, 0 }, new byte[] { 0x0A, 0, 0 }, false)]    // mask and result differ in length
        public void MaskTests(byte[] mask, byte[] result, bool expected)
        {
            // The section holds 0x5A. Mask 0x0F gives 0x0A, so only the result 0x0A matches. Mask
            // 0xFF keeps 0x5A, which is not 0x0A. A mask or result that is not 4 bytes long never
            // matches.
            FXMemoryMap map = LoadMap(Map026);
            map.FillMemMapByArrayFromSection("м1ш", new byte[] { 0x5A, 0, 0, 0 }, 4);
            Assert.Equal(expected, map.TestResults(map.GetSectionIndex("м1ш"), mask, result));
        }

        [Fact]
        public void SetBitChangesOneBitAndKeepsTheRest()
        {
            FXMemoryMap map = LoadMap(Map026);
            int m = map.GetSectionIndex("м1ш");
            // Byte 0 is 0x01 and byte 1 is 0x80; setting bit 9, that is bit 1 of byte 1, gives
            // 0x80 | 0x02 = 0x82, and clearing bit 0 then turns byte 0 to 0x00.
            map.FillMemMapByArrayFromSection(m, new byte[] { 0x01, 0x80, 0, 0 }, 4);
            int ptr = map.GetSectionPtr(m);
            // SetBit writes a new buffer, as the moved pointer shows; since the untouched bits
            // keep their values, PreCopyLastDataBuffer is called first each time to start that
            // buffer from the last one.
            map.PreCopyLastDataBuffer(m);
            map.SetBit(m, 9, 1, true);
            Assert.NotEqual(ptr, map.GetSectionPtr(m));
            Assert.Equal(0x01, map.GetByte(m, 0));
            Assert.Equal(0x82, map.GetByte(m, 1));
            map.PreCopyLastDataBuffer(m);
            map.SetBit(m, 0, 0, true);
            Assert.Equal(0x00, map.GetByte(m, 0));
            Assert.Equal(0x82, map.GetByte(m, 1));
        }
    }
}
