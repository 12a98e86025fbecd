/*
 * A bonus entry bound from data with region, rating place, medal, bonus id, value and end time.
 * buildHintText fills the GROUP_MAP_HINT_BONUS_TEXT template with the region name, a place icon,
 * the time left and the bonus text.
 */
namespace Logic
{
	using global::Common;

	public class RegionBonusData : AbstractData
	{
		[PropertyBinder("regionId")]		public int regionId;
		[PropertyBinder("rating")]			public int place;
		[PropertyBinder("medal")]			public int medal;
		[PropertyBinder("bonus")]			public int bonusId;
		[PropertyBinder("value")]			public int value;
		[PropertyBinder("end")]				public int until;

		/// <summary>
		/// Entries with a region but place 0 count as other, and like a missing region or bonus
		/// they produce an empty hint.
		/// </summary>
		public bool isOther()
		{
			return (regionId > 0 && place == 0);
		}

		public string buildHintText()
		{
			RegionData region = GameData.getRegion(regionId);
			MapBonusData bonus = GameData.getMapBonus(bonusId);
			
			if(!isOther() && bonus != null && region != null)
			{
				// until is scaled by 1000 to match serverTimeL. The remaining time is computed
				// once before the resolver runs, so every placeholder uses the same moment.
				long tm = GameUtils.Utils.truncateTime(1000L * this.until - GameCore.LogicSession.serverTimeL, true);

				ContextKeyResolver resolver = delegate(string key, ref string value, ref bool result) {
					result = false;
					
					switch (key)
					{
						case "name": 
						{
							result = true;
							value = TextManager.Singleton.ParseAndFormat(region.name);
							break;
						}
						
						case "medal": 
						{
							result = true;
							// Place 1 maps to icon 0.
							value = GameRender.MakeGroupBonusIconString((uint)(this.place - 1));
							break;
						}
						
						case "tm":
						{
							result = true;
							value = TextHelper.MakeTimeDiff(tm);
							break;
						}
						
						case "bonus":
						{
							result = true;
							value = bonus.customValueText(this.value);
							break;
						}
					}					
				};
				
				return TextManager.Singleton.ParseAndFormat("GROUP_MAP_HINT_BONUS_TEXT", resolver);
			}

			return string.Empty;
		}
	}
}
