/*
 * Shows one hero's stake on one totalizator event as a button whose value is a bitmask of the
 * stake steps placed on that hero. The event row calls Init to set or reset the button,
 * SetStakeText to show the price of the next step, and IncValue when this button is pressed. The
 * stakes form reads the hero id and the mask back through the two getters to compute totals and
 * send stakes.
 */
using Animations;
using static GameCore;
using UnityEngine;
using Logic;

namespace Gui
{
    [TypeName("stake_button")]
    public class TotalizatorStakeButtonWidget : ButtonWidget
    {
        private int heroId;
        /// <summary>
        /// Bitmask of the steps staked on this hero, where bit k is the step costing minStake *
        /// 2^k; the form sends it as the stake value.
        /// </summary>
        private int value;

        [BindWidget("progress")]
        private ProgressWidget stakeProgress = null;

        [BindWidget("image_currency")]
        private ImageWidget currency = null;

        [BindWidget("stake_value")]
        private TextWidget stakeValue = null;

        [BindWidget("image_lock")]
        private ImageWidget imageLock = null;

        public TotalizatorStakeButtonWidget()
        {
        }

        public void Init( int heroId, int value, int minValue, int maxSteps, int step, GameRender.CurrencyType currencyType)
        {
            this.heroId = heroId;
            SetValue(value, minValue, maxSteps, step, currencyType);
        }

        private void SetValue(int value, int minStake, int maxSteps, int step, GameRender.CurrencyType currencyType)
        {
            this.value = value;
            SetStakeText(minStake, maxSteps, step, currencyType);
            // Fills the bar in proportion to the mask over the full mask, plus a 0.05 floor once
            // any bit is set; e.g. maxSteps 3 and value 3 give 0.95*3/7 + 0.05 ≈ 0.46, tweened
            // over 0.5.
            TweenEngine.Tween.To(stakeProgress, 1, 0.5f)
                .Target(((0.95f * this.value) / ((1 << maxSteps) - 1)) + (this.value > 0 ? 0.05f : 0)
                ).Start(TweenManagerAccessor.Manager());
        }

        public void SetStakeText(int minStake, int maxSteps, int step, GameRender.CurrencyType currencyType)
        {
            // Reaching maxSteps means every step of the event is used, so the button is disabled
            // and shows a lock instead of a price.
            bool isLast = step == maxSteps;
            SetState(isLast ? State.Disabled : State.Normal);
            // Price of the next step, doubling per step; e.g. minStake 10 at step 2 shows 40. The
            // & 31 keeps the shift count in range.
            stakeValue.Text = ""+(minStake * (1 << (step & 31)));
            stakeValue.Visible = !isLast;
            imageLock.Visible = isLast;
            currency.Image = ResourceManager.Singleton.GetImage(GameRender.GetCurrencyIconPath(currencyType, GameRender.IconSize.HUGE, isLast));
        }

        public void IncValue(int minStake, int maxSteps, int step, GameRender.CurrencyType currencyType)
        {
            int oldValue = value;
            // step is the already incremented step count, so the bit set is the one for the step
            // just taken.
            int newValue = value | (1 << (step - 1));
            SetValue(newValue, minStake, maxSteps, step, currencyType);
            // The notice appears only when this hero already had a stake and gained a new bit.
            if (oldValue != 0 && oldValue != value)
            {
                TotalizatorNotifyForm.show(value * minStake, currencyType);
            }
        }

        public int getHeroId()
        {
            return heroId;
        }

        public int getServerValue()
        {
            return value;
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Totalizator/StakeButtonWidget");
        }
    }
}
