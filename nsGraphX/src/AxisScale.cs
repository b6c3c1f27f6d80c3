using System;

namespace GraphX
{
	/// <summary>
	/// Grid steps of a chart axis: a "nice" step (1, 2 or 5 times a power of ten) that splits
	/// a range into about the wanted number of divisions.
	/// </summary>
	internal static class AxisScale
	{
		public static double NiceStep(double range, int divisions)
		{
			if (divisions < 1) divisions = 1;
			if (!(range > 0) || double.IsInfinity(range)) return 1;
			double raw = range / divisions;
			double pow = Math.Pow(10, Math.Floor(Math.Log10(raw)));
			double f = raw / pow;
			if (f <= 1) f = 1;
			else if (f <= 2) f = 2;
			else if (f <= 5) f = 5;
			else f = 10;
			return f * pow;
		}

		/// <summary>Widens an empty or reversed range so it can be drawn.</summary>
		public static void Widen(ref double min, ref double max)
		{
			if (max > min) return;
			double d = Math.Abs(min) * 0.05;
			if (d == 0) d = 1;
			double c = min;
			min = c - d;
			max = c + d;
		}
	}
}
