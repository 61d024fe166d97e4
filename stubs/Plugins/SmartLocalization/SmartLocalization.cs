// Stand-in of the Smart Localization plug-in: only its namespace is imported, nothing in it is called.
namespace SmartLocalization
{
	public static class Placeholder
	{
	}
}
