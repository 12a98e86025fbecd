/*
 * Shows a quest icon with a timer label refreshed on every server time tick. The tick invalidates
 * state, and OnUpdateState rewrites the label from TextQuestHelper.ComputeInitTime for the quest
 * given to SetQuest. The subscription is added on construction and removed on destroy.
 */
using System;
using Common;
using Logic;

namespace Gui.Map {
	public sealed class PendingQuestIcon : QuestIconWidget {
		public enum Type { TextQuest = 0, BattleQuest = 1 }

		[Gui.BindWidget("label_timer")] private TextWidget _timerLabel;
		private QuestBase _questData;

		private void _HandleServerTime(DateTime serverTime) {
			InvalidateState();
		}

		protected override void _ConstructHierarchy() {
			base._ConstructHierarchy();
			ApplyProto(Hint);
		}
		protected override void _OnConstructed() {
			base._OnConstructed();
			LogicSession.serverTimeEvent += _HandleServerTime;
			_lockState = true;
		}
		protected override void _OnDestroy() {
			LogicSession.serverTimeEvent -= _HandleServerTime;
			base._OnDestroy();
		}
		public override void OnUpdateState() {
			base.OnUpdateState();
			if(_timerLabel != null) {
				// Only the hours, minutes and seconds components are shown, so whole days are
				// dropped.
				TimeSpan ts = TextQuestHelper.ComputeInitTime(_questData);
				_timerLabel.Text = TextHelper.MakeTime(ts.Hours, ts.Minutes, ts.Seconds);
			}
		}
		public void SetQuest(QuestBase questData) {
			_questData = questData;
			Invalidate();
		}

		/// <summary>
		/// Picks the layout by type; an unknown value passes a null name.
		/// </summary>
		public static PendingQuestIcon Spawn(Type type) {
			string gfxName = null;
			switch(type) {
				case Type.TextQuest:
					gfxName = "Map/PendingTextQuestIcon";
					break;
				case Type.BattleQuest:
					gfxName = "Map/PendingBattleQuestIcon";
					break;
			}
			return Widget.Spawn<PendingQuestIcon>(gfxName);
		}
	}
}
