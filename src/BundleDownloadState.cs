/// <summary>
/// Bundle download progress: running, finished with a bundle, or failed.
/// </summary>
public enum BundleDownloadState
{
	Loading,
	Success,
	Failure
}
