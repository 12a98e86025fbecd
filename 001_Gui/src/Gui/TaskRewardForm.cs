/*
 * Shows the reward message for a finished task quest. InitTaskReward receives the quest id and
 * reward after construction and destroys the form when no quest prototype is found. Otherwise it
 * fills the success text, with the hero name substituted for the player key, along with the reward
 * text and items.
 */
#region Using Directives

using System.Collections.Generic;
using Logic;
using Gui.Hud;
using static GameCore;

#endregion

namespace Gui
{
	public sealed class TaskRewardForm : PresentForm
	{
		#region Controls

		[BindWidget("button_ok")] ButtonWidget _okButton;

		#endregion
		
	
    	#region Constructor
		
	    protected override void _ApplyCustomProto()
	    {
	        ApplyProto("TaskRewardForm");
	    }
	    
	    protected override void _OnConstructed()
	    {
	    	base._OnConstructed();
			
			if (_okButton != null)
			{
				_okButton.pressed += _buttonOk_pressed;
			}
	    }
	    
	    #endregion
	    
	    public void InitTaskReward(int questId, RewardData rewardData)
		{
			_rewardData = rewardData;
			
			TaskQuestProto taskProto = GameData.getTaskQuestProto(questId);
			if (taskProto == null)
			{
				Destroy();
				return;
			}
			
			if (_textText != null)
			{
				Dictionary<string, string> rewardParams = new System.Collections.Generic.Dictionary<string, string> ();
				rewardParams.Add("player", GameData.hero.name);
				_textText.TextId = taskProto.textSuccess;
				// Only the key player resolves; for any other key TryGetValue sets result to
				// false.
				_textText.Context += (string key, ref string value, ref bool result) => {
					result = rewardParams.TryGetValue(key, out value);
				};
			}
			
			if (_textReward != null && _rewardData != null)
			{
				_textReward.Text = _rewardData.buildText(GameRender.IconSize.BIG);
				_textReward.setItems(_rewardData.getItems());
			}
		}
	}
}
