/*
 * Renders a rank change notice by showing the bolded rank name inside a localized template.
 */
using Common;
using Gui;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
	public class GroupRankChanged : AbstractData, IMailBuilder
	{
        [PropertyBinderAttribute] public int rid;
        [PropertyBinderAttribute] public string n;

        public GroupRankChanged()
        {
        }

        public string buildMsg()
        {
            // A positive rid resolves a display name from the rank key n, while zero or negative
            // shows the localized empty-rank text.
            string rankName = rid > 0 ? Group.GroupRankData.GetRankName(n) : TextManager.Singleton.GetText("GROUP_RANK_EMPTY");
            return TextManager.Singleton.ParseAndFormat("MAIL_GROUP_RANK_CHANGED", FormattedText.getBold(rankName));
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
