using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the loaded asset bundles by name.
/// </summary>
public class MyAssetBundle {
	private static Dictionary<string, AssetBundle> mBundles = new Dictionary<string, AssetBundle>();

	public static bool IsLoad(string name) {
		return mBundles.ContainsKey(name);
	}

	/// <summary>
	/// Loads the bundle from the downloaded file of that name under persistentDataPath, or, when
	/// isDownload is false, from the Resources text asset of that name.
	/// </summary>
	public static void LoadAssetBundleFromBytes(string name, bool isDownload) {
		byte[] bytes = null;
		if (isDownload) {
			string path = Application.persistentDataPath + "/" + name;
			if (File.Exists(path)) {
				bytes = File.ReadAllBytes(path);
			}
		} else {
			TextAsset textAsset = Resources.Load(name) as TextAsset;
			if (textAsset != null) {
				bytes = textAsset.bytes;
			}
		}

		if (bytes == null) {
			Debug.LogWarning("* asset bundle not found - " + name);
			return;
		}
		mBundles[name] = AssetBundle.CreateFromMemoryImmediate(bytes);
	}

	public static T Load<T>(string name, string path) where T : Object {
		AssetBundle bundle;
		if (!mBundles.TryGetValue(name, out bundle)) {
			return null;
		}
		return bundle.Load(path, typeof(T)) as T;
	}
}
