/*
 * Wraps either a bundle download or a bundle already in memory; reading state polls the download
 * and settles the result.
 */
using UnityEngine;

/// <summary>
/// One asset bundle download. state stays Loading until the download ends, then asset is set on
/// Success.
/// </summary>
public class BundleDownloadHandle
{
	public AssetBundle asset;

	private WWW _www;
	private bool _cached;
	private BundleDownloadState _state;

	public BundleDownloadHandle(WWW inWWW)
	{
		_www = inWWW;
		_state = BundleDownloadState.Loading;
	}

	public BundleDownloadHandle(AssetBundle inCachedBundle)
	{
		asset = inCachedBundle;
		_cached = true;
		_state = BundleDownloadState.Success;
	}

	public BundleDownloadState state
	{
		get
		{
			// The result is settled only once, on the first read after the download ends; a
			// successful bundle is then remembered by BundleLoader for later cached requests.
			if (_state == BundleDownloadState.Loading && _www.isDone)
			{
				if (_www.error == null && _www.assetBundle != null)
				{
					asset = _www.assetBundle;
					_state = BundleDownloadState.Success;
					BundleLoader.Instance.Remember(_www.url, asset);
				}
				else
				{
					Debug.LogError("Bundle download failed: " + _www.url + " " + _www.error);
					_state = BundleDownloadState.Failure;
				}
			}
			return _state;
		}
	}

	public bool IsCached()
	{
		return _cached;
	}
}
