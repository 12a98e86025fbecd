/*
 * Announces an upcoming leader change by formatting the bound time as a remaining-time string and
 * inserting it into a localized template.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
    public class GroupLeaderWillChanged : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute] public int time;

        public GroupLeaderWillChanged()
        {
        }

        public string buildMsg()
        {
            // The 1000L literal makes the multiplication long, so a time of 3000000 becomes
            // 3000000000 without overflowing int before it reaches MakeTimeDiff.
            string remain = TextHelper.MakeTimeDiff(time * 1000L);
            return TextManager.Singleton.ParseAndFormat("GROUP_EVENT_LEADER_WILL_CHANGED", remain);
        }

        public List<ItemProtocolModel> getItems()
        {
            return null;
        }

        public bool hasImages()
        {
            return false;
        }
    }
}
