/*
 * Handles the atomic game responses, refreshing GameData.atomicGame from most of them and starting
 * battle playback after a fight.
 */
using Logic.ProtocolModels;
using Network;

namespace Logic
{
	public class AtomicGameHandler : AbstractHandler
	{
		public const string START = "start";
		public const string RESET = "reset";
		public const string INFO = "info";
		public const string FIGHT = "fight";
		public const string GENERATE_NPC = "gen";
		public const string BUY_BUFF = "acc";
		
		public AtomicGameHandler (NetworkClient client) : base (client)
		{
			// Start, reset, info, NPC generation and buff purchase all answer with the full game
			// state, so they share one parser.
			_registerHandler(START, _onInfo);
			_registerHandler(RESET, _onInfo);
			_registerHandler(INFO, _onInfo);
			_registerHandler(FIGHT, _onFight);
			_registerHandler(GENERATE_NPC, _onInfo);
			_registerHandler(BUY_BUFF, _onInfo);
		}

		protected void _onInfo(NetworkEventResponse evt)
		{
			var model = evt.GetModel<AtomicGameProtocolModel>();
			GameData.atomicGame.parse(model, true);
		}

		protected void _onFight(NetworkEventResponse evt)
		{
			var protocol = evt.GetModel<AtomicFightResponseProtocolModel>();
			if (protocol == null)
				return;

			// A nonzero battle id means a battle took place, so the game state update is deferred
			// through GameData.waitingCall while the battle is fetched; otherwise only the stored
			// hero data is rechecked.
			if (protocol.battleData != null && protocol.battleData.battleId != 0)
			{
				GameData.waitingCall(() =>{
					_onInfo(new Logic.NetworkEventResponse(protocol.game));
				});
				BattleHandler.getBattleFromServer(protocol.battleData.battleId, true);
			}
			else
			{
				GameData.storedHeroData.checkForUpdate();
			}
		}


		/// <summary>
		/// Always returns true. No fail handlers are registered here, so the base call only logs,
		/// and then the energy error opens the stamina shop while every other code shows a warning.
		/// </summary>
		public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
		{
			GameData.storedHeroData.checkForUpdate();
			if (!base.handleFail(cmd, subCmd, evt))
			{
				var error = getErrorCode(evt, eErrors.UNKNOWN);
				if (error == eErrors.ATOMIC_NOT_ENOUGH_ENGERGY)
				{
					Gui.Widget.Spawn<Gui.StaminaShopForm>();
					return true;
				}
				showError(evt, true);
				return true;
			}
			return true;
		}
	}
}
