/*
 * Builds the display text for each kind of mail message from data fields that carry the
 * PropertyBinder attribute and are filled in through AbstractData. Each buildMsg looks up
 * prototype data in GameData, formats pieces with GameRender and FormattedText, then fills a
 * localized template through TextManager.ParseAndFormat. Values reach the template either as
 * positional arguments or through a key-resolver callback that sets value and result for each
 * placeholder key. getItems returns reward items only for the mails that hold a RewardData and
 * returns null for the rest, while hasImages reports whether the text carries icons. Quest
 * supplies a shared prize string to BattleQuest and TextQuest, which override its buildMsg.
 */
using System;
using System.Collections.Generic;
using Common;
using Gui;

namespace Logic
{
/// <summary>
/// Mail telling the player an item will be lost, showing the item's icon and its lifetime taken
/// from the item prototype.
/// </summary>
public class ItemWillLostMail : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int iid;

    public ItemWillLostMail()
    {
    }

    public string buildMsg()
    {
        // An unknown iid gives a null prototype, so both the icon and the time slot stay empty
        // strings instead of failing.
        var itemproto = GameData.getItemProto(iid);
        var itemStr = string.Empty;
        if (itemproto != null)
            itemStr = GameRender.GetItemIcon(itemproto, GameRender.IconSize.MEDIUM);
        var timeStr = string.Empty;
        if (itemproto != null)
            timeStr = Common.TextHelper.MakeTimeDiff((long)itemproto.lifeTime * 1000, false);
        // The resolver is called per placeholder key; it first sets result to false, so only
        // "item" and "time" are reported as handled.
        return Common.TextManager.Singleton.ParseAndFormat("MAIL_ITEM_WILL_LOST",
            (string key, ref string value, ref bool result) =>
            {
                result = false;
                switch (key)
                {
                case "item":
                    value = itemStr;
                    result = true;
                    break;
                case "time":
                    value = timeStr;
                    result = true;
                    break;
                }
            }
        );
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        // This mail carries no attached items, so the item list is null rather than empty.
        return null;
    }

    public bool hasImages()
    {
        // True because the text embeds the item icon.
        return true;
    }
}


/// <summary>
/// Mail announcing the level the player has reached, with the level shown in bold.
/// </summary>
public class LevelUp : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int l;

    public LevelUp()
    {
    }

    public string buildMsg()
    {
        var buff=TextManager.Singleton.ParseAndFormat("MAIL_OTHER_LEVELUP", FormattedText.getBold(l.ToString()));
        // Only when the new level equals 6 is a second line appended; for l = 6 the text is the
        // level-up line, a newline, then the influence-level text. Any other level gives the
        // single line.
        if (l==6)
            buff+="\n" + TextManager.Singleton.GetText("MAIL_OTHER_LEVELUP_INFLUENCE_LEVEL");
        return buff;
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        // Plain text with no icons.
        return false;
    }
}


/// <summary>
/// Mail reporting the result of a battle against an NPC, with the reward text on a win.
/// </summary>
public class MailNPCBattle : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int npc;
    [PropertyBinder]
    public int nid;
    [PropertyBinder]
    public int bid;
    [PropertyBinder]
    public bool win;
    /// <summary>
    /// Not bound by attribute; it is built by hand from the "rw" field in _parseElement and stays
    /// null when that field is absent or null.
    /// </summary>
    public RewardData reward;

    public MailNPCBattle()
    {
    }


    /// <summary>
    /// Intercepts the "rw" field to parse it into a RewardData before handing every field,
    /// including "rw", on to the base parser.
    /// </summary>
    protected override bool _parseElement(string fieldName, object fieldValue)
    {
        if (fieldName=="rw")
        {
            if (fieldValue!=null)
            {
                reward = new RewardData();
                reward.parse(fieldValue);
            }
        }
        // The base call still runs for every field, so the attribute-bound fields keep binding
        // normally.
        return base._parseElement(fieldName, fieldValue);
    }

    public string buildMsg()
    {
        string msgText = "";
        // The name from nid takes priority; the NPC prototype's name is used only when nid is 0 or
        // yields no name and npc is positive.
        string npc_name = null;
        if (nid != 0)
            npc_name = GameData.getNpcName(nid);
        if (npc > 0 && npc_name == null)
        {
            NPCProto npcProto = GameData.getNpc(npc);
            if (npcProto != null)
                npc_name = npcProto.name;
        }
        // When neither lookup finds a name, the message stays an empty string.
        if (npc_name != null)
        {
            // A win fills the second slot with the reward text, or with an empty string when no
            // reward was parsed; a loss passes only the name.
            if (win)
                msgText = TextManager.Singleton.ParseAndFormat("MAIL_NPC_WIN_TEXT", npc_name, reward == null ? "" : reward.buildText(GameRender.IconSize.BIG));
            else
                msgText = TextManager.Singleton.ParseAndFormat("MAIL_NPC_LOSE_TEXT", npc_name);
        }
        return msgText;
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        // Returns the reward's items, or null when the mail has no reward.
        if (reward == null)
            return null;
        return reward.getItems();
    }

    public bool hasImages()
    {
        return true;
    }
}

/// <summary>
/// Mail reporting that a map region was lost, naming the region and linking the group from wr and
/// wid.
/// </summary>
public class MapLostRegion : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int rgn;
    [PropertyBinder]
    public string wr;
    [PropertyBinder]
    public int wid;

    public MapLostRegion()
    {
    }

    public string buildMsg()
    {
        // Uses the KeyResolver method as the placeholder callback instead of an inline lambda.
        return TextManager.Singleton.ParseAndFormat("MAIL_OTHER_MAP_LOST_REGION", KeyResolver);
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return false;
    }

    /// <summary>
    /// Unlike the inline resolvers in this file, this one does not set result to false first, so
    /// keys other than "rgn" and "wr" leave result as it was passed in.
    /// </summary>
    void KeyResolver(string key, ref string value, ref bool result)
    {
        switch (key)
        {
        case "rgn":
            var regionData = GameData.getRegion(rgn);
            // An unknown region falls back to "???", which still goes through GetText like a real
            // region name.
            var rgnName = regionData != null ? regionData.name : "???";
            value = TextManager.Singleton.GetText(rgnName);
            result = true;
            break;
        case "wr":
            // The group link is built from the name wr and the id wid.
            value = Common.Strings.BuildGroupLink(wr, wid);
            result = true;
            break;
        }
    }
}

/// <summary>
/// Mail announcing a player's place in a region's top list, with an optional medal and bonus
/// section.
/// </summary>
public class MapRegionTop : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int pl;
    [PropertyBinder]
    public int rgn;
    [PropertyBinder]
    public int wid;
    [PropertyBinder]
    public string wr;
    [PropertyBinder]
    public int mdl;
    [PropertyBinder]
    public int bns;
    [PropertyBinder]
    public int v;

    public MapRegionTop()
    {
    }

    public string buildMsg()
    {
        string buff = TextManager.Singleton.ParseAndFormat("MAIL_OTHER_MAP_REGION_TOP", KeyResolver);
        // The bonus section is added only when bns is positive; with bns = 0 only the main
        // template is used.
        if (bns>0)
            buff += BuildBonusText();
        return buff;
    }

    string BuildBonusText()
    {
        // Reuses the same KeyResolver, so the medal template's "medal", "bonus" and "pl" keys
        // resolve from this mail's fields.
        return TextManager.Singleton.ParseAndFormat("MAIL_OTHER_MAP_MEDAL", KeyResolver);
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        // Matches buildMsg: images appear only when the bonus section, and with it the medal, is
        // included.
        return bns > 0;
    }

    void KeyResolver(string key, ref string value, ref bool result)
    {
        switch (key)
        {
        case "rgn":
            var regionData = GameData.getRegion(rgn);
            var rgnName = regionData != null ? regionData.name : "???";
            value = TextManager.Singleton.GetText(rgnName);
            result = true;
            break;
        case "wr":
            value = Common.Strings.BuildGroupLink(wr, wid);
            result = true;
            break;
        case "pl":
            value = pl.ToString();
            result = true;
            break;
        // The medal tag comes from mdl through MapBonusData.
        case "medal":
            value = MapBonusData.medalTag(mdl);
            result = true;
            break;
        case "bonus":
            // The bonus text is customized with the player's place pl.
            var bonus = GameData.getMapBonus(bns);
            value = bonus.customPlaceText(pl);
            result = true;
            break;
        }
    }
}


/// <summary>
/// Mail reporting a market sale to a buyer, with the price and the deducted share shown in the
/// trade currency.
/// </summary>
public class MarketTrade : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int bid;
    [PropertyBinder]
    public string bnm;

    [PropertyBinder]
    public int tx;
    [PropertyBinder]
    public int pid;
    [PropertyBinder]
    public int m;//money
    [PropertyBinder]
    public int s;//stars

    public MarketTrade()
    {
    }

    public string buildMsg()
    {
        var proto = GameData.getItemProto(pid);
        // Stars take priority: when s is positive the price is s in stars, otherwise it is m in
        // money. For example s = 0 and m = 300 gives a money price of 300.
        var ctype = s > 0 ? GameRender.CurrencyType.STARS : GameRender.CurrencyType.MONEY;
        var price = s > 0 ? s : m;
        var ctypeText = GameRender.GetCurrencyIcon(ctype, true);
        var buyerName = FormattedText.getBold(bnm);
        var goodName = FormattedText.getBold(proto.name);
        var result = GameRender.FormatAsMoney(price, 9) + ctypeText;
        // Integer arithmetic gives the share kept from the price at tx percent. For price 1000 and
        // tx 5, (95 * 1000) / 100 = 950, so the share is 50. For price 7 and tx 5, 665 / 100
        // truncates to 6, so the share is 1.
        var bounty = price - (100 - tx) * price / 100;
        // Renders the share with the currency icon and the percentage, for example 50 followed by
        // the icon and "(5%)".
        var bountyText = bounty + ctypeText + "(" + tx + "%)";
        // Fills the template positionally with the bold buyer, the bold item name, the formatted
        // price and the share text.
        return TextManager.Singleton.ParseAndFormat("MAIL_MARKET_TRADE_TEXT", buyerName, goodName, result, bountyText);
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return true;
    }
}

/// <summary>
/// Mail built from a single reals amount inserted into a text template.
/// </summary>
public class PaymentData : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int reals;

    /// <summary>
    /// The template key is fixed at construction and is used by buildMsg.
    /// </summary>
    string textId;

    public PaymentData()
    {
        textId = "MAIL_OTHER_PAYMENT";
    }

    /// <summary>
    /// Lets the caller pick a different template key while keeping the same reals argument.
    /// </summary>
    public PaymentData(string id)
    {
        textId = id;
    }

    public string buildMsg()
    {
        return TextManager.Singleton.ParseAndFormat(textId, reals);
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return true;
    }
}

/// <summary>
/// Promo-event result mail that reuses PromoEventReward's data and adds trophy, title and optional
/// reward lines.
/// </summary>
public class PromoEventRewardMail : PromoEventReward, IMailBuilder
{
    /// <summary>
    /// When false, the reward block is left out of the text even if a reward is present.
    /// </summary>
    public bool needReward;

    /// <summary>
    /// The parameterless constructor chains to needReward = false.
    /// </summary>
    public PromoEventRewardMail() : this(false)
    {
    }

    public PromoEventRewardMail(bool needReward)
    {
        this.needReward = needReward;
    }

    public string buildMsg()
    {
        string buff = "";
        // With no event found, the method returns an empty string.
        PromoEventData evt = promoEvent();
        if (evt != null)
        {
            string rewardText = null;
            // A trophy takes precedence over an event title; rt equal to 1 selects the win
            // wording, any other value the plain reward wording.
            if (trophy != null)
            {
                rewardText = "<br>" + TextManager.Singleton.ParseAndFormat(rt==1 ? "PROMO_EVENT_REWARD_WIN_TEXT":"PROMO_EVENT_REWARD_TEXT", TextManager.Singleton.GetText("PROMO_EVENT_REWARD_TROPHY_TEXT"));
                rewardText += trophy.proto.name;
            }
            else if (etl != 0)
            {
                rewardText = "<br>" + TextManager.Singleton.ParseAndFormat(rt==1 ? "PROMO_EVENT_REWARD_WIN_TEXT":"PROMO_EVENT_REWARD_TEXT", TextManager.Singleton.GetText("PROMO_EVENT_REWARD_TITLE_TEXT"));
                rewardText += EventTitleData.titleName(etl);
            }
            // rewardText can still be null here; C# string concatenation treats null as empty, so
            // the reward line simply starts the text.
            if (needReward && reward!=null && !reward.isEmpty())
            {
                rewardText += "<br>" + TextManager.Singleton.GetText("PROMO_EVENT_REWARD_REWARD_TEXT") + " " + reward.buildText(GameRender.IconSize.BIG);
                // Item icons are added after the currency text, separated by " | ", only when the
                // reward has an item list.
                if (reward.getItems()!=null)
                    rewardText += " | " + reward.buildItems(true, true, " | ");
            }
            
            // An empty reward section becomes a single space, so the "reward" key is always filled
            // with a non-empty value.
            if (string.IsNullOrEmpty(rewardText))
                rewardText = " ";
            // The resolver fills the player name, the localized event name, the place from rt, the
            // range text and the reward section; it sets result to false first so other keys stay
            // unhandled.
            buff = TextManager.Singleton.ParseAndFormat("PROMO_EVENT_NOREWARD_TEXT",
                (string key, ref string value, ref bool result) =>
                {
                    result = false;
                    switch (key)
                    {
                    case "player_name":
                        value = GameData.hero.name;
                        result = true;
                        break;
                    case "event_name":
                        value = TextManager.Singleton.GetText(evt.name);
                        result = true;
                        break;
                    case "place":
                        value = rt.ToString();
                        result = true;
                        break;
                    case "range":
                        // The range text key is built by appending range to "PROMO_EVENT_RANGE_"
                        // and upper-casing the result.
                        value = TextManager.Singleton.GetText(("PROMO_EVENT_RANGE_" + range).ToUpper());
                        result = true;
                        break;
                    case "reward":
                        value = rewardText;
                        result = true;
                        break;
                    }
                }
            );
        }
        return buff;
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        // Returns the reward's items, or null when no reward is set.
        if (reward == null)
            return null;
        return reward.getItems();
    }

    public bool hasImages()
    {
        return true;
    }
}


/// <summary>
/// Mail granting a star reward for a player's place in a region.
/// </summary>
public class RegionReward : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int rgn;
    [PropertyBinder]
    public int pl;
    [PropertyBinder]
    public int stars;

    public RegionReward()
    {
    }

    public string buildMsg()
    {
        var place = FormattedText.getBold(pl.ToString());
        var rgnProto = GameData.getRegion(rgn);
        // A missing region gives a plain "???" that is neither bold nor passed through GetText.
        var regionName = rgnProto != null ? FormattedText.getBold(TextManager.Singleton.GetText(rgnProto.name)) : "???";
        // The star amount and its icon are wrapped in bold together.
        var result = string.Empty +
            FormattedText.getBold(
                GameRender.FormatAsMoney(stars, 9) +
                GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, true));
        return TextManager.Singleton.ParseAndFormat("MAIL_OTHER_REGION_REWARD", place, regionName, result);
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return true;
    }
}

/// <summary>
/// Snowball-event mail that names the other party involved.
/// </summary>
public class SnowballMail : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int id;
    [PropertyBinder]
    public string n;
    [PropertyBinder]
    public int iid;
    [PropertyBinder]
    public int tid;
    [PropertyBinder]
    public string tn;

    public SnowballMail()
    {
    }

    public string buildMsg()
    {
        // If the sender id is the current hero, the link points to the target (tn, tid); otherwise
        // it points to the sender (n, id), so the hero never sees a link to themselves.
        var nameLink = id == GameData.hero.id ? Common.Strings.BuildHeroLink(tn, tid) : Common.Strings.BuildHeroLink(n, id);
        var textId = "MAIL_SNOWBALL_EVENT";
        string text = TextManager.Singleton.ParseAndFormat(textId, nameLink);
        return text;
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return true;
    }
}


/// <summary>
/// Mail saying a subscription item has expired, showing the item icon when the prototype exists.
/// </summary>
public class SubscriptionExpiredMail : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int iid;
    [PropertyBinder]
    public string ian;


    public SubscriptionExpiredMail()
    {
    }

    public string buildMsg()
    {
        var itemStr = string.Empty;
        var proto = GameData.getItemProto(iid);
        // An unknown iid leaves the "item" slot as an empty string.
        if (proto!=null)
            itemStr = GameRender.GetItemIcon(proto, GameRender.IconSize.MEDIUM);
        var textId = "MAIL_SUBSCRIPTION_EXPIRED";

        string text = TextManager.Singleton.ParseAndFormat(textId,
            (string key, ref string value, ref bool result) =>
            {
                result = false;
                switch (key)
                {
                case "item":
                    value = itemStr;
                    result = true;
                    break;
                }
            }
        );
        return text;
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return true;
    }
}


/// <summary>
/// Mail warning that a subscription item will expire, with its icon and the remaining time.
/// </summary>
public class SubscriptionExpiringMail : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int iid;
    [PropertyBinder]
    public string ian;
    [PropertyBinder]
    public int tm;


    public SubscriptionExpiringMail()
    {
    }

    public string buildMsg()
    {
        var itemStr = string.Empty;
        var proto = GameData.getItemProto(iid);
        if (proto != null) itemStr = GameRender.GetItemIcon(proto, GameRender.IconSize.MEDIUM);
        var timeStr=string.Empty;
        // tm is widened to long before the multiply by 1000, then converted to a time-difference
        // string.
        timeStr=Common.TextHelper.MakeTimeDiff((long)tm*1000);
        var textId="MAIL_SUBSCRIPTION_EXPIRING";
        
        string text = TextManager.Singleton.ParseAndFormat(textId,
            (string key, ref string value, ref bool result) =>
            {
                result = false;
                switch (key)
                {
                case "item":
                    value = itemStr;
                    result = true;
                    break;
                case "time":
                    value = timeStr;
                    result = true;
                    break;
                }
            }
        );
        return text;
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return true;
    }
}


/// <summary>
/// Tote reward mail showing the amount won with its currency icon.
/// </summary>
public class ToteRewardMail : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int id;
    [PropertyBinder]
    public int c;
    [PropertyBinder]
    public int a;

    public ToteRewardMail()
    {
    }

    public string buildMsg()
    {

        var textId = "TEXTID_TOTALIZATOR_MAIL_TEXT_3";

        // id is passed as an extra argument after the resolver, alongside the keyed "value"
        // placeholder.
        string text = TextManager.Singleton.ParseAndFormat(textId,
            (string key, ref string value, ref bool result) =>
            {
                result = false;
                switch (key)
                {
                case "value":
                    // The currency icon is chosen from c through ToteData, and the amount a is
                    // written before it.
                    var currency = GameRender.GetCurrencyIcon(ToteData.getCurrencyType(c), GameRender.IconSize.BIG);
                    value = a.ToString() + currency;
                    result = true;
                    break;
                }
            },
            id
        );
        return text;
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return true;
    }
}


/// <summary>
/// Mail about a donated VIP period, phrased for the donor or for the recipient.
/// </summary>
public class VipDonatedMail : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int id;
    [PropertyBinder]
    public string n;
    [PropertyBinder]
    public int tid;
    [PropertyBinder]
    public string tn;
    [PropertyBinder]
    public long until;
    /// <summary>
    /// Bound from the data key "to" rather than from the field name; expireTime is likewise bound
    /// from "et".
    /// </summary>
    [PropertyBinder("to")]
    public int token;
    [PropertyBinder("et")]
    public int expireTime;


    public VipDonatedMail()
    {
    }

    public string buildMsg()
    {
        // The day count is the item's value only when the "vip_donate" prototype exists as a
        // ClubItemProto and is an account item; otherwise it stays 0.
        var vipDonateItem = GameData.getItemProtoByName("vip_donate") as ClubItemProto;
        var daysCount = 0;
        if (vipDonateItem != null && vipDonateItem.isAccount())
            daysCount = vipDonateItem.value;
        // until is read as Unix time and shown as a day.month.year date.
        var untilTime = LogicSession.UnixTimeToDateTime(until);
        var untilTimeStr = Common.TextHelper.formatDate(untilTime, "dd.MM.yyyy");
        // As in SnowballMail, the link names the other party; the template also changes when the
        // hero is the donor.
        var nameStr = id == GameData.hero.id ? Common.Strings.BuildHeroLink(tn, tid) : Common.Strings.BuildHeroLink(n, id);
        var textId = id == GameData.hero.id ? "MAIL_VIP_DONATE_EVENT_DONATER" : "MAIL_VIP_DONATE_EVENT";
        
        string text = TextManager.Singleton.ParseAndFormat(textId,
            (string key, ref string value, ref bool result) =>
            {
                result = false;
                switch (key)
                {
                case "name":
                    value = nameStr;
                    result = true;
                    break;
                case "days":
                    value = FormattedText.getBold(daysCount.ToString());
                    result = true;
                    break;
                case "until":
                    value = FormattedText.getBold(untilTimeStr);
                    result = true;
                    break;
                }
            }
        );
        return text;
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return false;
    }

    /// <summary>
    /// A gift can be sent only for a positive token that GameData accepts as a valid VIP gift; 0 or
    /// negative returns false without a lookup.
    /// </summary>
    internal bool canSendGift()
    {
        if (token <= 0)
            return false;
        return token>0 && GameData.isValidGiftForVIP(token);
    }
}

/// <summary>
/// Mail reporting a cancelled job with its hours and pay.
/// </summary>
public class WorkCanceled : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int ws;
    [PropertyBinder]
    public int wl;
    [PropertyBinder]
    public int we;
    [PropertyBinder]
    public bool wc;

    public WorkCanceled()
    {
    }

    public string buildMsg()
    {
        var hourLabel = TextHelper.getHourLabel(wl);
        var moneyLabel = TextHelper.getMoneyLabel(we);
        // wc selects which cancellation template is used.
        var textId=wc ? "MAIL_OTHER_WORK_CANCELED" : "MAIL_OTHER_WORK_CANCELED_BY_YOU";
        // Each number is followed by its label from TextHelper, in the order hours, hour label,
        // money, money label.
        return TextManager.Singleton.ParseAndFormat(textId, wl, hourLabel, we, moneyLabel);
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return false;
    }
}

/// <summary>
/// Mail reporting a finished job with its hours and earned money, filled in the same order as
/// WorkCanceled.
/// </summary>
public class WorkFinished : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int ws;
    [PropertyBinder]
    public int wl;
    [PropertyBinder]
    public int we;

    public WorkFinished()
    {
    }

    public string buildMsg()
    {
        var hourLabel = TextHelper.getHourLabel(wl);
        var moneyLabel = TextHelper.getMoneyLabel(we);
        return TextManager.Singleton.ParseAndFormat("MAIL_OTHER_WORK_FINISHED", wl, hourLabel, we, moneyLabel);
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return false;
    }
}


/// <summary>
/// Quest mail for a battle quest, stating success or failure and, on success, the prize.
/// </summary>
public class BattleQuest : Quest
{
    [PropertyBinder]
    public int bid;
    [PropertyBinder]
    public bool wr;

    public BattleQuest()
    {
    }

    public override string buildMsg()
    {
        // An unknown qid shows "none" in bold instead of a quest name.
        QuestPrototype questData = GameData.getQuestProto(qid);
        String name = FormattedText.getBold(questData != null ? TextManager.Singleton.GetText(questData.name) : "none");
        String winLossText = TextManager.Singleton.GetText(wr ? "MAIL_BATTLE_QUEST_SUSSESS" : "MAIL_BATTLE_QUEST_FAIL");
        // The bold name is wrapped in "<nbsp0>" markers on both sides before it is inserted.
        var buff=TextManager.Singleton.ParseAndFormat("MAIL_BATTLE_QUEST_TEXT", "<nbsp0>" + name + "<nbsp0>", winLossText);
        // Only a win (wr true) adds the prize line.
        if (wr)
        {
            var prizeTextVal = prizeText();
            if (prizeTextVal != null)
            {
                // The newline goes in only when there is already text, so the prize line never
                // starts with a blank line.
                if (buff.Length > 0)
                    buff+="\n";
                buff += TextManager.Singleton.ParseAndFormat("MAIL_BATTLE_QUEST_PRIZE", prizeTextVal);
            }
        }
        return buff;
    }
}

/// <summary>
/// Base for quest mails: holds the shared reward fields and builds the prize string; its own
/// buildMsg returns null and the subclasses override it.
/// </summary>
public class Quest : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int qid;
    [PropertyBinder]
    public int money;
    [PropertyBinder]
    public int stars;
    [PropertyBinder]
    public int itm;
    [PropertyBinder]
    public int exp;
    [PropertyBinder]
    public int fame;

    public Quest()
    {
    }

    /// <summary>
    /// Joins each positive reward in the fixed order money, stars, experience, fame, item, putting
    /// " | " between entries. For money 500, exp 20 and the rest 0, the result is 500 with the
    /// money icon, " | ", then 20 with the experience icon. All zero gives an empty string.
    /// </summary>
    protected string prizeText()
    {
        string text = "";

        if (money > 0)
            text += GameRender.FormatAsMoney(money, 9) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, true);
        if (stars > 0)
        {
            // A separator is added only when something is already written, so there is never a
            // leading " | ".
            if (text.Length>0)
                text+=" | ";
            text += GameRender.FormatAsMoney(stars, 9) + GameRender.GetCurrencyIcon(GameRender.CurrencyType.STARS, true);
        }
        if (exp > 0)
        {
            if (text.Length>0)
                text+=" | ";
            text += exp.ToString() + GameRender.GetCurrencyIcon(GameRender.CurrencyType.EXP, true);
        }
        if (fame > 0)
        {
            if (text.Length>0)
                text+=" | ";
            text += fame.ToString() + GameRender.GetCurrencyIcon(GameRender.CurrencyType.GLORY, true);
        }
        if (itm > 0)
        {
            if (text.Length>0)
                text+=" | ";
            // The item entry is the item's medium icon together with its prototype name.
            var proto = GameData.getItemProto(itm);
            text += GameRender.GetItemIcon(proto, GameRender.IconSize.MEDIUM, proto.name, false);
        }
        return text;
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    /// <summary>
    /// Returns null here; BattleQuest and TextQuest supply the real text.
    /// </summary>
    public virtual String buildMsg()
    {
        return null;
    }

    public bool hasImages()
    {
        return true;
    }
}

/// <summary>
/// Quest mail for a text quest, reporting either its cancellation or its completion with the prize.
/// </summary>
public class TextQuest : Quest
{
    [PropertyBinder]
    public bool cancel;

    public TextQuest()
    {
    }

    public override String buildMsg()
    {
        TextQuestProto questData = GameData.getTextQuestProto(qid);
        String name = FormattedText.getBold(questData != null ? TextManager.Singleton.GetText(questData.name) : "none");
        var text = string.Empty;
        // A cancelled quest uses the cancel template with only the name; otherwise the name and
        // the prize string fill the completion template.
        if (cancel)
            text = TextManager.Singleton.ParseAndFormat("MAIL_TEXT_QUEST_CANCEL_TEXT", name );
        else
            text = TextManager.Singleton.ParseAndFormat("MAIL_TEXT_QUEST_TEXT", name, prizeText());
        return text;
    }
}

/// <summary>
/// Mail reporting the end of a war between two groups, with the winner and a composed reward line.
/// </summary>
public class WarFinishMail : AbstractData, IMailBuilder
{
    [PropertyBinder]
    public int wid;

    [PropertyBinder]
    public int gid;

    [PropertyBinder]
    public string gn;

    [PropertyBinder]
    public int wgid;

    [PropertyBinder]
    public string wgn;

    [PropertyBinder]
    public bool win;

    [PropertyBinder]
    public int m;

    [PropertyBinder]
    public int c;

    [PropertyBinder]
    public int gbc;

    [PropertyBinder]
    public int hbc;

    public WarFinishMail()
    { }

    public string buildMsg()
    {
        // win is taken from the point of view of the group gid: true picks (gn, gid) as the
        // winner, false picks (wgn, wgid).
        var wgidwin = win ? gid : wgid;
        var wgnwin = win ? gn : wgn;

        // The template gets three group links: the group, the opposing group and the winner.
        string buff = TextManager.Singleton.ParseAndFormat("MAIL_WAR_FINISH", Common.Strings.BuildGroupLink(gn, gid), Common.Strings.BuildGroupLink(wgn, wgid), Common.Strings.BuildGroupLink(wgnwin, wgidwin));
        var rew_m = m;
        // War points are c minus the two bonus parts gbc and hbc. For c = 50, gbc = 10 and hbc =
        // 5, rew_wp = 35.
        var rew_wp = c - gbc - hbc;
        var rew_gc = gbc;
        var rew_hc = hbc;

        var icon = GameRender.GetCurrencyIcon(GameRender.CurrencyType.WARPOINT, true);
        var rew_m_str = rew_m > 0 ? rew_m.ToString()+GameRender.GetCurrencyIcon(GameRender.CurrencyType.MONEY, true) : string.Empty;
        var rew_str = rew_wp > 0 ? rew_wp.ToString() + icon : string.Empty;
        // Money and war points are joined with " | " only when both are present.
        if (!string.IsNullOrEmpty(rew_str))
            rew_m_str = rew_m_str + (!string.IsNullOrEmpty(rew_m_str) ? " | " : string.Empty) + rew_str;

        var rew_gc_str = rew_gc > 0 ? rew_gc.ToString() + icon : string.Empty;
        if (!string.IsNullOrEmpty(rew_gc_str))
        {
            var sep = string.Empty;
            // The group bonus is joined with " +" when war points came before it, and with " | "
            // when only money did. For m = 100, c = 10, gbc = 10, the war points are 0, giving
            // "100<money> | 10<icon>" followed by the extra-reward text.
            if (!string.IsNullOrEmpty(rew_m_str))
                sep = !string.IsNullOrEmpty(rew_str) ? " +" : " | ";
            rew_m_str = rew_m_str + sep + rew_gc_str + "  " + TextManager.Singleton.GetText("MAIL_WAR_FINISH_REWARD_EXTRA");
        }

        var rew_hc_str = rew_hc > 0 ? rew_hc + icon : string.Empty;
        if (!string.IsNullOrEmpty(rew_hc_str))
        {
            var sep = string.Empty;
            if (!string.IsNullOrEmpty(rew_m_str))
                sep = !string.IsNullOrEmpty(rew_str) || !string.IsNullOrEmpty(rew_gc_str) ? " +" : " | ";
            rew_m_str = rew_m_str + sep + rew_hc_str + "  " + TextManager.Singleton.GetText("MAIL_WAR_FINISH_REWARD_EXTRA_CAR");
        }

        // The reward section is appended after a "<br=20>" break only when some part is non-empty;
        // with all amounts 0 the mail holds just the war-finish line.
        if (!string.IsNullOrEmpty(rew_m_str))
            buff = buff + "<br=20>" + TextManager.Singleton.ParseAndFormat("MAIL_WAR_FINISH_REWARD", rew_m_str);
        return buff;
    }

    public List<Logic.ProtocolModels.ItemProtocolModel> getItems()
    {
        return null;
    }

    public bool hasImages()
    {
        return true;
    }
}

}
