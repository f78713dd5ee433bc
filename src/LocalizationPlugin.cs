using System;
using UnityEngine;

public class LocalizationPlugin {
	/// <summary>
	/// The system language as "xx_YY", e.g. "zh_CN", read from the system locale ("zh_CN.UTF-8").
	/// </summary>
	public static string GetSystemLanguage() {
		string locale = Environment.GetEnvironmentVariable("LANG");
		if (string.IsNullOrEmpty(locale)) {
			return string.Empty;
		}
		return locale.Split('.')[0];
	}
}
