// Stand-in of the Unity engine API: AndroidJNI, AndroidJavaObject, AndroidJavaClass (no JVM; display metrics of Screen).
namespace UnityEngine
{
	public static class AndroidJNI
	{
		public static int AttachCurrentThread() => 0;
	}

	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args) => Make<ReturnType>();

		public FieldType GetStatic<FieldType>(string fieldName) => Make<FieldType>();

		// Only android.util.DisplayMetrics fields are read: a 160 dpi screen of Screen's size.
		public FieldType Get<FieldType>(string fieldName)
		{
			object value = fieldName switch
			{
				"density" or "scaledDensity" => 1f,
				"xdpi" or "ydpi" => 160f,
				"densityDpi" => 160,
				"widthPixels" => Screen.width,
				"heightPixels" => Screen.height,
				_ => null
			};
			return value is FieldType v ? v : default;
		}

		static T Make<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default;
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
