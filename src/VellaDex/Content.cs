using System.Collections.Generic;
using UnityEngine;

namespace VellaDex
{
	/// <summary>
	/// One shop offer, holding its price, duration, chance and the conditions attached to it.
	/// </summary>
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


		/// <summary>
		/// This is shared by all offers. Each string key holds its own list of offers.
		/// </summary>
		public static Dictionary<string, List<Content>> dic = new Dictionary<string, List<Content>> ();

		public static  void Parse(LitJson.JsonData jd)
		{
		}
	}
}
