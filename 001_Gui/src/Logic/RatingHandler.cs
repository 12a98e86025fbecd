/*
 * Routes rating replies. List and search pages go to the open rating form, while the player's own
 * rating updates the hero and, where it applies, the hero's group in GameData.
 */
namespace Logic
{
	using Logic.ProtocolModels;

	using Network;
	using Gui;
	using UnityEngine;

	public class RatingHandler : AbstractHandler
	{

		public static string SUB_MY_RATING = "my";
		public static string SUB_LIST_RATING = "list";
		public static string SUB_SEARCH_RATING = "find";

		public RatingHandler(NetworkClient client) :
			base(client)
		{
			_registerHandler(SUB_LIST_RATING, handleList);
			_registerHandler(SUB_SEARCH_RATING, handleFind);
			_registerHandler(SUB_MY_RATING, handleMy);
		}

		private void handleList( NetworkEventResponse evt )
		{
			var model = evt.GetModel<RatingListResponseProtocolModel>();
			if (model != null && RatingForm.Get() != null)
			{
				// Plain list replies carry no totals, so zero is passed for both total pages and
				// total found.
				RatingForm.Get().parseList(model.ratingPage, model.page, 0, 0);
			}
		}

		private void handleFind( NetworkEventResponse evt )
		{
			var model = evt.GetModel<RatingFindResponseProtocolModel>();
			if (model != null && RatingForm.Get() != null)
			{
				RatingForm.Get().parseList(model.ratingPage, model.page, model.totalPages, model.totalFound);
			}
		}

		private void handleMy( NetworkEventResponse evt )
		{
			var model = evt.GetModel<RatingMyResponseProtocolModel>();
			if (model == null)
				return;
			
			GameData.hero.rate = model.rate;
			GameData.hero.fame = model.fame;
			GameData.hero.notify();

			// Missing group values become 0. A zero group rate, or a hero without a group (group
			// id 0), leaves the group data and its listeners untouched.
			var groupRate = model.groupRate.GetValueOrDefault();
			var groupFame = model.groupFame.GetValueOrDefault();

			if (groupRate > 0 && GameData.heroGroup.id > 0)
			{
				GameData.heroGroup.rate = groupRate;
				GameData.heroGroup.fame = groupFame;
				GameData.heroGroup.notify();
			}
		}

		public override bool handleFail(string cmd, string subCmd, NetworkEventResponse evt)
		{
			// The error is shown first, and the base class then decides whether the failure counts
			// as handled.
			showError(evt);
			return base.handleFail(cmd, subCmd, evt);
		}

	}
}
