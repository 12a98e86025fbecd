/*
 * Applies battle condition and tactic responses to GameData: unlocked condition lists, single
 * purchases, slot and total purchases, and loading or saving the tactic setup.
 */
using System.Collections.Generic;
using Gui;
using Logic.ProtocolModels;
using Network;

namespace Logic
{
	public class BattleConditionsHandler : AbstractHandler
	{
		public const string SUB_LIST = "list";
		public const string SUB_BUY = "buy";
		public const string SUB_TACTIC = "tactic";
		public const string SUB_UPDATE = "update";
		public const string SUB_BUY_SLOT = "buy_slot";
		public const string SUB_BUY_TOTAL = "buy_total";


		public BattleConditionsHandler(NetworkClient client) 
			: base (client)
		{
			_registerHandler(SUB_LIST, handleList);
			_registerHandler(SUB_BUY, handleBuy);
			_registerHandler(SUB_TACTIC, handleGetTactic);
			_registerHandler(SUB_UPDATE, handleUpdateTactic);
			_registerHandler(SUB_BUY_SLOT, handleBuySlot);
			_registerHandler(SUB_BUY_TOTAL, handleBuyTotal);
		}

		private void handleList(NetworkEventResponse evt)
		{
			var model = evt.GetModel<BattleConditionsListResponseProtocolModel>();
			if (model != null && model.list != null)
			{
				foreach (var id in model.list)
				{
					// Ids that GameData does not know are skipped.
					var condition = GameData.getCondition(id);
					if (condition != null)
						condition.enabled = true;
				}
			}
		}

		private void handleBuy(NetworkEventResponse evt)
		{ 
			var model = evt.GetModel<BattleConditionsBuyProtocolModel>();
			if (model != null)
			{
				// A missing id becomes 0 through GetValueOrDefault and is looked up like any other
				// id.
				var condition = GameData.getCondition(model.id.GetValueOrDefault());
				if (condition != null)
				{
					condition.enabled = true;
					condition.notify();
				}
			}
		}

		private void handleBuySlot(NetworkEventResponse evt)
		{
			var model = evt.GetModel<BattleConditionsBuySlotResponseProtocolModel>();
			if (model != null)
			{
				var tactic = GameData.tactic;
				tactic.slots++;
				var data = new TacticData();
				// The new slot takes the old count as its position, so with three tactics it gets
				// pos 3; a copy also goes into savedTactics to keep both lists the same length.
				data.pos = tactic.tactics.Count;
				tactic.tactics.Add(data);
				tactic.savedTactics.Add(data.copy());

			    // A cost of zero or less leaves the previous slot price unchanged.
			    if (model.slotCost > 0)
			    {
			        tactic.slotCost = model.slotCost;
			    }
			}
		}

		private void handleBuyTotal(NetworkEventResponse evt)
		{
			var tactic = GameData.tactic;
			// Ignores the response content, raises the condition total by one and then notifies
			// listeners.
			tactic.totalCond++;
			tactic.notify();
		}

		private void handleGetTactic(NetworkEventResponse evt)
		{
			var model = evt.GetModel<BattleConditionsTacticResponseProtocolModel>();
			if (model != null)
			{
				// Replaces the whole tactic object instead of updating the existing one.
				GameData.tactic = new TacticConditionData();
				GameData.tactic.parse(model, false);
			}
		}

		private void handleUpdateTactic(NetworkEventResponse evt)
		{
			// Runs updateSave only after the server has answered the update with success.
			GameData.tactic.updateSave();
		}


		public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
		{
			// Without an error model the code is SUCCESS, and that value also goes to showError
			// below.
			var code = getErrorCode(evt, eErrors.SUCCESS);
			switch (code)
			{
				case eErrors.BATTLE_CONDITION_NOT_ENOUGH_REALS:
					MessageForm.BuyReals(Common.Strings.GetErrorTag(eErrors.BATTLE_CONDITION_NOT_ENOUGH_REALS));
					break;
				default:
					showError(code);
					break;
			}

			// The base call still logs the failure; with no fail handlers registered here it
			// returns false.
			return base.handleFail(cmd, subCmd, evt);
		}
	}
}
