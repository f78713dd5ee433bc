/*
 * Turns a JSON object into a static table keyed by the object's keys, each holding a list of price
 * entries. Each entry's numeric fields, occasion and conditions are read from its JSON item. Parse
 * clears the table first, so each call replaces the previous result.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VellaDex
{
	public class Content
	{
		// price info
		public int serverID;						// 區分不同版本用[0:default, 1:S1, 2:S2, etc.]		
		public int bundleID;						// only for IAP
		public int chance;							// random number [0~99],/100.0f
		public int duration; 						// item retain time, [0:forever, >0:second]
		public int currency;						// 0:diamond, 1:gold
		public int price; 							// [-1:default, 0:free, >0:price]
		public List<Condition> listCondition = new List<Condition> ();

		public string occasion = string.Empty;	// Special event. Ex. "special_1"、"Daily_Quest"、“Monthly_Wage”

		public Content ()
		{
		}


		public static Dictionary<string, List<Content>> dic = new Dictionary<string, List<Content>> ();

		public static  void Parse(LitJson.JsonData jd)
		{
			dic.Clear ();
			foreach (string key in jd.Keys) {
				List<Content> list = new List<Content> ();
				for (int i = 0; i < jd [key].Count; i++) {
					list.Add (ParseContent (jd [key] [i]));
				}
				// A key that appears again overwrites the list already stored for it.
				dic [key] = list;
			}
		}

		static Content ParseContent (LitJson.JsonData jd)
		{
			Content content = new Content ();
			// Fields missing from the JSON keep their defaults: 0 for the numbers and an empty
			// occasion.
			content.serverID = GetInt (jd, "serverID", content.serverID);
			content.bundleID = GetInt (jd, "bundleID", content.bundleID);
			content.chance = GetInt (jd, "chance", content.chance);
			content.duration = GetInt (jd, "duration", content.duration);
			content.currency = GetInt (jd, "currency", content.currency);
			content.price = GetInt (jd, "price", content.price);
			if (jd.ContainsKey ("occasion")) {
				content.occasion = jd ["occasion"].ToString ();
			}
			if (jd.ContainsKey ("listCondition")) {
				for (int i = 0; i < jd ["listCondition"].Count; i++) {
					LitJson.JsonData item = jd ["listCondition"] [i];
					// Each condition item must provide "key", "symbol" and "values". Every value
					// goes through its string form to an int, so "5" and 5 both become 5.
					int[] values = new int[item ["values"].Count];
					for (int j = 0; j < values.Length; j++) {
						values [j] = System.Convert.ToInt32 (item ["values"] [j].ToString ());
					}
					Condition condition = new Condition ();
					condition.Add (item ["key"].ToString (), item ["symbol"].ToString (), values);
					content.listCondition.Add (condition);
				}
			}
			return content;
		}

		static int GetInt (LitJson.JsonData jd, string name, int value)
		{
			// Converts through ToString, so quoted numbers parse too. Text that is not a number
			// makes Convert.ToInt32 throw.
			return jd.ContainsKey (name) ? System.Convert.ToInt32 (jd [name].ToString ()) : value;
		}
	}
}
