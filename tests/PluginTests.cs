/*
 * Drives the joystick, billing and notification plugins through their static calls and checks two
 * things after each step: the strings in AndroidJavaObject.calls, and the events raised when a
 * GameObject found by name receives a SendMessage. Handlers are attached only for one test. The
 * billing tests detach them in a finally block, so an assert that throws does not leave a handler
 * that fires in another test. Static plugin state, such as the auto-update flag and
 * Application.isEditor, is put back the same way.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// J1 joystick, J3 in-app purchase, J4 local notifications: the device records each call; its answers are
// messages that only these tests send.
public class PluginTests
{
	/// <summary>
	/// Recorded construction calls read "new " + name + "(args)", and recorded method calls read
	/// name + ".Method(args)". These names are what those strings start with.
	/// </summary>
	const string Iap = "com.UnityGoogleIapPlugin.Wrapper";
	const string Alarm = "com.unity.plugin.localnotification.MyAlarmReceiver";

	/// <summary>
	/// xUnit builds a new instance for each test, but a class constructor runs at most once. So the
	/// billing construction call is recorded no matter which test runs first.
	/// </summary>
	public PluginTests()
	{
		// The billing plugin binds to the device when it is first used, as on a device.
		RuntimeHelpers.RunClassConstructor(typeof(InAppPurchasePlugin).TypeHandle);
	}

	[Fact]
	public void JoystickKeysArriveAsEvents()
	{
		// Init creates the wrapper and records init(). The receiver object that is looked up by
		// name below must exist after this call.
		ComWirePlugin.Init();
		Assert.Contains("com.UnityComWirePlugin.UnityComWireWrapper.init()", AndroidJavaObject.calls);

		List<string> events = new List<string>();
		HanderJoystickPlugin.EventType_Bool enable = delegate(bool b) { events.Add("enable " + b); };
		HanderJoystickPlugin.EventType_Int key = delegate(int i) { events.Add("key " + i); };
		HanderJoystickPlugin.onJoystickEnable += enable;
		HanderJoystickPlugin.onJoystickEvent += key;
		// The key code travels as text and arrives at onJoystickEvent as the int 23, after an
		// enable True event.
		GameObject.Find("ComWirePlugin#").SendMessage("onComWireOnKey", "23");
		HanderJoystickPlugin.onJoystickEnable -= enable;
		HanderJoystickPlugin.onJoystickEvent -= key;
		Assert.Equal(new[] { "enable True", "key 23" }, events);

		// Calling Init a second time leaves the call count unchanged, so repeat calls create no
		// second wrapper.
		int calls = AndroidJavaObject.calls.Count;
		ComWirePlugin.Init();
		Assert.Equal(calls, AndroidJavaObject.calls.Count);
	}

	[Fact]
	public void PurchasesCountOnlyWhenTheStoreSaysSo()
	{
		// Messages to this object act as the store's replies. Each message is named after the
		// callback and carries one string.
		GameObject store = GameObject.Find("InAppPurchasePluginReceive#");
		List<string> events = new List<string>();
		System.Action<bool> init = delegate(bool ok) { events.Add("init " + ok); };
		InAppPurchasePlugin.EventType_String_Int_String completed = delegate(string id, int quantity, string receipt) { events.Add("completed " + id); };
		InAppPurchasePlugin.EventType_String_String failed = delegate(string id, string error) { events.Add("failed " + id + " " + error); };
		InAppPurchasePlugin.EventType_String cancelled = delegate(string id) { events.Add("cancelled " + id); };
		// Reading data[1] needs at least two products. The response sent below has exactly two.
		InAppPurchasePlugin.EventType_ProductDataArray products = delegate(InAppPurchasePlugin.ProductData[] data) { events.Add("products " + data.Length + " " + data[1].identifier + " " + data[1].price); };
		InAppPurchasePlugin.onInitFinished += init;
		InAppPurchasePlugin.onCompletedTransaction += completed;
		InAppPurchasePlugin.onFailedTransaction += failed;
		InAppPurchasePlugin.onCancelledTransaction += cancelled;
		InAppPurchasePlugin.onProductsRequestDidReceiveResponse += products;
		try
		{
			Assert.Contains("new " + Iap + "(False, " + IAPSettings.GoogleKey + ")", AndroidJavaObject.calls);
			Assert.False(InAppPurchasePlugin.canMakePayments());
			// canMakePayments follows the last init reply. Success turns it on and a later failure
			// turns it off again, and each reply raises onInitFinished with its result.
			store.SendMessage("OnInitIapSuccess", string.Empty);
			Assert.True(InAppPurchasePlugin.canMakePayments());
			store.SendMessage("OnInitIapFail", string.Empty);
			Assert.False(InAppPurchasePlugin.canMakePayments());

			InAppPurchasePlugin.setInAppPurchaseAutoUpdate(true);
			// The purchase only records the device call. The product counts as bought after
			// OnLaunchPurchaseSuccess names it.
			InAppPurchasePlugin.purchaseProduct("sku");
			Assert.Equal(Iap + ".Purchase(sku, True, , True)", AndroidJavaObject.calls[AndroidJavaObject.calls.Count - 1]);
			Assert.False(InAppPurchasePlugin.isProductPurchased("sku"));
			store.SendMessage("OnLaunchPurchaseSuccess", "sku");
			Assert.True(InAppPurchasePlugin.isProductPurchased("sku"));
			store.SendMessage("OnLaunchPurchaseCancel", "other");
			// The payload is split at '+', so "other+declined" reaches onFailedTransaction as id
			// other with error declined.
			store.SendMessage("OnLaunchPurchaseFail", "other+declined");
			Assert.False(InAppPurchasePlugin.isProductPurchased("other"));

			// U+FFFF separates products and U+FFFE separates the fields within a product. The
			// second product has the fields b, 2, B and second, and the handler sees identifier b
			// and price 2.
			store.SendMessage("OnProductsRequestDidReceiveResponse", "a\uFFFE1\uFFFEA\uFFFEfirst\uFFFFb\uFFFE2\uFFFEB\uFFFEsecond");
			Assert.Equal(new[] { "init True", "init False", "completed sku", "cancelled other", "failed other declined", "products 2 b 2" }, events);

			InAppPurchasePlugin.manualConsumeAll();
			Assert.Equal(Iap + ".ManualConsumeAll()", AndroidJavaObject.calls[AndroidJavaObject.calls.Count - 1]);
		}
		finally
		{
			// Auto-update is static, so it is turned back off here and does not carry into later
			// tests.
			InAppPurchasePlugin.setInAppPurchaseAutoUpdate(false);
			InAppPurchasePlugin.onInitFinished -= init;
			InAppPurchasePlugin.onCompletedTransaction -= completed;
			InAppPurchasePlugin.onFailedTransaction -= failed;
			InAppPurchasePlugin.onCancelledTransaction -= cancelled;
			InAppPurchasePlugin.onProductsRequestDidReceiveResponse -= products;
		}
	}

	[Fact]
	public void InTheEditorPurchasesAreCancelledAndRestoreClearsThem()
	{
		GameObject store = GameObject.Find("InAppPurchasePluginReceive#");
		// The product is marked bought while auto-update is on. The flag is then cleared, so the
		// later check shows restore setting isInAppPurchaseUpdated itself.
		InAppPurchasePlugin.setInAppPurchaseAutoUpdate(true);
		store.SendMessage("OnLaunchPurchaseSuccess", "bought");
		InAppPurchasePlugin.setInAppPurchaseAutoUpdate(false);
		List<string> events = new List<string>();
		InAppPurchasePlugin.EventType_String cancelled = delegate(string id) { events.Add("cancelled " + id); };
		InAppPurchasePlugin.EventType_ProductDataArray products = delegate(InAppPurchasePlugin.ProductData[] data) { events.Add("products " + data.Length); };
		InAppPurchasePlugin.EventTypeNullArgs restored = delegate { events.Add("restored"); };
		InAppPurchasePlugin.onCancelledTransaction += cancelled;
		InAppPurchasePlugin.onProductsRequestDidReceiveResponse += products;
		InAppPurchasePlugin.onRestoreCompletedTransactionsFinished += restored;
		int calls = AndroidJavaObject.calls.Count;
		// In editor mode the plugin answers locally, with no device call. Payments are
		// unavailable, a purchase is cancelled at once, a product request returns an empty array,
		// and restore clears purchased products and raises its event.
		Application.isEditor = true;
		try
		{
			Assert.False(InAppPurchasePlugin.canMakePayments());
			InAppPurchasePlugin.purchaseProduct("sku");
			InAppPurchasePlugin.requestProductData(new[] { "sku" });
			Assert.True(InAppPurchasePlugin.isProductPurchased("bought"));
			InAppPurchasePlugin.restoreCompletedTransactions();
			Assert.False(InAppPurchasePlugin.isProductPurchased("bought"));
			Assert.True(InAppPurchasePlugin.isInAppPurchaseUpdated);
			Assert.Equal(new[] { "cancelled sku", "products 0", "restored" }, events);
			Assert.Equal(calls, AndroidJavaObject.calls.Count);
		}
		finally
		{
			Application.isEditor = false;
			InAppPurchasePlugin.onCancelledTransaction -= cancelled;
			InAppPurchasePlugin.onProductsRequestDidReceiveResponse -= products;
			InAppPurchasePlugin.onRestoreCompletedTransactionsFinished -= restored;
		}
	}

	[Fact]
	public void OnlyFutureNotificationsReachTheDevice()
	{
		// Past and future are judged against this server time, not the machine clock.
		MyDateTime.SetServerUtcSeconds(1909130400, 0); // 2030-07-01 10:00
		int start = AndroidJavaObject.calls.Count;
		LocalNotificationPlugin.AddNotification("past", "2030-06-30 10:00:00", 0, 1);
		LocalNotificationPlugin.AddNotification("soon", "2030-07-02 10:00:00", 0, 1);
		// An hour-only notification goes to that hour today if it is still ahead. If the hour has
		// passed it goes to tomorrow when the flag is true and is dropped when false. At 10:00, 20
		// gives today 20:00, 9 with true gives tomorrow 09:00, and 9 with false gives nothing.
		LocalNotificationPlugin.AddNotificationSpecifiesHour("daily", 20, true);
		LocalNotificationPlugin.AddNotificationSpecifiesHour("gone", 9, false);
		LocalNotificationPlugin.AddNotificationSpecifiesHour("morning", 9, true);
		LocalNotificationPlugin.CleanNotification();
		// The receiver is constructed on first use, ahead of its first sendNotification. The
		// notification dated in the past never reaches it.
		Assert.Equal(new[]
		{
			"new " + Alarm + "()",
			Alarm + ".sendNotification(, soon, 2030-07-02 10:00:00, 0, 1)",
			Alarm + ".sendNotification(, daily, 2030-07-01 20:00:00, 3, 1)",
			Alarm + ".sendNotification(, morning, 2030-07-02 09:00:00, 3, 1)",
			Alarm + ".Clean()",
		}, AndroidJavaObject.calls.GetRange(start, AndroidJavaObject.calls.Count - start));
	}
}
