// Stand-in of the NGUI plug-in: NGUIMath (only SpringLerp).
public static class NGUIMath
{
	// Moves `from` toward `to` by `0.001 * strength` of the remaining gap for each elapsed millisecond
	// (deltaTime capped at 1 s), so the result does not depend on the frame rate.
	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		if (deltaTime > 1f)
		{
			deltaTime = 1f;
		}
		int ms = (int)System.Math.Round(deltaTime * 1000f);
		float keep = 1f - System.Math.Min(1f, System.Math.Max(0f, 0.001f * strength));
		return to + (from - to) * (float)System.Math.Pow(keep, ms);
	}
}
