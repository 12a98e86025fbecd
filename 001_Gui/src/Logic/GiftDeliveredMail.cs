/*
 * Builds gift-delivery text from either side of the exchange. When id equals the current hero's
 * id, the hero is the sender and the tid/tn pair names the other party; otherwise id/n names the
 * sender. The hero link and item icon are supplied through a named-key resolver rather than
 * positional arguments.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
    public class GiftDeliveredMail : AbstractData, IMailBuilder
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
            // Example: with hero id 7, a record with id 7 and tid 12 links player 12 under tn,
            // while a record with id 9 links player 9 under n.
            string nameStr = id == GameData.hero.id ? tn : @n;
            int heroId = id == GameData.hero.id ? tid : id;
            string itemStr = string.Empty;
            // An item id with no known prototype leaves the item slot as an empty string instead
            // of failing.
            if (i != null)
            {
                itemStr = GameRender.GetItemIcon(i, GameRender.IconSize.MEDIUM);
            }
            // Answers only the keys name and item, setting result true for them; any other key
            // leaves result false. The link is built lazily inside the delegate, using the
            // captured nameStr and heroId.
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
            // The same sender test as above picks the sender-side or receiver-side template key.
            string msgId = id == GameData.hero.id ? "MAIL_GIT_DELIVERED_EVENT_SENDER" : "MAIL_GIT_DELIVERED_EVENT_RECIEVER";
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
