/*
 * Holds the quest widget for one region. Whenever the quest list changes, it destroys its children
 * and spawns a text or battle quest widget, anchored bottom-centre, for the first quest whose rgn
 * equals regionId.
 */
using Logic;

namespace Gui.Map {
	[Gui.TypeName("QuestSocket")]
	public sealed class QuestSocket : Widget {
		[Gui.BindAttribute("RegionId")] private int regionId;
		private readonly AbstractDataChangeNotifier dataNotifier = new AbstractDataChangeNotifier();

		private void RespawnQuestWidget(QuestBase questData) {
			DestroyChilds();
			if(questData == null)
				return;
			QuestWidget widget = null;
			if(questData.isText()) {
				widget = SpawnChild<TextQuestWidget>();
			} else if(questData.isBattle()) {
				widget = SpawnChild<BattleQuestWidget>();
			}
			if(widget != null) {
				widget.HorzAnchor = WidgetHorzAnchor.Center;
				widget.VertAnchor = WidgetVertAnchor.Bottom;
				widget.SetQuest(questData);
			}
		}
		private bool HandleQuestListChange(Event evt) {
			QuestList ql = evt.owner as QuestList;
			// Only the first match is shown. With no match, or with a quest that is neither text
			// nor battle, the socket stays empty.
			QuestBase questData = ql.value.Find(q => q.rgn == regionId);
			RespawnQuestWidget(questData);
			return false;
		}
		protected override void _OnConstructed() {
			base._OnConstructed();
			dataNotifier.addDataToListen(GameData.questList, HandleQuestListChange);
		}
		protected override void _OnDestroy() {
			dataNotifier.clearAllData();
			base._OnDestroy();
		}
	}
}
