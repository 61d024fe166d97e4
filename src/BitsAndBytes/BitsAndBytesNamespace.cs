namespace BitsAndBytes
{
	// Scripts import this namespace; none of its types is used.
	internal static class BitsAndBytesNamespace
	{
	}
}
