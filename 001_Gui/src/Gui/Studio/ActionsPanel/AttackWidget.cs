/*
 * An action slot that starts an attack on another hero and shows a countdown until an attack is
 * allowed. When it gets a new hero, it asks the server for that hero's attack timeout, and the
 * reply sets an absolute unlock time. While that time is still ahead, the widget subscribes to the
 * server-time event, so each tick refreshes the timer text and the fist image. A tap during the
 * countdown shows a hint instead of fighting. A tap on a member of the player's own group asks for
 * confirmation first. The subscription is dropped when the countdown ends or the widget is
 * destroyed.
 */
using System;
using Logic.ProtocolModels;
using static GameCore;
using Logic;
using Common;
using GameUtils;
using UnityEngine;

namespace Gui.Studio.ActionsPanel
{
    public sealed class AttackWidget : HeroActionSlotWidget
    {
        [BindWidget("fist_image")]
        ImageWidget _fistImage;

        [BindWidget("timer")]
        TextWidget _timerText;

        long _heroAttackTime;
        bool _needWaitAttack = false;
        string _timeout;

        /// <summary>
        /// True while _OnAttackTimer is subscribed to the server-time event; it keeps the handler
        /// from being added or removed twice.
        /// </summary>
        bool _needDeattachTimer;

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Studio/AttackWidget");
        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();

            // Unsubscribes here, so the static server-time event stops calling this widget after
            // it is destroyed.
            _deattachServerTimer();
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _timerText.Visible = false;
            _fistImage.ImageFrame = 1;
        }

        public override void SetHeroData(HeroData heroData)
        {
            // The query is sent only when the hero actually changes, so calls with the same data
            // do not request again.
            if (heroData != null && _heroData != heroData)
            {
                GetTimeForAttackRequestProtocolModel model = new GetTimeForAttackRequestProtocolModel();
                model.heroes = new System.Collections.Generic.List<int>();
                model.heroes.Add(heroData.id);
                NetworkClient.SendQuery("get.atm", model)
                    .addEventListener(_OnAtm);
            }

            base.SetHeroData(heroData);
        }

        void _updateTimeout()
        {
            _UpdateAttackTimer(_heroAttackTime - global::GameCore.LogicSession.serverTimeL);
        }

        bool _OnAtm(Logic.Event evt)
        {
            ClientMsg m = evt.owner as ClientMsg;
            if (m != null)
            {
                // A reply that arrives after the widget is destroyed is ignored.
                if (GetAge() == Age.Destroyed)
                    return true;

                NetworkQueryEvent networkEvt = evt as NetworkQueryEvent;
                if (networkEvt != null && networkEvt.isSuccess && m.hasNetworkData)
                {
                    GetTimeForAttackResponseProtocolModel model = m.GetModel<GetTimeForAttackResponseProtocolModel>();
                    if (_heroData != null && model.infos != null && model.infos.Count > 0)
                        if (_heroData.id == model.infos[0].id)
                        {
                            long newTime = global::GameCore.LogicSession.serverTimeL;
                            // Two limits are computed and the later one wins: server now plus the
                            // reported timeout, or (own hero's atm + 1) × 1000. E.g. now 50000 and
                            // timeForAttack 3000 give 53000; with atm 59 the second limit is
                            // 60000, which replaces it.
                            long timeFromLogic = (GameData.hero.atm + 1) * 1000;
                            _heroAttackTime = newTime + (model.infos[0].timeForAttack ?? 0);
                            if (timeFromLogic > _heroAttackTime)
                                _heroAttackTime = timeFromLogic;

                            // The timer is attached only when there is time to wait.
                            // _updateTimeout still runs once to set the initial state.
                            if (_heroAttackTime > newTime)
                                _attachServerTimer();

                            _updateTimeout();
                        }
                }
            }

            return true;
        }

        void _OnAttackTimer(DateTime tm)
        {
            _updateTimeout();
        }

        protected override void _HandleTap()
        {
            if (_needWaitAttack)
            {
                _MakeHintForm();
                return;
            }

            if (_heroData == null)
                return;

            // A grId of 0 counts as no group, so two heroes without a group never get this
            // warning.
            if (_heroData.grId == GameData.hero.grId && GameData.hero.grId != 0)
            {
                // The confirmation passes the player's answer to _StartFight, and only true starts
                // the fight.
                MessageForm.Warning().setMessageText("STUDIO_LABEL_SAME_GROUP_ATTACK_WARNING",
                    FormattedText.getBold(_heroData.name)).setAction(_StartFight, "STUDIO_HINT_ATTACK_HERO");
                return;
            }

            _StartFight(true);
        }

        void _UpdateAttackTimer(long diff)
        {
            // diff is the remaining time in serverTimeL units; a positive value means the attack
            // is still locked.
            _needWaitAttack = diff > 0L;

            _timerText.Visible = _needWaitAttack;
            _fistImage.ImageFrame = _needWaitAttack ? (uint)1 : (uint)0;

            if (_needWaitAttack)
            {
                // _timeout keeps a truncated form of the time for the hint text, while the label
                // gets its own format below.
                _timeout = TextHelper.MakeTimeDiff(Utils.truncateTime(diff));
                bool showSeconds = diff <= 60 * 1000; // Показывать секунды только когда осталась меньше минуты
                string str = TextHelper.MakeTimeDiff(diff, true, showSeconds);

                _timerText.Text = str;
            }

            // When the countdown reaches zero, the text is cleared and the subscription dropped,
            // so the timer stops itself.
            if (diff <= 0)
            {
                _timerText.Text = string.Empty;
                _deattachServerTimer();
            }

            InvalidateState();
        }

        void _attachServerTimer()
        {
            if (!_needDeattachTimer)
            {
                Logic.LogicSession.serverTimeEvent += _OnAttackTimer;
                _needDeattachTimer = true;
            }
        }

        void _deattachServerTimer()
        {
            if (_needDeattachTimer)
            {
                Logic.LogicSession.serverTimeEvent -= _OnAttackTimer;
                _needDeattachTimer = false;
            }
        }

        protected override void _HandleLongHold()
        {
            _MakeHintForm();
        }

        void _MakeHintForm()
        {
            CommonHintForm hintForm = Widget.Spawn<CommonHintForm>();
            TextWidget text = null;
            if (_needWaitAttack)
            {
                string str = TextManager.Singleton.ParseAndFormat("STUDIO_HINT_WAIT_ATTACK_HERO",
                    FormattedText.getColored(_timeout, HintHelper.MINUS_COLOR));
                text = hintForm.addText(str, Graphics.HorzAlign.Left, Color.black);
            }
            else
            {
                text = hintForm.addText(TextManager.Singleton.ParseAndFormat("STUDIO_HINT_ATTACK_HERO"),
                    Graphics.HorzAlign.Left, Color.black);
            }

            // On each tick, the hint's timer re-reads _needWaitAttack and _timeout, so an open
            // hint switches to the ready text when the countdown ends.
            hintForm.timer += (DateTime tm) => _HintTimer(text, hintForm);
            hintForm.SetHintedPos(this.ScreenPos);
        }

        void _HintTimer(TextWidget text, CommonHintForm form)
        {
            if (_needWaitAttack)
            {
                string str = TextManager.Singleton.ParseAndFormat("STUDIO_HINT_WAIT_ATTACK_HERO",
                    FormattedText.getColored(_timeout, HintHelper.MINUS_COLOR));
                form.setText(text, str, Graphics.HorzAlign.Left, Color.black);
            }
            else
            {
                string str = TextManager.Singleton.ParseAndFormat("STUDIO_HINT_ATTACK_HERO");
                form.setText(text, str, Graphics.HorzAlign.Left, Color.black);
            }
        }

        void _StartFight(bool isOk)
        {
            if (isOk)
                BattleHandler.fight(_heroData.id, false);
        }
    }
}
