/*
 * Chooses among group removal and leave notices by comparing three ids. hid is the affected
 * member, chId is whoever acted (zero when absent), and the third is the current hero's id. n
 * names the member, or is used for the group link in some leave texts, and chn names the actor.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
	public class GroupMemberRemoved : AbstractData, IMailBuilder
	{
        [PropertyBinderAttribute] public int hid;
        [PropertyBinderAttribute] public string n;
        [PropertyBinderAttribute] public int grId;
        [PropertyBinderAttribute] public int chId;
        [PropertyBinderAttribute] public string chn;

        public GroupMemberRemoved()
        {
        }

        public string buildMsg()
        {
            // With no actor id, the text depends only on hid: a positive hid reports that member's
            // removal, while zero or negative uses the leave-you key. Both branches pass a hero
            // link built from n and hid.
            if (chId == 0)
            {
                string sharedKey = (hid > 0) ? "MAIL_GROUP_REMOVE_MEMBER" : "MAIL_GROUP_LEAVE_YOU";
                return TextManager.Singleton.ParseAndFormat(sharedKey, Strings.BuildHeroLink(n, hid));
            }

            // isYouDone means the current hero performed the action; hasByHimself means no member
            // id was given, which is treated as leaving voluntarily.
            bool isYouDone = chId == GameData.hero.id;
            bool hasByHimself = hid == 0;
            string msg = string.Empty;
            if (isYouDone)
            {
                if (hasByHimself)
                {
                    // The hero acted and no member is named, so this is the hero's own leave,
                    // linked to the group through n and grId.
                    msg = TextManager.Singleton.ParseAndFormat("MAIL_GROUP_LEAVE_YOU", Strings.BuildGroupLink(n, grId));
                }
                else
                {
                    msg = TextManager.Singleton.ParseAndFormat("MAIL_GROUP_REMOVED_BY_YOU", Strings.BuildHeroLink(n, hid));
                }
            }
            else
            {
                if (hasByHimself)
                {
                    // Someone else acted with no member id, so the text names the actor (chn,
                    // chId) and the group.
                    msg = TextManager.Singleton.ParseAndFormat("MAIL_GROUP_REMOVE_YOU", Strings.BuildHeroLink(chn, chId), Strings.BuildGroupLink(n, grId));
                }
                else
                {
                    // When the actor and the removed member are the same player, the text is the
                    // plain member-removed notice rather than one player removing another.
                    // Example: chId 30 and hid 30 give MAIL_GROUP_REMOVE_MEMBER; chId 30 and hid
                    // 31 give MAIL_GROUP_REMOVED_MEMBER with both links.
                    if (chId == hid)
                    {
                        msg = TextManager.Singleton.ParseAndFormat("MAIL_GROUP_REMOVE_MEMBER", Strings.BuildHeroLink(n, hid));
                    }
                    else
                    {
                        msg = TextManager.Singleton.ParseAndFormat("MAIL_GROUP_REMOVED_MEMBER", Strings.BuildHeroLink(chn, chId), Strings.BuildHeroLink(n, hid));
                    }
                }
            }

            return msg;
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
