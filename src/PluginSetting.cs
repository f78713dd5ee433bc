/*
 * Holds plugin switches and AppsFlyer settings in a ScriptableObject read through the lazily
 * loaded Instance. If no asset can be loaded, Instance falls back to a new object holding the
 * field defaults. Separately, a static dictionary snapshots selected AppsFlyer PlayerPrefs
 * entries: KeepAppsflyerSave must run before RestoreAppsflyerSave has anything to write back. The
 * UniCloud setters have no body.
 */
using UnityEngine;
using System.Collections.Generic;

public class PluginSetting : ScriptableObject {
	/// <summary>
	/// This name is joined with "GameSetting/" in Instance to form the Resources.Load path.
	/// </summary>
	const string setting_name = "PluginSetting";
	const string setting_path = "Resources/GameSetting";
	const string asset_extension = ".asset";

	/// <summary>
	/// The cache is null until the first property read, and after that it is reused for the rest of
	/// the session.
	/// </summary>
	private static PluginSetting instance;

    /// <summary>
    /// The serialized private fields are edited on the asset; their initializers apply only when
    /// Instance has to create a fresh object.
    /// </summary>
    [SerializeField]
    private bool _appsflyerIsDebug = false;

    [SerializeField]
    private bool activeFB = true;
    [SerializeField]
    private bool activeAppFlyer = true;
    [SerializeField]
    private string _appflyerKey = string.Empty;
    [SerializeField]
    private string _appflyerAppleID = string.Empty;
    [SerializeField]
    private string _appflyerCurrencyCode = "USD";
    [SerializeField]
    private bool activeUniCloud = true;

    public static bool isActiveFB
    {
        get
        {
            // There is no null check here, but Instance falls back to CreateInstance, so it gives
            // an object in every shown case.
            return Instance.activeFB;
        }
    }

    public static bool isActiveAppFlyer
    {
        get
        {
            return Instance.activeAppFlyer;
        }
    }

    public static string AppflyerKey
    {
        get
        {
            if (Instance != null)
                return Instance._appflyerKey;
            // Without an instance the key reads as string.Empty.
            return string.Empty;
        }
    }

    public static string AppflyerAppleID
    {
        get
        {
            if (Instance != null)
                return Instance._appflyerAppleID;
            return string.Empty;
        }
    }

    public static string AppflyerCurrencyCode
    {
        get
        {
            if (Instance != null)
                return Instance._appflyerCurrencyCode;
            // The fallback "USD" matches the field initializer, so a missing asset and a default
            // asset report the same currency.
            return "USD";
        }
    }

    public static bool AppsflyerIsDebug
    {
        get
        {
            if (Instance != null)
                return Instance._appsflyerIsDebug;
            return false;
        }
    }

    /// <summary>
    /// The snapshot is static and lasts for the app session, independent of the asset instance.
    /// </summary>
    private static Dictionary<string, string> dicAppsflyerSave = new Dictionary<string, string>();
    public static void KeepAppsflyerSave()
    {
        // With AppsFlyer disabled, no snapshot is taken and any earlier snapshot stays as it was.
        if (!isActiveAppFlyer)
            return;

        // Clearing first is required, because Dictionary.Add throws on a duplicate key when this
        // runs a second time.
        dicAppsflyerSave.Clear();
        string str = string.Empty;
        if(PlayerPrefs.HasKey("AppsFlyerOriginalUserId"))
        {
            dicAppsflyerSave.Add("AppsFlyerOriginalUserId", PlayerPrefs.GetString("AppsFlyerOriginalUserId", string.Empty));
        }
        if(PlayerPrefs.HasKey("AppsFlyerReInstallCounter"))
        {
            dicAppsflyerSave.Add("AppsFlyerReInstallCounter", PlayerPrefs.GetString("AppsFlyerReInstallCounter", string.Empty));
        }
        if(PlayerPrefs.HasKey("AppsFlyerUserId"))
        {
            dicAppsflyerSave.Add("AppsFlyerUserId", PlayerPrefs.GetString("AppsFlyerUserId", string.Empty));
        }
        if(PlayerPrefs.HasKey("AppFlyerURL"))
        {
            dicAppsflyerSave.Add("AppFlyerURL", PlayerPrefs.GetString("AppFlyerURL", string.Empty));
        }
        if(PlayerPrefs.HasKey("AFInAppEventsURL"))
        {
            dicAppsflyerSave.Add("AFInAppEventsURL", PlayerPrefs.GetString("AFInAppEventsURL", string.Empty));
        }
        if(PlayerPrefs.HasKey("AppsFlyerConversiondataKey"))
        {
            str = PlayerPrefs.GetString("AppsFlyerConversiondataKey", string.Empty);
            // Unlike the other keys, the conversion-data entry is kept only when its stored string
            // is non-empty.
            if (!string.IsNullOrEmpty(str))
                dicAppsflyerSave.Add("AppsFlyerConversiondataKey", PlayerPrefs.GetString("AppsFlyerConversiondataKey", string.Empty));
        }
        if(PlayerPrefs.HasKey("AppsFlyerAttributionDataKey"))
        {
            dicAppsflyerSave.Add("AppsFlyerAttributionDataKey", PlayerPrefs.GetString("AppsFlyerAttributionDataKey", string.Empty));
        }
        if(PlayerPrefs.HasKey("AppsFlyerInstallTimestamp"))
        {
            dicAppsflyerSave.Add("AppsFlyerInstallTimestamp", PlayerPrefs.GetString("AppsFlyerInstallTimestamp", string.Empty));
        }
        if(PlayerPrefs.HasKey("AppsFlyerCounter"))
        {
            dicAppsflyerSave.Add("AppsFlyerCounter", PlayerPrefs.GetString("AppsFlyerCounter", string.Empty));
        }
        if(PlayerPrefs.HasKey("AppsFlyerInAppCounter"))
        {
            dicAppsflyerSave.Add("AppsFlyerInAppCounter", PlayerPrefs.GetString("AppsFlyerInAppCounter", string.Empty));
        }
        if(PlayerPrefs.HasKey("AppsFlyerRealLaunchCounter"))
        {
            dicAppsflyerSave.Add("AppsFlyerRealLaunchCounter", PlayerPrefs.GetString("AppsFlyerRealLaunchCounter", string.Empty));
        }
    }

    public static void RestoreAppsflyerSave()
    {
        if (!isActiveAppFlyer)
            return;

        // An empty snapshot writes nothing and skips Save.
        if (dicAppsflyerSave.Count > 0)
        {
            foreach (KeyValuePair<string, string> pair in dicAppsflyerSave)
            {
                // Every kept value is written back with SetString, as a string.
                PlayerPrefs.SetString(pair.Key, pair.Value);
            }
            // PlayerPrefs.Save flushes the restored values to disk right away instead of waiting
            // for the app to quit.
            PlayerPrefs.Save();
        }
    }

    #region Plugins
    public static bool isActiveUniCloud
    {
        get
        {
            return Instance.activeUniCloud;
        }
    }

    /// <summary>
    /// The body is empty, so this call has no effect.
    /// </summary>
    public static void SetUniCloudGameID(string id)
    {
    }

    /// <summary>
    /// Like SetUniCloudGameID, this call does nothing.
    /// </summary>
    public static void SetUniCloudChannel(string channel)
    {
    }
    #endregion

    static PluginSetting Instance
    {
        get
        {
            if (instance == null)
            {
                // The as-cast gives null if the resource is missing or is not a PluginSetting, and
                // both cases fall through to creation.
                instance = Resources.Load("GameSetting/" + setting_name) as PluginSetting;
                if (instance == null)
                {
                    Debug.Log("***Create new PluginSetting***");
                    // The created object exists only in memory and is not saved as an asset, but
                    // it is cached, so the log line appears once per session.
                    instance = ScriptableObject.CreateInstance<PluginSetting>();
                }
            }

            return instance;
        }
    }
}
