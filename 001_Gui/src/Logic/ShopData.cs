/*
 * Shop prices and purchase checks. CustomPrice holds amounts in six currencies, ShopData adds an
 * item id and an optional alternative price parsed from its own field, and checkForHero compares
 * the price with the current hero's balances, optionally showing a message for the first missing
 * currency.
 */
using Logic.ProtocolModels;

using Gui;
using Common;

namespace Logic
{
    public class CustomPrice : AbstractData, IItemPrice
    {
        [PropertyBinder] public int money = 0;
        [PropertyBinder] public int stars = 0;
        [PropertyBinder] public int reals = 0;
        [PropertyBinder] public int ads1 = 0;
        [PropertyBinder] public int ads2 = 0;
        [PropertyBinder] public int ads3 = 0;

        int IItemPrice.Money() { return money; }
        int IItemPrice.Stars() { return stars; }
        int IItemPrice.Reals() { return reals; }
        int IItemPrice.Ads1() { return ads1; }
        int IItemPrice.Ads2() { return ads2; }
        int IItemPrice.Ads3() { return ads3; }

        /// <summary>
        /// Empty when no currency amount is positive; zero and negative values both count as
        /// absent.
        /// </summary>
        public bool isEmpty()
        {
            return !(money > 0 || stars > 0 || reals > 0 || ads1 > 0 || ads2 > 0 || ads3 > 0);
        }
    }
    /// <summary>
    /// A shop entry that also records whether it was bought and a ready time.
    /// </summary>
    public class FightData : ShopData
    {
        [PropertyBinder]
        public bool bought = false;

        [PropertyBinder]
        public int readyTime;
    };

     public class ShopData : CustomPrice
     {
        [PropertyBinder]
        public int id = 0;
        [PropertyBinder]
        public int c = 0;

        [PropertyBinder]
        public int bonus = 0;

        public CustomPrice alternative;
        public ItemProto proto
        {
            get
            {
                return (id > 0) ? GameData.getItemProto(id) : null;
            }
        }
        /// <summary>
        /// "altp" becomes an alternative price only when the value is a CustomPriceProtocolModel;
        /// anything else goes to the base parser.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if("altp" == fieldName && null != fieldValue && fieldValue is CustomPriceProtocolModel) {
                alternative = new CustomPrice();
                alternative.parse(fieldValue);

                return true;
            }
            return base._parseElement(fieldName, fieldValue);
        }

        /// <summary>
        /// Requires the item prototype to allow custom prices and this entry to have a positive
        /// amount in some currency.
        /// </summary>
        public bool hasCustomPrice()
        {
            var proto = this.proto;
            return null != proto && proto.customPrice && !isEmpty();
        }

        /// <summary>
        /// Checks currencies in a fixed order, stars, money, reals, then the three ad scores, and
        /// stops at the first shortfall, so at most one message is shown: a hero lacking both stars
        /// and money sees only the buy stars window. Returns false on any shortfall, true when
        /// every balance covers its price.
        /// </summary>
        public bool checkForHero(bool showNotEnoughScreens)
        {
            HeroData hero = GameData.hero;

            bool success = true;
            if(hero.stars < stars)
            {
                // show buy stars window
                if (showNotEnoughScreens)
                    MessageForm.BuyStars(Strings.GetErrorTag(eErrors.CLUB_INSUFFICIENT_STARS));

                success = false;
            }
            else if(hero.money < money)
            {
                // show notification
                if (showNotEnoughScreens)
                    MessageForm.Warning(Strings.GetErrorTag(eErrors.CLUB_INSUFFICIENT_MONEY));

                success = false;
            }
            else if(hero.reals < reals)
            {
                // show buy reals window
                if (showNotEnoughScreens)
                    MessageForm.BuyReals(Strings.GetErrorTag(eErrors.UPDATE_NOT_ENOUGH_REALS));

                success = false;
            }
            else if(hero.ads1 < ads1)
            {
                // show notification
                if (showNotEnoughScreens)
                    MessageForm.Warning(Strings.GetErrorTag(eErrors.SHOP_NOT_ENOUGH_ADSCORES1));

                success = false;
            }
            else if (hero.ads2 < ads2)
            {
                // show notification
                if (showNotEnoughScreens)
                    MessageForm.Warning(Strings.GetErrorTag(eErrors.SHOP_NOT_ENOUGH_ADSCORES2));

                success = false;
            }
            else if (hero.ads3 < ads3)
            {
                // show notification
                if (showNotEnoughScreens)
                    MessageForm.Warning(Strings.GetErrorTag(eErrors.SHOP_NOT_ENOUGH_ADSCORES3));

                success = false;
            }

            return success;
        }
    };
}
