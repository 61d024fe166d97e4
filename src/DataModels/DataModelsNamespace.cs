namespace DataModels
{
	// Scripts import this namespace; none of its types is used.
	internal static class DataModelsNamespace
	{
	}
}
