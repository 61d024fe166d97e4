/// <summary>
/// Parses a hex definition ID into a long, returning -1 for empty or "-1" input.
/// </summary>
public class DefIDUtil
{




	public static long GetDefIDFromHexString(string inHex) {
		if(inHex == string.Empty || inHex == "-1") {
			return -1;
		}
		return NumUtil.FromHex(inHex);
	}
}
