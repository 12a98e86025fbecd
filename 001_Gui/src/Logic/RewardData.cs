/*
 * Holds one reward as integer currency counters plus lists of items, effect items, factory
 * resources and cars, and one collection element. It is filled either by the protocol parser,
 * whose _parseElement override converts the res, cars and element fields into data objects, or by
 * fromSerializer from a PrizeSerializer. Query helpers report emptiness and pick out a car or a
 * super-prize item. The buildText and buildItems methods turn the reward into icon text through
 * GameRender. The CombineReward overloads merge two rewards, or add shared-message or statistics
 * amounts, into a new instance.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Logic;
using BattleSerialiser;
using static Logic.GameRender;
using BattleSerializer;
using static Logic.GameEnum;
using Common;
using Gui;
using Logic.ProtocolModels;



namespace Logic
{
	public class RewardData : AbstractData
	{
		[PropertyBinder]
		public int money;
		[PropertyBinder]
		public int stars;
		[PropertyBinder]
		public int exp;
		[PropertyBinder]
		public int fame;
		[PropertyBinder]
		public int sp;
		[PropertyBinder]
		public int stcl;
		[PropertyBinder]
		public int ads1;
		[PropertyBinder]
		public int ads2;
		[PropertyBinder]
		public int ads3;
		[PropertyBinder]
		public int inf;
		[PropertyBinder]
		public int wcoins;
		[PropertyBinder]
		public int atoms;
		[PropertyBinder]
		public int prrt;
		[PropertyBinder]
		public int dngcoin;
		[PropertyBinder]
		public int pvpcoin;
		[PropertyBinder]
		public int mmbcoin;
		[PropertyBinder]
		public int reals;

		/// <summary>
		/// Plain item rewards; fromSerializer creates this list lazily and appends to it, so it
		/// stays null when no known item arrives.
		/// </summary>
		[PropertyBinder("itms")]
		public List<ItemProtocolModel> items;

		/// <summary>
		/// Filled only by the parser under the i2u key; fromSerializer never touches it, and
		/// hasEffectsToShow scans it.
		/// </summary>
		[PropertyBinder("i2u")]
		public List<ItemProtocolModel> effectItems;

		public List<FactoryResourceData> factoryResources;

		public List<CarElement> cars;

		public CollectionElementData element;

		public RewardData ()
		{
		}

		/// <summary>
		/// Returns true only for the three fields it converts, and each list is rebuilt from
		/// scratch, replacing any earlier one. A value of a different type, or a null element,
		/// falls through to the base parser.
		/// </summary>
		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if (fieldName == "res" && fieldValue is List<FactoryResourceProtocolModel>)
			{
				List<FactoryResourceProtocolModel> list = fieldValue as List<FactoryResourceProtocolModel>;
				factoryResources = new List<FactoryResourceData>(list.Count);
				foreach (FactoryResourceProtocolModel model in list)
				{
					FactoryResourceData newData = new FactoryResourceData();
					newData.parse(model, false);
					factoryResources.Add(newData);
				}				
				return true;
			}
			else if (fieldName == "cars" && fieldValue is List<CarElementProtocolModel>)
			{
				List<CarElementProtocolModel> list = fieldValue as List<CarElementProtocolModel>;
				cars = new List<CarElement>(list.Count);
				foreach (CarElementProtocolModel model in list)
				{
					CarElement newData = new CarElement();
					newData.parse(model, false);
					cars.Add(newData);
				}				
				return true;
			}
			else if (fieldName == "element" && fieldValue != null)
			{
				element = new CollectionElementData();
				element.parse(fieldValue, false);
				return true;
			}
			
			return base._parseElement(fieldName, fieldValue);
		}
		
		/// <summary>
		/// A null prize leaves the reward unchanged. Currencies are assigned, not added, but items,
		/// factory resources and cars are appended to any lists already present, so a second call
		/// without clear() adds those entries again.
		/// </summary>
		public void fromSerializer(PrizeSerializer data)
		{
			if (data == null)
			{
				return;
			}
			
			money = data.money;
			stars = data.stars;
			exp = data.exp;
			fame = data.fame;
			sp = data.spirit;
			stcl = data.stemCells;
			ads1 = data.adScores1;
			ads2 = data.adScores2;
			ads3 = data.adScores3;
			inf = data.influence;
			wcoins = data.warCoins;
			atoms = data.atomicCoins;
			prrt = data.promoRating;
			reals = data.reals;
			mmbcoin = data.mechRewardCoins;

			// Type 1 goes to dngcoin and type 2 to pvpcoin; any other type, or an amount of 0,
			// leaves both untouched.
			if (data.eventCurrency != 0)
			{
				switch (data.eventCurrencyType)
				{
				case 1:
					dngcoin = data.eventCurrency;
					break;

				case 2:
					pvpcoin = data.eventCurrency;
					break;
				}
			}
			
			if (data.items != null)
			{
				// Each entry is a pair of prototype id and count, so {id, 3} becomes a model with
				// countDelta 3; ids with no known prototype are dropped.
				foreach (int[] item in data.items)
				{
					int itemProtoId = item[0];
					int count = item[1];
					ItemProto itemProto = GameData.getItemProto(itemProtoId);
					if (itemProto != null)
					{
						if (items == null)
						{
							items = new List<ItemProtocolModel>();
						}
						
						ItemProtocolModel itemReward = new ItemProtocolModel();
						itemReward.protoId = itemProtoId;
						itemReward.itemType = (sbyte)itemProto.type;
						itemReward.countDelta = count;
						items.Add(itemReward);
					}
				}
			}


		
			// The element is replaced only when the id resolves to a collection prototype;
			// otherwise any element set earlier stays.
			if (data.elementId != 0)
			{
				CollectionItemPrototype elementProto = GameData.getCollectionElement(0, data.elementId);
				if (elementProto != null)
				{
					element = new CollectionElementData();
					element.id = data.elementId;
					element.pos = elementProto.position;
					element.protoId = elementProto.collectionId;
				}
			}
			
			if (data.resources != null)
			{
				foreach(ResourceSerializer resourceData in data.resources)
				{
					if (factoryResources == null)
					{
						factoryResources = new List<FactoryResourceData>(data.resources.Count);
					}
					
					FactoryResourceData newResource = new FactoryResourceData();
					newResource.fromSerizlizer(resourceData);
					factoryResources.Add(newResource);
				}
			}

			if (data.cars != null)
			{
				foreach(CarSerializer car in data.cars)
				{
					if (cars == null)
					{
						cars = new List<CarElement>(data.cars.Count);
					}
					
					CarElement newCar = new CarElement();
					newCar.fromSerizlizer(car);
					cars.Add(newCar);
				}
			}
		}
		
		/// <summary>
		/// Only the first car is returned, or null when there are none.
		/// </summary>
		public CarElement findCar()
		{
			return cars != null && cars.Count > 0 ? cars[0] : null;
		}

		/// <summary>
		/// Scans in list order and builds a new Item from the first entry whose prototype is
		/// flagged superPrize; returns null when none match.
		/// </summary>
		public Item findUniqueItem()
		{
			if (items != null && items.Count > 0)
			{
				foreach(ItemProtocolModel rewardItem in items)
				{				
					ItemProto itemProto = GameData.getItemProto(rewardItem.protoId);
					if (itemProto != null && itemProto.superPrize) 
					{
						return GameData.createItem(rewardItem);
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Every counter tested here must be zero. Items and the element count only when checkItem
		/// is set, and effect items only when checkEffects is set. dngcoin, pvpcoin, atoms, prrt,
		/// factory resources and cars are not consulted, so a reward holding only those reads as
		/// empty.
		/// </summary>
		public bool isEmpty(bool checkItem = true, bool checkEffects = true)
		{
			return !(exp != 0 || fame != 0 || money != 0 || stars != 0 || wcoins != 0 || ads1 != 0 || ads2 != 0 || ads3 != 0 || sp != 0 || stcl != 0 || inf != 0 || reals != 0 || mmbcoin != 0 || ((checkItem && (hasItems() || element != null)) || (checkEffects && hasEffectItems())));
		}
		
		public bool hasItems()
		{
			return items != null && items.Count > 0;
		}
		
		public bool hasEffectItems()
		{
			return effectItems != null && effectItems.Count > 0;
		}

		public List<ItemProtocolModel> getItems()
		{
			return items;
		}

		public List<ItemProtocolModel> getEffectItems()
		{
			return effectItems;
		}
		
		/// <summary>
		/// Only effect items whose prototype has type ITEM_STIMULATOR count; other effect items
		/// alone give false.
		/// </summary>
		public bool hasEffectsToShow()
		{
			if (!hasEffectItems()) 
			{
				return false;
			}
			
			foreach (ItemProtocolModel itemReward in effectItems) 
			{
				ItemProto itemProto = GameData.getItemProto(itemReward.protoId);
				if (itemProto != null && itemProto.type == GameEnum.eItems.ITEM_STIMULATOR) 
				{
					return true;
				}
			}
			
			return false;
		}
		
		public string buildItems()
		{
			return buildItems(false, false, " ", GameRender.IconSize.BIG);
		}
		
		public string buildItems(bool showUnique, bool showNames, string delimiter, GameRender.IconSize itemSize = GameRender.IconSize.BIG)
		{
			var sb = string.Empty;
			if (items != null && items.Count > 0)
			{
				sb += buildItemsList(items, itemSize, showUnique, showNames, delimiter);
			}
			return sb;
		}
		
		/// <summary>
		/// An item with an unknown prototype, or a hidden super prize, adds no text, and a null
		/// countDelta is treated as 0. The delimiter is added only once some text exists, so hidden
		/// leading items leave no leading delimiter.
		/// </summary>
		public static string buildItemsList(List<ItemProtocolModel> items, GameRender.IconSize itemSize, bool showUnique, bool showNames, string delimiter)
		{
			var sb = string.Empty;
			for (int i=0; i < items.Count; i++)
			{
				var itemReward = items[i];
				ItemProto itemProto = GameData.getItemProto(itemReward.protoId);
				sb += _getItemText(itemProto, itemReward.countDelta.GetValueOrDefault(), itemSize, showUnique, showNames);
				
				if (i < items.Count - 1 && sb.Length > 0)
				{
					sb += delimiter;
				}
			}
			
			return sb;
		}

		/// <summary>
		/// Renders dungeon chests the same way, passing each chest's dc() result as the count.
		/// </summary>
		public static string buildItemsList(List<DungeonChest> items, GameRender.IconSize itemSize, bool showUnique, bool showNames, string delimiter)
		{
			var sb = string.Empty;
			foreach (DungeonChest item in items)
			{
				ItemProto itemProto = GameData.getItemProto(item.protoId);
				sb += _getItemText(itemProto, item.dc(), itemSize, showUnique, showNames);
				
				if (sb.Length > 0)
				{
					sb += delimiter;
				}
			}
			
			return sb;
		}
		
		/// <summary>
		/// Gives an empty string when the prototype is null, or when it is a super prize and
		/// showUnique is false. With showNames the localized name is colored and passed to the icon
		/// builder. A count above 1 adds a bold prefix, so a count of 3 puts bold "3x" before the
		/// icon.
		/// </summary>
		private static string _getItemText(ItemProto proto, int count, GameRender.IconSize itemSize, bool showUnique, bool showNames)
		{
			string text = string.Empty;
			if (proto != null && (showUnique || !proto.superPrize))
			{
				string itemName = null;
				if (showNames)
				{
					itemName = Gui.FormattedText.getColored(Common.TextManager.Singleton.GetText(proto.name), 34816u);
				}
				
				string itemIcon = GameRender.GetItemIcon(proto, itemSize, itemName, true);
				if (count > 1)
				{
					itemIcon = FormattedText.getBold(count + "x") + itemIcon;
				}
				
				text += itemIcon;
			}
			
			return text;
		}
		
		/// <summary>
		/// Default form: items included, super prizes hidden, space delimiters and no item names.
		/// </summary>
		public string buildText(GameRender.IconSize iconSize)
		{
			return buildText(iconSize, true, false, " ", false);
		}
		
		public string buildText(GameRender.IconSize iconSize, bool needItems, bool showUnique)
		{
			return buildText(iconSize, needItems, showUnique, " ", false);
		}

		public string buildText(GameRender.IconSize iconSize, bool needItems, bool showUnique, string delimiter, bool showItemNames)
		{
			return buildText(iconSize, needItems, showUnique, delimiter, delimiter, showItemNames);
		}
		
		/// <summary>
		/// itemDelimiter goes between the currency icons and the item icons only when both are
		/// non-empty. For example, icons "A" and items "B" with "; " give "A; B", while empty icons
		/// give just "B".
		/// </summary>
		public string buildText(GameRender.IconSize iconSize, bool needItems, bool showUnique, string delimiter, string itemDelimiter, bool showItemNames)
		{
			string result = GameRender.buildRewardIcons(this, iconSize, delimiter);
			if (needItems)
			{
				string itemsString = buildItems(showUnique, showItemNames, delimiter, iconSize);
				if (!string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(itemsString))
				{
					result += itemDelimiter;
				}
				result += itemsString;
			}
			
			return result;
		}
		
		/// <summary>
		/// Uses medium icons and shows item names, with ", " between all entries, including between
		/// the currency part and the item part.
		/// </summary>
		public string buildHintText(bool needItems, bool showUnique)
		{
			const string delimiter = ", ";
			string result = GameRender.buildRewardIcons(this, GameRender.IconSize.MEDIUM, delimiter);
			if (needItems) 
			{
				string itemsString = buildItems(showUnique, true, delimiter, GameRender.IconSize.MEDIUM);
				if (!string.IsNullOrEmpty(itemsString)) 
				{
					if (!string.IsNullOrEmpty(result)) 
					{
						result += delimiter;
					}
					
					result += itemsString;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Zeroes these counters and drops the lists and the element; dngcoin, pvpcoin, atoms, prrt
		/// and effectItems keep their values.
		/// </summary>
		public void clear()
		{
			money = 0;
			stars = 0;
			exp = 0;
			fame = 0;
			sp = 0;
			stcl = 0;
			ads1 = 0;
			ads2 = 0;
			ads3 = 0;
			inf = 0;
			wcoins = 0;
			mmbcoin = 0;
			items = null;
			factoryResources = null;
			cars = null;
			element = null;
			reals = 0;
		}

		/// <summary>
		/// When either argument is null the other is returned as is, not copied, and two nulls give
		/// null. Counters are summed, so money 100 and 50 give 150. Lists are concatenated in order
		/// and share their element objects, and element comes from the first reward when it has
		/// one. dngcoin, pvpcoin, atoms, prrt and effectItems are not carried over.
		/// </summary>
		internal static RewardData CombineReward(RewardData rewardData1, RewardData rewardData2)
		{
			if (rewardData1 == null)
			{
				return rewardData2 == null ? null : rewardData2;
			}

			if (rewardData2 == null)
			{
				return rewardData1 == null ? null : rewardData1;
			}

			RewardData newData = new RewardData();
			newData.money = rewardData1.money + rewardData2.money;
			newData.stars = rewardData1.stars + rewardData2.stars;
			newData.exp = rewardData1.exp + rewardData2.exp;
			newData.fame = rewardData1.fame + rewardData2.fame;
			newData.sp = rewardData1.sp + rewardData2.sp;
			newData.stcl = rewardData1.stcl + rewardData2.stcl;
			newData.ads1 = rewardData1.ads1 + rewardData2.ads1;
			newData.ads2 = rewardData1.ads2 + rewardData2.ads2;
			newData.ads3 = rewardData1.ads3 + rewardData2.ads3;
			newData.inf = rewardData1.inf + rewardData2.inf;
			newData.wcoins = rewardData1.wcoins + rewardData2.wcoins;
			newData.reals = rewardData1.reals + rewardData2.reals;
			newData.mmbcoin = rewardData1.mmbcoin + rewardData2.mmbcoin;

			if (rewardData1.items != null || rewardData2.items != null)
			{
				newData.items = new List<ItemProtocolModel>();
				if (rewardData1.items != null)
				{
					foreach(ItemProtocolModel item in rewardData1.items)
					{
						newData.items.Add(item);
					}
				}
				if (rewardData2.items != null)
				{
					foreach(ItemProtocolModel item in rewardData2.items)
					{
						newData.items.Add(item);
					}
				}
			}

			if (rewardData1.factoryResources != null || rewardData2.factoryResources != null)
			{
				newData.factoryResources = new List<FactoryResourceData>();
				if (rewardData1.factoryResources != null)
				{
					foreach(FactoryResourceData item in rewardData1.factoryResources)
					{
						newData.factoryResources.Add(item);
					}
				}
				if (rewardData2.factoryResources != null)
				{
					foreach(FactoryResourceData item in rewardData2.factoryResources)
					{
						newData.factoryResources.Add(item);
					}
				}
			}

			if (rewardData1.cars != null || rewardData2.cars != null)
			{
				newData.cars = new List<CarElement>();
				if (rewardData1.cars != null)
				{
					foreach(CarElement item in rewardData1.cars)
					{
						newData.cars.Add(item);
					}
				}
				if (rewardData2.cars != null)
				{
					foreach(CarElement item in rewardData2.cars)
					{
						newData.cars.Add(item);
					}
				}
			}

			newData.element = rewardData1.element != null ? rewardData1.element : rewardData2.element;

			return newData;
		}

		/// <summary>
		/// Adds only the shared-message money and stars. The lists are shared with the source, not
		/// copied. When rewardData is null the result holds the shared-message money and stars alone.
		/// </summary>
		internal static RewardData CombineReward(RewardData rewardData, SharedMessageRewardProtocolModel sharedMessageRewardProtocolModel)
		{
			if (sharedMessageRewardProtocolModel == null)
			{
				return rewardData;
			}

			RewardData newData = new RewardData();
			newData.money = sharedMessageRewardProtocolModel.money.GetValueOrDefault();
			newData.stars = sharedMessageRewardProtocolModel.stars.GetValueOrDefault();
			if (rewardData != null)
			{
				newData.money += rewardData.money;
				newData.stars += rewardData.stars;
				newData.exp = rewardData.exp;
				newData.fame = rewardData.fame;
				newData.sp = rewardData.sp;
				newData.stcl = rewardData.stcl;
				newData.ads1 = rewardData.ads1;
				newData.ads2 = rewardData.ads2;
				newData.ads3 = rewardData.ads3;
				newData.inf = rewardData.inf;
				newData.wcoins = rewardData.wcoins;
				newData.reals = rewardData.reals;
				newData.mmbcoin = rewardData.mmbcoin;
				newData.items = rewardData.items;
				newData.factoryResources = rewardData.factoryResources;
				newData.cars = rewardData.cars;
				newData.element = rewardData.element;
			}

			return newData;
		}

		/// <summary>
		/// The reward built from the statistics and extraWarCoins is never null, so a null
		/// baseReward returns it alone. Otherwise the two are summed, so statistics money 200 and
		/// base money 50 give 250. A null statisticSerializer still yields a reward holding
		/// extraWarCoins.
		/// </summary>
		internal static RewardData CombineReward(RewardData baseReward, StatisticSerializer statisticSerializer, int extraWarCoins)
		{
			RewardData reward = new RewardData();
			if (statisticSerializer != null)
			{
				reward.money = statisticSerializer.Money;
				reward.stars = statisticSerializer.Stars;
				reward.exp = statisticSerializer.Exp;
				reward.fame = statisticSerializer.Fame;
				reward.inf = statisticSerializer.Influence;
				reward.ads1 = statisticSerializer.AdScores1;
			}

			reward.wcoins = extraWarCoins;
			return CombineReward(reward, baseReward);
		}
	}
}
