/*
 * Club item prototype with a bound category and value. The is* helpers each test one category.
 */
using Logic;
using Logic.ProtocolModels;

namespace Logic
{
	public class ClubItemProto : ItemProto
	{
		public enum eCategory
		{
			ALL = 0,
			ENERGY = 1,
			FIGHTS = 2,
			TICKET = 3,
			ACCOUNT = 4,
			TOXIC = 5,
			DAILY_EXP = 6,
			STEM_CELLS = 7
		}

		[PropertyBinder] public ClubItemProto.eCategory category;
		[PropertyBinder] public int value;

		public ClubItemProto()
		{ }

		public override bool isValidData()
		{
			return type == GameEnum.eItems.ITEM_CLUB;
		}

		public bool isAccount()
		{
			return category == eCategory.ACCOUNT;
		}

		public bool isFights()
		{
			return category == eCategory.FIGHTS;
		}

		public bool isEnergy()
		{
			return category == eCategory.ENERGY;
		}

		public bool isTicket()
		{
			return category == eCategory.TICKET;
		}

		public bool isToxic()
		{
			return category == eCategory.TOXIC;
		}

		public bool isDailyExp()
		{
			return category == eCategory.DAILY_EXP;
		}

		public bool isStemCell()
		{
			return category == eCategory.STEM_CELLS;
		}

		/// <summary>
		/// Walks the hero's items in order and returns the first ITEM_CLUB item whose prototype,
		/// looked up by protoId, is in the ACCOUNT category. Returns null when the hero or its item
		/// list is null, or when nothing matches.
		/// </summary>
		static public Item getFreeAccountFromHero(HeroData hero)
		{
			if (hero != null && hero.items != null)
				foreach (Item item in hero.items)
					if (item != null && item.type == GameEnum.eItems.ITEM_CLUB)
					{
						var cp = GameData.getItemProto(item.protoId) as ClubItemProto;
						if (cp != null)
							if (cp.isAccount())
								return item;
					}

			return null;
		}
	}
}
