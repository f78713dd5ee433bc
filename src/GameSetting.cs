using UnityEngine;

/// <summary>
/// The game's build settings. URLServer is the game server, which the PlayerPrefs key "URL" overrides;
/// here it is this machine's server stand-in.
/// </summary>
public class GameSetting {
	public const string URLServer = "http://127.0.0.1:5168/";
	public const string Version = "1.0.0";
	public const string GameID = "Game";
}
