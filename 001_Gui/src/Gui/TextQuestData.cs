/*
 * Tracks the single current text quest and keeps the quest list up to date. TextQuestForm holds
 * the current quest in a static field and tells the open TextQuestForm when it changes.
 * TextQuestHelper picks the active quest from a server list and requests a fresh list when a
 * quest's start or end time is reached. It spawns the result form once the current quest is
 * finished and no text quest form is open.
 */
#region Using Directives

using Logic;
using Gui.Hud;
using System;
using System.Collections.Generic;
using GameUtils;

#endregion

namespace Gui
{
	public abstract class TextQuestForm : DialogForm {
		
		protected const string TEXT_ID_UNKNOWN = "HDR_UNKNOWN_VALUE";
		
		protected TextQuestForm() {
		}
		
		/// <summary>
		/// Static, so there is one current quest for all text quest forms, and it can be read
		/// before any form is open.
		/// </summary>
		private static TextQuestData _currQuest = null;
		
		/** Called when quest does not exist or was changed */
        protected virtual void _OnQuestChange(TextQuestData newQuest)
		{
        	InvalidateData();
		}
		
		public static TextQuestData GetQuest()
		{
			return _currQuest;
		}
		
		public static TextQuestData SetQuest(TextQuestData textQuest)
		{
			// Setting the same quest again does nothing, so forms are notified only of real
			// changes.
			if (_currQuest == textQuest)
			{
				return textQuest;
			}
			_currQuest = textQuest;
			
			TextQuestForm form = Current();
			if (form != null)
			{
				form._OnQuestChange(textQuest);
			}
			
			return textQuest;
		}
		
		public static TextQuestForm Current()
		{
			// Returns the first open form that is a TextQuestForm, or null.
			return (Form.Query((Form form)=>{return form is TextQuestForm;})) as TextQuestForm;
		}
	}
	
	public static class TextQuestHelper
	{
		/// <summary>
		/// Returns the first entry that is a TextQuestData and passes IsActive; entries of other
		/// types cast to null and fail the check.
		/// </summary>
		private static TextQuestData _FindActiveQuest(List<QuestBase> questList)
		{
			foreach(QuestBase questBase in questList)
			{
				TextQuestData textQuest = questBase as TextQuestData;
				if (IsActive(textQuest))
				{
					return textQuest;
				}
			}
			return null;
		}

		
		private static bool _enableQuestTimers = true;
		
		/// <summary>
		/// Timer checks stay paused from sending the query until its reply event arrives, so
		/// CheckQuestTimers does not repeat the request meanwhile; if SendQuery returns null,
		/// timers stay enabled.
		/// </summary>
		private static void _RequestQuestList()
		{
			ClientMsg invokeMsg = GameCore.NetworkClient.SendQuery ("tquest.list", null);
			if (invokeMsg != null)
			{
				_enableQuestTimers = false;
				invokeMsg.addEventListener (delegate(Event e) {
					_enableQuestTimers = true;
					return true;
				});
			}
		}
		
		public static void ProcessQuestList(List<QuestBase> questList)
		{
			if (questList == null)
			{
				return;
			}
			
			TextQuestForm.SetQuest(_FindActiveQuest(questList));

			if (MainForm.Current is HudForm)
			{
				HintTextQuestResultFormSpawn();
			}
		}
		
		/// <summary>
		/// Does nothing while a list request is pending or no current text quest is set. It stops
		/// at the first quest that is due to start or due to complete and requests the list once.
		/// </summary>
		public static void CheckQuestTimers()
		{
			if (_enableQuestTimers == false)
			{
				return;
			}
			if (TextQuestForm.GetQuest() == null)
			{
				return;
			}
			
			foreach(QuestBase questBase in GameData.questList.value)
			{
				TextQuestData textQuest = questBase as TextQuestData;
				if (textQuest == null)
					continue;
				
				// If quest can be accepted
				if (textQuest.isInited() == false)
				{
					// Ticks below 1 means the start time is now or already past.
					if (ComputeInitTime(textQuest).Ticks < 1)
					{
						_RequestQuestList();
						break;
					}
				}
				// If quest is in progress
				if (textQuest.isInProgress() == true)
				{
					if (ComputeCompleteTime(textQuest).Ticks < 1)
					{
						_RequestQuestList();
						break;
					}
				}
			}
		}
		
		public static void HintTextQuestResultFormSpawn()
		{
			if (TextQuestForm.Current() != null)
			{
				return;
			}
			TextQuestData textQuest = TextQuestForm.GetQuest();
			if (IsFinished(textQuest) == false)
			{
				return;
			}
			TextQuestResultForm.Spawn();
		}
		
		public static bool IsActive(TextQuestData textQuest)
		{
			return textQuest != null && textQuest.isInited() && textQuest.st > 1;
		}
		
		public static bool IsFinished(TextQuestData textQuest)
		{
			return textQuest != null && textQuest.st == 3;
		}
		
		public static TimeSpan ComputeInitTime(QuestBase quest)
		{
			if (quest == null)
			{
				return TimeSpan.MaxValue;
			}
			// A quest with tm below 1 counts as due at once; otherwise tm, in seconds, is
			// converted to milliseconds and compared with server time.
			if (quest.isInited() || quest.tm < 1)
			{
				return TimeSpan.Zero;
			}
			
			DateTime beginTime = Logic.LogicSession.UnixTimeToDateTime(quest.tm * 1000.0f);
			DateTime currTime = GameCore.LogicSession.serverTime;
			return beginTime - currTime;
		}
		
		public static TimeSpan ComputeCompleteTime(TextQuestData textQuest)
		{
			if (textQuest == null || textQuest.isInited() == false || textQuest.isInProgress() == false)
			{
				return TimeSpan.Zero;
			}
			
			// wst plus dr gives the end time in Unix seconds; with wst 1000 and dr 300 the quest
			// ends at 1300, and at server time 1250 this returns 50 s.
			double completeTime = textQuest.wst + textQuest.dr;
			DateTime endTime = Logic.LogicSession.UnixTimeToDateTime(completeTime * 1000.0);
			DateTime currTime = GameCore.LogicSession.serverTime;
			return endTime - currTime;
		}
	}
}
