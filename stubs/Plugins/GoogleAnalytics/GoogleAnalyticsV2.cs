// Stand-in of the Google Analytics V2 plug-in: only its namespace is imported, nothing in it is called.
namespace GoogleAnalyticsV2
{
	public static class Placeholder
	{
	}
}
