// Stand-in of the Unity engine API: Resources (text files under EngineHost.resourcesPath, registered prefabs, blank art).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object prefab = EngineHost.FindPrefab(path);
			if (prefab != null && systemTypeInstance.IsInstanceOfType(prefab))
				return prefab;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				string dir = Path.Combine(EngineHost.resourcesPath, Path.GetDirectoryName(path) ?? "");
				string name = Path.GetFileName(path);
				if (Directory.Exists(dir))
					foreach (string file in Directory.GetFiles(dir, name + ".*"))
						if (Path.GetFileNameWithoutExtension(file) == name)
							return new TextAsset(File.ReadAllText(file)) { name = name };
			}
			// A blank object of the asked type may come back here; Unity returns null for an asset
			// it cannot find.
			return Placeholder(systemTypeInstance, Path.GetFileName(path));
		}

		/// <summary>
		/// Does nothing; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Done();

		// Art (textures, materials, clips...) is not shipped: a blank object of the asked type stands in.
		internal static Object Placeholder(Type type, string name)
		{
			Object art;
			if (type.IsAssignableFrom(typeof(Texture2D)))
				art = type == typeof(Object) ? null : new Texture2D(2, 2);
			else if (type == typeof(Material))
				art = new Material((Shader)null);
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type)
				&& type != typeof(GameObject) && type != typeof(TextAsset) && type.GetConstructor(Type.EmptyTypes) != null)
				art = (Object)Activator.CreateInstance(type);
			else
				art = null;
			if (art != null)
				art.name = name;
			return art;
		}
	}
}
