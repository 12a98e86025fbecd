/*
 * Builds text for a group join request whose state st selects the template. The incoming request
 * names the requesting hero, while the accepted and revoked outcomes link to the group.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
	public class GroupJoinRequest : AbstractData, IMailBuilder
	{
        [PropertyBinderAttribute] public int grId;
        [PropertyBinderAttribute] public string gn;
        [PropertyBinderAttribute] public int hid;
        [PropertyBinderAttribute] public string n;
        [PropertyBinderAttribute] public int st;

        public GroupJoinRequest()
        {
        }

        public string buildMsg()
        {
            // st 0 means a new request (hero link from n and hid), 2 means accepted and 1 means
            // revoked (group link from gn and grId). Any other value returns a fixed English
            // fallback that bypasses localization.
            switch (st)
            {
                case 0:
                    return Common.TextManager.Singleton.ParseAndFormat("MAIL_GROUP_REQUEST", Strings.BuildHeroLink(n, hid));
                case 2:
                    return Common.TextManager.Singleton.ParseAndFormat("MAIL_GROUP_REQUEST_ACCEPTED", Strings.BuildGroupLink(gn, grId));
                case 1:
                    return Common.TextManager.Singleton.ParseAndFormat("MAIL_GROUP_REQUEST_REVOKED", Strings.BuildGroupLink(gn, grId));
                default:
                    return "Unknown request msg";
            }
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
