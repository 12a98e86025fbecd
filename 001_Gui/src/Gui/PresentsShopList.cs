/*
 * Lists up to three promo presents as shop slots and buys the chosen one as a gift for a target
 * hero. ParseItems turns protocol entries into shop data and hands them to base parsing sorted by
 * price. _fillStackWithSlots wires each slot to buyItem and passes on the alternative-price flag.
 * setTargetHero must be called before any purchase, since buyItem returns early without a target.
 * A successful buy query plays an item-image fly animation on StudioForm.
 */
using System.Collections.Generic;
using Logic.ProtocolModels;
using Logic;
using static GameCore;
using Common;

namespace Gui
{
    [TypeName("presents_shop_list")]
    public class PresentsShopList : ShopList
    {
        /// <summary>
        /// Caps how many protocol entries are parsed; later entries are ignored.
        /// </summary>
        private const int SHOW_COUNT = 3;

        private HeroData _targetHero;
        /// <summary>
        /// Copied into each slot when the stack is filled, so it must be set before slots are
        /// built.
        /// </summary>
        protected bool _bUseAlternativePrice = false;

        public PresentsShopList()
            : base()
        {

        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("PresentsShopList");
        }

        public void useAlternativePrice(bool bUse)
        {
            _bUseAlternativePrice = bUse;
        }

        /// <summary>
        /// Each slot's buy goes to buyItem, and each slot receives the current alternative-price
        /// flag.
        /// </summary>
        protected override void _fillStackWithSlots(StackWidget stackWidget)
        {
            for(int i = 0; i < _shopItems.Count; i++)
            {
                ShopSlotWidget slot = addSlotWidget<ShopSlotWidget>(stackWidget, _shopItems[i]);
                slot.addCustomBuyHandler(buyItem);
                slot.useAlternativePrice(_bUseAlternativePrice);
            }
        }

        /// <summary>
        /// Scrolling is turned off on both axes.
        /// </summary>
        protected override bool _EnableXAxis
        {
            get { return false; }
        }

        protected override bool _EnableYAxis
        {
            get { return false; }
        }

        public void setTargetHero(HeroData targetHero)
        {
            _targetHero = targetHero;
        }

        /// <summary>
        /// A null protocol or item list still calls base parsing, with an empty list.
        /// </summary>
        public virtual void ParseItems(PromoEventListPresentsResponseProtocolModel protocol)
        {
            List<AbstractData> items = new List<AbstractData>();

            if (protocol != null && protocol.items != null)
            {
                int i = 0;
                foreach (PromoLotteryDataProtocolModel item in protocol.items)
                {
                    AbstractData shopData = _initShopData(true, item);
                    items.Add(shopData);

                    ++i;

                    if (i >= SHOW_COUNT)
                    {
                        break;
                    }
                }
            }

            ParseItems(items, SortTypes.SortOnPrice);
        }

        /// <summary>
        /// The alternative-price choice is read before the dialog opens. On confirmation, promo
        /// protos only are checked for money against either the alt price or the proto itself, and
        /// then promo.buy is sent for the target hero. The callback always returns
        /// _destroyOnBuyUse(res).
        /// </summary>
        protected void buyItem(ShopSlotWidget slot)
        {
            if (_targetHero == null || slot == null || slot.proto == null) return;

            bool useAltPrice = slot.canUseAlternativePrice();
            ShopBuyMessageForm.Show(
               ShopBuyMessageForm.BuyMode.MODE_GIFT,
                slot.proto, (bool res) =>
                {
                    if (res && slot.proto.promo)
                    {
                        ClientMsg msg;
                        IItemPrice price = null;
                        if(useAltPrice)
                        {
                            price = slot.proto.altPrice;
                        }
                        else
                        {
                            price = slot.proto;
                        }
                        if (ShopBuyMessageForm.checkForMoney(price))
                        {
                            msg = NetworkClient.SendQuery("promo.buy",
                                new PromoEventBuyItemRequestProtocolModel()
                                {
                                    itemId = slot.proto.id,
                                    heroId = _targetHero.id,
                                    alternativePrice = useAltPrice
                                });
                            if (msg != null)
                            {
                                msg.addEventListener(
                                    delegate(Event evt)
                                    {
                                        return _handleBuyPresent(evt, slot);
                                    }
                                );
                            }
                        }
                    }
                    return _destroyOnBuyUse(res);
                },
                null, true, null, useAltPrice
            );
        }
        /// <summary>
        /// On success, flies a 136×136 item image from screen center to just above the top center.
        /// For example, with a 1000×800 virtual size, center is (500,400), posFrom is (432,332) and
        /// posTo is (432,-136). Returns true whether or not the query succeeded.
        /// </summary>
        private bool _handleBuyPresent(Event evt, ShopSlotWidget slot)
        {
            NetworkQueryEvent networkEvent = evt as NetworkQueryEvent;
            if (networkEvent != null && networkEvent.isSuccess)
            {
                Geom2d.Size fromSize = new Geom2d.Size(136f, 136f);
                Geom2d.Vector center = GuiScreenInfo.VirtualSize() / 2f;
                Geom2d.Vector posFrom = center - new Geom2d.Vector(fromSize / 2);
                Geom2d.Vector posTo = new Geom2d.Vector(center.x, 0) - new Geom2d.Vector(fromSize.Width / 2, fromSize.Height);

                var sid = slot.proto.getItemImageId();
                ItemsFlyHelper.flyToPos(StudioForm.Instance(), sid, fromSize,
                    posFrom, posTo, null);
            }

            return true;
        }
    }
}
