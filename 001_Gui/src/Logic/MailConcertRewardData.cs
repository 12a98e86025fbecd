/*
 * Builds the mail text for a concert reward. buildMsg turns the rewards into one line with
 * toString. It wraps that line in the winner template when nid is 0, or otherwise in the
 * nomination template together with the nomination's localized name.
 */
using System;
using System.Collections.Generic;

namespace Logic
{
    public class MailConcertRewardData : AbstractData, IMailBuilder
    {
        [PropertyBinder]
        public int money;
        [PropertyBinder]
        public int stars;
        [PropertyBinder]
        public int fame;
        [PropertyBinder]
        public int exp;
        [PropertyBinder]
        public int itm;
        [PropertyBinder]
        public int nid;

        public string buildMsg()
        {
            string message = toString();
            if (nid == 0)
                return Common.TextManager.Singleton.ParseAndFormat("MAIL_CONCERT_WINNER", message);
            NominationData nominationData = GameData.getNomination(nid);
            // An unknown nomination id falls back to the text key "unknown", which is still passed
            // through GetText.
            string nominationName = nominationData != null?nominationData.name: "unknown";               
            return Common.TextManager.Singleton.ParseAndFormat("MAIL_CONCERT_NOMINATION", Common.TextManager.Singleton.GetText(nominationName), message);       
        }

        public string toString()
        {
            // Joins each positive reward in the fixed order money, stars, exp, fame, item, with "
            // | " between parts; zero or negative amounts are left out. For example, stars 5 and
            // fame 10 give the stars text, " | ", then the fame text, and all zeros give an empty
            // string.
            string res = String.Empty;
            if (money > 0)
                res += "" + GameRender.FormatAsMoney(money, 9) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, true);

            if (stars > 0)
            {
                if (res.Length > 0)
                    res += " | ";

                res += "" + stars + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, true);
            }

            if (exp > 0)
            {
                if (res.Length > 0)
                    res += " | ";

                res += "" + exp + GameRender.GetCurrencyIcon(GameRender.CurrencyType.EXP, true);
            }

            if (fame > 0)
            {
                if (res.Length > 0)
                    res += " | ";

                res += "" + fame + GameRender.GetCurrencyIcon(GameRender.CurrencyType.GLORY, true);
            }
            
            if (itm > 0)
            {
                if (res.Length > 0)
                    res += " | ";
                
                // The item part is the medium icon of the prototype found by itm, labeled with its
                // name.
                var itemProto = GameData.getItemProto(itm);
                res += GameRender.GetItemIcon(itemProto, GameRender.IconSize.MEDIUM, itemProto.name, false);
            }

            return res;
        }

        //!Return subset of items from struct.
        public List<ProtocolModels.ItemProtocolModel> getItems()
        {
            return null;
        }

		public bool hasImages()
		{
			return true;
		}

    }
}
