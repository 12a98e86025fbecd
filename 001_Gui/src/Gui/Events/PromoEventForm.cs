/*
 * Base dialog that lists the presents of the latest presents promo event. updatePromo sets the
 * title and text from that event and sends a promo.presents query. It also refreshes the slots and
 * the stars and reals line. The reply fills the shop list. If the list has counted items, the
 * reply records the server time so that later ticks call updatePromo again after
 * COUNTER_ITEM_REFRESH. Hide destroys every constructed instance.
 */
namespace Gui.Events
{
    using System;
    using Logic;
    using Common;

    public class PromoEventForm : DialogForm
    {
        private const long COUNTER_ITEM_REFRESH = 5000; //ms
        /// <summary>
        /// -1 means no reload is pending. Otherwise it holds the serverTimeL value taken when a
        /// list with counted items arrived.
        /// </summary>
        long _counterItemTimer = -1;

        [BindWidget("label_currency")]
        protected TextWidget _lblCurrency;
        [BindWidget("lbl_title")]
        protected TextWidget _lblTitle;
        [BindWidget("lbl_text")]
        protected TextWidget _lblText;

        [BindWidget("promo_slots")]
        protected PromoEventShopList _shopList;

        public static void Hide()
        {
            // Goes over all forms and destroys only the PromoEventForm instances whose age is
            // Constructed.
            Form.ForEach((Form form) =>
            {
                var promoEventForm = form as PromoEventForm;

                if (promoEventForm != null && promoEventForm.GetAge() == Widget.Age.Constructed)
                {
                    promoEventForm.Destroy();
                }
            });
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            // Loads once before ticks are subscribed; later reloads come only through
            // _OnServerTime.
            updatePromo();

            LogicSession.serverTimeEvent += _OnServerTime;
        }

        protected override void _OnDestroyed()
        {
            LogicSession.serverTimeEvent -= _OnServerTime;

            base._OnDestroyed();
        }

        void _OnServerTime(DateTime time)
        {
            // Reloads once the tick time is more than COUNTER_ITEM_REFRESH past the stored time.
            // For example, with a list received at 100000, the first tick past 105000 reloads.
            if (_counterItemTimer > 0 && _counterItemTimer + COUNTER_ITEM_REFRESH < LogicSession.DateTimeToUnixTime(time))
            {
                updatePromo();
            }
        }

        protected void updatePromo()
        {
            // Reset first so that ticks stop triggering reloads until the next reply sets a new
            // time.
            _counterItemTimer = -1;

            var ev = GameData.getLatestPresentsEvent();
            if (ev != null)
            {
                // The reply arrives later in _OnPresentList. The labels below are set without
                // waiting for it.
                GameCore.NetworkClient
                    .SendQuery("promo.presents", null)
                    .addEventListener(_OnPresentList);

                _lblTitle.Text = TextManager.Singleton.ParseAndFormat(ev.name);
                _lblText.Text = TextManager.Singleton.ParseAndFormat(ev.desc);
            }

            // Runs even when no presents event exists, so the slots and currency line still
            // refresh.
            _updateHero(GameData.hero);
        }

        private bool _OnPresentList(Event evt)
        {
            var msg = evt as NetworkQueryEvent;
            var clientMsg = msg.owner as ClientMsg;

            // A failed query or an empty item list leaves the list and the timer untouched, so no
            // automatic reload follows.
            if (msg.isSuccess)
            {
                var resp = clientMsg.GetModel<Logic.ProtocolModels.PromoEventListPresentsResponseProtocolModel>();
                if (resp.items != null)
                {
                    _shopList.ParseItems(resp.items, false);

                    var countItems = _shopList.isCountItems();
                    // Only lists with counted items schedule the next reload.
                    _counterItemTimer = countItems ? GameCore.LogicSession.serverTimeL : -1;
                }
            }
            return true;
        }

        protected override void _updateHero(HeroData hero)
        {
            base._updateHero(hero);

            _shopList.UpdateSlots();

            if (_lblCurrency != null)
            {
                // Stars and reals are each formatted with FormatAsMoney, made bold and white, and
                // followed by their currency icon.
                _lblCurrency.Text = TextManager.Singleton.ParseAndFormat("YOU_HAVE_CURRENCY",
                    FormattedText.getBold(FormattedText.getColored(GameRender.FormatAsMoney(GameData.hero.stars, 3), 0xFFFFFFu)) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, GameRender.IconSize.BIG)
                    + " "
                    + FormattedText.getBold(FormattedText.getColored(GameRender.FormatAsMoney(GameData.hero.reals, 3), 0xFFFFFFu)) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.RUBY, GameRender.IconSize.BIG)
                );
            }
        }
    }
}
