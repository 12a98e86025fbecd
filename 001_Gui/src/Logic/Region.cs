/*
 * Region state made of fields bound from data plus live owner, score and top fields that init
 * refreshes from a protocol model. init builds a bitmask of what arrived, where negative scores
 * and null lists mean absent, and can hand it to notify. reset clears the live state. calcBalance
 * compares two scores into a signed level from -2 to 2.
 */
using System.Collections.Generic;

using GameUtils;
using Logic.ProtocolModels;

namespace Logic
{
	public class RegionData : AbstractData
	{
		/// <summary>
		/// Each flag is a separate bit so they combine with OR; a score and a hero top arriving
		/// together give 1 | 4 = 5.
		/// </summary>
		public const int SCORE_CHANGED = 1;
		public const int GROUP_SCORE_CHANGED = 2;
		public const int TOP_CHANGED = 4;
		public const int GROUP_TOP_CHANGED = 8;
		public const int BONUSES_CHANGED = 16;
		public const int CLASSES_TOP_CHANGED = 32;
		public const int REWARD_CHANGED = 64;
		
		private const int MIN_ATTACK_COEFF = 120;
		private const int MAX_ATTACK_COEFF = 150;

		[PropertyBinder]		public int id;
		[PropertyBinder]		public int startOwner;
		[PropertyBinder]		public int attackBonus;
		[PropertyBinder]		public int bonusClassMask;
		[PropertyBinder]		public int winStars;

		[PropertyBinder("classId")]
				public int owner;
		[PropertyBinder]
				public int group;
		[PropertyBinder]		public string groupName;
		[PropertyBinder]		public string groupSlogan;
		[PropertyBinder]		public int score;
		[PropertyBinder]		public int reward;
		[PropertyBinder]		public int groupScore;
		[PropertyBinder]		public int changeTime;
		[PropertyBinder]		public int curBonus;
		[PropertyBinder]		public int nextBonus;

		public List<RegionRatingData> groupTop;
		public List<RegionRatingData> classesTop;
		public List<RegionRatingData> top;
		public List<RegionBonusData> bonuses;

		public RegionData() : base()
		{
		}

		public static string getRegionTagName(int id)
		{
			return id > 0 ? string.Format("TBL_CITY_REGION_{0:D6}_NAME", id) : string.Empty;
		}

		public string name { get { return getRegionTagName(id); }}

		public override int getId()
		{
			return id;
		}

		/// <summary>
		/// Gives null rather than an empty list for null or empty input, so a top list can still be
		/// null after its flag was raised.
		/// </summary>
		private List<RegionRatingData> parseTop(List<MapTopDataProtocolModel> list)
		{
			List<RegionRatingData> result = null;
			if(list != null)
			{
				foreach(MapTopDataProtocolModel iter in list)
				{
					RegionRatingData item = new RegionRatingData();
					item.parse(iter, false);
					
					if(result == null)
						result = new List<RegionRatingData>();
					result.Add(item);
				}
			}
			return result;
		}

		private List<RegionBonusData> parseBonuses(List<RegionRewardProtocolModel> bonuses)
		{
			List<RegionBonusData> result = null;
			if(bonuses != null)
			{
				foreach(RegionRewardProtocolModel iter in bonuses)
				{
					RegionBonusData item = new RegionBonusData();
					item.parse(iter, false);
					
					if(result == null)
						result = new List<RegionBonusData>();
					result.Add(item);
				}
			}
			return result;
		}

		public void init(RegionMapDataProtocolModel data, bool needNotify)
		{                                             
			// Owner, group, name, change time and bonus ids are copied on every call and raise no
			// flag.
			owner = data.ownerClassId;
			group = data.ownerGroupId;
			groupName = data.groupName;
			
			changeTime = data.nextStateChangeTime;
			nextBonus = data.nextBonusId;
			curBonus = data.currendBonusId;

			int flags = 0;
			
			// A negative value means the score was not sent, so the old one is kept.
			if(data.myHeroScore >= 0)
			{
				flags |= SCORE_CHANGED;
				score = (int)data.myHeroScore;
			}
			
			if(data.myMechRewardCoinsReward >= 0)
			{
				flags |= REWARD_CHANGED;
				reward = (int)data.myMechRewardCoinsReward;
			}
			
			if(data.myGroupScore >= 0)
			{
				flags |= GROUP_SCORE_CHANGED;
				groupScore = (int)data.myGroupScore;
			}

			if(data.topHeroes != null)
			{
				flags |= TOP_CHANGED;
				top = parseTop(data.topHeroes);
			}
			
			if(data.topClasses != null)
			{
				flags |= CLASSES_TOP_CHANGED;
				classesTop = parseTop(data.topClasses);
			}

			if(data.topGroups != null)
			{
				flags |= GROUP_TOP_CHANGED;
				groupTop = parseTop(data.topGroups);
			}

			if(data.regionBonuses != null)
			{
				flags |= BONUSES_CHANGED;
				bonuses = parseBonuses(data.regionBonuses);
			}	

			// notify runs once with all flags after every field is set, so listeners never see a
			// half-updated region.
			if(needNotify)
				notify(flags);
		}
		
		/// <summary>
		/// Sends no notification and leaves the bound static fields and groupSlogan untouched.
		/// </summary>
		public void reset()
		{
			owner = 0;
			group = 0;
			groupName = null;
			changeTime = 0;
			nextBonus = 0;
			curBonus = 0;
			score = 0;
			reward = 0;
			groupScore = 0;
			top = null;
			classesTop = null;
			groupTop = null;
			bonuses = null;
		}

		public bool isOwner(HeroData hero)
		{
			// hero must not be null.
			return (owner == hero.classID);
		}

		public string ownerName()
		{
			HeroClassData cls = GameData.getClass(owner);
			return cls != null ? cls.name : string.Empty;
		}

		/// <summary>
		/// The scores are swapped so the larger is divided by the smaller, and the sign records
		/// whether the attacker was behind. A ratio below 120 gives 0, below 150 gives 1, and
		/// anything higher gives 2. For example, 300 vs 200 is 150 and gives 2, 200 vs 300 gives
		/// -2, and 110 vs 100 gives 0; a zero defender against a positive attacker counts as the
		/// maximum and gives 2.
		/// </summary>
		public static int calcBalance(int attScore, int defScore)
		{   
			if(attScore == 0 && defScore == 0) // edge case
				return 0;
	 
			int sign = 1;
			if(attScore < defScore)
			{
				sign = -1;
				int tmp = attScore;
				attScore = defScore;
				defScore = tmp;
			}
	   
			int koeff = 0;
			int k = defScore == 0 ? int.MaxValue : 100 * attScore / defScore;
			if(k < MIN_ATTACK_COEFF)
				koeff = 0;
			else if(k < MAX_ATTACK_COEFF) // centre
				koeff = 1;
			else
				koeff = 2;
	    
			return koeff * sign; // signed
		}
	}
	
	/// <summary>
	/// One entry of a region top list.
	/// </summary>
	public class RegionRatingData : AbstractData
	{
		[PropertyBinder]		public int id;
		[PropertyBinder]		public string name;
		[PropertyBinder]		public int score;
		[PropertyBinder]		public int classId;
	}

}
