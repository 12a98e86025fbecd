/*
 * Produces the notice that a friend invite was accepted, linking the accepting player by snName
 * and playerId; the binder keys in, sn and id map short protocol field names onto these fields.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
	public class FriendInviteAccepted : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute("in")]
        public string ingameName;

        [PropertyBinderAttribute("sn")]
        public string snName;

        [PropertyBinderAttribute("id")]
        public int playerId;

        public FriendInviteAccepted()
        {
        }

        public string buildMsg()
        {
            // The hero link pairs the display name with the id, so the rendered name points to
            // that player.
            string nameStr = Strings.BuildHeroLink(snName, playerId);
            return TextManager.Singleton.ParseAndFormat("MAIL_OTHER_FRIEND_INVITE_ACCEPTED", nameStr);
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
