/*
 * Horizontal shop list of promo event items that also shows the hero's ad currencies in a stack.
 * ParseItems accepts only a PromoEventListItemsResponseProtocolModel: its items are converted by
 * the base _addItems and handed to the base ParseItems, sorted on price. Any other protocol adds
 * nothing. In every case the ads panel is refreshed afterwards. It is refreshed again after each
 * slot-state update.
 */
using System.Collections.Generic;
using UnityEngine;

using Common;
using Logic;
using Logic.ProtocolModels;

namespace Gui
{
    [TypeName("shop_tab_advert")]
    public class TabShopAdvert : ShopList
    {
        [BindWidget("ads")] StackWidget _adsStack;
        [BindWidget("ads_label")] TextWidget _adsLabel;
        
        public TabShopAdvert()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("TabShopAdvert");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            // The ads label starts out formatted with an empty string.
            _adsLabel.Format(string.Empty);
        }

        public override void ParseItems(AbstractData protocol, bool promo)
        {
            if (protocol is PromoEventListItemsResponseProtocolModel)
            {
                PromoEventListItemsResponseProtocolModel protocolEvents = protocol as PromoEventListItemsResponseProtocolModel;
                if (protocolEvents != null)
                {
                    List<AbstractData> _tempList = _addItems(protocolEvents.items, promo);
                    this.ParseItems(_tempList, ShopList.SortTypes.SortOnPrice);
                }
            }
            // Runs for every protocol, so the currencies reflect the current hero even when no
            // items were parsed.
            this._UpdateAdScores();
        }

        void _UpdateAdScores()
        {
            AdsPanelWidget.SetupHeroAdsCurrencies(_adsStack, GameData.hero, false);
        }

        public override void UpdateSlotsState()
        {
            base.UpdateSlotsState();
            _UpdateAdScores();
        }

        /// <summary>
        /// The list scrolls on the X axis only.
        /// </summary>
        protected override bool _EnableXAxis
        {
            get { return true; }
        }
        protected override bool _EnableYAxis
        {
            get { return false; }
        }
    }
}
