/*
 * Stores one rule, made of a key, a symbol and integer values, and tests input values against it.
 * Add copies the values and checks that the symbol belongs to the key's family: numeric
 * comparisons or membership tests. CheckUseKey sends input to CheckValue, which applies the
 * symbol. CheckValue returns false once the key and symbol fail the check.
 */
using UnityEngine;

namespace VellaDex
{
	public class Condition
	{
		string mKey = string.Empty;
		string mSymbol = string.Empty;
		int[] mValues;
		
		bool isValid = true;


		public Condition ()
		{

		}

		public void Add (string key, string symbol, int[] values)
		{
			mKey = key;
			mSymbol = symbol;
			// Cloning keeps later changes to the caller's array from changing the rule.
			mValues = (int[])values.Clone ();
			CheckVaild ();
		}

		private bool IsCompareSymbol ()
		{
			bool isTrue = false;

			switch (mSymbol) {
			case "above":
			case "below":
			case "equal":
			case "not_equal":
			case "between":
				isTrue = true;
				break;
			}

			return isTrue;
		}

		private bool IsOwnSymbol ()
		{
			bool isTrue = false;

			switch (mSymbol) {
			case "with":
			case "without":
			case "must_with":
			case "must_without":
				isTrue = true;
				break;
			}

			return isTrue;
		}

		private void CheckVaild ()
		{
			// Keys not listed leave isValid unchanged.
			switch (mKey) {
				// key :	    diamond, money, hero_count, heroLV, shield, ruin_score, ruin_seal, vip_*, cha_wpnLV
				// symbol :	    above, below, equal, not_equal, between
			case "diamond":
			case "money":
			case "hero_count":
			case "heroLV":
			case "shield":
			case "ruin_score":
			case "ruin_seal":
			case "vip_coop":
			case "vip_search":
			case "vip_combat":
			case "cha_wpnLV":
				isValid = IsCompareSymbol ();
				break;
				// key :        hero, class, weapon, odds, item, item_equip
				// symbol :     with, without, must_with, must_without
			case "hero":
			case "class":
			case "weapon":
			case "odds":
			case "item":
			case "item_equip":
				isValid = IsOwnSymbol ();
				break;
			}

			if (!isValid) {
				Debug.LogWarning (string.Format ("*VellaDex CheckVaild warning : Symbol [{0}] can't match Key [{1}]", mSymbol, mKey));
			}
		}

		public bool CheckUseKey (params int[] inputValues)
		{
			bool isUsing = false;

			switch (mKey) {
				// key :	    diamond, money, hero_count, heroLV, shield, vip_*, cha_wpnLV
				// symbol :	    above, below, equal, not_equal, between
			case "diamond":
			case "money":
			case "hero_count":
			case "heroLV":
			case "shield":
			case "vip_coop":
			case "vip_search":
			case "vip_combat":
			case "cha_wpnLV":
				// key :        hero, class, weapon, odds, item, item_equip
				// symbol :     with, without, must_with, must_without
			case "hero":
			case "class":
			case "weapon":
			case "odds":
			case "item":
			case "item_equip":
				// Both key families compare the stored values against all of the input.
				isUsing = CheckValue (mValues, inputValues);
				break;

				// key :	    ruin_score, ruin_seal (two values, each compared on its own)
			case "ruin_score":
			case "ruin_seal":
				if (mValues.Length >= 2 && inputValues.Length >= 2) {
					// Both pairs must pass the same symbol. Example: values {100, 3}, symbol
					// "above", input {80, 3} gives 100 >= 80 and 3 >= 3, so true. With fewer than
					// two values on either side the result stays false.
					isUsing = (CheckValue (new int[]{ mValues [0] }, new int[]{ inputValues [0] }) && CheckValue (new int[]{ mValues [1] }, new int[]{ inputValues [1] }));
				}

				break;
			}

			return isUsing;
		}

		public bool CheckValue (int[] srcValues, int[] inputValues)
		{
			bool isTrue = false;

			if (!isValid) {
				Debug.LogError ("*VellaDex Check error : isValid is false");
				return false;
			} else if (srcValues == null) {
				Debug.LogError ("*VellaDex Check error : srcValues is null");
				return false;
			} else if (inputValues == null) {
				Debug.LogError ("*VellaDex Check error : inputValues is null");
				return false;
			}

			switch (mSymbol) {
			case "above":
				// True when the stored value is at least the input. Only the first element of each
				// array is read.
				if (srcValues [0] >= inputValues [0]) {
					isTrue = true;
				}
				break;
			case "below":
				if (srcValues [0] < inputValues [0]) {
					isTrue = true;
				}
				break;
			case "equal":
				if (srcValues [0] == inputValues [0]) {
					isTrue = true;
				}
				break;
			case "not_equal":
				if (srcValues [0] != inputValues [0]) {
					isTrue = true;
				}
				break;
			case "between": // Between min and max
				if (srcValues.Length < 2) {
					isTrue = false;
				} else if (srcValues [0] < inputValues [0] && inputValues [0] < srcValues [1]) {
					isTrue = true;
				}
				break;
			case "with":
				// True if any input value is among the stored values. Empty input gives false.
				for (int i = 0; i < inputValues.Length; i++) {
					if (Contains (srcValues, inputValues [i])) {
						isTrue = true;
						break;
					}
				}
				break;
			case "without":
				for (int i = 0; i < inputValues.Length; i++) {
					if (Contains (srcValues, inputValues [i])) {
						isTrue = true;
						break;
					}
				}
				// This gives true only when no input value is stored.
				isTrue = !isTrue;
				break;
			case "must_with":
				// True only when every input value is stored. Empty input gives true.
				isTrue = true;
				for (int i = 0; i < inputValues.Length; i++) {
					if (!Contains (srcValues, inputValues [i])) {
						isTrue = false;
						break;
					}
				}
				break;
			case "must_without":
				// True when no input value is stored, which is the same result as "without".
				isTrue = true;
				for (int i = 0; i < inputValues.Length; i++) {
					if (Contains (srcValues, inputValues [i])) {
						isTrue = false;
						break;
					}
				}
				break;
			}

			return isTrue;
		}

		private bool Contains (int[] src, int input)
		{
			for (int i = 0; i < src.Length; i++) {
				if (src [i] == input) {
					return true;
				}
			}

			return false;
		}
	}
}
