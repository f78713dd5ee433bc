/*
 * Loads a named text file from persistent storage, from Resources, or from the "gametext" asset
 * bundle, and splits it into rows. Every source ends in GetContent, which reads the whole text and
 * splits it on one character. A missing file gives null.
 */
using System.IO;
using UnityEngine;

public class TxtReader:MonoBehaviour {
	public enum ReaderType
	{
		outResource,
		inResource,
		assetbundle
	}

	/// <summary>
	/// Splits on newline by default.
	/// </summary>
	public static string[] Read(string path, string filename, ReaderType type ) {
		return Read (path, filename, "\n", type);
	}

    public static string[] Read(string path, string filename, string split, ReaderType type) {
		string[] rows = null;
		switch(type){
		case ReaderType.outResource:
			rows = DataFromAppPath(path, filename, split);
			break;
		case ReaderType.inResource:
			rows = DataFromResourcePath(path, filename, split);
			break;
		case ReaderType.assetbundle:
			rows = DataFromAssetBundlePath(path, filename, split);
			break;
		}
		return rows;
	}
	
	static string[] GetContent(StreamReader sr, string SplitText) {
		string data = sr.ReadToEnd();
		sr.Close();
		string[] rows = new string[1]{data};
		// Only the first character of the separator is used. For example, with "\r\n" it splits on
		// '\r', and the following rows start with '\n'. An empty separator returns the whole text
		// as a single row.
		if(SplitText.Length>0)rows=data.Split(SplitText[0]);
		return rows;
	}
	
	static string[] DataFromAppPath(string path, string filename, string split) {
		string dir = Application.persistentDataPath + "/";
		// The path is joined with no separator added, so a folder path needs its own trailing '/'.
		dir = dir + path + filename + ".txt";
		if(!File.Exists(dir)){
			Debug.Log("file not exists");
			return null;
		}
		StreamReader sr =new StreamReader(dir);
		return GetContent(sr, split);
	}
	static string[] DataFromResourcePath(string path, string filename, string split) {
		// Resources paths take no ".txt" extension, unlike the other two sources.
		path += filename;
		TextAsset textAsset = (TextAsset)Resources.Load (path);
		if (textAsset == null) {
			Debug.LogWarning("* file path not found - " + path);
			return null;
		}
		StreamReader sr = new StreamReader(new MemoryStream(textAsset.bytes));
		return GetContent(sr, split);
	}
	
	static string[] DataFromAssetBundlePath(string path, string filename, string split) {
		path = string.Format("{0}{1}.txt", path, filename);
		
		// Loads the bundle on first use, so later reads use the copy already loaded.
		if( !MyAssetBundle.IsLoad("gametext") ){
			MyAssetBundle.LoadAssetBundleFromBytes("gametext", true);
		}
		
		TextAsset textAsset = MyAssetBundle.Load<TextAsset>( "gametext", path );
		
		if (textAsset == null) {
			Debug.LogWarning("* file path not found - " + path);
			return null;
		}
		StreamReader sr = new StreamReader(new MemoryStream(textAsset.bytes));
		return GetContent(sr, split);
	}
}
