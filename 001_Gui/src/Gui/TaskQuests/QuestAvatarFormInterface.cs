/*
 * Form contract to show a quest avatar and to handle quest button clicks.
 */
namespace Gui.TaskQuests
{
	public interface QuestAvatarFormInterface
	{
		void showQuestAvatar( Logic.QuestAvatar questAvatar);
		
		void clickQuestButton(Logic.TaskQuestData questData);
	}
}
