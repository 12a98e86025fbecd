/*
 * Routes replies to the points commands to handlers that load points data and prices into
 * GameData, apply a single stat change, and log purchases as virtual-goods statistics events.
 */
namespace Logic
{
	using ProtocolModels;
	using System;
	using Common;
	using Network;
	using Statistics;

	public class PointsHandler : AbstractHandler
	{

		public const string GET = "get";
		public const string PRICE = "price";
		public const string APPLY = "apply";
		public const string CELLS = "cells";

		public PointsHandler(NetworkClient client)
			: base(client)
		{
			_registerHandler(GET, handleGet);
			_registerHandler(PRICE, handlePrice);
			_registerHandler(APPLY, handleApply);
			_registerHandler(CELLS, handleCells);
		}

		private void handleGet( NetworkEventResponse evt )
		{
			var model = evt.GetModel<CharPointsGetResponseProtocolModel>();
			if (model==null)
				return;
			GameData.initPointsData(model.points);
		}

		private void handleApply( NetworkEventResponse evt )
		{
			var model = evt.GetModel<CharPointApplyResponseProtocolModel>();
			if (model==null)
				return;
			
			// The reply's type picks which points data set to update. When no set of that type
			// exists, both the update and the log event are skipped.
			var data = GameData.getPointsData((PointsData.PointsType)model.type);
			if (data != null)
			{
				data.setPointsStat((PointsData.PointStatsType)model.charType, model.pointsValue);
				data.parse(model, true);

				// The event label is built from the stat type's enum name, so an undefined
				// charType leaves that part of the formatted string empty.
				GlobalLogEvent.fireEvent(
					"purchaseVirtual",
					String.Format(VirtualGoods.CharacterPointsApply, Enum.GetName(typeof(PointsData.PointStatsType), model.charType)));
			}
		}

		private void handlePrice( NetworkEventResponse evt )
		{
			var model = evt.GetModel<CharPointPriceResponseProtocolModel>();
			if (model==null)
				return;
			GameData.initPointsData(model.prices);
		}

		void handleCells (NetworkEventResponse evt)
		{
			// Logs only when a positive count is pending, then resets it to zero so the same
			// purchase is not logged twice.
			if (VirtualGoods.CellsToBuy > 0) {
				GlobalLogEvent.fireEvent(
					"purchaseVirtual",
					string.Format (Statistics.VirtualGoods.Cells, VirtualGoods.CellsToBuy));
				VirtualGoods.CellsToBuy = 0;
			}
		}

		public override bool handleFail( string cmd, string subCmd, NetworkEventResponse evt )
		{
			// An error is always shown before the base class decides the return value.
			showError(evt);
			return base.handleFail(cmd, subCmd, evt);
		}

	}
}
