// Stand-in of the Unity engine API: Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random _rng = new System.Random();

		/// <summary>
		/// Write-only here; Unity's seed can also be read.
		/// </summary>
		public static int seed { set => _rng = new System.Random(value); }

		// Unity's value includes 1.
		public static float value => (float)(_rng.Next(0, 16777217) / 16777216.0);

		public static float Range(float min, float max) => min + (max - min) * value;
		public static int Range(int min, int max) => max <= min ? min : _rng.Next(min, max);

		public static Vector2 insideUnitCircle
		{
			get { float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}
}
