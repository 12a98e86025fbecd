/*
 * A map quest widget for the graveyard: its hint adds a centred localized line, tapping it opens
 * GraveyardForm, and it creates no quest icon.
 */
using Gui;
using Graphics;
using Logic;
using Common;

namespace Gui.Map
{
    [TypeName("grave")]
    public sealed class GraveQuestWidget : QuestWidget
    {
        protected override CommonHintForm _ShowHint()
        {
            CommonHintForm form = base._ShowHint();
            form.addText(TextManager.Singleton.GetText("MAP_GRAVEYARD_QUEST_HINT"), HorzAlign.Center);
            return form;
        }
        
        protected override void _HandleIconTap()
        {
            base._HandleIconTap();
            Spawn<GraveyardForm>();
        }

        protected override QuestIconWidget _SpawnQuestIcon()
        {
            // Returning null means this quest shows no icon on the map.
            return null;
        }
    }
}
