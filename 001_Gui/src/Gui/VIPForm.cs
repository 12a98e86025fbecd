/*
 * Runs the VIP club shop screen with a tab widget, a club card and a single action button. On
 * construction it hooks the button, starts the background animation, asks the server for the
 * account list when none is cached, and draws the card snapshot. The list reply and hero updates
 * both lead to _fullUpdate, which relabels the button and refreshes tabs and card. The button buys
 * the selected account on the Buy tab or activates the hero's free account on the Free tab.
 * Destruction releases the snapshot first and clears the time notification afterwards.
 */
using Logic;
using Logic.ProtocolModels;
using Common;

namespace Gui
{
    public sealed class VIPForm : MainForm
    {
        /// <summary>
        /// Appended to the name of the shop-open statistics event.
        /// </summary>
        public static readonly string STATISTICS_SHOP_NAME = "VIP";
        /// <summary>
        /// Member names match the tab switch tags parsed by VipTabsWidget.
        /// </summary>
        public enum VipTabStates
        {
            Free = 0,
            Buy
        }

        public enum ClubTypes
        {
            CLUB_ACCOUNT = 0,	// vip club premium account shop item type
            CLUB_ENERGY = 1,	// vip club energy shop item type
            CLUB_FIGHTS = 2,	// vip club fights shop item type
            CLUB_STIMULATORS = 3,	// vip club stimulators shop item type
            CLUB_STEM_CELLS = 4,	// vip club stem cells growing shop item type
        }

        [BindWidget("tabs")]
        private VipTabsWidget _tabs;

        [BindWidget("card")]
        private ClubCardWidget _card;

        [BindWidget("button_buy")] 
        private ButtonWidget _buyButton;

        [BindWidget("image_bonuses_title")]
        private ImageWidget _bonusTitle;

        [BindWidget("vipform_anim")] 
        private AnimationWidget _backgroundEffect;

        

        public VIPForm()
        {
        }

        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();
            ApplyProto("VIPForm");
        }

        protected override void _OnConstructed()
        {
            base._OnConstructed();

            _buyButton.pressed += _OnBuyButtonPressed;
            // The animation's view rect is set to its image_bg child before it is reset.
            _backgroundEffect.ViewRect = _backgroundEffect.AnimObject.GetChildBBox("image_bg");
            _backgroundEffect.ResetAnimation(null);

            // Only a missing or empty cache triggers the request; a cached list is used as it is.
            if (GameData.accountsShopData == null || GameData.accountsShopData.Count == 0)
            {
                ClubListRequestProtocolModel protocolModel = new ClubListRequestProtocolModel();
                // Only account items are requested.
                protocolModel.type = (int)ClubTypes.CLUB_ACCOUNT;
            	global::GameCore.NetworkClient.SendQuery("club.list", protocolModel).addEventListener(_OnAccountsListUpdate);
            }

            if (GameData.isRussianLocale)
            	_bonusTitle.ImageFrame = 1; // RU
            else
            	_bonusTitle.ImageFrame = 0; // EN

            // Drawn from whatever state the card switch has now; _fullUpdate draws again after the
            // card updates.
            _card.CreateSnapshot();

            Audio.SoundManager.PlayAmbientSound(Audio.SoundManager.AmbientType.Shop);

            Statistics.GlobalLogEvent.fireEvent("vShopOpen:" + STATISTICS_SHOP_NAME);
        }

        protected override void _OnDestroy()
        {
            _card.DestroySnapshot();

            base._OnDestroy();
        }

        protected override void _OnDestroyed()
        {
            GameData.notificationData.clearNotification("time");
            base._OnDestroyed();
        }

        protected override void _updateHero(HeroData hero)
        {
            _fullUpdate();
        }

        void _OnBuyButtonPressed(ButtonWidget w)
        {
            // The tab state is parsed from the switch tag, so a tag that is not a VipTabStates
            // name throws here.
            VipTabStates currTabState = _tabs.GetCurrentTabState();
            if (currTabState == VipTabStates.Buy)
            {
                ShopData item = _tabs.GetCurrentAccountToBuy();
                if (item != null)
                {
                    ClubItemProto proto = item.proto as ClubItemProto;
                    if (proto != null && proto.isAccount())
                    {
                        // The buy request goes out only for an account item that passes
                        // checkForMoney; its reply refreshes the tabs.
                        if (ShopBuyMessageForm.checkForMoney(item))
                        {   
                            ClubBuyRequestProtocolModel protocolModel = new ClubBuyRequestProtocolModel();
                            protocolModel.itemId = proto.id;
                            global::GameCore.NetworkClient.SendQuery("club.buy", protocolModel, true, 15.0).addEventListener(_onBuyRequest);
                        }
                    }
                }
            }
            else if (currTabState == VipTabStates.Free)
            {
                Item itemClub = ClubItemProto.getFreeAccountFromHero(_heroData);
                if (itemClub != null)
                {
                    ClubUseRequestProtocolModel protocolModel = new ClubUseRequestProtocolModel();
                    protocolModel.id = itemClub.id;
                    // Activation is sent without a reply listener.
                    global::GameCore.NetworkClient.SendQuery("club.use", protocolModel, true, 15.0);
                }
            }
        }

        bool _onBuyRequest(Event e)
        {
            NetworkQueryEvent evt = e as NetworkQueryEvent;

            // Only a successful reply refreshes the tabs; the card and the button label are not
            // touched here.
            if (evt.isSuccess)
            {
                _tabs.FullUpdate();
            }
            return true;
        }

        bool _OnAccountsListUpdate(Event evt)
        {
            _fullUpdate();
            return true;
        }

        private void _fullUpdate()
        {
            // Label priority: a free account gives ACTIVATE even when VIP is active, otherwise an
            // active VIP gives EXTEND, else BUY stays.
            string idButton = "CLUB_LABEL_BUY";

            if (ClubItemProto.getFreeAccountFromHero(_heroData) != null)
            {
                idButton = "CLUB_LABEL_ACTIVATE";
            }
            else if(_heroData != null)
            {
                if(_heroData.hasVipAccount())
                {
                    idButton = "CLUB_LABEL_EXTEND";
                }
            }
            _buyButton.TextId = idButton;
            
            _tabs.FullUpdate();
            _card.FullUpdate();
        }

        protected override History.RestoreAction Store()
        {
            // Restoring from history spawns a fresh VIPForm, which asks for data again if the
            // cache is empty.
            return () =>
                {
                    Widget.Spawn<VIPForm>();
                    return true;
                };
        }
    }
}
