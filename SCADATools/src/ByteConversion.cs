/*
 * Turns double, uint, ulong, float and char values into their raw bytes and back. It does this by
 * pinning a one-element static array of the type and copying through a byte pointer. Each type has
 * one public static byte buffer: the value-to-bytes method fills it, and the bytes-to-value method
 * reads whatever it holds at that moment. Every call overwrites the shared buffer and scratch
 * array for its type, so copy the bytes before the next conversion of that type.
 */
namespace SCADATools
{
  public class ByteConversion
  {
    /// <summary>
    /// Each one-element array gives fixed a pinned address of its own type; that address is then
    /// read or written one byte at a time.
    /// </summary>
    private static double[] _convDouble = new double[1];
    private static uint[] _convUint = new uint[1];
    private static ulong[] _convUlong = new ulong[1];
    private static float[] _convFloat = new float[1];
    private static char[] _convChar = new char[1];

    /// <summary>
    /// Each buffer's length equals the size of its type, so the loops copy every byte; callers set
    /// bytes here before calling the matching ConvertByteArray2 method.
    /// </summary>
    public static byte[] BytesOfDoubleConversion = new byte[8];
    public static byte[] BytesOfUintConversion = new byte[4];
    public static byte[] BytesOfUlongConversion = new byte[8];
    public static byte[] BytesOfFloatConversion = new byte[4];
    public static byte[] BytesOfCharConversion = new byte[2];

    public ByteConversion()
    {
    }

    /// <summary>
    /// After the call, BytesOfDoubleConversion holds the eight bytes of val in machine order.
    /// </summary>
    public static void ConvertDouble2ByteArray(double val)
    {
      // Copying through a byte pointer keeps machine byte order, so on a little-endian machine 1.0
      // gives 00 00 00 00 00 00 F0 3F.
      _convDouble[0] = val;
			unsafe
			{
        fixed (double* dpSour = _convDouble)
        {
          byte* bpSour = (byte*)dpSour;
          for (int i = 0; i < BytesOfDoubleConversion.Length; i++)
            BytesOfDoubleConversion[i] = bpSour[i];
        }
			}
		}

    public static void ConvertUint2ByteArray(uint val)
    {
      _convUint[0] = val;
			unsafe 
			{
				fixed(uint *upSour = _convUint)
				{
          byte* bpSour = (byte*)upSour;
          // On a little-endian machine 0x01020304 becomes 04 03 02 01.
          for (int i = 0; i < BytesOfUintConversion.Length; i++)
            BytesOfUintConversion[i] = bpSour[i];
        }
			}
    }    

    public static void ConvertUlong2ByteArray(ulong val)
    {
      _convUlong[0] = val;
			unsafe 
			{
				fixed(ulong *upSour = _convUlong)
				{
          byte* bpSour = (byte*)upSour;
          for (int i = 0; i < BytesOfUlongConversion.Length; i++)
            BytesOfUlongConversion[i] = bpSour[i];
        }
			}
    }     

    

    public static void ConvertFloat2ByteArray(float val)
    {
      _convFloat[0] = val;
      unsafe 
      {
        fixed(float *fpSour = _convFloat)
        {
          byte* bpSour = (byte*)fpSour;
          for (int i = 0; i < BytesOfFloatConversion.Length; i++)
            BytesOfFloatConversion[i] = bpSour[i];
        }
      }
    }

    
    public static void ConvertChar2ByteArray(char val)
    {
      _convChar[0] = val;
			unsafe 
			{
				fixed(char *cpSour = _convChar)
				{
          // A char is one UTF-16 code unit, so 'A' gives 41 00 on a little-endian machine.
          byte* bpSour = (byte*)cpSour;
          for (int i = 0; i < BytesOfCharConversion.Length; i++)
            BytesOfCharConversion[i] = bpSour[i];
        }
			}
    }
        

		public static unsafe char ConvertByteArray2Char()
		{
			// Zeroing first means any byte the loop leaves unwritten reads as zero in the result.
			_convChar[0] = '\0';
			fixed(char *upRes = _convChar)
			{
        byte* bpRes = (byte*)upRes;
        for (int i = 0; i < BytesOfCharConversion.Length; i++)
          bpRes[i] = BytesOfCharConversion[i];
      }
			return _convChar[0];
		}

    
		public static unsafe double ConvertByteArray2Double()
		{
			_convDouble[0] = (double)0;
			fixed(double *upRes = _convDouble)
			{
        byte* bpRes = (byte*)upRes;
        for (int i = 0; i < BytesOfDoubleConversion.Length; i++)
          bpRes[i] = BytesOfDoubleConversion[i];
      }
			return _convDouble[0];
		}

		public static unsafe float ConvertByteArray2Float()
		{
			_convFloat[0] = 0f;
			fixed(float *upRes = _convFloat)
			{
        byte* bpRes = (byte*)upRes;
        for (int i = 0; i < BytesOfFloatConversion.Length; i++)
          bpRes[i] = BytesOfFloatConversion[i];
      }
			return _convFloat[0];
		}

		public static unsafe uint ConvertByteArray2Uint()
		{
			_convUint[0] = (uint)0;
			fixed(uint *upRes = _convUint)
			{
        byte* bpRes = (byte*)upRes;
        for (int i = 0; i < BytesOfUintConversion.Length; i++)
          bpRes[i] = BytesOfUintConversion[i];
      }
			// The value is read after the fixed block ends, and the array still holds the copied
			// bytes once unpinned.
			return _convUint[0];
		}


		public static unsafe ulong ConvertByteArray2Ulong()
		{
			_convUlong[0] = (ulong)0;
			fixed(ulong *upRes = _convUlong)
			{
        byte* bpRes = (byte*)upRes;
        for (int i = 0; i < BytesOfUlongConversion.Length; i++)
          bpRes[i] = BytesOfUlongConversion[i];

      }
			return _convUlong[0];
		}

  }
}
