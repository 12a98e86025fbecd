/*
 * Shows the match-3 promo event and gates entry to the minigame. Pressing go first checks the
 * hero's level. The minigame then opens directly when its scheduled time has passed or a game is
 * already running. When another paid play is possible, a dialog offers one for 45 stars, and
 * confirming it goes through _startMinigame. Otherwise a buy-limit error appears. After the base
 * countdown, every server tick also updates the countdown to the next game and the go button's
 * text and state.
 */
namespace Gui.Events
{
    using Logic;
    using Common;

    public sealed class MusBoxLiveForm : EventForm
    {
        [BindWidget("label_go_time")]
        private TextWidget _goTime;

        /// <summary>
        /// Star-price button label, built the first time a tick needs it and reused after that.
        /// </summary>
        private string _participateByStars;

        public MusBoxLiveForm() : base()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Events/MusBoxLiveForm");
        }

        protected override History.RestoreAction Store()
        {
            return () =>
            {
                if (hasActivePromoEvent())
                {
                    Spawn<MusBoxLiveForm>();
                    return true;
                }

                return false;
            };
        }

        protected override void _onBtnReward(ButtonWidget btm)
        {
            if (_promoEvent != null)
            {
                Spawn<MusBoxLiveRewardsForm>();
            }
        }

        protected override void _onBtnGo(ButtonWidget btm)
        {
            if (_promoEvent == null || _promoEvent.EventType != PromoEventType.TYPE_MATCH3) return;

            // Heroes below MINIGAME_REQUIRED_LEVEL get a message naming that level, and nothing
            // starts.
            if (GameData.hero.lvl < Logic.HeroData.MINIGAME_REQUIRED_LEVEL)
            {
                MessageForm.WaitMusbox().setMessageText("STUDIO_MINIGAME_REQUIRED_LEVEL_MSG", Logic.HeroData.MINIGAME_REQUIRED_LEVEL);
                return;
            }
            // musboxGameTime is scaled by 1000 to the millisecond server time. A negative interval
            // means that time has passed, or it is 0. In that case, as with a running game, the
            // minigame opens with no payment step.
            double tmInterval = GameData.notificationData.musboxGameTime * 1000.0 - GameCore.LogicSession.serverTimeU;
            if (tmInterval < 0.0       // расписание игры еще не получено
                || MusBoxForm.IsGameInProcess) // игра в процессе
            {
                HaltForm.Visualize(() =>
                {
                    MusBoxForm.Spawn();
                });
            }
            else if (MusBoxForm.IsGamePossible)
            {
                string rechargeText = string.Empty;

                // A positive PayCount is shown as the number of paid plays left. Zero or less gets
                // the unlimited text.
                if (MusBoxForm.PayCount > 0)
                {
                    rechargeText = TextManager.Singleton.ParseAndFormat("STUDIO_MINIGAME_RECHARGE_LIMITED", MusBoxForm.PayCount);
                }
                else
                {
                    rechargeText = TextManager.Singleton.ParseAndFormat("STUDIO_MINIGAME_RECHARGE_UNLIMITED");
                }

                rechargeText += "<br>" + TextManager.Singleton.ParseAndFormat("STUDIO_MINIGAME_RECHARGE_PRICE");

                // Confirming calls _startMinigame. The button shows the 45-star price colored
                // against the hero's stars, which is the same amount _startMinigame checks.
                MessageForm.Warning()
                    .setTitlePlainText(FormattedText.changeFontSize(TextManager.Singleton.ParseAndFormat("STUDIO_MINIGAME_TITLE"), +2))
                    .setMessagePlainText(FormattedText.changeFontSize(TextManager.Singleton.ParseAndFormat("STUDIO_MINIGAME_FOR_REAL",
                            (string key, ref string value, ref bool result) =>
                            {
                                // The localized message holds a text_about_recharge placeholder.
                                // Setting result to true hands rechargeText to the formatter for
                                // it.
                                if (key == "text_about_recharge")
                                {
                                    value = rechargeText;
                                    result = true;
                                }
                            }), +2))
                    .setActionHandler(_startMinigame)
                    .setActionPlainText(FormattedText.changeFontSize(GameRender.getColoredCost(
                        45,
                        GameData.hero.stars,
                        GameRender.CurrencyType.STARS,
                        GameRender.IconSize.BIG, false, true), +4));
            }
            else
            {
                // No paid play is possible, so only the buy-limit error shows.
                MessageForm.Warning(Strings.GetErrorTag(eErrors.MATCH3_GAME_BUY_LIMIT));
            }
        }

        private void _startMinigame(bool res)
        {
            // Only a true result goes on to the star check.
            if (res)
            {
                // With fewer than 45 stars the star-purchase prompt opens instead of the game.
                if (GameData.hero.stars < 45)
                {
                    MessageForm.BuyStars(Strings.GetErrorTag(eErrors.NOT_ENOUGH_STARS));
                }
                else
                {
                    HaltForm.Visualize(() =>
                    {
                        MusBoxForm.Spawn();
                    });
                }
            }
        }

        protected override void onServerTime(System.DateTime time)
        {
            base.onServerTime(time);

            _updateMiniGameText();
        }

        private void _updateMiniGameText()
        {
            var btnState = ButtonWidget.State.Normal;
            bool removePromision = false;
            // Same millisecond interval as in _onBtnGo. The countdown shows only while the game
            // time is ahead and no game is running.
            long timeLeft = GameData.notificationData.musboxGameTime * 1000 - GameCore.LogicSession.serverTimeL;
            if (timeLeft >= 0 && !MusBoxForm.IsGameInProcess)
            {
                timeLeft = GameUtils.Utils.truncateTime(timeLeft);

                // Hours are folded into minutes. For example, 3725000 ms gives 62 minutes and 5
                // seconds, so the hours argument stays 0.
                long remainMinutes = timeLeft / (1000 * 60);
                timeLeft %= (1000 * 60);
                long remainSeconds = timeLeft / (1000);

                _goTime.Visible = true;
                _goTime.Text = TextHelper.MakeTime(0, (int)remainMinutes, (int)remainSeconds);

                // While the countdown runs, a possible paid play puts the star price on the
                // button; otherwise the button is disabled.
                if (MusBoxForm.IsGamePossible)
                {
                    removePromision = true;

                    if (string.IsNullOrEmpty(_participateByStars))
                    {
                        // The label text, a line break, the 45 price and the star icon, shrunk by
                        // 4 font steps.
                        _participateByStars = TextManager.Singleton.GetText("EVENT_MUSBOX_PARTICIPATE")
                                                + "<br>"
                                                + 45
                                                + " "
                                                + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.BIG);
                        _participateByStars = FormattedText.changeFontSize(_participateByStars, -4);
                    }
                }
                else
                {
                    btnState = ButtonWidget.State.Disabled;
                }
            }
            else
            {
                // Once the game time has passed, or while a game runs, the countdown hides and the
                // button stays enabled.
                _goTime.Visible = false;
            }

            // On every tick where the price label is not chosen, the plain localized label is set
            // back.
            if (removePromision)
            {
                _btnGo.Text = _participateByStars;
            }
            else
            {
                _btnGo.TextId = "EVENT_MUSBOX_PARTICIPATE";
            }
            _btnGo.SetState(btnState);
        }
    }
}
