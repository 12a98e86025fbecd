/*
 * Registers a scrollable stack of TeamWidget rows fed by TeamItemData, named "group_stack".
 */
namespace Gui
{
    [Gui.TypeName("group_stack")]
    public class GroupStackWidget : ScrollableStackWidget<Gui.TeamWidget, TeamItemData>
    {
        public GroupStackWidget()
        {
        }
    }
}
