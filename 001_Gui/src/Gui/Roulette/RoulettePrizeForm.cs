/*
 * Result dialog for a roulette spin, built from the "Roulette/RoulettePrizeForm" proto. Show
 * spawns it, and _init chooses between the ordinary reward panel and the super-prize panel. The
 * super-prize panel is used when the reward's first item has the proto id of the item named
 * "aComposer". OK and reroll both destroy the form, and _OnDestroying then calls the close
 * delegate once with whether reroll was pressed. The super-prize proto id is cached in a static
 * field shared by all instances.
 */
using System.Collections.Generic;
using Gui;
using Logic;
using UnityEngine;
using Logic.ProtocolModels;

namespace Gui.Roulette
{
    public sealed class RoulettePrizeForm : DialogForm
    {
        /// <summary>
        /// needReroll is true only when the dialog was closed with the reroll button.
        /// </summary>
        public delegate void onClose(bool needReroll);
        public RoulettePrizeForm() { }
        
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Roulette/RoulettePrizeForm");
        }

        public static RoulettePrizeForm Show(RewardData reward, bool canReroll, int rerollPrice, onClose closeDelegate)
        {
            RoulettePrizeForm form = Widget.Spawn<RoulettePrizeForm>();
            form._init(reward, canReroll, rerollPrice, closeDelegate);
            return form;
        }
        
        private void _init(RewardData reward, bool canReroll, int rerollPrice, onClose closeDelegate)
        {
            _onCloseDelegate = closeDelegate;

            // Without reroll, the OK button moves to the centre to fill the gap.
            if (!canReroll)
            {
                _rerollButton.Visible = false;
                _okButton.HorzAnchor = WidgetHorzAnchor.Center;
            }
            
            // A null reward leaves both panels as the proto defines them and skips setting the
            // reroll price.
            if (reward == null)
            {
                return;
            }

            bool superPrize = false;

            ItemProto superPrizeProto = _getRouletteSuperPrize();

            List<ItemProtocolModel> protoItems = reward.getItems();
            // Only the first item decides; a reward without items is shown as an ordinary reward.
            if (protoItems != null && protoItems.Count > 0)
            {
                ItemProtocolModel superPrizeModel = protoItems[0];
                superPrize = (superPrizeModel.protoId == superPrizeProto.id);
            }

            _rewardPanel.Visible = !superPrize;
            _superPrizePanel.Visible = superPrize;

            if (!superPrize)
            {
                _rewardText.Text = reward.buildText(GameRender.IconSize.BIG, true, false);
                _rewardText.setItems(protoItems);
            }
            else
            {
                // level is 0 when the hero has no upgradable super-prize item; otherwise it is
                // that item's upgraded level plus one. The id used here is the one cached by
                // _getRouletteSuperPrize above.
                int level = 0;
                var item = _heroData.findItemForUpgrade(_superPrizeProtoId);
                if (item != null)
                {
                    level = item.getUpgradedLevel() + 1;
                }
                _initSuperPrizeDesc(superPrizeProto, level);
            }
            
            // The price text is set even when the reroll button was hidden.
            _rerollButton.Format(rerollPrice.ToString() + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.BIG));
        }

        private void _initSuperPrizeHint(ItemProto proto, int level)
        {
            Item superPrizeItem = Item.createItem(proto.type);
            superPrizeItem.protoId = proto.id;
            // The hint item is one level above the passed level: an owned item at upgraded level 1
            // gives level 2 here and lvl 3 on the hint.
            superPrizeItem.lvl = ( byte )( level + 1 );

            HintParams hp = new HintParams();
            hp.SetParam("noPrice", true);

            // Each call adds another tap handler; the hint opens at the last touch position.
            _superPrizeHint.tapped += (TouchAreaWidget t) => {
                ItemHintForm itemHint = ItemHintForm.Show(null, superPrizeItem, hp);
                itemHint.SetHintedPos(t.LastTouchPos);
            };
        }

        private static int _superPrizeProtoId = 0;
        private static ItemProto _getRouletteSuperPrize()
        {
            ItemProto proto = null;
            // The first call resolves the proto by name and caches its id, and later calls look it
            // up by id. If the name is not found, the id stays 0, null is returned and the name
            // lookup repeats next time.
            if (_superPrizeProtoId == 0)
            {
                proto = GameData.getItemProtoByName("aComposer");
                if (proto != null)
                {
                    _superPrizeProtoId = proto.id;
                }
            }
            else
            {
                proto = GameData.getItemProto(_superPrizeProtoId);
            }
            return proto;
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            // Buttons are wired after base construction, once the bound fields are set. A
            // chest-open sound plays as the dialog appears.
            _okButton.pressed += _onOk;
            _rerollButton.pressed += _onReroll;
            Audio.SoundManager.PlayRandomChestOpenSound();
        }
        
        private void _onOk(ButtonWidget w)
        {
            Destroy();
        }

        private void _onReroll(ButtonWidget w)
        {
            // The flag must be set before Destroy so that _OnDestroying reports it.
            _needReroll = true;
            Destroy();
        }
        
        private void _initSuperPrizeDesc(ItemProto proto, int level)
        {
            _superPrizeItemName.Text = Common.TextManager.Singleton.ParseAndFormat(proto.name);
            string imgTag = GameRender.GetItemIconTag(proto.resId);
            Graphics.Image img = ResourceManager.Singleton.GetImage(imgTag);
            if (img != null)
            {
                _superPrizeImagePlace.Image = img;
                // Non-HD screens draw the image at twice its frame size.
                _superPrizeImagePlace.Size = img.FrameSize*(GuiScreenInfo.IsHd() ? 1f : 2f);
                _superPrizeImagePlace.Visible = true;
            }
            _setLevel(level);

            _initSuperPrizeHint(proto, level);

        }

        private void _setLevel(int level)
        {
            if (_superPrizeUpgradeLevel != null)
            {
                // Level 0 hides both the level label and the glow animation, though StartGlow
                // still receives the level.
                _superPrizeUpgradeLevel.Visible = level > 0;
            }

            if (_levelAnim != null)
            {
                _levelAnim.Visible = level > 0;
                _levelAnim.StartGlow(level);
            }
        }
        
        protected override void _OnDestroying()
        {
            base._OnDestroying();
            if (_onCloseDelegate != null)
            {
                _onCloseDelegate(_needReroll);
                // Clearing the delegate keeps it from being called a second time.
                _onCloseDelegate = null;
            }
        }
        
        [BindWidget("button_ok")]
        private ButtonWidget _okButton;
        [BindWidget("button_reroll")]
        private ButtonWidget _rerollButton;
        [BindWidget("reward_panel")]
        private Widget _rewardPanel;
        [BindWidget("reward_area")]
        private HintedTextWidget _rewardText;
        [BindWidget("super_prize")]
        private Widget _superPrizePanel;
        [BindWidget("super_prize_image_place")]
        private ImageWidget _superPrizeImagePlace;
        [BindWidget("super_prize_upgrade_level")]
        private TextWidget _superPrizeUpgradeLevel;
        [BindWidget("super_prize_item_name")]
        private TextWidget _superPrizeItemName;
        [BindWidget("anim")]
        private EventSpecialPrizeLevelWidget _levelAnim;
        [BindWidget("super_prize_hint")]
        private TouchAreaWidget _superPrizeHint;

        private bool _needReroll;
        private onClose _onCloseDelegate;
    }
}
