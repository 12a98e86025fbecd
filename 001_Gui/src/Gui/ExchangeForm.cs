/*
 * Modal dialog that trades rubies for stars. A wheel picker chooses how many rubies to spend, and
 * the form shows the resulting stars and the player's ruby balance; OK sends the exchange to the
 * server. The rate comes from GameData.exchangeCurs. The form sends get.curs when constructed and
 * redraws when the reply event arrives. Every descendant button goes through _OnBtbPress, which
 * tells close and OK apart by reference.
 */
using System;
using Logic;
using Logic.ProtocolModels;
using static GameCore;

namespace Gui
{
    public class ExchangeForm : DialogForm, WheelPickerController
    {
        public static readonly string STATISTICS_SHOP_NAME = "StarsExchange";

        [BindWidget("button_close")]
        private ButtonWidget _closeBtn;
        [BindWidget("button_ok")]
        private ButtonWidget _okBtn;
        [BindWidget("label_currency")]
        private TextWidget _current_rubies;
        [BindWidget("number_picker")]
        private WheelPickerWidget _wheelPicker;
        [BindWidget("receive_value")]
        private TextWidget _receive_value;

        private int _pickedRubins = 0;
        /// <summary>
        /// Starts at 1 and then follows the picker index, so it is the ruby amount sent on OK.
        /// </summary>
        private int _selectedRubins = 1;

        private static int PICKER_ITEMS_COUNT = 100;

        public ExchangeForm()
        {
            FormType = Form.Type.Modal;
        }

        void WheelPickerController.HandleIndexChange(WheelPickerWidget wheelPicker, int index)
        {
            // The picker index is used directly as the ruby count, which matches the label
            // MakeIndexLabel produces.
            _selectedRubins = index;
            _updateReceivedStars();
        }

        string WheelPickerController.MakeIndexLabel(WheelPickerWidget wheelPicker, int index)
        {
            return index.ToString();
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("ExchangeForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            if (_wheelPicker != null)
                _wheelPicker.SetController(this);

            // This is the only place in this class that sets _pickedRubins. With this nonzero
            // value, OK is enabled exactly when a rate is present and above zero.
            _pickedRubins = PICKER_ITEMS_COUNT;

            foreach (ButtonWidget btn in SelectDescendantsByType<ButtonWidget>())
            {
                if (btn != null)
                    btn.pressed += _OnBtbPress;
            }

            _updateReceivedStars();
            NetworkClient.SendQuery("get.curs", null, true).addEventListener(_cursUpdate);

            Statistics.GlobalLogEvent.fireEvent("vShopOpen:" + STATISTICS_SHOP_NAME);
        }

        private void _updateReceivedStars()
        {
            // Stars equal starsForRubin times the selected rubies; for example, a rate of 5 and 3
            // rubies shows 15. Without a rate the display shows 0.
            _receive_value.Format(GameData.exchangeCurs != null ? GameData.exchangeCurs.starsForRubin * _selectedRubins : 0);

            bool enabled = _pickedRubins != 0 && GameData.exchangeCurs != null && GameData.exchangeCurs.starsForRubin > 0;

            _okBtn.SetState(!enabled ? ButtonWidget.State.Disabled : ButtonWidget.State.Normal);

            _current_rubies.Text = Common.TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY",
                GameRender.getCost(GameData.hero.reals, GameRender.CurrencyType.RUBY, GameRender.IconSize.MEDIUM, true, true));
        }

        private bool _cursUpdate(Event evt)
        {
            // Redraws with whatever rate GameData holds when the reply event fires.
            _updateReceivedStars();

            return true;
        }

        private void _OnBtbPress(ButtonWidget button)
        {
            if (button == _closeBtn)
            {
                Destroy();
            }
            else if (button == _okBtn)
            {
                // When the player lacks rubies, the form offers to buy more and returns. It stays
                // open unless that offer is accepted.
                if (GameData.hero.reals < _selectedRubins)
                {
                    MessageForm.BuyReals(Common.Strings.GetErrorTag(eErrors.CHAR_POINTS_NOT_ENOUGH_REALS), _onBuyReals);

                    return;
                }

                UpdateHeroExchangeRequestProtocolModel model = new UpdateHeroExchangeRequestProtocolModel();
                model.reals = _selectedRubins;
                NetworkClient.SendQuery("update.exchange", model, true);

                // Statistics record the expected stars from the local rate. The form closes right
                // after sending, without waiting for the server's answer.
                Statistics.VirtualGoods.StarsToBuy = GameData.exchangeCurs != null ? GameData.exchangeCurs.starsForRubin * _selectedRubins : 0;

                Destroy();
            }
        }

        private void _onBuyReals(bool isPressed)
        {
            if (isPressed)
                Destroy();
        }

        public static ExchangeForm Spawn()
        {
            return Widget.Spawn<ExchangeForm>();
        }
    }
}
