/*
 * A present form announcing a promo event reward. `_OnConstructed` wires the OK button, and
 * `InitPromoEventReward` fills in the message placeholders, the title and the reward text from the
 * mail. The reward block is shown only when there is reward text.
 */
using System.Collections.Generic;

using Common;
using Logic;

namespace Gui
{
    public sealed class PromoEventRewardForm : PresentForm
    {
        [BindWidget("button_ok")]
        private ButtonWidget _okButton;

        [BindWidget("reward")]
        private Widget _reward;

        protected override void _ApplyCustomProto()
        {
            ApplyProto("PromoEventRewardForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();
            if (_okButton != null)
            {
                _okButton.pressed += _buttonOk_pressed;
            }
        }

        public void InitPromoEventReward(PromoEventRewardMail promo)
        {
            // A null mail leaves the form as its prototype built it.
            if (promo == null) { return; }
            PromoEventData pe = promo.promoEvent();
            _rewardData = promo.reward;
            if (_textText != null)
            {
                // The range text id is built and upper-cased, so range "top10" looks up
                // "PROMO_EVENT_RANGE_TOP10".
                string range = TextManager.Singleton.GetText(("PROMO_EVENT_RANGE_" + promo.range).ToUpper());
                Dictionary<string, string> rewardParams = new Dictionary<string, string>();
                rewardParams.Add("player_name", GameData.hero.name);
                rewardParams.Add("event_name", pe != null ? TextManager.Singleton.GetText(pe.name) : string.Empty);
                rewardParams.Add("place", promo.rt.ToString());
                rewardParams.Add("range", range);
                // The resolver answers the `player_name`, `event_name`, `place` and `range`
                // placeholders and reports false for any other key. It is added with `+=`, so each
                // call adds another resolver.
                _textText.Context += (string key, ref string value, ref bool result) => result = rewardParams.TryGetValue(key, out value);
            }
            if (_textTitle != null && pe != null)
            {
                _textTitle.TextId = pe.name;
            }
            // The reward block is hidden when the built text is empty, and also when there is no
            // reward data or no reward text widget.
            if (_textReward != null && _rewardData != null)
            {
                _textReward.Text = _rewardData.buildText(GameRender.IconSize.BIG);
                _textReward.setItems(_rewardData.getItems());
                if (_reward != null)
                {
                    _reward.Visible = !string.IsNullOrEmpty(_textReward.Text);
                }
            }
            else if (_reward != null)
            {
                _reward.Visible = false;
            }
        }
    }
}
