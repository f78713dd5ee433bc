using UnityEngine;

/// <summary>
/// The billing settings. GoogleKey is the app's licence key that the billing wrapper checks purchases
/// with; it stays empty until the app's own key is set here.
/// </summary>
public class IAPSettings {
	public static string GoogleKey = string.Empty;
}
