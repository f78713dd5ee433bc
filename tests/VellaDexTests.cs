/*
 * Checks that Content.Parse turns a JSON object of offer lists into Content.dic, filling defaults
 * for absent fields. It also checks how a Condition answers CheckUseKey for each pairing of key
 * and symbol. Rule builds a Condition holding one rule.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using VellaDex;
using Xunit;

// J17 shop offers and their rules.
public class VellaDexTests
{
	static Condition Rule(string key, string symbol, params int[] values)
	{
		Condition condition = new Condition();
		condition.Add(key, symbol, values);
		return condition;
	}

	[Fact]
	public void ParseFillsTheOffersWithTheirConditions()
	{
		// This entry is gone after Parse, so Parse replaces the dictionary's contents rather than
		// adding to them.
		Content.dic["stale"] = new List<Content>();
		Content.Parse(JsonMapper.ToObject(@"{
			""daily"": [
				{ ""serverID"": 1, ""bundleID"": 2, ""chance"": 30, ""duration"": 3600, ""currency"": 1, ""price"": 50, ""occasion"": ""Daily_Quest"",
				  ""listCondition"": [ { ""key"": ""diamond"", ""symbol"": ""above"", ""values"": [100] },
				                       { ""key"": ""hero"", ""symbol"": ""with"", ""values"": [3, 4] } ] },
				{ ""chance"": 5 } ],
			""special"": [ { ""price"": -1 } ] }"));

		Assert.Equal(new[] { "daily", "special" }, Content.dic.Keys);
		Content offer = Content.dic["daily"][0];
		Assert.Equal(new[] { 1, 2, 30, 3600, 1, 50 }, new[] { offer.serverID, offer.bundleID, offer.chance, offer.duration, offer.currency, offer.price });
		Assert.Equal("Daily_Quest", offer.occasion);
		Assert.Equal(2, offer.listCondition.Count);
		Assert.True(offer.listCondition[0].CheckUseKey(80));
		Assert.False(offer.listCondition[0].CheckUseKey(120));
		Assert.True(offer.listCondition[1].CheckUseKey(4));
		Assert.False(offer.listCondition[1].CheckUseKey(5));

		Content plain = Content.dic["daily"][1];
		// Absent numbers default to 0, an absent occasion to the empty string, and an absent
		// condition list to an empty one.
		Assert.Equal(new[] { 0, 0, 5, 0, 0, 0 }, new[] { plain.serverID, plain.bundleID, plain.chance, plain.duration, plain.currency, plain.price });
		Assert.Equal(string.Empty, plain.occasion);
		Assert.Empty(plain.listCondition);
		Assert.Equal(-1, Content.dic["special"].Single().price);
	}

	[Fact]
	public void RulesAnswerPerKeyAndSymbol()
	{
		Assert.True(Rule("money", "between", 10, 20).CheckUseKey(15));
		// between excludes the upper bound: 15 passes for 10 to 20, and 20 fails.
		Assert.False(Rule("money", "between", 10, 20).CheckUseKey(20));
		// must_with needs every listed value present. without fails as soon as any passed value is
		// listed.
		Assert.True(Rule("item", "must_with", 1, 2).CheckUseKey(1, 2));
		Assert.False(Rule("item", "must_with", 1, 2).CheckUseKey(1, 3));
		Assert.True(Rule("weapon", "without", 1, 2).CheckUseKey(3));
		Assert.False(Rule("weapon", "without", 1, 2).CheckUseKey(3, 2));
		// ruin_score is checked with two values, and a single value answers false.
		Assert.True(Rule("ruin_score", "above", 100, 50).CheckUseKey(90, 50));
		Assert.False(Rule("ruin_score", "above", 100, 50).CheckUseKey(90, 60));
		Assert.False(Rule("ruin_score", "above", 100, 50).CheckUseKey(90));
	}

	[Fact]
	public void ASymbolOfTheOtherGroupOrAnUnlistedKeyAnswersFalse()
	{
		// A key given a symbol from the other group answers false, and so does the unlisted key
		// gold.
		Assert.False(Rule("diamond", "with", 1).CheckUseKey(1));
		Assert.False(Rule("hero", "equal", 1).CheckUseKey(1));
		Assert.False(Rule("gold", "equal", 1).CheckUseKey(1));
	}
}
