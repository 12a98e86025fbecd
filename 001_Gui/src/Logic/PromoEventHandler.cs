/*
 * Handles promo-event replies for event status, ratings, buffs, mini events, event currency, title
 * groups, daily rewards, fight bonuses and item purchases, each mapped to a callback in the
 * constructor. Most callbacks read a typed model, return when it is null, and push the data into
 * GameData or into an open form. A status reply also requests the buff list. A daily reward is
 * shown through GameData.waitingCall once its active event is found. On failure, stored hero data
 * is re-checked and star or real shortages become purchase prompts.
 */
using System.Collections.Generic;

using Logic.ProtocolModels;
using Common;
using Gui;
using Network;
using UnityEngine;

namespace Logic
{
	public class PromoEventHandler : AbstractHandler
	{
		public const string SUB_LIST_ITEMS = "items";
		public const string SUB_LIST_PRESENTS = "presents";
		public const string SUB_BUY_ITEM = "buy";
		public const string SUB_STATUS = "status";

		public const string SUB_RATING_PAGE = "rating";
		public const string SUB_RATINGS_LIST = "rtlist";
		public const string SUB_BUFF_LIST = "buffs";
		public const string SUB_BUFF = "buff";
		public const string SUB_MINI = "mini";

		public const string SUB_EVENT_COINS = "evc";
		public const string SUB_EVENT_COINS_BUY = "evcBuy";
		public const string SUB_EVENT_COINS_BUY_REALS = "evcBuyR";

		public const string SUB_EVENT_BUY_PROTECT = "protect";
		public const string SUB_EVENT_TITLE_GROUP = "evgroup";

		public const string SUB_EVENT_DAILY_REWARD = "drwd";
		public const string SUB_BUY_FIGHT_BONUS = "buyFightBonus";

		public PromoEventHandler(NetworkClient client)
			: base(client)
		{
			_registerHandler(SUB_LIST_ITEMS, _handleItemsList);
			_registerHandler(SUB_LIST_PRESENTS, _handlePresentsList);
			_registerHandler(SUB_BUY_ITEM, _handleBuy);
			_registerHandler(SUB_STATUS, _handleStatus);

			_registerHandler(SUB_RATING_PAGE, _handleRating);
			_registerHandler(SUB_RATINGS_LIST, _handleRatingList);
			_registerHandler(SUB_BUFF_LIST, _handleBuffList);
			_registerHandler(SUB_BUFF, _handleBuff);
			_registerHandler(SUB_MINI, _handleMiniEvent);

			// All three currency sub-commands are handled the same way: the stored event currency
			// is cleared and rebuilt from the reply.
			_registerHandler(SUB_EVENT_COINS, _handleEventCurrency);
			_registerHandler(SUB_EVENT_COINS_BUY, _handleEventCurrency);
			_registerHandler(SUB_EVENT_COINS_BUY_REALS, _handleEventCurrency);

			_registerHandler(SUB_EVENT_BUY_PROTECT, _handleEventTitleGroupProtection);
			_registerHandler(SUB_EVENT_TITLE_GROUP, _handleEventTitleGroup);

			_registerHandler(SUB_EVENT_DAILY_REWARD, _handleEventDailyReward);
			_registerHandler(SUB_BUY_FIGHT_BONUS, _onFightBonus);

		}

		void _handleItemsList (NetworkEventResponse evt)
		{
		}

		void _handleRatingList (NetworkEventResponse evt)
		{
			var model = evt.GetModel<PromoEventListRatingsResponseProtocolModel>();
			if (model!=null)
			{
				GameData.parsePromoEventRatings(model.ratingList);
			}
		}

		void _handleRating (NetworkEventResponse evt)
		{
			var model = evt.GetModel<RatingFindResponseProtocolModel>();
			// The page is dropped when the rating form is not open.
			if (model != null && RatingForm.Get() != null)
			{
				RatingForm.Get().parseList(model.ratingPage, model.page, model.totalPages, model.totalFound);
			}
		}

		void _handlePresentsList (NetworkEventResponse evt)
		{
			var model = evt.GetModel<PromoEventListPresentsResponseProtocolModel>();
			if (model==null)
				return;
			var items = model.items;

			if (items != null) {
				// Each present only updates its item prototype, setting a custom price from the
				// parsed shop data and the promo flag. Entries whose proto cannot be resolved are
				// skipped.
				for (int i = 0; i < items.Count; i++)
				{
					PromoShopData shopData = new PromoShopData();
	
					shopData.parse(items[i].item, compareData: false);
					
					var proto = shopData.proto;
					if (proto == null)
						continue;
					
					proto.initCustomPrice(shopData);
					proto.promo = true;

				}
			}

		}

		void _handleBuy (NetworkEventResponse evt)
		{
			var model = evt.GetModel<ShopBuyResponseProtocolModel>();
			if (model == null)
				return;
			
			// A reply with no item, or an item with id 0, carries nothing to add, so the inventory
			// is left untouched.
			if (model.item == null)
				return;
			if (model.item.id == 0)
				return;
			
			var i = GameData.parseItem(GameData.hero.id, model.item, true);
			
			if (i != null)
			{
				// A custom cost in the reply overrides the prototype's price before the inventory
				// view is refreshed.
				if (model.customCost != null)
				{
					var proto = i.proto;
					if (proto != null)
					{
						var sData = new ShopData();
						sData.parse(model.customCost, compareData: false);
						proto.initCustomPrice(sData);
					}
				}
				
				HeroInventory.updateSelfInventory();
				GameData.hero.notify(DataEvent.SubType.INVENTORY_CHANGED);

				// When reroll is set, the bought item is used at once through an inv.use query
				// carrying the new item's id.
				if (model.reroll == true) {
					var commandData = new InventoryUseItemRequestProtocolModel ();
					commandData.itemId = i.id;
					GameCore.NetworkClient.SendQuery("inv.use", commandData, true, 15);
				}
			}
			
			// protoId is checked apart from the parsed item, so the exp_block message can still
			// show when parseItem returned null.
			if (model.item.protoId != 0) { // for promo events
				ItemProto proto = GameData.getItemProto(model.item.protoId);
				
				if (proto != null) {
					var stimProto = GameData.getItemProtoByName("exp_block") as StimProto;
					
					if (proto.id == stimProto.id) {
						MessageForm.Success("CLUB_BOUGHT_EXP_BLOCKER");
					}
				}
			}
			
		}

		void _handleStatus (NetworkEventResponse evt)
		{
			var model = evt.GetModel<PromoEventListResponseProtocolModel>(false);
			if (model!=null)
			{
				GameData.parsePromoEvents(model.eventList);
				// A missing nextTimeMs is stored as 0.
				GameData.promoNextTime = model.nextTimeMs.GetValueOrDefault();
				// Each status reply that parses is followed by a request for the promo buff list.
				_client.SendQuery("promo.buffs", null);
			}
		}

		void _handleEventCurrency (NetworkEventResponse evt)
		{
			var model = evt.GetModel<PromoEventCurrencyProtocolModel> ();
			// Currency is cleared before parsing, so values absent from this reply do not carry
			// over from an earlier one.
			GameData.eventCurrency.clear();
			GameData.eventCurrency.parse(model, true);
		}

		void _handleMiniEvent (NetworkEventResponse evt)
		{
			var model = evt.GetModel<PromoEventMiniStatusResponseProtocolModel> ();
			if (model == null)
				return;
			
			// Mini-event data is applied only to an active promo event with the reply's id.
			// Otherwise it is ignored.
			if (model.eventId != null)
			{
				var promoEvent = GameData.findActivePromoEvent(model.eventId.GetValueOrDefault());
				if (promoEvent != null)
				{
					promoEvent.parseMiniEvent(model.miniEvent, true);
				}
			}
		}


		void _handleBuffList (NetworkEventResponse evt)
		{
			var model = evt.GetModel<PromoEventListBuffsResponseProtocolModel> ();
			
			if (model == null)
				return;
			
			GameData.parsePromoBuffs(model);
		}

		void _handleBuff (NetworkEventResponse evt)
		{
			var model = evt.GetModel<PromoEventBuffResponseProtocolModel> ();
			if (model == null)
				return;
			
			// The unlock time is written only when present, so a reply without it keeps the hero's
			// previous value.
			if (model.promoBuffUnlockTime != null)
			{
				GameData.hero.pbutm = model.promoBuffUnlockTime.GetValueOrDefault();
			}
		}


		void _handleEventTitleGroupProtection (NetworkEventResponse evt)
		{

		}

		void _handleEventTitleGroup (NetworkEventResponse evt)
		{
			var model = evt.GetModel<PromoEventTitleGroupProtocolModel> ();
			if (model == null)
				return;

			GameData.promoEventTitleGroup.parse(model, true);
		}

		void _handleEventDailyReward (NetworkEventResponse evt)
		{
			var protocol = evt.GetModel<PromoEventDailyRewardResponseProtocolModel> ();

			if (protocol == null)
				return;

			// Both level and rewards are required. A missing eventId is looked up as 0, and the
			// deferred form uses the found event's type.
			if (protocol.level != null && protocol.rewards != null)
			{
				var promoEvent = GameData.findActivePromoEvent(protocol.eventId.GetValueOrDefault());
				
				if (promoEvent != null) {
					GameData.waitingCall(() => {
						var data = new DailyRewardData(protocol);
						DailyRewardForm.showDailyReward(data, promoEvent.EventType);
					});
				}


			}
			
		}

		void _onFightBonus (NetworkEventResponse evt)
		{
			var model = evt.GetModel<PromoEventBuyFightBonusResponseProtocolModel>();
			if (model == null)
				return;
			GameData.updateFights(model.fight);
		}

		/// <summary>
		/// Same flow as the pvp handler: re-check hero data, let the base class try first, then
		/// show a purchase prompt or an error, and always report the failure as handled.
		/// </summary>
		public override bool handleFail( string cmd, string subCmd, NetworkEventResponse evt )
		{

			GameData.storedHeroData.checkForUpdate ();

			if (!base.handleFail(cmd, subCmd, evt))
			{
				eErrors errorCode = getErrorCode(evt);
	
				if (errorCode == eErrors.NOT_ENOUGH_STARS)
				{
					MessageForm.BuyStars(Strings.GetErrorTag(errorCode));
					return true;
				}
				
				if (errorCode == eErrors.NOT_ENOUGH_REALS)
				{
					MessageForm.BuyReals(Strings.GetErrorTag(errorCode));
					return true;
				}
				
				showError(evt, true);
			}

			
			return true;
		}

	}
}
