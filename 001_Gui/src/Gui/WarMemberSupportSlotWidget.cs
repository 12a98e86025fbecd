/*
 * Extends the war member slot with a paid defense buff for the member. Once built, it loads the
 * "war_defend" item proto and prices the buy button in stars. Each `updateTime` tick during a
 * running war shows either the buy button or the active defense countdown. Pressing the button
 * checks the hero's stars and either opens the buy-stars message or sends a war.buyMember request
 * for this member.
 */
using System;
using Gui;
namespace Gui
{
    [TypeName("war_member_support_slot")]
    public class WarMemberSupportSlotWidget: WarMemberSlotWidget
    {
        [BindWidget("button_buy_defense")]
        ButtonWidget _btnBuyDefense = null;

        [BindWidget("defense_hint")]
        TouchAreaWidget _touchDefense = null;

        [BindWidget("defense_buff_info")]
        Widget _defenseBuffInfo = null;

        [BindWidget("defense_info_timer")]
        TextWidget _activeDefenseTimer = null;

        Logic.ItemProto _buffDefendItemProto = null;

        public WarMemberSupportSlotWidget() {}

        protected override void _ConstructHierarchy()
        {
            ApplyProto("Group/War/WarMemberSupportSlotWidget");
        }
        protected override void _OnConstructed()
        {
            base._OnConstructed();
            _buffDefendItemProto = Logic.GameData.getItemProtoByName("war_defend");
            _btnBuyDefense.pressed += _onDefenseBuff;
            // The tap hint is shown only while the buy button is visible, meaning no defense is
            // active.
            _touchDefense.tapped += delegate(TouchAreaWidget touch) {
                if (_btnBuyDefense.Visible)
                    Logic.HintHelper.showWarBusterHint(_buffDefendItemProto, null, _touchDefense, _btnBuyDefense);
            };
            _btnBuyDefense.Format(_buffDefendItemProto.stars + Logic.GameRender.GetCurrencyIcon(Logic.GameRender.CurrencyType.STARS, Logic.GameRender.IconSize.BIG));
        }
        /// <summary>
        /// A null action is ignored; otherwise it is added to the portrait's studio-open event.
        /// </summary>
        public void onOpenStudioAction(Action action)
        {
            if(action != null)
                _heroPortrait.openStudio += action;
        }
        public override void updateTime(bool tween)
        {
            base.updateTime(tween);
            // `dbtm` minus server time is the defense time left. At zero or below, the buy button
            // shows; above zero, the info panel shows with a countdown. For example, 45000 left
            // shows seconds, while 120000 left hides them.
            if(_member != null && _warInfo.status == (int)Logic.eWarStatus.RUN)
            {
                long dbTime = _member.dbtm - GameCore.LogicSession.serverTimeL;

                _btnBuyDefense.Visible = dbTime <= 0;
                _defenseBuffInfo.Visible = dbTime > 0;

                if(dbTime > 0)
                {
                    bool showSeconds = dbTime <= 60000 /*60 сек*/;
                    _activeDefenseTimer.Text = Common.TextHelper.MakeTimeDiff(dbTime, true, showSeconds, false);
                }   
            }
        }
        private void _onDefenseBuff(ButtonWidget button)
        {
            if(_buffDefendItemProto != null)
            {
                // When the hero has fewer stars than the item price, no request is sent and the
                // buy-stars message opens instead.
                if(Logic.GameData.hero.stars < _buffDefendItemProto.stars)
                {
                    Gui.MessageForm.BuyStars(Common.Strings.GetErrorTag(Logic.eErrors.UPDATE_NOT_ENOUGH_STARS));
                }
                else
                {
                    var protoModel = new Logic.ProtocolModels.WarBuyMemberRequestProtocolModel();
                    protoModel.targetId = this._member.id;
                    GameCore.NetworkClient.SendQuery("war.buyMember", protoModel, true);
                }
            }
        }
    }
}
