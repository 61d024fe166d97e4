// Stand-in of the Unity engine API: AssetBundle, AssetBundleRequest (a bundle is a zip of the bundle folder's files;
// its .csv/.txt files are its TextAssets, any art asked for is a blank placeholder).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

		internal AssetBundle(byte[] zip)
		{
			using (var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
				foreach (ZipArchiveEntry entry in archive.Entries)
				{
					string ext = Path.GetExtension(entry.Name).ToLowerInvariant();
					if (ext != ".csv" && ext != ".txt")
						continue;
					var data = new MemoryStream();
					using (Stream s = entry.Open())
						s.CopyTo(data);
					_files[Path.GetFileNameWithoutExtension(entry.Name)] = data.ToArray();
				}
		}

		public Object Load(string name) => Load(name, typeof(Object));

		public Object Load(string name, Type type)
		{
			if (_files.TryGetValue(name, out byte[] data) && type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset(Encoding.UTF8.GetString(data).TrimStart('\uFEFF')) { name = name };
			return Resources.Placeholder(type, name);
		}

		public AssetBundleRequest LoadAsync(string name, Type type) => new AssetBundleRequest(Load(name, type));

		public void Unload(bool unloadAllLoadedObjects)
		{
			_files.Clear();
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(Object asset)
		{
			this.asset = asset;
			isDone = true;
			progress = 1f;
		}

		public Object asset { get; }
	}
}
