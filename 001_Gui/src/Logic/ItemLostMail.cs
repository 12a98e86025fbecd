/*
 * Builds the item-lost notice by resolving the item key of a localized template to the medium icon
 * of the item with id iid.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
    public class ItemLostMail : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute] public int iid;
        public string buildMsg()
        {
            string text;
            ItemProto i = GameData.getItemProto(iid);

            string itemStr = string.Empty;
            // An unknown iid leaves the icon string empty, and the template is still formatted.
            if (i != null)
            {
                itemStr = GameRender.GetItemIcon(i, GameRender.IconSize.MEDIUM);
            }

            // Only the item key is answered; every other key returns with result false.
            ContextKeyResolver paramsResolver = delegate(string key, ref string value, ref bool result)
            {
                result = false;
                switch (key)
                {
                    case "item":
                        value = itemStr;
                        result = true;
                        break;
                }
            };

            string msgId = "MAIL_ITEM_LOST";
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
