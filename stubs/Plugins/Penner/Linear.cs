// Stand-in of Robert Penner's easing equations: Linear (t time, b start, c change, d duration).
public static class Linear
{
	public static float EaseNone(float t, float b, float c, float d)
	{
		return c * t / d + b;
	}
}
