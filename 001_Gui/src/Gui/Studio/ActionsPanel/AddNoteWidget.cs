/*
 * An action slot that opens the notepad form for its hero's id and name on tap. It overrides long
 * hold with an empty handler.
 */
using Logic;

namespace Gui.Studio.ActionsPanel
{
    public sealed class AddNoteWidget : HeroActionSlotWidget
    {
        protected override void _ConstructHierarchy()
        {
            base._ConstructHierarchy();

            ApplyProto("Studio/AddNoteWidget");
        }

        protected override void _HandleTap()
        {
            AddNotepadForm.Show(_heroData.id, _heroData.name);
        }

        protected override void _HandleLongHold()
        {
        }
    }
}
