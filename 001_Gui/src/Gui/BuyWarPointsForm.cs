/*
 * Lets the hero pick a number of war coins on a discrete slider and buy them with reals. On
 * construction the form puts a count label under the slider thumb. It sets the slider's step count
 * from the coins on sale in GameData.notificationData and logs a shop-open event. Each slider move
 * stores the picked amount in _curCount and redraws every label and the OK button. On OK, the form
 * either sends a war.buyCoins query and closes, or opens the buy-reals prompt when the hero holds
 * too few reals.
 */
using UnityEngine;
using Common;
using Logic;
using Gui;
using Logic.ProtocolModels;


namespace Gui
{
    public sealed class BuyWarPointsForm : DialogForm
    {
        /// <summary>
        /// Gap in pixels added below the thumb height, so the count label sits just beneath the
        /// slider thumb.
        /// </summary>
        private const int SLIDER_TEXT_OFFSET = 6;
        public static readonly string STATISTICS_SHOP_NAME = "WarPoints";

        #region Widgets

        [BindWidget("label_text")] private TextWidget _lblText = null;

        [BindWidget("slider_num")] private SliderWidget _slider = null;
        [BindWidget("label_slider_finish")] private TextWidget _textSliderFinish = null;
        [BindWidget("label_slider_begin")] private TextWidget _textSliderBegin = null;

        [BindWidget("button_ok")] private ButtonWidget _btnOk = null;
        [BindWidget("label_currency")] private TextWidget _current_rubies = null;

        #endregion

        /// <summary>
        /// Coins picked on the slider. It starts at 0, so the OK button starts disabled until the
        /// slider is moved.
        /// </summary>
        private int _curCount;

        /// <summary>
        /// Coins offered for sale, read once at construction. It is used as the slider's discrete
        /// part count and shown as the right-end label.
        /// </summary>
        private int _coinsCoint;
        private SliderAttachmentTextWidget _sliderText;

        public BuyWarPointsForm()
        {
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();


            _sliderText = Spawn<SliderAttachmentTextWidget>();
            _slider.ThumbButton.ignoreChilds = true;
            _sliderText.AttachTo(_slider.ThumbButton);
            // Centres the label horizontally on the thumb, then adds (+=) thumb height plus offset
            // to its existing Y so it drops below the thumb.
            _sliderText.X = (_slider.ThumbButton.Width - _sliderText.Width) / 2;
            _sliderText.Y += (_slider.ThumbButton.Height + SLIDER_TEXT_OFFSET);


            _btnOk.pressed += _OnBtnPressed;
            _slider.changed += _OnSliderChanged;


            _coinsCoint = GameData.notificationData.warCoinsForSale;

            // With nothing on sale the slider keeps its default setup and _curCount stays 0, so OK
            // can never be enabled.
            if (_coinsCoint > 0)
            {
                if (_slider != null)
                {
                    _slider.Discrete = true;
                    _slider.DiscretePartsCount = _coinsCoint;
                    _slider.Value = 0;
                }
            }

            _updateText();

            Statistics.GlobalLogEvent.fireEvent( "vShopOpen:" + STATISTICS_SHOP_NAME );
        }

        private void _OnBtnPressed(ButtonWidget w)
        {
            // The coin count is compared straight against reals, so each coin costs one real here:
            // 5 coins need at least 5 reals.
            if (GameData.hero.reals < _curCount)
            {
                MessageForm.BuyReals(Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_REALS), _onBuyReals);
            }
            else
            {
                GameCore.NetworkClient.SendQuery("war.buyCoins",
                    new WarBuyCoinsRequestProtocolModel() {coins = _curCount});

                // Closes right after sending; the form does not wait for the server's answer.
                Destroy();
            }
        }

        /// <summary>
        /// Answer from the buy-reals prompt. When the player accepts, both the war finish form and
        /// this dialog close.
        /// </summary>
        private void _onBuyReals(bool isPressed)
        {
            if (isPressed)
            {
                WarFinishForm.Hide();
                Destroy();
            }
        }

        private void _OnSliderChanged(SliderWidget w)
        {
            // The slider's discrete step becomes the coin count. The end labels read 0 and
            // _coinsCoint, so with 10 on sale the choice runs 0 to 10.
            _curCount = _slider.DiscreteValue;
            _updateText();
        }

        private void _updateText()
        {
            _current_rubies.Text = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY",GameRender.getCost(GameData.hero.reals,GameRender.CurrencyType.RUBY,GameRender.IconSize.MEDIUM));
            _lblText.Text = TextManager.Singleton.ParseAndFormat("WAR_BUY_WARCOINS_COUNT_LABEL",_curCount + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.WARPOINT));

            _sliderText.Text = _curCount.ToString();
            _textSliderFinish.Text = _coinsCoint.ToString();
            _textSliderBegin.Text = "0";

            // A zero count disables OK, so an empty purchase cannot be sent; the button label also
            // shows the price in rubies.
            _btnOk.SetState((_curCount > 0) ? ButtonWidget.State.Normal : ButtonWidget.State.Disabled);
            _btnOk.Text = TextManager.Singleton.ParseAndFormat("WAR_BUY_WARPOINTS_BTN_LABEL", _curCount + " " + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.BIG));
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("group/war/buywarpointsform");
        }
    }
}
