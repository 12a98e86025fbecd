/*
 * Handles replies to the club command group: buying, using and listing club shop items, plus the
 * VIP gift list. Buy and use replies update inventory state in GameData, show congratulation or
 * success messages and fire a "purchaseVirtual" statistics event. List replies turn shop entries
 * into ShopData and store them in one of GameData's shop lists, chosen by clubType.
 * requestAccounts sends the type 0 list query, whose reply fills accountsShopData through
 * handleList. Failures are checked against special-offer errors first, then the club limit, then
 * currency shortfalls.
 */
using System.Collections.Generic;

using Network;
using Common;

using Logic.ProtocolModels;
using LitJson;
using Gui;

namespace Logic
{
    public class ClubHandler : AbstractHandler
    {
        public const int MaxEnergyLimit = 100;
        public const int MaxFightsLimit = 100;
        
        public const string COMMAND_NAME = "club";
        public const string SUB_BUY_ITEM = "buy";
        public const string SUB_LIST_ITEMS = "list";
        public const string SUB_USE_ITEM = "use";
        public const string SUB_GET_UPGRADE = "inf";
        public const string SUB_LIST_GIFTS_FOR_VIP = "lgfv";

        static public string CommandBuy
        {
            get { return COMMAND_NAME + "." + SUB_BUY_ITEM; }
        }
        
        public ClubHandler(NetworkClient client) : base(client)
        {
            _registerHandler(SUB_BUY_ITEM, handleBuy);
            _registerHandler(SUB_USE_ITEM, handleUse);
            _registerHandler(SUB_LIST_ITEMS, handleList);
            _registerHandler(SUB_GET_UPGRADE, handleGetUpgrade);
            _registerHandler(SUB_LIST_GIFTS_FOR_VIP, handleListGiftsForVIP);
        }

        private void handleBuy(NetworkEventResponse evt)
        {
            // Set once the account branch has fired the purchase statistics event, so the
            // stimulator branch at the end does not fire a second one for the same reply.
            bool useCalled = false;

            // The same reply is read as two models: an account purchase here and a stimulator
            // purchase below. Each branch runs only when its model parses with the fields it
            // needs.
            ClubBuyAccountResponseProtocolModel protoModel = evt.GetModel<ClubBuyAccountResponseProtocolModel>(false);
            if (protoModel != null && protoModel.itemPrototypeId > 0)
            {
                HeroData hero = GameData.hero;
                ClubItemProto proto = GameData.getItemProto(protoModel.itemPrototypeId) as ClubItemProto;
                if(proto != null)
                {
                    if(proto.isAccount())
                    {
                        string accText;
						// The extend flag picks the text: an extension shows the end date derived
						// from hero.acu, while a first purchase shows only the hero name. acu is
						// multiplied by 1000L in long arithmetic before conversion, so acu = 86400
						// becomes 86,400,000. The date is formatted as an unpadded day, a
						// two-digit month and a four-digit year.
						if(protoModel.extend.GetValueOrDefault())
						{
							accText = TextManager.Singleton.ParseAndFormat(
								"CLUB_ACCOUNT_EXTEND_SUCCESS_TEXT", hero.name,
	                            LogicSession.UnixTimeToDateTime(hero.acu * 1000L).ToLocalTime().ToString("d.MM.yyyy")
	                        );
						}
						else
						{
	                        accText = TextManager.Singleton.ParseAndFormat(
	                            "CLUB_ACCOUNT_BUY_SUCCESS_TEXT_TABLET", hero.name
	                        );
						}
                        VipCongratForm.Show(accText);
                    }
                    else if(proto.isTicket())
                    {
                        // Buying a ticket uses up the free ticket flag; the inventory view is
                        // refreshed only when that flag was set.
                        if(GameData.hasFreeTicket)
                        {
                            GameData.hasFreeTicket = false;
                            HeroInventory.updateSelfInventory();
                            hero.notify(NotifyEventType.INVENTORY_CHANGED);
                        }
                    }

                    // This check runs for every club prototype, not only for the account and
                    // ticket branches, and compares the bought id with the prototype named
                    // "exp_block".
                    StimProto res = GameData.getItemProtoByName("exp_block") as StimProto;
                    if(res != null && protoModel.itemPrototypeId == res.id)
                    {
                        MessageForm.Success("CLUB_BOUGHT_EXP_BLOCKER");
                    }
                }

				// The statistics event fires for any known prototype, even one that is not a
				// ClubItemProto, and that is what sets useCalled.
				ItemProto tmp = GameData.getItemProto(protoModel.itemPrototypeId);
                if (tmp != null)
                {
					Statistics.GlobalLogEvent.fireEvent("purchaseVirtual", string.Format(Statistics.GlobalLogEvent.ShopItem, tmp.shortName, tmp.id));
                    useCalled = true;
                }
			}
			
            ClubBuyStimulatorResponseProtocolModel protoModelStim = evt.GetModel<ClubBuyStimulatorResponseProtocolModel>(false);
            if (protoModelStim != null && protoModelStim.useResult != null)
            {
                // A toxic use result shows the intoxication error with a changed font size, even
                // when the account branch already ran.
                if (protoModelStim.useResult.toxic.GetValueOrDefault())
                {
                    MessageForm.Error("STUDIO_INTOXICATION_TEXT", "STUDIO_INTOXICATION_TITLE").changeMessageFontSize(6);
                }
            }

            // Fallback statistics event built from the used prototype id, taken only when the
            // account branch did not fire one.
            if (!useCalled && protoModelStim != null && protoModelStim.useResult != null)
            {
                if (protoModelStim.useResult.usedProtoId.HasValue)
                {
                    ItemProto tmp = GameData.getItemProto(protoModelStim.useResult.usedProtoId.Value);
                    if (tmp != null)
                        Statistics.GlobalLogEvent.fireEvent("purchaseVirtual",
                            string.Format(Statistics.GlobalLogEvent.ShopItem, tmp.shortName, tmp.id));
                }
            }
        }

        private void handleUse(NetworkEventResponse evt)
        {
            ClubUseResponseProtocolModel protoModel = evt.GetModel<ClubUseResponseProtocolModel>();
            
            // Both ids must be positive; a null nullable compares as false, so missing ids skip
            // the handler.
            if (protoModel.itemPrototypeId != null && protoModel.itemPrototypeId > 0)
            {
                if (protoModel.itemId != null && protoModel.itemId > 0)
                {
                    ClubItemProto proto =  GameData.getItemProto(protoModel.itemPrototypeId.Value) as ClubItemProto;
                    // The used item is removed from the hero's own items. Highlighting, the
                    // inventory refresh and the account congratulation all depend on that removal
                    // returning an item.
                    Item item = GameData.removeSelfItem(protoModel.itemId.Value);
                    if(item != null)
                    {
                        HeroInventory.highlightItemAll(item);

                        HeroInventory.updateSelfInventory();
                        GameData.hero.notify(NotifyEventType.INVENTORY_CHANGED);
                        if (proto != null && proto.isAccount())
                        {
                            VipCongratForm.Show(
                                TextManager.Singleton.ParseAndFormat(
                                    "CLUB_ACCOUNT_BUY_SUCCESS_TEXT_TABLET", GameData.hero.name
                                )
                            );
                        }
                    }
                }
            }
        }

        private void handleList(NetworkEventResponse evt)
        {
            ClubListResponseProtocolModel protoModel = evt.GetModel<ClubListResponseProtocolModel>();
            if(protoModel.items == null)
            {
                return;
            }

            List<AbstractData> localShopData = new List<AbstractData>();
            foreach(ItemPrototypeShopProtocolModel result in protoModel.items)
            {
                ShopData shopData = new ShopData();
                shopData.parse(result, false);
                ItemProto item = shopData.proto;
                if(item != null)
                {
                    item.initCustomPrice(shopData);
                }
                localShopData.Add(shopData);
            }

            // clubType picks the destination list: 0 is accounts, 1 stamina, 3 buffs and 4 stem
            // cells. Any other value builds the list and then discards it.
            if(protoModel.clubType == 0)
            {
                GameData.accountsShopData = localShopData;
                // Bonuses are assigned by position, so the i-th shop entry gets bonuses[i], and
                // bonuses must be at least as long as items.
                int i = 0;
                foreach(AbstractData data in localShopData)
                {
                    (data as ShopData).bonus = protoModel.bonuses[i++];
                }
            }
            else if(protoModel.clubType == 1)
            {
                GameData.staminaShopData = localShopData;
            }
            else if (protoModel.clubType == 3)
            {
                GameData.buffShopData = localShopData;
            }
            else if (protoModel.clubType == 4)
            {
                GameData.stemCellsShopData = localShopData;
            }
        }

        private void handleGetUpgrade(NetworkEventResponse evt)
        {
            
        }

        private void handleListGiftsForVIP(NetworkEventResponse evt)
        {
            ClubGetListGiftForVipResponseProtocolModel protModel = evt.GetModel<ClubGetListGiftForVipResponseProtocolModel>();
            GameData.parseGiftsForVip(protModel);
        }

		public static void requestAccounts()
		{
			ClubListRequestProtocolModel request = new ClubListRequestProtocolModel();
			request.type = 0;
			// Requests the type 0 club list; the reply is handled by handleList and stored in
			// GameData.accountsShopData.
			GameCore.NetworkClient.SendQuery("club.list", request, true, 15);
		}
		
        public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
        {
            eErrors error = getErrorCode(evt, eErrors.SUCCESS);
            string textTag = Strings.GetErrorTag(error);

            // Special-offer errors take precedence and end handling with true, without calling the
            // base class.
            if (SpecialOfferHandler.HandleSOError(error))
            {
                return true;
            }

            // A CLUB_LIMIT error from any other sub-command falls through to the generic branches
            // below and is shown through showError.
            if (error == eErrors.CLUB_LIMIT)
            {
                if (subCmd == SUB_USE_ITEM || subCmd == SUB_BUY_ITEM)
                {
                    // The prototype id is read from the use model first, and from the buy-item
                    // model only when the use model is missing. When no ClubItemProto is found for
                    // the id, the message uses the "[THIS]" placeholder.
                    int protoId = 0;
                    ClubUseResponseProtocolModel protoModel = evt.GetModel<ClubUseResponseProtocolModel>(false);
                    if (protoModel != null)
                    {
                        protoId = protoModel.itemPrototypeId.GetValueOrDefault();
                    }
                    else
                    {
                        ClubBuyItemResponseProtocolModel protoModelB = evt.GetModel<ClubBuyItemResponseProtocolModel>(false);
                        if (protoModelB != null)
                        {
                            protoId = protoModelB.itemPrototypeId;
                        }
                    }

                    ClubItemProto item = GameData.getItemProto(protoId) as ClubItemProto;
                    string itemName = item != null ? TextManager.Singleton.GetText(item.name) : "[THIS]";
                    string message = Strings.GetErrorText(error, itemName);
                    MessageForm.Warning().setMessagePlainText(message);
                    return base.handleFail(cmd,subCmd,evt);
                }
            }

            if (error == eErrors.CLUB_INSUFFICIENT_STARS)
            {
                MessageForm.BuyStars(textTag);
            }
            else if (error == eErrors.CLUB_INSUFFICIENT_REALS)
            {
                MessageForm.BuyReals(textTag);
            }
            else
            {
                showError(error);
            }
            return base.handleFail(cmd,subCmd,evt);
        }
    }
}
