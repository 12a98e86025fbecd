/*
 * Shop list for the music box. ParseItems accepts only a ShopListResponseProtocolModel, turns its
 * items into MusBoxShopData and sorts them by price. Each entry then gets a MusBoxShopSlotWidget
 * in the stack.
 */
using System;
using System.Collections.Generic;
using Common;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
	[TypeName("mus_box_shop_list")]
	public class MusBoxShopList : ShopList
	{
		public MusBoxShopList() : base() {}

		protected override void _ConstructHierarchy()
		{
			base._ConstructHierarchy();
			ApplyProto("MusBox/MusBoxShopList");
		}
		
		public override void ParseItems(Logic.AbstractData protocol, bool promo)
		{
			if(protocol is ShopListResponseProtocolModel)
			{
				Logic.ProtocolModels.ShopListResponseProtocolModel response = protocol as Logic.ProtocolModels.ShopListResponseProtocolModel;
	    		if (response != null) 
	    		{				
					List<AbstractData> shop_items = _addItems(response.items, promo);
					// The list is always sorted with the price comparison below.
					ParseItems(shop_items, ShopList.SortTypes.SortOnPrice);
				}
			}
		}
		
		protected override AbstractData _initShopData(bool promo, object itm)
		{
			MusBoxShopData data = new MusBoxShopData();
			data.parse(itm);
			return data;
		}
		
		protected override int _SortOnPrice(AbstractData left, AbstractData right)
		{
			MusBoxShopData left_data = left as MusBoxShopData;
			MusBoxShopData right_data = right as MusBoxShopData;
			
			ItemProto lproto = GameData.getItemProto(left_data.id);
			ItemProto rproto = GameData.getItemProto(right_data.id);
			
			// Ordering is by cost first; equal costs fall back to the localized item name, where a
			// missing prototype counts as an empty name. For example, two items costing 5 are
			// ordered by name.
			if (left_data.cost != right_data.cost)
				return left_data.cost.CompareTo(right_data.cost);
			
			string l_text = (lproto != null) ? TextManager.Singleton.GetText(lproto.name) : string.Empty;
			string r_text = (rproto != null) ? TextManager.Singleton.GetText(rproto.name) : string.Empty;
			
			return string.Compare(l_text, r_text);
		}
		
		protected override void _fillStackWithSlots(StackWidget stackWidget)
		{   
			// Creates one slot per parsed shop item, in the sorted order.
			for (int i = 0; i < _shopItems.Count; ++i)   
			{      
				MusBoxShopSlotWidget slot = addSlotWidget<MusBoxShopSlotWidget>(stackWidget);
				slot.initMusBoxShopData(_shopItems[i].ShopData as MusBoxShopData);
			}
		}
	}
}
