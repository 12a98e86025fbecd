/*
 * Switches between the free and buy VIP tabs: owning a free account shows and refreshes only the
 * Free tab, otherwise only the Buy tab. It also reports the active tab by parsing the switch tag
 * and passes on the account selected on the Buy tab.
 */
using System;
using Gui;
using Logic.ProtocolModels;
using Common;
using Logic;

namespace Gui
{
    [TypeName("vip_tabs")]
    public sealed class VipTabsWidget : Widget
    {
        [BindWidget("switch_tabs")]
        private SwitchWidget _vipTabs;

        [BindWidget("tab_buy")]
        private TabBuyWidget _buyTab;

        [BindWidget("tab_free")]
        private TabFreeWidget _freeTab;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("VipTabsWidget");
        }

        public void FullUpdate()
        {
            Item itemFree = ClubItemProto.getFreeAccountFromHero(GameData.hero);
            if (itemFree != null)
            {
                _vipTabs.Switch(VIPForm.VipTabStates.Free.ToString());
                _freeTab.FullUpdate();
            }
            else
            {
                _vipTabs.Switch(VIPForm.VipTabStates.Buy.ToString());
                _buyTab.FullUpdate();
            }
        }

        public VIPForm.VipTabStates GetCurrentTabState()
        {
            // Parsing ignores case and throws when the active tag is not Free or Buy.
            return (VIPForm.VipTabStates)Enum.Parse(typeof(VIPForm.VipTabStates), _vipTabs.ActiveTag, true);
        }

        public ShopData GetCurrentAccountToBuy()
        {
            // Reads the Buy tab even while the Free tab is shown.
            return _buyTab.GetCurrentAccountItem();
        }
    }
}
