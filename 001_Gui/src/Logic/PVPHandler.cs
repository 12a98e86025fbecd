/*
 * Handles server replies to the pvp fight and bonus-purchase commands, each sent to the callback
 * registered for its sub-command. A fight reply with battle data marks stored hero data for
 * update, queues parsing of the pvp data through GameData.waitingCall, then asks BattleHandler for
 * the battle. Bonus replies write into the shared GameData.pvp state.
 */
namespace Logic {
	using Common;

	using Network;
	using Gui;

	public class PVPHandler : AbstractHandler {
		public const string FIGHT = "fight";
		public const string BUY_SPAWN_BONUS = "buySpawnBonus";
		public const string BUY_RATING_BONUS = "buyRatingBonus";

		public PVPHandler(NetworkClient client) :
			base(client)
		{
			_registerHandler(FIGHT, new handlerDelegate(_onFight));
			_registerHandler(BUY_SPAWN_BONUS, new handlerDelegate(_onSpawnBonus));
			_registerHandler(BUY_RATING_BONUS, new handlerDelegate(_onRatingBonus));
		}

		private void _onFight( NetworkEventResponse evt )
		{
			var protocol = evt.GetModel<ProtocolModels.PvpFightResponseProtocolModel>();
			if (protocol == null)
				return;

			if (protocol.battleData != null)
			{
				GameData.storedHeroData.setUpdateFlags (12, true);

				GameData.waitingCall(() => {
					parseFightData(protocol);
				});
				BattleHandler.getBattleFromServer(protocol.battleData.battleId, false, forPvp: true);
			} else {
				GameData.storedHeroData.checkForUpdate ();
			}

		}

		private void parseFightData(ProtocolModels.PvpFightResponseProtocolModel data) {
			PvpData pvp = GameData.parsePvp(data.pvp, true);
			// Any winner value other than an explicit true raises YOU_LOST once the pvp data has
			// been parsed.
			if (data.winner != true)
			{
				pvp.notify(DataEvent.SubType.YOU_LOST);
			}
		}



		private void _onSpawnBonus( NetworkEventResponse evt )
		{
			var data = evt.GetModel<ProtocolModels.PvpBuySpawnBonusResponseProtocolModel>();
			if (data == null)
				return;
			GameData.pvp.spwbnsetm = data.endTime;
			GameData.pvp.notify();
		}


		private void _onRatingBonus( NetworkEventResponse evt )
		{
			var data = evt.GetModel<ProtocolModels.PvpBuyRatingBonusResponseProtocolModel>();
			if (data == null)
				return;
			GameData.parsePvp(data.pvp, true);
		}


		/// <summary>
		/// Stored hero data is re-checked on every failure. If the base class does not handle the
		/// failure, star or real shortages open the matching purchase prompt and other codes show
		/// an error. Every path returns true.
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
