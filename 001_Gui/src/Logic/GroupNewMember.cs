/*
 * Renders the new-member notice with a hero link built from the member name n and id hid; there
 * are no items or images.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
	public class GroupNewMember : AbstractData, IMailBuilder
	{
        [PropertyBinderAttribute] public int hid;
        [PropertyBinderAttribute] public string n;

        public GroupNewMember()
        {
        }

        public string buildMsg()
        {
            return TextManager.Singleton.ParseAndFormat("MAIL_GROUP_NEW_MEMBER", Strings.BuildHeroLink(n, hid));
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
