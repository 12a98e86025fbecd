/*
 * Renders the group-deleted notice. If the current hero is the leader ldrId, it uses a personal
 * variant; otherwise it names the leader with a hero link. The group name gr is always bolded.
 */
using Common;
using Gui;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
	public class GroupDeleted : AbstractData, IMailBuilder
	{
        [PropertyBinderAttribute] public string gr;
        [PropertyBinderAttribute] public string ldr;
        [PropertyBinderAttribute] public int ldrId;

        public GroupDeleted()
        {
        }

        public string buildMsg()
        {
            // The personal variant takes only the group name, so the leader link is built only
            // when someone else deleted the group.
            if (GameData.hero.id == ldrId)
            {
                return TextManager.Singleton.ParseAndFormat("MAIL_GROUP_DELETED_YOU", FormattedText.getBold(gr));
            }
            return TextManager.Singleton.ParseAndFormat("MAIL_GROUP_DELETED", Strings.BuildHeroLink(ldr, ldrId), FormattedText.getBold(gr));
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
