// Stand-in of the Unity engine API: SystemInfo, DeviceType, Handheld, iPhoneGeneration (a stand-in Android tablet).
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public enum iPhoneGeneration
	{
		Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen, iPhone4, iPodTouch4Gen,
		iPad2Gen, iPhone4S, iPad3Gen, iPhone5, iPodTouch5Gen, iPad4Gen
	}

	public static class SystemInfo
	{
		public static string deviceModel => "StandIn Tablet";
		public static DeviceType deviceType => DeviceType.Handheld;
		public static string graphicsDeviceName => "StandIn GPU";
		public static string operatingSystem => "Android OS 4.2.2 / API-17";
		public static string processorType => "StandIn CPU";

		// One device per data folder, so two folders play as two devices.
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath));
				return System.Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public static class Handheld
	{
		public static void ClearShaderCache()
		{
		}
	}
}
