/*
 * Keeps the special-offer list in GameData up to date. A list reply rebuilds every offer with its
 * lots and show conditions, then requests the state. The state reply resets per-offer flags,
 * applies counters and notifies SPECIAL_OFFER listeners. Counter replies update one offer's start
 * counter. HandleSOError and RequestCounter are static so other handlers can raise the same
 * special-offer warnings.
 */
namespace Logic
{
	using ProtocolModels;
	using System.Collections.Generic;

	using Gui;
	using Network;

	public class SpecialOfferHandler: AbstractHandler
	{
		public const string COMMAND_NAME = "soff";

		public const string OFFER_LIST = "list";
		public const string OFFER_RELOAD = "reload";
		public const string OFFER_EXCHANGE = "exchange";
		public const string OFFER_GET_COUNTER = "gc";
		public const string OFFER_GET_STATE = "gs";

		public SpecialOfferHandler(NetworkClient client) :
			base(client)
		{
			_registerHandler(OFFER_LIST, _handleList);
			_registerHandler(OFFER_RELOAD, _handleReload);
			_registerHandler(OFFER_EXCHANGE, _handleExchange);
			_registerHandler(OFFER_GET_COUNTER, _handleGetCounter);
			_registerHandler(OFFER_GET_STATE, _handleGetState);

			// Only list, reload and exchange get this fail callback. Counter and state failures
			// are not registered here.
			_registerFailHandler(OFFER_LIST, _handleFail);
			_registerFailHandler(OFFER_RELOAD, _handleFail);
			_registerFailHandler(OFFER_EXCHANGE, _handleFail);
		}


		/// <summary>
		/// Evaluates to "soff.exchange".
		/// </summary>
		public static string CommandExchange {
			get {
				return COMMAND_NAME + "." + OFFER_EXCHANGE;
			}
		}

		void _handleGetCounter (NetworkEventResponse evt)
		{
			var model = evt.GetModel<SpecialOfferCounterResponseProtocolModel>();
			
			if (model != null) {
				_handleCounterCommon(model);

				GameData.notify(DataEvent.SubType.SPECIAL_OFFER, GameData.specialOffers);
			}

		}

		/// <summary>
		/// Shared by the single-counter reply and the counter list in the state reply. Unknown
		/// offer ids are ignored, and an offer is notified only when its counter actually changes.
		/// </summary>
		static void _handleCounterCommon(SpecialOfferCounterResponseProtocolModel model)
		{
			if (model == null)
				return;
			
			var soData = GameData.findSpecialOffer(model.specialOfferId);
			
			if (soData != null) {
				if (soData.startCounterValue != model.counterValue) {
					soData.startCounterValue = model.counterValue;
					
					soData.notify();
				}
			}
		}

		void _handleGetState (NetworkEventResponse evt)
		{
			// Flags and counters are read from the same reply as two separate models.
			var model = evt.GetModel<SpecialOfferFlagsListResponseProtocolModel>(false);
			
			if (GameData.specialOfferEventsData == null)
				GameData.specialOfferEventsData = new SpecialOfferEventsData();
			
			// Flags are cleared even when the reply has no flag model, so no old flags survive a
			// state reply.
			GameData.specialOfferEventsData.ClearAll();

			if (model != null) {
				if(model.listFlags != null) {
					foreach (var f in model.listFlags) {
						GameData.specialOfferEventsData.SetFlags(f.specialOfferId, f.flagsValue);
					}
				}
			}
			
			var countersModel = evt.GetModel<SpecialOfferCounterListResponseProtocolModel>(false);

			if (countersModel != null) {
				if (countersModel.listCounters != null) {
					foreach (var c in countersModel.listCounters) {
						_handleCounterCommon(c);
					}
				}
			}

			// The hero-update subscription and a SPECIAL_OFFER notice follow every state reply,
			// whatever it contained.
			GameData.SubscribeSOHeroUpdate();

			GameData.notify(DataEvent.SubType.SPECIAL_OFFER, GameData.specialOffers);

		}

		void _handleExchange (NetworkEventResponse evt)
		{
		}

		void _handleList (NetworkEventResponse evt)
		{
			var model = evt.GetModel<SpecialOfferListProtocolModel>();
			
			if (model != null) {
				if (GameData.specialOffers == null)
					GameData.specialOffers = new List<SpecialOfferData>();
				
				// The list is emptied and listeners are notified before parsing, so they first see
				// no offers.
				GameData.specialOffers.Clear();

				GameData.notify(DataEvent.SubType.SPECIAL_OFFER, GameData.specialOffers);

				if (model.list != null) {
					foreach (var offerItem in model.list) {
						SpecialOfferData soData = new SpecialOfferData();
						soData.parse(offerItem, compareData: false);
						
						if (offerItem.lots != null) {
							if (soData.lots == null)
								soData.lots = new List<SpecialOfferLotDataBase>();

							soData.lots.Clear();
							
							foreach (var lotItem in offerItem.lots) {
								// Lot types that Create cannot build give null and are dropped
								// from the offer.
								var lot = SpecialOfferLotDataBase.Create(lotItem.lotType);
								if (lot != null) {
									lot.OfferId = offerItem.id;
									
									lot.parse(lotItem, compareData: false);
									
									soData.lots.Add(lot);
								}
							}
						}
						
						// Each inner list becomes one condition group, and groups with a null list
						// are skipped. For example, groups of 2 and 1 entries give two groups
						// holding 2 and 1 conditions.
						if (offerItem.showCondition != null) {
							if (soData.showConditions == null)
								soData.showConditions = new List<List<SpecialOfferConditionData>>();

							soData.showConditions.Clear();

							foreach (var cond in offerItem.showCondition) {
								if (cond.list != null) {
									var condList = new List<SpecialOfferConditionData>();
									
									foreach (var entry in cond.list) {
										var data = new SpecialOfferConditionData();
										data.parse(entry);
										
										condList.Add(data);
									}

									soData.showConditions.Add(condList);
								}
							}
						}
						
						GameData.specialOffers.Add(soData);
					}

					// The state request is sent only when the reply has a list. A reply without
					// one leaves flags and counters as they were.
					GameCore.NetworkClient.SendQuery (COMMAND_NAME + "." + OFFER_GET_STATE, null);
				}
			}
		}

		void _handleReload (NetworkEventResponse evt)
		{
		}

		void _handleFail (NetworkEventResponse evt, string msg, eErrors code)
		{
			if (!HandleSOError (code)) {
				MessageForm.ErrorByCode(code);
			}
		}

		public static bool HandleSOError (eErrors code)
		{
			// A lot-count limit shows a warning and refreshes the counter of the offer open in the
			// form, if any.
			if (code == eErrors.SPECIAL_OFFER_SMALL_COUNT) {
				MessageForm.Warning ("SPECIAL_OFFER_LOT_BUY_COUNT_LIMIT");
				var form = SpecialOfferForm.Get ();
				if (form != null) {
					var so = form.GetData ();
					if (so != null)
						RequestCounter (so.offerId);
				}
				return true;
			}
			// A missing offer closes the form and reloads the whole offer list.
			if (code == eErrors.SPECIAL_OFFER_NOT_FOUND) {
				MessageForm.Warning ("SPECIAL_OFFER_NOT_FOUND");
				SpecialOfferForm.Close();
				GameCore.NetworkClient.SendQuery (COMMAND_NAME + "." + OFFER_LIST, null, false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sends the soff.gc request for one offer and returns the message from SendQuery. Its
		/// reply arrives at _handleGetCounter.
		/// </summary>
		public static ClientMsg RequestCounter (int offerId)
		{
			var model = new SpecialOfferCounterRequestProtocolModel ();
			model.specialOfferId = offerId;
			return GameCore.NetworkClient.SendQuery (COMMAND_NAME + "." + OFFER_GET_COUNTER, model, true, 15f);
		}
	}
}
