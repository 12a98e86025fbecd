/*
 * Renders the group-leader-changed notice: a personal text when the new leader ldrId is the
 * current hero, otherwise a template naming the new leader.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic 
{
	public class GroupLeaderChanged : AbstractData, IMailBuilder
	{
        [PropertyBinderAttribute] public int ldrId;
        [PropertyBinderAttribute] public string n;

        public GroupLeaderChanged()
        {
        }

        public string buildMsg()
        {
            // The personal text is fetched with GetText, since it has no placeholders to fill.
            if (ldrId == GameData.hero.id)
            {
                return TextManager.Singleton.GetText("MAIL_GROUP_LEADER_CHANGED_YOU");
            }
            return TextManager.Singleton.ParseAndFormat("MAIL_GROUP_LEADER_CHANGED", Strings.BuildHeroLink(n, ldrId));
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
