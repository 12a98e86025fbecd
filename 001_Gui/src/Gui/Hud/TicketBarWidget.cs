/*
 * Concert ticket bar for the player's own hero, built on FlyBarWithTimerWidget. It shows either
 * the stored ticket count or a countdown. Its action button opens a free-ticket or buy dialog, and
 * hint taps show the ticket's item hint. Stored-data updates animate changes in the ticket count.
 */
using System;


using static GameCore;
using Logic;

using static Config;

namespace Gui.Hud
{
    [TypeName("TicketBar")]
    public sealed class TicketBarWidget : FlyBarWithTimerWidget
    {
        public TicketBarWidget() :
            base()
        { 
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("Hud/TicketBar" + this.Hint + "Widget");
        }

        protected override void _HandleActionButtonPress(ButtonWidget actionButton)
        {
            base._HandleActionButtonPress(actionButton);
            ShowBuyTicket();
        }
        public void ShowBuyTicket()
        {
            // Copies the current ticket price into the ticket item before either dialog is shown.
            GameData.ticket.reals = GameData.ticketPrice;
            if (GameData.hasFreeTicket)
            {
                Action<bool> buyHandler = (result) =>
                {
                    // Rechecked on confirmation, since the free ticket may be gone by the time the
                    // player answers; only then is update.tickets sent.
                    if (result && GameData.hasFreeTicket)
                    {
                        NetworkClient.SendQuery("update.tickets",null);
                    }
                };

                MessageForm.Success("FREE_TICKET_MESSAGE_TEXT", "FREE_TICKET_MESSAGE_TITLE", buyHandler, "FREE_TICKET_MESSAGE_BTN_TEXT", null);
            }
            else
            {
                // Returns true when the dialog is declined. On confirmation it sends
                // concert.ticket only for a positive price, invalidates the bar when the reply
                // event arrives, and returns false.
                Func<bool, bool> buyHandler = (success) =>
                {
                    if (!success)
                        return true;
                    if (GameData.ticketPrice > 0)
                    {
                        ClientMsg query = NetworkClient.SendQuery("concert.ticket", null);
                        if (query != null)
                            query.addEventListener(evt => { Invalidate(); return true; });
                    }
                    return false;
                };

                ShopBuyMessageForm.Show(ShopBuyMessageForm.BuyMode.MODE_BUY_CONCERT_TICKET, GameData.ticket, buyHandler, null);
            }

        }

        protected override void _HandleHintAreaTap(TouchAreaWidget hintArea)
        {
            base._HandleHintAreaTap(hintArea);
            _ShowHint(hintArea);
        }

        protected override void _ShowHint(TouchAreaWidget hintArea)
        {
            base._ShowHint(hintArea);

            if (_IsSelfHero())
            {
                HintParams hintParams = new HintParams();
                // Passes the noPrice flag to the item hint for the ticket.
                hintParams.SetParam("noPrice", true);
                var hintForm = ItemHintForm.Show(GameData.ticket, null, hintParams);
                if (hintForm != null)
                {
                    hintForm.SetHintedPos(hintArea.LastTouchPos);
                }
            }
        }

        protected override void _HandleStoredHeroDataUpdate()
        {
            base._HandleStoredHeroDataUpdate();

            if (_IsSelfHero())
            {
                // Reads the changes with argument 256; a nonzero ticket delta plays the change
                // animation.
                int ticketsChange = GameData.storedHeroData.getChanges(256).tickets;
                if (ticketsChange != 0)
                {
                    _ShowChangeAnim(ticketsChange);
                }
            }
        }

        protected override void _UpdateText()
        {
            // Reset on every update so the timer colour is used only while the countdown is shown.
            _useTimerColor = false;
            if (_IsSelfHero())
            {
                this.Visible = true;
                HeroData heroData = _HeroData();
                long removeTime = heroData.trtm * 1000L - GameCore.LogicSession.serverTimeL;
                // The countdown replaces the count only with no free ticket, at level 4 or above,
                // cts at or below zero and time remaining. Example: if trtm*1000 exceeds server
                // time by 90000, a 90-second timer is shown; at zero or below the stored count is
                // shown.
                if (!GameData.hasFreeTicket && heroData.lvl >= 4 && heroData.cts <= 0 && removeTime > 0)
                {
                    _SetValueLabel(_createTimeTextForLeftPanel(removeTime));
                    _useTimerColor = true;
                }
                else
                {
                    _SetValueLabel(GameRender.FormatAsMoney(GameData.storedHeroData.tickets, this.getMaxVisualLength()));
                }
            }
            else
            {
                this.Visible = false; 
            }

            // Runs in both branches, including after hiding, so the label colour follows
            // _useTimerColor.
            colorizeLabel();
        }

    }
}
