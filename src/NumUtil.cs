using System.Globalization;

public static class NumUtil
{
	/// <summary>
	/// Parses a hex number with or without "0x"; all 64 bits are kept.
	/// </summary>
	public static long FromHex(string hex)
	{
		string digits = hex.Trim();
		if (digits.StartsWith("0x") || digits.StartsWith("0X"))
		{
			digits = digits.Substring(2);
		}
		return (long)ulong.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
	}
}
