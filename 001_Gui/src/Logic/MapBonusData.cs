/*
 * Describes one map bonus record bound from data and turns it into localized text. customValueText
 * fills the "val" placeholder of a MAP_BONUS_<TYPE> template, or gives the none hint when the type
 * is null. customPlaceText does the same after scaling the value by the rating place.
 * calcTotalStars scales the star fund by the length of a top list, and medalTag maps a medal level
 * to a group bonus icon.
 */
namespace Logic
{
	using System.Collections.Generic;


	using global::Common;
	using GameUtils;

	public class MapBonusData : AbstractData
	{
		#region Medals

		public const int MEDAL_HIGH = 4;
		public const int MEDAL_MEDIUM = 2;
		public const int MEDAL_POOR = 0;

		#endregion

		[PropertyBinder]
		public int id;
		[PropertyBinder]
		public string bonusGroupsType;
		[PropertyBinder]
		public int bonusGroupsValue;
		[PropertyBinder]
		public int fightTime;
		[PropertyBinder]
		public int bonusGroupsTime;
		[PropertyBinder]
		public int bonusHeroesStars;

		/// <summary>
		/// Percentages indexed by place - 1, so place must be 1 to 5 or the lookup throws; for
		/// place 2 and bonusGroupsValue 200 the text shows 75 * 200 / 100 = 150.
		/// </summary>
		private static int[] bonusMultipliers = new int[] { 100, 75, 65, 50, 35 };
		private static double[] starsFundMultipliers = new double[] { 0.5, 0.7, 0.85, 0.95, 1.0 };

		public override int getId()
		{
			return id;
		}

		public string getText()
		{
			return customValueText(bonusGroupsValue);
		}

		public string getBonusTimeText()
		{
			// Integer division by 86400 seconds drops partial days: 200000 seconds shows as 2
			// days.
			return (bonusGroupsTime / (60 * 60 * 24)) + " " + TextManager.Singleton.GetText("DAYS");
		}

		public string customValueText(int val)
		{
			if(bonusGroupsType != null)
			{
				ContextKeyResolver resolver = delegate(string key, ref string value, ref bool result) {
					if(key == "val")
					{
						value = val.ToString();
						result = true;
					}
				};

				return TextManager.Singleton.ParseAndFormat("MAP_BONUS_" + bonusGroupsType.ToUpper(), resolver);
			}
			else
			{
				return TextManager.Singleton.GetText("MAP_HINT_NONE_TEXT");
			}
		}

		public string customPlaceText(int place)
		{
			if(bonusGroupsType != null)
			{
				int val = bonusMultipliers[place - 1] * bonusGroupsValue / 100;

				ContextKeyResolver resolver = delegate(string key, ref string value, ref bool result) {
					switch (key)
					{
						case "val":
							value = val.ToString();
							result = true;
							break;
					}
				};

				return TextManager.Singleton.ParseAndFormat("MAP_BONUS_" + bonusGroupsType.ToUpper(), resolver);
			}
			else
			{
				return TextManager.Singleton.GetText("MAP_HINT_NONE_TEXT");
			}
		}

		public int calcTotalStars(List<RegionRatingData> top)
		{
			// Place is the top list size clamped to 1..5, so a null or empty list counts as 1 and
			// uses 0.5; with 3 entries and 1000 stars the result is (int)(1000 * 0.85) = 850.
			int place = System.Math.Max(top != null ? top.Count : 0, 1);
			if(place > starsFundMultipliers.Length)
				place = starsFundMultipliers.Length;

			int val = (int)(bonusHeroesStars * starsFundMultipliers[place - 1]);				
			return val;
		}

		public static string medalTag(int medalId)
		{
			// MEDAL_HIGH maps to icon 0, MEDAL_MEDIUM to 1, and any other value, MEDAL_POOR
			// included, to 2.
			int medalIconId = 2;
			if(medalId == MEDAL_MEDIUM)
				medalIconId = 1;
			else if(medalId == MEDAL_HIGH)
				medalIconId = 0;
			return GameRender.MakeGroupBonusIconString((uint)medalIconId);
		}
	}
}
