/*
 * Dialog showing the reward for sharing a message. StartSession stores the server model and
 * invalidates the form, and OnUpdateData shows the success panel with the built reward text, or
 * the fail panel when that text is empty. Reward text comes from BuildShareReward, which swaps in
 * the static best reward once the server day is later than the day of lastTimeBestReward. Every
 * button closes the dialog.
 */
using Common;
using static GameCore;
using Logic;
using UnityEngine;
using Logic.ProtocolModels;
namespace Gui
{
    public class SharingRewardForm : DialogForm
    {
        /// <summary>
        /// Best reward defaults are 50 stars and no money. They are changed only through the static
        /// properties.
        /// </summary>
        private static int _bestRewardStars = 50;
        private static int _bestRewardMoney = 0;

        /// <summary>
        /// Time in seconds, divided into days of 86400. At int.MaxValue its day can never be
        /// earlier than the current one, so the best reward stays off until this value is set.
        /// </summary>
        public static int lastTimeBestReward = int.MaxValue;

        [BindWidget("success")]
        AnchorWidget _anchorSuccess = null;
        [BindWidget("fail")]
        AnchorWidget _anchorFail = null;
        [BindWidget("button_close_s")]
        ButtonWidget _buttonCloseS = null;
        [BindWidget("button_ok_s")]
        ButtonWidget _buttonOkS = null;
        [BindWidget("button_close_f")]
        ButtonWidget _buttonCloseF = null;
        [BindWidget("button_ok_f")]
        ButtonWidget _buttonOkF = null;
        [BindWidget("label_reward")]
        TextWidget _textReward = null;

        SharedMessageRewardProtocolModel _data = null;

        public SharingRewardForm()
        { }

        public static int BestRewardMoney {
            get { return _bestRewardMoney; }
            set { _bestRewardMoney = value; }
        }
        public static int BestRewardStars
        {
            get { return _bestRewardStars; }
            set { _bestRewardStars = value; }
        }
        public static SharingRewardForm Instance
        {
            get
            {
                // Returns the open instance if there is one and otherwise spawns a new one, so
                // callers share a single dialog.
                return Form.Query((form) =>
                {
                    return form is SharingRewardForm;
                }) as SharingRewardForm ?? Widget.Spawn<SharingRewardForm>();
            }
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("SharingRewardForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _buttonCloseS.pressed += _button_pressed;
            _buttonOkS.pressed += _button_pressed;
            _buttonCloseF.pressed += _button_pressed;
            _buttonOkF.pressed += _button_pressed;
        }

        /// <summary>
        /// Runs once the reply is in (StartSession comes after the form is built).
        /// </summary>
        public override void OnUpdateData()
        {
            base.OnUpdateData();

            // A null model or a zero reward gives empty text, which selects the fail panel.
            string reward = BuildShareReward(_data);
            if (!string.IsNullOrEmpty(reward))
            {
                _anchorFail.Visible = false;
                _textReward.Text = reward;
                _anchorSuccess.Visible = true;
            }
            else
            {
                _anchorSuccess.Visible = false;
                _anchorFail.Visible = true;
            }
        }

        void _button_pressed(ButtonWidget widget)
        {
            _close();
        }

        public void StartSession(SharedMessageRewardProtocolModel protocol)
        {
            _data = protocol;
            Invalidate();
            // The handler unsubscribes itself once a studio, map or city shop form exists, and
            // does nothing else.
            GameCore.LogicSession.oneSecondPassed += _oneSecondPassed;
        }

        private void _oneSecondPassed()
        {
            if (Form.IsAny((form) => { return
                form is StudioForm ||
                form is Gui.Map.MapForm ||
                form is CityShopForm; }))
            {
                GameCore.LogicSession.oneSecondPassed -= _oneSecondPassed;
            }
        }

        void _close()
        {
            Destroy();
        }

        public static string BuildShareReward(int money, int stars)
        {
            string reward = string.Empty;

            // Milliseconds are turned into seconds and then whole days. For example, 172800000 ms
            // gives day 2, and with lastTimeBestReward at 86400 (day 1) the best reward replaces
            // the given amounts.
            int era = (int)(GameCore.LogicSession.serverTimeL / 1000) / 86400;
            int lastEra = lastTimeBestReward / 86400;
            if (era > lastEra)
            {
                money = BestRewardMoney;
                stars = BestRewardStars;
            }

            // Money comes first. Stars are added after a three-space gap only when money was
            // written.
            if (money > 0 || stars > 0)
            {
                if (money != 0)
                {
                    reward += GameRender.getColoredReward(money,
                        GameRender.CurrencyType.MONEY, GameRender.IconSize.BIG, true);
                }
                if (stars != 0)
                {
                    if (reward.Length > 0)
                    {
                        reward += "   ";
                    }
                    reward += GameRender.getColoredReward(stars,
                        GameRender.CurrencyType.STARS, GameRender.IconSize.BIG);
                }
            }

            return reward;
        }
        public static string BuildShareReward(SharedMessageRewardProtocolModel reward)
        {
            string result = string.Empty;
            if (reward != null)
            {
                // Missing money or stars count as zero.
                result = BuildShareReward(reward.money.GetValueOrDefault(), reward.stars.GetValueOrDefault());
            }
            return result;
        }
    }
}
