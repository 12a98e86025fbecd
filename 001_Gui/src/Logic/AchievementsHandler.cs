/*
 * Handles the reward claim response by passing the returned achievement to GameData, and ignores a
 * response that has no claim model.
 */
using Logic.ProtocolModels;
using Network;

namespace Logic
{
	public class AchievementsHandler: AbstractHandler
	{
		
		public const string CLAIM = "claim";
		
		public AchievementsHandler(NetworkClient client)
			: base(client)
		{
			_registerHandler(CLAIM, _onClaim);
		}
		
		private void _onClaim(NetworkEventResponse evt)
		{
			var model = evt.GetModel<AchievementClaimRewardResponseProtocolModel> ();
			if (model == null)
			{
				return;
			}
			GameData.updateAchievement(model.achievement);
		}

	}
}
