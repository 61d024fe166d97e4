// Stand-in of the Unity engine API: Mathf.
using M = System.MathF;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = M.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = M.PI / 180f;
		public const float Rad2Deg = 180f / M.PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float f) => M.Abs(f);
		public static int Abs(int value) => System.Math.Abs(value);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
		public static float Clamp01(float value) => Clamp(value, 0f, 1f);
		public static float Lerp(float from, float to, float t) => from + (to - from) * Clamp01(t);
		public static float InverseLerp(float from, float to, float value) => from == to ? 0f : Clamp01((value - from) / (to - from));
		public static float MoveTowards(float current, float target, float maxDelta) => Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
		public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = t * t * (3f - 2f * t); return from + (to - from) * t; }
		/// <summary>
		/// The raw remainder is returned here, unlike Unity, which clamps it to between 0 and
		/// length, so a rounding error can land just outside that range.
		/// </summary>
		public static float Repeat(float t, float length) => t - Floor(t / length) * length;
		public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Abs(t - length); }
		public static float DeltaAngle(float current, float target) { float d = Repeat(target - current, 360f); return d > 180f ? d - 360f : d; }
		public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);
		public static bool Approximately(float a, float b) => Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), 1.1754944E-38f * 8f);
		public static float Sign(float f) => f >= 0f ? 1f : -1f;

		public static float Sin(float f) => M.Sin(f);
		public static float Cos(float f) => M.Cos(f);
		public static float Tan(float f) => M.Tan(f);
		public static float Asin(float f) => M.Asin(f);
		public static float Acos(float f) => M.Acos(f);
		public static float Atan(float f) => M.Atan(f);
		public static float Atan2(float y, float x) => M.Atan2(y, x);
		public static float Sqrt(float f) => M.Sqrt(f);
		public static float Pow(float f, float p) => M.Pow(f, p);
		public static float Exp(float power) => M.Exp(power);
		public static float Log(float f) => M.Log(f);
		public static float Log10(float f) => M.Log10(f);

		public static float Floor(float f) => M.Floor(f);
		public static float Ceil(float f) => M.Ceiling(f);
		public static float Round(float f) => M.Round(f);
		public static int FloorToInt(float f) => (int)M.Floor(f);
		public static int CeilToInt(float f) => (int)M.Ceiling(f);
		public static int RoundToInt(float f) => (int)M.Round(f);
	}
}
