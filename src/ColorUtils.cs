/*
 * Converts HSV to RGB by hue sector: each 60-degree sector decides which channel gets the chroma
 * c, which gets x, and which gets zero, and then m lifts all three.
 */
using System;

public static class ColorUtils
{
	/// <summary>
	/// Hue in degrees (wrapped into 0..360), saturation and value in 0..1; channels out in 0..255.
	/// </summary>
	public static void HsvToRgb(float hDegrees, float s01, float v01, out int r, out int g, out int b)
	{
		double hue = hDegrees % 360.0;
		if (hue < 0)
		{
			// The % operator keeps the sign, so -30 becomes 330 here.
			hue += 360.0;
		}
		double h = hue / 60.0;
		double s = Math.Max(0.0, Math.Min(1.0, s01));
		double v = Math.Max(0.0, Math.Min(1.0, v01));
		double c = v * s;
		double x = c * (1.0 - Math.Abs(h % 2.0 - 1.0));
		double m = v - c;
		double rf, gf, bf;
		// For example, hue 120 with s = v = 1 gives h = 2, c = 1, x = 0, m = 0, and case 2 gives
		// (0, 255, 0).
		switch ((int)h)
		{
			case 0: rf = c; gf = x; bf = 0; break;
			case 1: rf = x; gf = c; bf = 0; break;
			case 2: rf = 0; gf = c; bf = x; break;
			case 3: rf = 0; gf = x; bf = c; break;
			case 4: rf = x; gf = 0; bf = c; break;
			default: rf = c; gf = 0; bf = x; break;
		}
		r = (int)Math.Round((rf + m) * 255.0);
		g = (int)Math.Round((gf + m) * 255.0);
		b = (int)Math.Round((bf + m) * 255.0);
	}
}
