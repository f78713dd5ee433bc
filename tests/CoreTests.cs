/*
 * Tests that check server-clock time, seasons, XML lookup and caching, and plugin-setting defaults
 * against fixed inputs. Each test reads shared statics (the server clock, XML instances held by
 * name, PlayerPrefs), so they rely on Host's assembly setting that runs tests one at a time.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

// J5 MyDateTime, J7 MyXml, J8 PluginSetting.
public class CoreTests
{
	/// <summary>
	/// Unix seconds of 2030-07-01 00:00 UTC: 22096 days since 1970 × 86400 = 1909094400.
	/// </summary>
	const long July1st2030 = 1909094400;

	[Fact]
	public void TimesFollowTheServer()
	{
		// The second argument is an offset in seconds: 8 × 3600 = 28800 puts Now at 08:00 while
		// UtcNow stays at midnight. The 0 to 5 second ranges allow for time passing after the set.
		MyDateTime.SetServerUtcSeconds(July1st2030, 8 * 3600);
		Assert.InRange((MyDateTime.UtcNow - new DateTime(2030, 7, 1)).TotalSeconds, 0, 5);
		Assert.InRange((MyDateTime.Now - new DateTime(2030, 7, 1, 8, 0, 0)).TotalSeconds, 0, 5);
		Assert.InRange((MyDateTime.ToServerUtcTime(MyDateTime.Now) - MyDateTime.UtcNow).TotalSeconds, -5, 5);
		Assert.Equal(MyDateTime.Season.Summer, MyDateTime.NowSeason);
		Assert.Equal(new DateTime(2030, 7, 1), MyDateTime.ConvertUnixTime(July1st2030));
		Assert.Equal(July1st2030, MyDateTime.GetUnixSeconds(new DateTime(2030, 7, 1)));
	}

	[Theory]
	[InlineData(2, MyDateTime.Season.Winter)]
	[InlineData(3, MyDateTime.Season.Spring)]
	[InlineData(6, MyDateTime.Season.Summer)]
	[InlineData(9, MyDateTime.Season.Fall)]
	[InlineData(12, MyDateTime.Season.Winter)]
	public void SeasonsChangeOnTheirFirstMonth(int month, MyDateTime.Season season)
	{
		// Day 15 of each month, with no offset. The cases expect seasons to begin in March, June,
		// September and December, so February is still winter.
		MyDateTime.SetServerUtcSeconds((long)MyDateTime.GetUnixSeconds(new DateTime(2030, month, 15)), 0);
		Assert.Equal(season, MyDateTime.NowSeason);
	}

	[Fact]
	public void XmlElementsAreFoundByNameAndAttributes()
	{
		MyXml xml = MyXml.LoadFromString("items", "<items><item id=\"1\">a</item></items>");
		XmlElement root = xml.GetElement("items");
		// Arguments after the text are attribute name and value pairs. The next call's lone "id"
		// has no value, and the item[3] check below expects that element to get no attributes.
		xml.AddElement(root, "item", "b", "id", "2", "kind", "x");
		xml.AddElement(root, "item", "c", "id");

		Assert.Equal("a", xml.GetElement("items/item").InnerText);
		// Every given pair must match: a differing value, or an attribute the element lacks, gives
		// null.
		Assert.Equal("b", xml.GetElement("items/item", "id", "2", "kind", "x").InnerText);
		Assert.Null(xml.GetElement("items/item", "id", "2", "kind", "y"));
		Assert.Null(xml.GetElement("items/item", "kind", "x", "size", "1"));
		Assert.Equal("a", xml.GetElement("items/item", "id").InnerText);
		// XPath positions start at 1, so item[3] is the "c" element.
		Assert.False(xml.GetElement("items/item[3]").HasAttributes);

		string path = Path.Combine(Application.persistentDataPath, "items.xml");
		xml.Save(path);
		// A load under a name already held returns the held instance with its content, not the new
		// string. Release frees the name, so the next load builds a new instance.
		Assert.Same(xml, MyXml.LoadFromString("items", "<other/>"));
		xml.Release();

		MyXml loaded = MyXml.LoadFromPath("items", path);
		Assert.NotSame(xml, loaded);
		Assert.Equal("b", loaded.GetElement("items/item", "kind", "x").InnerText);
		Assert.False(loaded.LoadFromPath(Path.Combine(Application.persistentDataPath, "none.xml")));
		Assert.False(loaded.LoadFromString("<broken"));
		loaded.Release();
	}

	[Fact]
	public void PluginSettingsDefaultWithoutAnAssetAndKeepAppsflyerPrefs()
	{
		// The test expects these defaults when no settings asset is loaded.
		Assert.True(PluginSetting.isActiveFB);
		Assert.True(PluginSetting.isActiveAppFlyer);
		Assert.True(PluginSetting.isActiveUniCloud);
		Assert.False(PluginSetting.AppsflyerIsDebug);
		Assert.Equal(string.Empty, PluginSetting.AppflyerKey);
		Assert.Equal("USD", PluginSetting.AppflyerCurrencyCode);

		PlayerPrefs.SetString("AppsFlyerUserId", "user-1");
		PlayerPrefs.SetString("AppsFlyerConversiondataKey", string.Empty);
		PluginSetting.KeepAppsflyerSave();
		PlayerPrefs.SetString("AppsFlyerUserId", "user-2");
		PlayerPrefs.SetString("AppsFlyerConversiondataKey", "changed");
		PluginSetting.RestoreAppsflyerSave();
		// The kept user id comes back. The test expects the empty kept conversion value to leave
		// the later "changed" in place.
		Assert.Equal("user-1", PlayerPrefs.GetString("AppsFlyerUserId", null));
		Assert.Equal("changed", PlayerPrefs.GetString("AppsFlyerConversiondataKey", null));
	}
}
