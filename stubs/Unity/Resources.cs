// Stand-in for Unity's UnityEngine.Resources: prefabs the host registered, else text files under EngineHost.resourcesPath as TextAsset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] sExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", "" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			GameObject prefab = EngineHost.GetPrefab(path);
			if (prefab != null)
			{
				if (systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
				return prefab.GetComponent(systemTypeInstance);
			}
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in sExtensions)
			{
				string file = Path.Combine(EngineHost.resourcesPath, path + ext);
				if (File.Exists(file)) return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
			}
			return null;
		}


		// Every text file in the folder and its subfolders as a TextAsset, then the prefabs registered under the folder.
		public static Object[] LoadAll(string path)
		{
			List<Object> r = new List<Object>();
			string dir = Path.Combine(EngineHost.resourcesPath, path);
			if (Directory.Exists(dir))
			{
				string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string f in files)
					if (!f.EndsWith(".meta", StringComparison.Ordinal)) r.Add(new TextAsset(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f)));
			}
			r.AddRange(EngineHost.PrefabsUnder(path));
			return r.ToArray();
		}

		public static Object[] FindObjectsOfTypeAll(Type type) { return (Object[])EngineHost.ToArray(EngineHost.FindAll(type, true), type); }
	}
}
