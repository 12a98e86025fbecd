/*
 * Renders a group title change by looking up the title name for tid through GroupTitleData and
 * bolding it inside a localized template; there are no items or images.
 */
using Common;
using Gui;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic 
{
	public class GroupTitleChanged : AbstractData, IMailBuilder
	{
        [PropertyBinderAttribute]
        public int tid;

        public GroupTitleChanged()
        {   }

        public string buildMsg()
        {
            string titleName = Logic.Group.GroupTitleData.getTitleName(tid);
            return TextManager.Singleton.ParseAndFormat("MAIL_GROUP_TITLE_CHANGED", FormattedText.getBold(titleName));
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
