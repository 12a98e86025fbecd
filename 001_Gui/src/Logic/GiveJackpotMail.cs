/*
 * Builds jackpot mail text. The bound id is passed positionally, while the value key resolves to
 * the amount a followed by the big icon of the currency that ToteData derives from c.
 */
using Common;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic
{
    public class GiveJackpotMail : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute] public int id;
        [PropertyBinderAttribute] public int c;
        [PropertyBinderAttribute] public int a;

        public string buildMsg()
        {
            string text;
            ContextKeyResolver paramsResolver = delegate(string key, ref string value, ref bool result)
            {
                result = false;
                switch (key)
                {
                    case "value":
                        // Example: an a of 500 yields 500 immediately followed by the currency
                        // icon, with no separator between them.
                        value = a.ToString() + GameRender.GetCurrencyIcon(ToteData.getCurrencyType(c), GameRender.IconSize.BIG);
                        result = true;
                        break;
                }
            };

            // Both the resolver and the positional id go to the template, so it can use named and
            // indexed placeholders together.
            text = TextManager.Singleton.ParseAndFormat("TEXTID_TOTALIZATOR_MAIL_TEXT_4",
                paramsResolver, id);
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
