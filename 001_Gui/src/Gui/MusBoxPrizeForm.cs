/*
 * Modal dialog that shows a won prize in the chest animation. SetItem looks up the item's
 * prototype and starts the chest with the item name, a fixed description and the item icon.
 * Touching the hint area opens an item hint without a price, and the OK button closes the form.
 * Closing the form plays the reward effect and a sound when an item was set.
 */
using System;
using Common;
using Logic;

namespace Gui
{
    public class MusBoxPrizeForm : DialogForm
    {
        private ItemProto _proto;

        HintParams _hintParams = new HintParams();

        [Gui.BindWidget("button_ok")]
        private ButtonWidget _okBtn;

        [Gui.BindWidget("anim")] 
        private MusBoxPrizeChestWidget _chestAnim;

        [Gui.BindWidget("hint_area")] 
        private TouchAreaWidget _hintArea;

        public MusBoxPrizeForm()
        {
            FormType = Gui.Form.Type.Modal;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("MusBox/MusBoxPrizeForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // Hints opened from this form hide the price.
            _hintParams.SetParam("noPrice", true);

            _okBtn.pressed += btn => Destroy();

            _hintArea.touched += widget =>
            {
                ItemHintForm hintForm = ItemHintForm.Show(_proto, null, _hintParams);
                hintForm.SetHintedPos(widget.LastTouchPos);
            };
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
            if (_proto != null)
            {
                // Runs only when SetItem found a prototype, so a form closed without a prize shows
                // no reward effect.
                ShopBuyMessageForm._showRewardEffect(_proto.id);
                Audio.SoundManager.PlaySoundCoroutine("click_plus");
            }
        }

        public void SetItem(Logic.Item item)
        {
            if (item == null)
            {
                return;
            }

            var proto = GameData.getItemProto(item.protoId);
            if (proto != null)
            {
                _proto = proto;
                string iconTag = GameRender.GetItemIconTag(proto.resId);
                // _proto is already set at this point, so without an icon tag the chest stays
                // uninitialized but the hint and the reward effect still work.
                if (!String.IsNullOrEmpty(iconTag))
                {
                    var itemImage = ResourceManager.Singleton.GetImage(iconTag);
                    _chestAnim.Init(TextManager.Singleton.ParseAndFormat(proto.name), TextManager.Singleton.ParseAndFormat("TEXTID_M3_USE_DESCRIPTION"), itemImage);
                }
            }
        }
    }
}
