/// <summary>
/// Android device kinds; Unknown is the only value defined here.
/// </summary>
public enum PlatformAndroidDeviceType
{
	Unknown
}
