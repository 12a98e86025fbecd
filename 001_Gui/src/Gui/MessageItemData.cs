/*
 * Pairs a group forum message with a group policy, plus portrait data that stays null until a look
 * is loaded.
 */
using Logic.Group;
using Logic;

namespace Gui
{
    public class MessageItemData
    {
        public GroupMessageData data;
        public GroupPolicy policy;
        public UnitRenderData portraitData;

        public MessageItemData(GroupMessageData data, GroupPolicy policy)
        {
            this.data = data;
            this.policy = policy;
        }
    }

}
