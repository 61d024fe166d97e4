// Stand-in of the HSLColor utility: hue in degrees (0-360), saturation, lightness and alpha in 0-1.
using UnityEngine;

public struct HSLColor
{
	public float h;
	public float s;
	public float l;
	public float a;

	public HSLColor(float h, float s, float l)
	{
		this.h = h;
		this.s = s;
		this.l = l;
		a = 1f;
	}

	public static HSLColor FromRGBA(Color c)
	{
		float max = System.Math.Max(c.r, System.Math.Max(c.g, c.b));
		float min = System.Math.Min(c.r, System.Math.Min(c.g, c.b));
		float light = (max + min) * 0.5f;
		float hue = 0f;
		float sat = 0f;
		float range = max - min;
		if (range > 0f)
		{
			sat = range / (light <= 0.5f ? max + min : 2f - max - min);
			if (max == c.r)
			{
				hue = (c.g - c.b) / range;
			}
			else if (max == c.g)
			{
				hue = 2f + (c.b - c.r) / range;
			}
			else
			{
				hue = 4f + (c.r - c.g) / range;
			}
			hue *= 60f;
			if (hue < 0f)
			{
				hue += 360f;
			}
		}
		HSLColor result = new HSLColor(hue, sat, light);
		result.a = c.a;
		return result;
	}

	public Color ToRGBA()
	{
		if (s <= 0f)
		{
			return new Color(l, l, l, a);
		}
		float q = l < 0.5f ? l * (1f + s) : l + s - l * s;
		float p = 2f * l - q;
		float hue = (h % 360f + 360f) % 360f / 360f;
		return new Color(Channel(p, q, hue + 1f / 3f), Channel(p, q, hue), Channel(p, q, hue - 1f / 3f), a);
	}

	static float Channel(float p, float q, float t)
	{
		if (t < 0f) t += 1f;
		if (t > 1f) t -= 1f;
		if (t < 1f / 6f) return p + (q - p) * 6f * t;
		if (t < 0.5f) return q;
		if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
		return p;
	}
}
