// Stand-in of Robert Penner's easing equations: Quadratic (t time, b start, c change, d duration).
public static class Quadratic
{
	public static float EaseOut(float t, float b, float c, float d)
	{
		t /= d;
		return -c * t * (t - 2f) + b;
	}
}
