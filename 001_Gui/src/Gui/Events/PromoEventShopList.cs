/*
 * Builds a list of buyable promo slots from protocol models. ParseItems wipes the old children,
 * data and slots, then turns each model into a PromoShopData and drops entries that have no item
 * proto. It sorts the rest by price and spawns one PromoEventSlotWidget per entry inside a new
 * StackWidget. Each slot's buy event comes back to _OnBuyItem, which opens the purchase dialog.
 * UpdateSlots later pushes the stored data back into the same slots by index.
 */
using System;
using System.Collections.Generic;
using Logic;
using Logic.ProtocolModels;

namespace Gui.Events
{
    [TypeName("PromoEventShopList")]
    public class PromoEventShopList : AnchorWidget
    {
        private const int SLOTS_COUNT = 3;
        
        /// <summary>
        /// Copied into each slot as it is spawned; the slot uses it to pick the suffix of its prize
        /// texture.
        /// </summary>
        [BindAttribute("event_type")]
        private EventType _type;
        
        [BindAttribute("item_size")]
        protected Geom2d.Size _itemSize = Geom2d.Size.Empty;
        
        protected List<PromoEventSlotWidget> _slots = new List<PromoEventSlotWidget>();
        protected List<PromoShopData> _data = new List<PromoShopData>();
        
        public PromoEventShopList()
        {
        }
        
        public void ParseItems(List<PromoLotteryDataProtocolModel> list, bool promo)
        {
            // A null list leaves the current widgets and data untouched. An empty list still
            // clears them and builds an empty stack.
            if (list != null)
            {
                _clear();
                
                foreach (PromoLotteryDataProtocolModel model in list)
                {
                    PromoShopData shopData = new PromoShopData();
                    shopData.parse(model, false);
                    
                    ItemProto proto = shopData.proto;
                    // Entries whose proto is null get no slot and are not kept.
                    if (proto != null)
                    {
                        proto.initCustomPrice(shopData);
                        _data.Add(shopData);
                    }
                }
                
                // Sorting happens before any widget exists, so slot order and prize index both
                // follow the SortOnPrice order.
                _data.Sort(ShopList.SortOnPrice);
                
                StackWidget stack = Spawn<StackWidget>();
                stack.Size = _itemSize;
                stack.AutoResize = true;
                stack.AttachTo(this);
                
                _populateShopWithWidgets(stack);
            }
        }
        
        private void _clear()
        {
            // DestroyChilds also removes the old stack and its slots. Clearing both lists keeps
            // _slots and _data index-aligned for UpdateSlots.
            DestroyChilds();

            _data.Clear();
            _slots.Clear();
        }
        
        public bool isCountItems()
        {
            // Becomes true as soon as any kept entry has c of zero or more. An empty list gives
            // false.
            bool isCount = false;
            
            foreach (ShopData data in _data)
                if (data.c >= 0)
                    isCount = true;
            
            return isCount;
        }
        
        protected virtual void _populateShopWithWidgets(StackWidget stack)
        {
            for (int i = 0; i < _data.Count; i++)
            {
                PromoEventSlotWidget slot = _createSlot<PromoEventSlotWidget>(_data[i]);
                slot.AttachTo(stack);
                
                slot.onBuy += _OnBuyItem;
                // Indexes start at 1, so the first entry after sorting asks for prize1, the second
                // for prize2, and so on.
                slot.SetPrizeImageIndex(i + 1);
            }
        }
        
        protected T _createSlot<T>(PromoShopData data) where T : PromoEventSlotWidget, new()
        {
            T slot = Spawn<T>((w) => { w.type = _type; });
            slot.Size = _itemSize;
            slot.InitData(data);
            _slots.Add(slot);
            
            return slot;
        }
        
        protected void _OnBuyItem(PromoShopData data, bool alternate)
        {
            if (data.proto != null)
                ShopBuyMessageForm.Show(getBuyMode(), data.proto, null, _OnCheckMoney, true, data, alternate);
        }
        
        public virtual ShopBuyMessageForm.BuyMode getBuyMode()
        {
            return ShopBuyMessageForm.BuyMode.MODE_BUY_ADS;
        }
        
        /// <summary>
        /// Only a press reported as true hides the event form; any other answer leaves it open.
        /// </summary>
        protected virtual void _OnCheckMoney(bool isPressed)
        {
            if (isPressed)
                PromoEventForm.Hide();
        }
        
        public void UpdateSlots()
        {
            // Slots past the end of _data are left unchanged.
            for (int i = 0; i < _slots.Count; i++)
                if (i < _data.Count)
                    _slots[i].InitData(_data[i]);
        }
    }
}
