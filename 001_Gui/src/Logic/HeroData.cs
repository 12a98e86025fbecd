/*
 * Holds one player's hero state as received from the server and answers game-logic questions about
 * it. Most fields are bound by name through PropertyBinder attributes, while _parseElement
 * intercepts the array fields, trophies, items and abilities before the base binding sees them.
 * Lookup helpers scan the items, abilities, buffs, cars and event-stat lists in order and return
 * the first match or null. The ttr and cnv bit arrays are read locally; setting a bit changes the
 * local array first and then sends an update query through GameCore.NetworkClient, always for
 * tutorials and on request for conversion flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logic.ProtocolModels;
using GameUtils;

namespace Logic
{
	public class HeroData : HeroLook, IHeroBase, SpecialOfferConditionChecker.ISpecialOfferInfoProvider
	{
        /// <summary>
        /// Level thresholds that gate features; isNewbie compares lvl against NOOB_LEVEL through
        /// getNewbieLvl.
        /// </summary>
        public const int MAX_LEVEL = 25;
        public const int NOOB_LEVEL = 3;
		public const int INFLUENCE_LEVEL = 6;
		public const int MINIGAME_REQUIRED_LEVEL = 5;
		public const int GENETIC_REQUIRED_LEVEL = 6;
		public const int MIN_CHAT_LEVEL = 3;
        public const int SHARE_REWARD_START_LEVEL = 4;
        public const int SHARE_REWARD_LEVELUP_START_LEVEL = 10;
        public const int BEGIN_QUESTS_LEVEL = 4;
		public const int TACTIC_REQUIRED_LEVEL = 12;
		public const int GROUP_CREATE_REQUIRED_LEVEL = 7;
		public const int GROUP_JOIN_REQUIRED_LEVEL = 4;
        public const int RATE_US_START_LEVEL = 6;
		public const int MIN_HERO_DONATE_LEVEL = 10;
		public const int MIN_HOT_NEWS_LEVEL = 2;

		public static int getNewbieLvl() { return NOOB_LEVEL; }

        public const int FIGHT_RELAX = 30; // 30 sec
		
		// flags!
		public const int ABILITIES_CHANGED = 1;
		public const int ITEMS_CHANGED = 2;
		public const int BUFFS_CHANGED = 4;
		/// <summary>
		/// The notify flags alias the change flags, which are distinct powers of two and can be
		/// combined with bitwise OR.
		/// </summary>
		public const int ABILITIES_NOTIFY_FLAG = ABILITIES_CHANGED;
		public const int INVENTORY_NOTIFY_FLAG = ITEMS_CHANGED;
		public const int BUFFS_NOTIFY_FLAG = BUFFS_CHANGED;

		[PropertyBinder]
		public int rate;
		[PropertyBinder]
		public string desc;
		[PropertyBinder]
		public string socialId;

		[PropertyBinder]
		public int energy;
		[PropertyBinder]
		public int max_enrg;

		[PropertyBinder]
		public int toxic;
		[PropertyBinder]
		public int txtm; // toxic unix time

		[PropertyBinder]
		public int fights;
		[PropertyBinder]
		public int ftmx;

		[PropertyBinder]
		public bool ff; // flag

		[PropertyBinder]
		public int fft;
		[PropertyBinder]
		public int ffl;

		[PropertyBinder]
		public int reals;
		[PropertyBinder]
		public int stars;
		[PropertyBinder]
		public int money;

		[PropertyBinder]
		public int ads1;
		[PropertyBinder]
		public int ads2;
		[PropertyBinder]
		public int ads3;

		[PropertyBinder]
		public int stcl; // stats cells
		[PropertyBinder]
		public int sp; // spirit
		
		[PropertyBinder]
		public int svm;
		[PropertyBinder]
		public bool acc;
		/// <summary>
		/// Held in seconds since the Unix epoch: hasVipAccount multiplies it by 1000, and
		/// GetRemainingVipTime subtracts server time in seconds from it.
		/// </summary>
		[PropertyBinder]
		public long acu; // timestamp
		
		[PropertyBinder]
		public int exp;
		[PropertyBinder]
		public int expNext;
		[PropertyBinder]
		public int dexp;
		[PropertyBinder]
		public int ups;
		[PropertyBinder]
		public int slots;
		[PropertyBinder]
		public int bts;
		[PropertyBinder]
		public int wins;
		[PropertyBinder]
		public int loss;
		[PropertyBinder]
		public int fame;
		[PropertyBinder]
		public int cts;

		[PropertyBinder]
		public int trtm;
		
		[PropertyBinder]
		public int floor;
		[PropertyBinder]
		public int wall;
		[PropertyBinder]
		public int ceil;
		
		[PropertyBinder]
		public string gr;
		[PropertyBinder]
		public int grtm;
		
		[PropertyBinder]
		public int loot;
		
		[PropertyBinder]
		public int lost;
		
		[PropertyBinder]
		public int[] ttr;
		
		[PropertyBinder]
		public int[] cnv;

		[PropertyBinder]
		public int nws;

		[PropertyBinder]
		public int atm; // attack time

		[PropertyBinder]
		public int gmsgtm;
		
		[PropertyBinder]
		public int wgr;

		[PropertyBinder]
		public int wcoins;

        [PropertyBinder("mrc")]
        public int mechRewardCoins;
        
        [PropertyBinder]
		public int clubId;
		[PropertyBinder]
		public int clubtm;
		
		
		[PropertyBinder("base")]
		public HeroBase heroBase = new HeroBase();
		
		/// <summary>
		/// The stat getters below read from this actual copy, not from heroBase.
		/// </summary>
		[PropertyBinder("actual")]
		public HeroBase heroActual = new HeroBase();
		
		public List<Item> items;
		public DateTime itemsTime = DateTime.MinValue;
		
		public List<Ability> abilities;
		public DateTime abilitiesTime = DateTime.MinValue;
		
		public List<Buff> buffs;
		
		[PropertyBinder]
		public int wwtm; // fights discount end time

		public List<Trophy> trophies;

		public int atoms;
		
		public List<Car> cars;

		[PropertyBinder]
		public int pbutm;

		[PropertyBinder]
		public int evtl;

        [PropertyBinder("shi")]
        public int shieldExpireTime;

		/// <summary>
		/// Starts as an empty list so getEventStat and parseEventStat work before any full stat
		/// list arrives.
		/// </summary>
		public List<EventStatData> eventStats = new List<EventStatData>();

        [PropertyBinder("ctm")]
        public int creationTime;

		public HeroData () { }

		/// <summary>
		/// Handles fields that need conversion and returns true to stop the base binder from
		/// processing them; any other field falls through to base._parseElement.
		/// </summary>
		protected override bool _parseElement (string fieldName, object fieldValue)
		{
			if (fieldName == "cnv" || fieldName == "ttr") {
				int[] intArr = null; 
				// A null value leaves intArr null, so the field is cleared; a non-array value
				// keeps the current array unchanged.
				if (fieldValue != null) {
					if (fieldName == "cnv") {
						intArr = cnv;
					} else if (fieldName == "ttr") {
						intArr = ttr;
					}

					var type = fieldValue.GetType();
					if (type.IsArray) {
						System.Collections.IList list = (System.Collections.IList)fieldValue;
						// The existing array is reused when its length matches the incoming list;
						// otherwise a new one is allocated.
						if (intArr == null || intArr.Length != list.Count) {
							intArr = new int[list.Count];
						}
						for (int i = 0; i < intArr.Length; i++) {
							var val = System.Convert.ToInt32 (list [i]);
							// Negative values are shifted by 256 so signed bytes map into 0..255,
							// e.g. -1 becomes 255 and -128 becomes 128; non-negative values pass
							// through.
							intArr [i] = (val < 0) ? (256 + val) : val;
						}
					}
				}
				if (fieldName == "cnv") {
					cnv = intArr;
					// The tutorial form receives the new conversion array even when it is null.
					Gui.TutorialForm.SetConversion(cnv);
				} else if (fieldName == "ttr") {
					ttr = intArr;
				}
                return true;
			} else if (fieldName == "colors") {
				byte[] intArr = null;
				if (fieldValue != null) {
					intArr = colors;
					var type = fieldValue.GetType ();
					if (type.IsArray) {
						System.Collections.IList list = (System.Collections.IList)fieldValue;
						if (intArr == null || intArr.Length != list.Count) {
							intArr = new byte[list.Count];
						}
						for (int i = 0; i < intArr.Length; i++) {
							// Convert.ToByte throws OverflowException for values outside 0..255,
							// unlike the cnv and ttr branch, which remaps negatives.
							var val = System.Convert.ToByte (list [i]);
							intArr [i] = val;
						}
					}
				}
				colors = intArr;
				return true;
			} else if (fieldName == "items" || fieldName == "abilities") {
                return true;
			} else if (fieldName == "trophies" && fieldValue is List<TrophyProtocolModel>) {
				parseTrophies(fieldValue as List<TrophyProtocolModel>);
                return true;
			}
			return base._parseElement (fieldName, fieldValue);
		}

		/// <summary>
		/// Replaces the whole trophy list; each entry is parsed with false as the second argument.
		/// </summary>
		private void parseTrophies(List<TrophyProtocolModel> list) {
			trophies = new List<Trophy>(list.Count);
			foreach(TrophyProtocolModel data in list) {
				Trophy trophy = new Trophy();
				trophy.parse(data, false);
				trophies.Add(trophy);
			}
		}

		public bool hasTrophies() {
			return (trophies != null) && (trophies.Count > 0);
		}

		public int getAvailableTicketsCount(){
            return cts;
		}
		
		public bool isEnergyFull () {
            // Requires a positive maximum, so a zero max_enrg never reads as full; energy above
            // the maximum also counts as full.
            return max_enrg > 0 && !(energy < max_enrg);
		}
		
		public bool isFightsEmpty() {
            return fights == 0;
		}
		
		public bool canRestoreFights() {
			return fights < ftmx;
		}
		
		/// <summary>
		/// acu is in seconds and is scaled to milliseconds before conversion; the hero needs both
		/// the acc flag and an expiry later than server time.
		/// </summary>
		public bool hasVipAccount() {
			return acc && LogicSession.UnixTimeToDateTime(acu*1000) > GameCore.LogicSession.serverTime;
		}
		
		/// <summary>
		/// Any level up to and including NOOB_LEVEL (3) counts as newbie.
		/// </summary>
		public bool isNewbie() { return lvl <= getNewbieLvl(); }
		
		public bool isReadyForResetStats() { 
			return lvl >= 5;
		}

		/// <summary>
		/// Returns the first item with this instance id in list order, skipping null entries;
		/// returns null when items is null or nothing matches.
		/// </summary>
		public Item findItem(int id) {
			if (items != null) {
				foreach(Item item in items) {
					if (item != null && item.id == id) {
						return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Matches on the prototype id rather than the instance id.
		/// </summary>
		public Item findItemByProto(int protoId) {
			if (items != null) {
				foreach(Item item in items) {
					if (item != null && item.proto.id == protoId) {
						return item;
					}
				}
			}
			return null;
		}

		public Item findItemByShortName(string shortname)
		{
			if (items != null) 
			{
				foreach(Item item in items) 
				{
					if (item != null && item.proto.shortName == shortname) 
					{
						return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// An item qualifies only if its proto is stack-upgradable, its protoId matches and its up
		/// flag is set.
		/// </summary>
		public Item findItemForUpgrade(int protoId) {
			if (items != null) {
				foreach(Item item in items) {
					if (item != null) {
						ItemProto proto = item.proto;
						if (proto != null && proto.stackUpgradable && item.protoId == protoId && item.up) {
							return item;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Always returns a new list, which is empty when items is null or no item is in the bag.
		/// </summary>
		public List<Item> getBagItems(int bagId) {
			List<Item> res = new List<Item>();
			if (items != null) {
				foreach(Item it in items) {
					if (it != null && it.bag == bagId) {
						res.Add(it);
					}
				}
			}
			return res;
		}
		
		/// <summary>
		/// Counts worn amulets (isOn) whose AmuletProto is not a ring; the cast expects every
		/// ITEM_AMULET item to carry an AmuletProto.
		/// </summary>
		public int calcAmuletsCount() {
			int cnt = 0;
			if (items != null) {
				foreach(Item it in items) {
					if (it != null && it.type == GameEnum.eItems.ITEM_AMULET && it.isOn) {
						AmuletProto amulet = (AmuletProto)it.proto;
						if (!amulet.ring) {
							++cnt;
						}
					}
				}
			}
			return cnt;
		}

		public Ability findAbility(int id) {
			if (abilities != null) {
				foreach(Ability a in abilities) {
					if (a!= null && a.protoId == id) {
						return a;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// The pause ends one second after atm. The remaining milliseconds are turned into seconds,
		/// rounded by adding 0.5 and truncating, and capped at FIGHT_RELAX. For example, 12.4 s
		/// left gives 12 and 45 s left gives 30. At 0.3 s past the result is 0, while 2 s past
		/// gives -1.5, which truncates to -1 and is returned as -1.
		/// </summary>
		public int getRelaxTimeSec(System.DateTime serverTime) {
            System.DateTime unitbattleEndTime = LogicSession.UnixTimeToDateTime((atm + 1) * 1000.0);
			double relax = (unitbattleEndTime - serverTime).TotalMilliseconds;
            int relaxSec = (int)Math.Min(FIGHT_RELAX, (relax / 1000) + 0.5);
			return (relaxSec >= 0) ? relaxSec : -1;
		}

		/// <summary>
		/// A negative id is reported as not finished without touching ttr.
		/// </summary>
		public bool isTutorialFinished(int id) {
            return (id >= 0) && Utils.isBitOn(ttr, id);
		}

		/// <summary>
		/// Sets the bit locally before sending update.ttr; a negative or already finished id does
		/// nothing, so a repeated call sends no second query.
		/// </summary>
		public void finishTutorial(int id) {
            if ((id >= 0) && !isTutorialFinished(id)) {
                Utils.setBitOn(ttr, id);
                UpdateHeroTtrRequestProtocolModel query = new UpdateHeroTtrRequestProtocolModel();
				query.id = id;
				GameCore.NetworkClient.SendQuery("update.ttr", query);
			}
		}
		
		public bool checkConversionFlag(int flag) {
			return Utils.isBitOn(cnv, flag);
		}
		
		/// <summary>
		/// True only when every given flag is set; a null or empty argument yields false.
		/// </summary>
		public bool checkConversionFlags(params int[] flags) {
			if (flags == null || flags.Length == 0) {
				return false;
			}
			foreach(int f in flags) {
				if (!checkConversionFlag(f)) {
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// A negative or already set flag neither changes cnv nor sends a query; notify only
		/// decides whether update.cnv is sent after the local bit is set.
		/// </summary>
		public void setConversionFlag(int flag, bool notify) {
            if (flag >= 0 && !Utils.isBitOn(cnv, flag)) {
                Utils.setBitOn(cnv, flag);
				if (notify) {
                    UpdateHeroCnvRequestProtocolModel query = new UpdateHeroCnvRequestProtocolModel();
					query.flag = flag;
					GameCore.NetworkClient.SendQuery("update.cnv", query);
				}
			}
		}
		
		/// <summary>
		/// True if any non-null buff has its energy flag; hasFightsBuffs does the same for the
		/// fights flag.
		/// </summary>
		public bool hasEnergyBuffs() {
			if (buffs != null) {
				foreach(Buff b in buffs) {
					if (b != null && b.energy) {
						return true;
					}
				}
			}
			return false;
		}
		
		public bool hasFightsBuffs() {
			if (buffs != null) {
				foreach(Buff b in buffs) {
					if (b != null && b.fights) {
						return true;
					}
				}
			}
			return false;
		}
		
		public Buff checkBuff(int protoId) {
			if (buffs != null) {
				foreach(Buff b in buffs) {
					if (b != null && b.protoId == protoId) {
						return b;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// wwtm is in seconds. The 1000L literal makes the multiplication long, so current Unix
		/// times do not overflow int before the comparison with server milliseconds.
		/// </summary>
		public bool fightsDiscountActive { get { return wwtm*1000L > GameCore.LogicSession.serverTimeL; } }

		/// <summary>
		/// Argument 4 selects ads3, while 1 and 2 select ads1 and ads2; any other value, including
		/// 3, returns 0.
		/// </summary>
		public int getAds(int num) {

			switch(num) {
			case 1: return ads1;
			case 2: return ads2;
			case 4: return ads3;
			}
			return 0;
		}

		/// <summary>
		/// Returns the first car with this id, or null when cars is null or has no match.
		/// </summary>
		public Car findCar(int id) {
			if (cars != null) {
				foreach(Car data in cars) {
					if (data.id == id) {
						return data;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Updates the existing entry of the same type in place, passing true to parse, or appends
		/// a new entry; a null argument is ignored.
		/// </summary>
		public void parseEventStat(RatingEventStatsProtocolModel data) {
			if (data != null) {
                int type = data.type;
				EventStatData oldData = getEventStat(type);
				if (oldData == null) {
					oldData = new EventStatData();
					eventStats.Add(oldData);
				}
				oldData.parse(data, true);
			}
		}

        /// <summary>
        /// A null list keeps the current stats; otherwise the whole list is replaced and each entry
        /// is parsed with false.
        /// </summary>
        public void parseEventStats(List<RatingEventStatsProtocolModel> list)
		{
			if (list != null) {
				eventStats = new List<EventStatData>();
				foreach(RatingEventStatsProtocolModel data in list) {
					EventStatData eventData = new EventStatData();
					eventData.parse(data, false);
					eventStats.Add(eventData);
				}
			}
		}

		/// <summary>
		/// Returns the first entry of this type in list order, or null.
		/// </summary>
		public EventStatData getEventStat(int type)
		{
			if (eventStats != null) {
				foreach(EventStatData esd in eventStats) {
					if (esd.type() == type) {
						return esd;
					}
				}
			}
			return null;
		}

        /// <summary>
        /// True when any of the four actual stats is positive.
        /// </summary>
        public bool haveStats()
        {
            return getStrength() > 0 || getDexterity() > 0 || getTalent() > 0 || getVitality() > 0;
        }

        public int getStrength()
        {
            return heroActual.getStrength();
        }

        public int getDexterity()
        {
            return heroActual.getDexterity();
        }

        public int getVitality()
        {
            return heroActual.getVitality();
        }

        public int getTalent()
        {
            return heroActual.getTalent();
        }

        public int GetLevel()
        {
            return lvl;
        }

        public int GetMoney()
        {
            return money;
        }

        public int GetStars()
        {
            return stars;
        }

        public int GetReals()
        {
            return reals;
        }

        /// <summary>
        /// Seconds left until acu, with server milliseconds divided by 1000; the value is negative
        /// once expired. For example, acu 1000 at server time 400000 ms gives 600.
        /// </summary>
        public int GetRemainingVipTime()
        {
            return (int)acu - (int)(GameCore.LogicSession.serverTimeL / 1000);
        }

        public bool IsPayingPlayer()
        {
            return checkConversionFlag(40);
        }

        /// <summary>
        /// Named aliases that read and write stcl, sp and evtl directly.
        /// </summary>
        public int cells { get { return stcl; } set { stcl = value; } }
        public int spirit { get { return sp; } set { sp = value; } }
        public int titleLevel { get { return evtl; } set { evtl = value; } }
	}    
}
