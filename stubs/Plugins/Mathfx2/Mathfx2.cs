// Stand-in of the Mathfx utility (renamed Mathfx2 in the game): Sinerp.
public static class Mathfx2
{
	public static float Sinerp(float start, float end, float value)
	{
		float t = (float)System.Math.Sin(value * System.Math.PI * 0.5);
		t = System.Math.Min(1f, System.Math.Max(0f, t));
		return start + (end - start) * t;
	}
}
