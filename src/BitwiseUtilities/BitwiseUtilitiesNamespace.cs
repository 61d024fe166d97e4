namespace BitwiseUtilities
{
	// Scripts import this namespace; none of its types is used.
	internal static class BitwiseUtilitiesNamespace
	{
	}
}
