using System.Collections;
using System.Collections.Generic;

namespace Logic
{
	/// <summary>
	/// A promo event as the server sends it in the active list or the rating list: its time, type,
	/// what it offers (the flags are read by name, see GameData.isPromoEventActive) and its rating
	/// ranges.
	/// </summary>
	public class PromoEventData : AbstractData
	{
		[PropertyBinder]
		public int id;

		[PropertyBinder]
		public string label;

		[PropertyBinder]
		public int type;

		[PropertyBinder]
		public long start;

		[PropertyBinder]
		public long etm;

		[PropertyBinder] public bool items;
		[PropertyBinder] public bool presents;
		[PropertyBinder] public bool npcs;
		[PropertyBinder] public bool rating;
		[PropertyBinder] public bool titles;
		[PropertyBinder] public bool shop;
		[PropertyBinder] public bool ads1;
		[PropertyBinder] public bool ads2;
		[PropertyBinder] public bool ads3;
		[PropertyBinder] public bool buffs;
		[PropertyBinder] public bool ibuffs;
		[PropertyBinder] public bool lottery;
		[PropertyBinder] public bool rtperm;
		[PropertyBinder] public bool evc;

		[PropertyBinder]
		public int labDiscount;

		[PropertyBinder]
		public string hotNewsType;

		public PromoMiniEvent promoMiniEvent;

		public List<PromoEventRange> ranges;

		public override int getId()
		{
			return id;
		}

		public PromoEventType EventType
		{
			get { return (PromoEventType)type; }
		}

		public string name
		{
			get { return string.Format("TBL_PROMO_EVENT_{0:D6}_NAME", id); }
		}

		public string desc
		{
			get { return string.Format("TBL_PROMO_EVENT_{0:D6}_DESCRIPTION", id); }
		}

		public PromoEventRange findRangeByLevel(int level)
		{
			if (ranges != null)
			{
				foreach (PromoEventRange range in ranges)
				{
					if (range.containsLevel(level))
						return range;
				}
			}
			return null;
		}

		/// <summary>
		/// Takes the mini event's new state; null ends it.
		/// </summary>
		public void parseMiniEvent(object data, bool notifyChanges)
		{
			promoMiniEvent = null;
			if (data != null)
			{
				promoMiniEvent = new PromoMiniEvent();
				promoMiniEvent.parse(data, false);
			}
			if (notifyChanges)
				notify();
		}

		protected override bool _parseElement(string fieldName, object fieldValue)
		{
			if (fieldName == "minievt")
			{
				parseMiniEvent(fieldValue, false);
				return true;
			}
			if (fieldName == "ranges")
			{
				ranges = null;
				IEnumerable list = fieldValue as IEnumerable;
				if (list != null)
				{
					ranges = new List<PromoEventRange>();
					foreach (object item in list)
					{
						PromoEventRange range = new PromoEventRange();
						range.parse(item, false);
						ranges.Add(range);
					}
				}
				return true;
			}
			return base._parseElement(fieldName, fieldValue);
		}
	}

	/// <summary>
	/// Mini event inside a promo event, with its run time and show time (milliseconds).
	/// </summary>
	public class PromoMiniEvent : AbstractData
	{
		[PropertyBinder]
		public string label;

		[PropertyBinder]
		public long stm;

		[PropertyBinder]
		public long etm;

		[PropertyBinder]
		public long shstm;

		[PropertyBinder]
		public long shetm;
	}
}
