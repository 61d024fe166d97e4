using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads asset bundles through WWW. A bundle already downloaded from the same URL in this run
/// is handed out again from memory (when cached is asked for).
/// </summary>
public class BundleLoader
{
	private static BundleLoader _instance;

	public static BundleLoader Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new BundleLoader();
			}
			return _instance;
		}
	}

	private Dictionary<string, AssetBundle> _cache = new Dictionary<string, AssetBundle>();

	public BundleDownloadHandle Download(string inUrl, bool inUseCache)
	{
		AssetBundle bundle;
		if (inUseCache && _cache.TryGetValue(inUrl, out bundle) && bundle != null)
		{
			return new BundleDownloadHandle(bundle);
		}
		return new BundleDownloadHandle(new WWW(inUrl));
	}

	public void Remember(string inUrl, AssetBundle inBundle)
	{
		_cache[inUrl] = inBundle;
	}
}
