/*
 * Shows the free club account the hero owns, if any, in a display-only item slot with a label
 * giving its length in days. Slot use and tooltips are switched off once at construction and
 * dragging on each update. FullUpdate leaves the widgets unchanged when there is no hero or no
 * free account.
 */
using System;
using Gui;
using Logic;
using Logic.ProtocolModels;
using Common;

namespace Gui
{
    [TypeName("tab_free_vip")]
    public sealed class TabFreeWidget : Widget
    {
        [BindWidget("label_count")]
        private TextWidget _labelCount;

        [BindWidget("item_slot")]
        private ItemSlotWidget _itemSlot;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("TabFreeWidget");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _itemSlot.canUse = false;
            _itemSlot.canShowTooltip = false;
        }

        public void FullUpdate()
        {
            if (GameData.hero != null)
            {
                Item item = ClubItemProto.getFreeAccountFromHero(GameData.hero);
                if (item != null)
                {
                    _itemSlot.canDrag = false;
                    _itemSlot.Item = item;
                    ClubItemProto cip = item.proto as ClubItemProto;
                    if (cip != null)
                    {
                        var type = TextHelper.GetDaysCountLabel(cip.value);
                        var value = cip.value.ToString();
                        // The label is the day count in large bold type followed by the
                        // upper-cased day word from TextHelper.
                        _labelCount.Text = "<font=tahoma_bold_24_border_smooth>" + value + "</font> " + type.ToUpperInvariant();
                    }
                }
            }
        }
    }
}
