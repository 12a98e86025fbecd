/*
 * Base class for inventory items built from protocol data. createItem picks the subclass for a
 * type, and parsing fills bound fields while routing hint and buff payloads to dedicated parsers.
 * The prototype is looked up from GameData by protoId on each access. Dressing and swapping
 * combine prototype requirement checks, battle-item duplicate checks and the isOn flag. Shared
 * helpers format stat deltas and update text, and freeze checks rely on a stimulator prototype
 * found by name.
 */
using System;
using System.Collections.Generic;
using Common;
using Logic;
using Gui;
using Logic.ProtocolModels;

namespace Logic
{
	public class Item : AbstractData
	{
		public const int UPGRADE_PROGRESS_MAX = 1000;

		public const int UPGRADE_NONE = 0;
		public const int UPGRADE_BASE = 0 + 1;

		public const int UPGRADE_PET_WEAPON = 1;
		public const int UPGRADE_PET_STRENGTH = 2;
		public const int UPGRADE_PET_DEXTERITY = 3;
		public const int UPGRADE_PET_VITALITY = 4;
		public const int UPGRADE_PET_ABILITY1 = 5;
		public const int UPGRADE_PET_ABILITY2 = 6;
		public const int UPGRADE_PET_ABILITY3 = 7;
		public const int UPGRADE_MAX = 7;

		public const int MAX_RESALES = 10; // the max number of item resales

		public const int SHOP_SELL_TYPE = 100;
		public const int LAB_UPGRADE_TYPE = 101;
		public const int FREEZE_UPGRADE_TYPE = 102;
		public const string FREEZE_BUFF_NAME = "crystalin";

		#region fields
		// directly filled data
		[PropertyBinder] public int protoId;
		[PropertyBinder] public int id;
		[PropertyBinder] public bool auct;
		[PropertyBinder] public bool br;
		[PropertyBinder] public byte lvl;
		[PropertyBinder] public short c;
		[PropertyBinder] public sbyte rsld;
		[PropertyBinder] public bool isOn;
		[PropertyBinder] public bool up;
		[PropertyBinder] public sbyte slot;
		[PropertyBinder] public int bag;
		[PropertyBinder] public int sell;
		[PropertyBinder] public long ex;    // expire time in seconds (unix-time)
		[PropertyBinder] public bool exa;    // expire with account ("old" logic), if exa = 0 -> expire with character (the new one)
		[PropertyBinder] public int ltm;		// time period in minutes
		[PropertyBinder] public bool fbr;		// is potion require update friends lists
		[PropertyBinder] public int upr;		// upgrade protection

		/// <summary>
		/// Null until a non-empty buffs list is parsed; entries are kept in ascending end-time
		/// order.
		/// </summary>
		public List<Buff> buffs;


		/// <summary>
		/// Zero means the current hero, both for the hero property and in buildHintRequestData.
		/// </summary>
		public int heroId;

		public IDataParams parameters;
		public HintData hints;
		#endregion

		public Item(GameEnum.eItems type)
		{
			this.type = type;
		}

		/// <summary>
		/// Unlisted types get a plain Item. If isValidData fails, the error is only logged and the
		/// item is still returned.
		/// </summary>
		static public Item createItem(GameEnum.eItems type)
		{
			Item res = null;

			switch (type)
			{
				case GameEnum.eItems.ITEM_PET: res = new Pet(); break;
				case GameEnum.eItems.ITEM_WEAPON: res = new Weapon(); break;
				case GameEnum.eItems.ITEM_STUDIO: res = new StudioItem(); break;
				case GameEnum.eItems.ITEM_AMULET: res = new Amulet(); break;
				case GameEnum.eItems.ITEM_CLUB: res = new ClubItem(); break;
				case GameEnum.eItems.ITEM_CARD: res = new Card(); break;
				case GameEnum.eItems.ITEM_PRESENT: res = new Present(); break;
				case GameEnum.eItems.ITEM_QUEST: res = new QuestItem(); break;
				case GameEnum.eItems.ITEM_BAG: res = new Bag(); break;
				case GameEnum.eItems.ITEM_PANDORA_BOX: res = new PandoraBox(); break;
				case GameEnum.eItems.ITEM_CHARGE: res = new ChargeItem(); break;
				default: res = new Item(type); break;
			}

			if (!res.isValidData())
			{
				global::Log.e("Incorrect item data, type = {0}, {1}", type, res.GetType());
			}
			return res;
		}

		#region AbstractData functions
		/// <summary>
		/// Set only by the constructor; subclasses fix it through their base call.
		/// </summary>
		public GameEnum.eItems type { get; private set; }

		public object getParam(string name)
		{
			return parameters != null ? parameters.Get(name) : null;
		}

		/// <summary>
		/// Reads the upgrade level before and after parsing. Example: fbr is true and lvl goes from
		/// 3 to 4, so the upgraded level moves from 2 to 3 and an "update.flist" query is sent.
		/// </summary>
		protected override bool _parseData(object obj, bool ignoreTargetInlines = false, bool warningUnknown = true)
		{
			int oldUpgLevel = getUpgradedLevel();
			var res = base._parseData(obj, ignoreTargetInlines, warningUnknown);
			if (fbr && oldUpgLevel != getUpgradedLevel() )
				global::GameCore.NetworkClient.SendQuery("update.flist", null, true);
			return res;
		}

		public override int getId()
		{
			return id;
		}
		#endregion

		#region properties

		public short count
		{
			get { return c; }
			set { c = value; }
		}

		public virtual int getUpgradedLevel()
		{
			// lvl 1 means 0 upgrades; lvl 0 yields -1.
			return lvl - 1;
		}

		public bool canExpire()
		{
			return ex > 0;
		}

		public bool isExpired(long tm)
		{
			// A zero expiry or a zero current time never counts as expired; ex equal to tm already
			// counts as expired.
			return ex != 0 && tm != 0 && ex <= tm;
		}

		#endregion


		#region query build

		public bool isStudio()
		{
			return type == GameEnum.eItems.ITEM_STUDIO;
		}

		public bool isStimulator()
		{
			return type == GameEnum.eItems.ITEM_STIMULATOR;
		}

		public bool isPresent()
		{
			return type == GameEnum.eItems.ITEM_PRESENT;
		}

		public bool isClub()
		{
			return type == GameEnum.eItems.ITEM_CLUB;
		}

		public bool isBag()
		{
			return type == GameEnum.eItems.ITEM_BAG;
		}

		public bool isPandora()
		{
			return type == GameEnum.eItems.ITEM_PANDORA_BOX;
		}

		public bool isCharge()
		{
			return type == GameEnum.eItems.ITEM_CHARGE;
		}

		/// <summary>
		/// Bags count as battle items here, so they share the duplicate check in canDress and the
		/// swap grouping.
		/// </summary>
		public bool isBattle()
		{
			return (type == GameEnum.eItems.ITEM_WEAPON
				|| type == GameEnum.eItems.ITEM_PET
				|| type == GameEnum.eItems.ITEM_AMULET
				|| type == GameEnum.eItems.ITEM_BAG);
		}

		/// <summary>
		/// Base rule for presents, stimulators and Pandora boxes; subclasses override it for their
		/// own types.
		/// </summary>
		public virtual bool canUse()
		{
			return isPresent() || isStimulator() || isPandora();
		}

		public virtual int checkRequirements(HeroData hero)
		{
			return 0;
		}

		/// <summary>
		/// Looked up again on each access; null when protoId is 0 or less.
		/// </summary>
		public ItemProto proto
		{
			get
			{
				return protoId > 0 ? GameData.getItemProto(protoId) : null;
			}
		}

		/// <summary>
		/// The prototype's requirement check must return 0. Battle items must also have no
		/// duplicate battle item in the inventory, with exclude left out of that check.
		/// </summary>
		public virtual bool canDress(HeroData hero, Item exclude)
		{
			ItemProto proto = this.proto;
			if (proto != null && proto.checkRequirements(hero, this) == 0)
			{
				return isBattle() ? !HeroInventory.hasDuplicateBattleItem(this, exclude) : true;
			}
			return false;
		}

		/// <summary>
		/// A negative slot on either item refuses the swap. When both items are worn they must be
		/// the same kind. When one is worn, the item going on must pass canDress with the other
		/// excluded. Two unworn items always swap, whatever their kinds.
		/// </summary>
		public virtual bool canSwap(HeroData hero, Item item)
		{
			if (item == null || item.slot < 0 || slot < 0)
				return false;

			bool isSameType = (item.isBattle() && this.isBattle()) || (item.isStudio() && this.isStudio());
			if (this.isOn && item.isOn)
				return isSameType;
			else if (!this.isOn && item.isOn)
			{
				return isSameType && this.canDress(hero, item);
			}
			else if (this.isOn && !item.isOn)
			{
				return isSameType && item.canDress(hero, this);
			}
			else // (!isOn && !item.isOn)
			{
				return true;
			}
		}

		// HELPER: returns hero from model
		public HeroData hero
		{
			get { return heroId > 0 ? GameData.heroes.Get(heroId) as HeroData : GameData.hero; }
		}


		public static bool isInventoryCellType(int type)
		{
			GameEnum.eInventoryType inv = (GameEnum.eInventoryType)type;
			return isInventoryCellType(inv);
		}

		public static bool isInventoryCellType(GameEnum.eInventoryType type)
		{
			// The raw value 0 is accepted alongside the four named inventory types.
			return ((int)type == 0 || type == GameEnum.eInventoryType.INVENTORY_TYPE_BATTLE ||
				type == GameEnum.eInventoryType.INVENTORY_TYPE_STUDIO || type == GameEnum.eInventoryType.INVENTORY_TYPE_BAG || type == GameEnum.eInventoryType.INVENTORY_TYPE_WAIT);
		}

		#endregion

		/// <summary>
		/// A "hint" field goes to parseHints only when it is non-null, and "buffs" is handled only
		/// when it is a List&lt;BuffProtocolModel&gt;. Everything else falls through to the base
		/// binder.
		/// </summary>
		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if (fieldName == "hint" && fieldValue != null)
			{
				parseHints(fieldValue);
				return true;
			}
			else if (fieldName == "buffs" && fieldValue is List<BuffProtocolModel>)
			{
				_parseBuffs(fieldValue as List<BuffProtocolModel>);
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}

		/// <summary>
		/// Sorts the incoming list in place. A null or empty list leaves any existing buffs
		/// untouched instead of clearing them.
		/// </summary>
		private void _parseBuffs(List<BuffProtocolModel> buffsArr)
		{
			if (buffsArr != null && buffsArr.Count > 0)
			{
				buffs = new List<Buff>(buffsArr.Count);

				// Sort by EndTime
				buffsArr.Sort((BuffProtocolModel item1, BuffProtocolModel item2) => { return item1.endTime.CompareTo(item2.endTime); });

				foreach (var item in buffsArr)
				{
					Buff buff = new Buff();
					buff.parse(item, false);
					buffs.Add(buff);
				}
			}
		}


		public virtual List<int> getUpgradeMask()
		{
			return null;
		}

		/// <summary>
		/// An item with an id is requested by item and hero; a zero heroId is filled with the
		/// current hero's id, which changes this item. Without an id the request uses protoId,
		/// level, hero level and the upgrade mask. With neither, the result is null.
		/// </summary>
		public virtual HintItemRequestProtocolModel buildHintRequestData(int heroClassId, int heroLevel)
		{
			HintItemRequestProtocolModel request = null;

			if (id > 0)
			{
				if (heroId == 0)
					heroId = GameData.hero.id;
				request = new HintItemRequestProtocolModel();
				request.itemId = id;
				request.heroId = heroId;
				request.heroClassId = heroClassId;
			}
			else if (protoId > 0)
			{
				request = new HintItemRequestProtocolModel();
				request.protoId = protoId;
				request.level = lvl;
				request.heroClassId = heroClassId;
				request.heroLevel = heroLevel;
				request.ups = getUpgradeMask();
			}

			return request;
		}

		/// <summary>
		/// Reuses an existing HintData and replaces its contents; nothing changes when GetHints or
		/// HintHelper returns null.
		/// </summary>
		public virtual void parseHints(object obj)
		{
			var dict = GetHints(obj);
			if (dict == null)
				return;

			var hintParsed = HintHelper.parseHints(dict);
			if(hintParsed != null)
			{
				if (hints == null)
					hints = new HintData();
				hints.setData(hintParsed);
			}
		}

		public void resetHints()
		{
			hints = null;
		}

		public bool hintsInited()
		{
			return hints != null;
		}

		public object getHint(string name)
		{
			return (hints != null) ? hints.getHint(name) : null;
		}

		public string getUpdateText(int updateType, ItemProto proto, Item prevItem)
		{
			// Uses color 0xff00 and the short, non-extended form.
			return getUpdateText(updateType, proto, prevItem, 0xff00, false);
		}

		/// <summary>
		/// Base version: returns the localized shortHint, and only for update type 1.
		/// </summary>
		public virtual string getUpdateText(int updateType, ItemProto proto, Item prevItem, uint color, bool extended)
		{
			if (proto == null)
				proto = GameData.getItemProto(protoId);
			if (proto != null && updateType == 1 && !string.IsNullOrEmpty(proto.shortHint))
			{
				return TextManager.Singleton.GetText(proto.shortHint);
			}
			return string.Empty;
		}

		static public string char2str(int val)
		{
			return char2str(val, false, 0xff00, 0xff0000);
		}

		/// <summary>
		/// 0 gives an empty string, 5 gives "+5" and -3 gives "-3". When colored, positive values
		/// take plusColor and negative ones minusColor.
		/// </summary>
		static public string char2str(int val, bool colored, uint plusColor, uint minusColor)
		{
			string res = string.Empty;

			if (val != 0)
			{
				res = (val > 0 ? "+" : string.Empty) + val;

				if (colored)
					res = Gui.FormattedText.getColored(res, val > 0 ? plusColor : minusColor);
			}

			return res;
		}

		/// <summary>
		/// Returns the first buff with a matching prototype id, or null.
		/// </summary>
		public Buff checkBuff(int protoId)
		{
			if (buffs != null)
			{
				foreach (Buff it in buffs)
				{
					if (it != null && it.protoId == protoId)
					{
						return it;
					}
				}
			}
			return null;
		}

		public bool isFrozen()
		{
			// The freeze buff is found through the stimulator prototype named FREEZE_BUFF_NAME; if
			// that prototype is missing, nothing counts as frozen.
			StimProto freezeProto = GameData.getItemProtoByName(FREEZE_BUFF_NAME) as StimProto;
			if (freezeProto != null)
				return checkBuff(freezeProto.id) != null;

			return false;
		}

		public bool canFreeze()
		{
			StimProto freezeProto = GameData.getItemProtoByName(FREEZE_BUFF_NAME) as StimProto;
			// Needs the freeze prototype and a promo buff for it, and the item must not already be
			// frozen.
			if (freezeProto != null && GameData.getPromoItemBuff(freezeProto.id) != null && !isFrozen())
				return true;

			return false;
		}
	}
}
