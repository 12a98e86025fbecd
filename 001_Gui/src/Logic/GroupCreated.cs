/*
 * Renders the group-created notice by inserting a group link built from the name gn and id grId
 * into a localized template; there are no items or images.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
	public class GroupCreated : AbstractData, IMailBuilder
	{
        [PropertyBinderAttribute] public int grId;
        [PropertyBinderAttribute] public string gn;

        public GroupCreated()
        {
        }

        public string buildMsg()
        {
            return TextManager.Singleton.ParseAndFormat("MAIL_GROUP_CREATED", Strings.BuildGroupLink(gn, grId));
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
