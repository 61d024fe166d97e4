/*
 * Hands its text to the cipher object that StarUp.Process uses, calling DeProcess.
 */
namespace BVRoles
{
	public static class StarDown
	{
		public static string DeProcess(string data)
		{
			return StarUp.cipher.DeProcess(data);
		}
	}
}
