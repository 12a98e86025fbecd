/*
 * Assembles concert mail text in a fixed order: a headline with the bolded concert name and pl,
 * then reward lines, a currency prize line, and an optional promo prize line, separated by <br>.
 * The rewards and promoReward fields are not filled by the property binder but by the
 * _parseElement override, which must run before buildMsg or getItems can use them.
 */
using Common;
using Gui;
using Logic.ProtocolModels;
using System.Collections.Generic;

namespace Logic.Mail
{
    public class Concert : AbstractData, IMailBuilder
    {
        [PropertyBinderAttribute] public int id;
        [PropertyBinderAttribute] public int pid;
        [PropertyBinderAttribute] public int pl;
        [PropertyBinderAttribute] public int money;
        [PropertyBinderAttribute] public int stars;
        [PropertyBinderAttribute] public int fame;
        [PropertyBinderAttribute] public int exp;

        /// <summary>
        /// Filled only by _parseElement from the rewards field; stays null when that field is
        /// absent or null.
        /// </summary>
        public List<MailConcertRewardData> rewards;
        /// <summary>
        /// Filled only from the prwd field when it holds a ScriptPrizeProtocolModel; getItems and
        /// the promo line both depend on it.
        /// </summary>
        public RewardData promoReward;
        [PropertyBinderAttribute] public string token;
        [PropertyBinderAttribute] public int wm;
        [PropertyBinderAttribute] public int ws;
        [PropertyBinderAttribute] public string n;

        public string buildMsg()
        {
            // Name source order: an explicit n, otherwise the tournament name looked up by a
            // nonzero pid, otherwise the literal ???. The result is passed through GetText before
            // being bolded.
            string name = "???";
            if (n != null)
            {
                name = n;
            }
            else if (pid != 0)
            {
                Tournament t = GameData.getTournament(pid);
                if (t != null)
                {
                    name = t.name;
                }
            }
            string msg = TextManager.Singleton.ParseAndFormat("MAIL_CONCERT_TEXT", FormattedText.getBold(TextManager.Singleton.GetText(name)), pl);
            // строки наград
            if (rewards != null && rewards.Count > 0)
            {
                string text;
                // Rewards with nid 0 are emitted first and those with a positive nid second,
                // keeping the incoming order within each group; a negative nid matches neither
                // pass.
                foreach (MailConcertRewardData rd in rewards)
                {
                    if (rd.nid == 0)
                    {
                        text = rd.buildMsg();
                        // Reward lines that build to an empty string are skipped, and <br> is
                        // added only when text already exists, so no leading or doubled breaks
                        // appear.
                        if (text.Length > 0)
                        {
                            if (msg.Length > 0)
                                msg += "<br>";
                            msg += text;
                        }
                    }
                }
                foreach (MailConcertRewardData rd in rewards)
                {
                    if (rd.nid > 0)
                    {
                        text = rd.buildMsg();
                        if (text.Length > 0)
                        {
                            if (msg.Length > 0)
                                msg += "<br>";
                            msg += text;
                        }
                    }
                }
            }
            // призовые
            string prizesStr = prizeToStr();
            // The prize line appears only when at least one currency amount is positive.
            if (prizesStr.Length > 0)
            {
                if (msg.Length > 0)
                    msg += "<br>";
                msg += TextManager.Singleton.GetText("MAIL_CONCERT_PRIZES") + " " + prizesStr;
            }
            // The promo line requires both a parsed promo reward and a non-zero prrt, which is
            // passed as the template argument.
            if (promoReward != null && promoReward.prrt != 0)
            {
                if (msg.Length > 0)
                    msg += "<br>";
                msg += TextManager.Singleton.ParseAndFormat("MAIL_CONCERT_PROMO_PRIZES", promoReward.prrt);
            }
            return msg;
        }

        /// <summary>
        /// Joins each positive amount among money, stars, exp and fame with " | ", in that fixed
        /// order, each followed by its currency icon. Money and stars go through FormatAsMoney with
        /// 9 as the second argument, while exp and fame use plain ToString. Example: money 1500,
        /// fame 3, and stars and exp at 0 give the money text and icon, then " | ", then 3 and the
        /// glory icon. If no amount is positive, it returns an empty string.
        /// </summary>
        private string prizeToStr()
        {
            string str = string.Empty;
            if (money > 0)
            {
                str += GameRender.FormatAsMoney(money, 9) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, true);
            }
            if (stars > 0)
            {
                if (str.Length > 0)
                    str += " | ";
                str += GameRender.FormatAsMoney(stars, 9) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, true);
            }
            if (exp > 0)
            {
                if (str.Length > 0)
                    str += " | ";
                str += exp.ToString() + GameRender.GetCurrencyIcon(GameRender.CurrencyType.EXP, true);
            }
            if (fame > 0)
            {
                if (str.Length > 0)
                    str += " | ";
                str += fame.ToString() + GameRender.GetCurrencyIcon(GameRender.CurrencyType.GLORY, true);
            }
            return str;
        }

        public bool hasImages()
        {
            return true;
        }

        public List<ItemProtocolModel> getItems()
        {
            // Items come only from the promo reward; without one, the result is null, as in the
            // other mail types.
            return (promoReward != null)? promoReward.getItems() : null;
        }

        /// <summary>
        /// Handles the two fields that need typed conversion: rewards becomes MailConcertRewardData
        /// objects each parsed from its protocol model, and prwd becomes a RewardData. Returning
        /// true marks a field as handled. Everything else, including null values for these two
        /// names, goes to the base parser.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "rewards" && fieldValue != null)
            {
                List<MailConcertDataRewardProtocolModel> list = (List<MailConcertDataRewardProtocolModel>)fieldValue;
                // A new list replaces any earlier one, so parsing again does not append duplicate
                // rewards.
                rewards = new List<MailConcertRewardData>();
                foreach (MailConcertDataRewardProtocolModel many in list)
                {
                    MailConcertRewardData one = new MailConcertRewardData();
                    one.parse(many, false);
                    rewards.Add(one);
                }
                return true;
            }
            // The type test means a prwd value of any other type falls through to the base parser
            // instead of being cast.
            if (fieldName == "prwd" && fieldValue != null && fieldValue is ScriptPrizeProtocolModel)
            {
                promoReward = new RewardData();
                promoReward.parse(fieldValue as ScriptPrizeProtocolModel, false);
                return true;
            }
            return base._parseElement(fieldName, fieldValue);
        }
    }
}
