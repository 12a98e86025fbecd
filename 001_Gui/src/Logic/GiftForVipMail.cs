using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
    /// <summary>
    /// Builds the VIP gift notice, using the same perspective switch as ordinary gift delivery. If
    /// id is the current hero, the hero sent it and tn/tid identify the recipient; otherwise n/id
    /// identify the sender. Name and item are then filled by key through a resolver.
    /// </summary>
    public class GiftForVipMail : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute] public int id;
        [PropertyBinderAttribute] public string n;
        [PropertyBinderAttribute] public int iid;
        [PropertyBinderAttribute] public int tid;
        [PropertyBinderAttribute] public string tn;

        public string buildMsg()
        {
            string text;
            ItemProto i = GameData.getItemProto(iid);

            string nameStr = id == GameData.hero.id ? tn : @n;
            // Example: with hero id 5, id 5 and tid 40 give a link to player 40; id 8 gives a link
            // to player 8 named n.
            int heroId = id == GameData.hero.id ? tid : id;
            string itemStr = string.Empty;
            // If no prototype is found for iid, the item key resolves to an empty string, so the
            // text still renders.
            if (i != null)
            {
                itemStr = GameRender.GetItemIcon(i, GameRender.IconSize.MEDIUM);
            }

            // Resolves only name and item; every other key reports result false. The values come
            // from the locals computed above, captured by the delegate.
            ContextKeyResolver paramsResolver = delegate(string key, ref string value, ref bool result)
            {
                result = false;
                switch (key)
                {
                    case "name":
                        value = Strings.BuildHeroLink(nameStr, heroId);
                        result = true;
                        break;
                    case "item":
                        value = itemStr;
                        result = true;
                        break;
                }
            };

            // The template key pair differs from ordinary gift delivery, but the sender test is
            // identical.
            string msgId = id == GameData.hero.id ? "MAIL_GIFT_FOR_VIP_DELIVERED_EVENT_SENDER" : "MAIL_GIFT_FOR_VIP_DELIVERED_EVENT_RECIEVER";
            text = TextManager.Singleton.ParseAndFormat(msgId, paramsResolver);
            return text;
        }

        public List<ItemProtocolModel> getItems()
        {
            return null;
        }

        public bool hasImages()
        {
            return true;
        }
    }
}
