/*
 * Quest widget for text quests that decides which form a tap opens and which icon to show, based
 * on the quest's state and on whether any quest is active. It does both through overrides of the
 * QuestWidget hooks.
 */
using UnityEngine;
using Logic;

namespace Gui.Map
{
	public sealed class TextQuestWidget : QuestWidget
	{
		public TextQuestWidget()
		{
		}

		/// <summary>
		/// Non-text quests are logged and ignored, and quests that are not initialised ignore taps.
		/// </summary>
		protected override void _HandleIconTap()
		{
			base._HandleIconTap();
			
			TextQuestData textQuestData = _questData as TextQuestData;
			if (textQuestData == null)
			{
				Log.e("Failed to show text quest form: current quest is not text quest");
				return;
			}

			if (! textQuestData.isInited())
			{
				return;
			}

			// With no active quest, only an available quest opens the start form. Any other state
			// does nothing.
			if (GameData.ActiveQuestCount() < 1)
			{
				if (textQuestData.isAvailable())
				{
					TextQuestForm.SetQuest(textQuestData);

					TextQuestStartForm.Spawn();
				}
				
				return;
			}
			
			// Once a quest is active, only the active quest opens its progress or result form. Any
			// other quest shows a busy message.
			if (TextQuestHelper.IsActive(textQuestData))
			{
				TextQuestForm.SetQuest(textQuestData);

				if (textQuestData.isInProgress())
				{
					TextQuestProgressForm.Spawn();
				}
				else if (textQuestData.isFinished())
				{
					TextQuestResultForm.Spawn();
				}
			}
			else
			{
				MessageForm.Wait("TEXT_QUEST_BUSY_TEXT");
			}
		}
		
		/// <summary>
		/// Returns null when there is no quest data or the quest is not a text quest.
		/// </summary>
		protected override QuestIconWidget _SpawnQuestIcon()
		{
			if (_questData == null)
			{
				return null;
			}
			
			TextQuestData textQuestData = _questData as TextQuestData;
			if (textQuestData == null)
			{
				Log.e("Failed to spawn text quest icon: current quest is not text quest");
				return null;
			}
			
			if (!textQuestData.isInited())
			{
				// A quest that is not initialised gets a pending icon, whatever else its state is.
				PendingQuestIcon numberPendingQuestIcon = PendingQuestIcon.Spawn(PendingQuestIcon.Type.TextQuest);
				numberPendingQuestIcon.SetQuest(textQuestData);

				return numberPendingQuestIcon;
			}
			
			bool isInProgress = textQuestData.isInProgress();
			bool isFiniahsed = textQuestData.isFinished();

			// Finished quests share the in-progress icon.
			if (isInProgress || isFiniahsed)
			{
				InProgressTextQuestIcon inProgressTextQuestIcon = Widget.Spawn<InProgressTextQuestIcon>();
				inProgressTextQuestIcon.SetQuest(textQuestData);
				return inProgressTextQuestIcon;
			}
			else
			{
				AvailableTextQuestIcon availableTextQuestIcon = Widget.Spawn<AvailableTextQuestIcon>();
				// An available quest is shaded while another quest is active.
				availableTextQuestIcon.Shade(GameData.ActiveQuestCount() > 0);

				return availableTextQuestIcon;
			}
		}
	}
}
