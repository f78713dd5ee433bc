/*
 * Holds the table of supported languages and their resource paths as a Resources asset, loaded on
 * first use of Instance. In play mode, loading also picks the current language once, either from
 * the system language or from a fixed serialized index. CurrentPath and CurrentLanguage read paths
 * and supports at that same index, so the arrays are matched by position.
 */
using UnityEngine;

public class SupportLanguage : ScriptableObject {
	[Header("[支援語系的名稱]")]
	public string[] names;
	
	[Header("[支援的語系]")]
	public string[] supports;

	[Header("[語系所使用的path]")]
	public string[] paths;
	
	[SerializeField]
	private int mIndex;
	public int Index { get {return mIndex;} }
	
	// runtime
	private int currentIndex;

	// Singleton
	private static SupportLanguage mInstance;
	public static SupportLanguage Instance
	{
		get 
		{
			if(mInstance == null)
			{
				mInstance = Resources.Load("GameSetting/SupportLanguage") as SupportLanguage;
				
				if(mInstance == null)
				{
					Debug.LogError ("Can't Load SupportLanguage.asset!!!");
				}
				else
				{
					if(Application.isPlaying)
						mInstance.RunTimeInitialize();
				}							
			}
			
			return mInstance;
		}
	}
	
	private void RunTimeInitialize()
	{
		// mIndex 0 means detect from the system; any other value n selects entry n-1.
		if(mIndex == 0) // Sys detect
		{
			// 1.detect system language setting
			string sysLang = LocalizationPlugin.GetSystemLanguage();
			Debug.Log ("Sys Lang = " + sysLang);

			string[] temp = LocalizationPlugin.GetSystemLanguage ().Split ('_');
			
			string lang = string.Empty;
			// Example: "zh_TW" splits to "zh" and has no "CN", so it becomes "zh-Hant"; "en_US"
			// becomes "en".
			if (temp [0].Equals ("zh")) {
				if(sysLang.Contains("CN")) {
					lang = "zh-Hans";
				}
				else {
					lang = "zh-Hant";
				}
			}
			else {
				lang = temp [0];
			}

			// 2.check if support
			currentIndex = SupportCheck (lang);
		}
		else
		{
			currentIndex = mIndex-1;
		}
	}
	
	public int SupportCheck(string lang)
	{
		for(int i=0; i<supports.Length; i++)
		{
			if(supports[i].Equals(lang))
			{
				return i;
			}
		}
		
		Debug.Log ("SupportCheck - Not support "+lang);
		// Unsupported languages fall back to entry 0.
		return 0;
	}
	
	public static string CurrentPath { 
		get { return Instance == null ? "En/" : Instance.paths [Instance.currentIndex]; } 
	}
	
	public static string CurrentLanguage { 
		get { return Instance == null ? "en" : Instance.supports [Instance.currentIndex]; } 
	}
}
