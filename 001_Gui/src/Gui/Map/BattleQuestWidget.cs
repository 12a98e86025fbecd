/*
 * Quest widget for battle quests: tapping the icon opens a BattleQuestForm unless the quest is
 * pending, and the icon is either a pending icon or an available icon carrying the cached speaker
 * portrait.
 */
using Logic;

namespace Gui.Map {

    public sealed class BattleQuestWidget : QuestWidget {

		protected override void _HandleIconTap() {
			base._HandleIconTap();

            // Pending quests get only the base tap handling.
            if (_IsPendingQuest()) {
                return;
            }

            var bq = _questData as BattleQuestData;
            if (bq == null) {
                Log.e("Failed to show battle quest form: current quest is not battle quest");
            } else {
                var form = Widget.Spawn<BattleQuestForm>();
                form.Init(bq);
            }
		}

        protected override QuestIconWidget _SpawnQuestIcon()
        {
            if (_questData == null)
            {
                return null;
            }
            var data = _questData as BattleQuestData;

            if (data == null || !data.isBattle())
            {
                Log.e("Failed to spawn battle quest icon: current quest is not battle quest");
                return null;
            }

            if (_IsPendingQuest()) {
                var icon = PendingQuestIcon.Spawn(PendingQuestIcon.Type.BattleQuest);
                icon.SetQuest(data);
                return icon;
            }
            var avail = Widget.Spawn<AvailableBattleQuestIcon>();

            if (_questData.unq)
            {
                avail.EnableTaskQuestAnim();
            }

            // GetHero returns a clone or null; the icon owns the clone, and a null leaves the icon
            // without a portrait.
            avail.SetPortrait(BattleQuestHelper.GetHero(data.qid));
            return avail;
        }

    }
}
