// Engine stand-in (Unity is not here): assets. Resources.Load reads the Resources folder beside the program:
// a .asset file becomes the ScriptableObject of the class of its name, any other file a TextAsset.
// An AssetBundle's bytes are a zip, each entry one asset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}

	public class TextAsset : Object
	{
		internal TextAsset(byte[] bytes)
		{
			this.bytes = bytes;
		}

		public byte[] bytes { get; private set; }
	}

	public static class Resources
	{
		static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			string file = Path.Combine(folder, path);
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir))
				return null;
			string[] found = Directory.GetFiles(dir, Path.GetFileName(file) + ".*");
			if (found.Length == 0)
				return null;
			return found[0].EndsWith(".asset") ? LoadScriptableObject(found[0]) : new TextAsset(File.ReadAllBytes(found[0]));
		}

		// Unity's YAML: a field is "  name: value", an array field's items follow it as "  - item".
		static Object LoadScriptableObject(string file)
		{
			Type type = FindType(Path.GetFileNameWithoutExtension(file));
			if (type == null)
				return null;
			Object asset = (Object)Activator.CreateInstance(type, true);
			FieldInfo arrayField = null;
			List<string> items = new List<string>();
			foreach (string line in File.ReadAllLines(file))
			{
				if (arrayField != null && line.StartsWith("  - "))
				{
					items.Add(line.Substring(4).Trim());
					continue;
				}
				if (arrayField != null)
					arrayField.SetValue(asset, items.ToArray());
				arrayField = null;
				int colon = line.IndexOf(':');
				if (!line.StartsWith("  ") || colon < 0)
					continue;
				FieldInfo field = type.GetField(line.Substring(2, colon - 2), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				string value = line.Substring(colon + 1).Trim();
				if (field == null)
					continue;
				if (field.FieldType == typeof(string[]))
				{
					arrayField = field;
					items.Clear();
				}
				else
				{
					field.SetValue(asset, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
				}
			}
			if (arrayField != null)
				arrayField.SetValue(asset, items.ToArray());
			return asset;
		}

		static Type FindType(string className)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(className);
				if (type != null && type.IsSubclassOf(typeof(ScriptableObject)))
					return type;
			}
			return null;
		}
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> assets = new Dictionary<string, byte[]>();

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			AssetBundle bundle = new AssetBundle();
			using (ZipArchive zip = new ZipArchive(new MemoryStream(binary)))
			{
				foreach (ZipArchiveEntry entry in zip.Entries)
				{
					MemoryStream data = new MemoryStream();
					using (Stream stream = entry.Open())
						stream.CopyTo(data);
					bundle.assets[entry.FullName] = data.ToArray();
				}
			}
			return bundle;
		}

		// The entries are text, so a TextAsset is the one type a bundle holds here.
		public Object Load(string name, Type type)
		{
			byte[] data;
			if (type != typeof(TextAsset) || !assets.TryGetValue(name, out data))
				return null;
			return new TextAsset(data);
		}
	}
}
