/*
 * Builds rich-text markup strings for the GUI: image tags for currency, item, ability, style and
 * quest-resource icons, and cost and reward strings that pair formatted numbers with those icons.
 * Most overloads only fill in defaults and funnel into a few full methods. GetCurrencyIconPath
 * resolves a texture path, GetCurrencyIcon wraps it in an image tag, and getColoredCost formats a
 * number and appends that tag. The price and reward builders call these once per currency field in
 * a fixed order. Static state is shared by every caller: a per-currency cache of whether a huge
 * icon texture exists, and the customizer that initializeEquipCustomizer creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Geom2d;
using Gui;
using Common;
using Units;
using UnityEngine;
using Logic.ProtocolModels;
using Storage;
using Logic.Group;

namespace Logic
{
    /// <summary>
    /// Static holder with no instances, so the huge-icon cache and the customizer are process-wide
    /// and shared by every screen that calls in.
    /// </summary>
    public static class GameRender
    {
        /// <summary>
        /// Prefix for currency and style icon paths; it ends in a slash so relative names such as
        /// ICON_STAR join directly, giving "textures/common/icons/icon_star".
        /// </summary>
        public static string COMMON_TEXTURE_PATH = "textures/common/";

        /// <summary>
        /// Sprite sheet read by MakeGroupBonusIconString with rows=3, so a frame number picks one
        /// cell of the sheet.
        /// </summary>
        public static string GROUP_BONUS_IMAGE = "Textures/RegionInfo/group_bonus";
        public static Size GROUP_BONUS_IMAGE_SIZE = new Size(84, 80);

        /// <summary>
        /// Each member carries an explicit number; GetCurrencyIconPath switches on the member to
        /// pick an icon name, and the reward builders map reward fields onto these members.
        /// </summary>
        public enum CurrencyType
        {
            MONEY = 0, 
            STARS = 1, 
            RUBY = 2, 
            SPIRIT = 3, 
            CELLS = 4, 
            FIGHTS = 5, 
            TOKEN = 6, 
            EXP = 7, 
            GLORY = 8,
            INFLUENCE = 9,
            ENERGY = 10,
            WARPOINT = 11,
            MECHPOINT = 12,
            ADS1 = 13,
            ADS2 = 14,
            ADS3 = 15,
            ATOMIC = 16,
            BALL = 17
        }

        /// <summary>
        /// Picks the postfix for currency and style texture names, and the pixel height in
        /// GetItemIconSize (SMALL 48, MEDIUM 60, BIG 120, HUGE 160).
        /// </summary>
        public enum IconSize
        {
            SMALL,
            MEDIUM,
            BIG,
            HUGE
        }

        /// <summary>
        /// Numbering starts at 1; GetStyleIcon maps each of the four members to its own icon name.
        /// </summary>
        public enum StyleType
        {
            STYLE_ROCK = 1,
            STYLE_KARAOKE = 2,
            STYLE_RAP = 3,
            STYLE_GLAMOUR = 4
        }

        /// <summary>
        /// Appended after the icon name, so STARS at BIG gives
        /// "textures/common/icons/icon_star_big".
        /// </summary>
        public static string BIG_ICON_POSTFIX = "_big";
        public static string SMALL_ICON_POSTFIX = "_small";
        public static string MEDIUM_ICON_POSTFIX = "_medium";
        public static string HUGE_ICON_POSTFIX = "_huge";
        public static string ICON_EXP = "icons/icon_xp";
        public static string ICON_GLORY = "icons/icon_glory";
        public static string ICON_INFLUENCE = "icons/icon_influence";
        public static string ICON_ENERGY = "icons/icon_energy";
        public static string ICON_STAR = "icons/icon_star";
        public static string ICON_RUBY = "icons/icon_rubin";
        public static string ICON_MONEY = "icons/icon_money";
        public static string ICON_CELL = "icons/icon_cell";
        public static string ICON_FIGHT = "icons/icon_fight";
        public static string ICON_TOKEN = "icons/icon_token";
        public static string ICON_WARPOINT = "icons/icon_warpoint";
        public static string ICON_MECHPOINTS = "icons/icon_torn";
        public static string ICON_ADS1 = "icons/icon_kittis";
        public static string ICON_ADS2 = "icons/icon_oil";
        public static string ICON_ADS3 = "icons/currency";
        public static string ICON_BALL = "icons/icon_ball";
        public static string ICON_STYLE_ROCK = "icons/icon_rock";
        public static string ICON_STYLE_KARAOKE = "icons/icon_karaoke";
        public static string ICON_STYLE_RAP = "icons/icon_rap";
        public static string ICON_STYLE_GLAMOUR = "icons/icon_glamour";
        public static string BTN_PLUS = "buttons/button_plus";
        public static string IMAGE_LOCK = "image_lock";
        /// <summary>
        /// Appended after the size postfix, so a locked small ruby icon resolves to
        /// "textures/common/icons/icon_rubin_small_lock".
        /// </summary>
        public static string LOCKED_ICON_POSTFIX = "_lock";

        /// <summary>
        /// Maps a currency to whether its "_huge" texture was found; filled lazily by
        /// _hasHugeIconTexture, stores misses as well as hits, and is never cleared in this class.
        /// </summary>
        private static Dictionary<CurrencyType, bool> _exceptedHugeIcons = new Dictionary<CurrencyType, bool>();

        /// <summary>
        /// Folder prefix used by createQuestResourceIcon.
        /// </summary>
        public static string TASK_QUESTS_RESOURCES_PATH = "textures/taskquests/resources/";

        /// <summary>
        /// Stays null until initializeEquipCustomizer is enumerated; the private setter means only
        /// that method assigns it here.
        /// </summary>
        public static UnitCustomizer customizer { get; private set; }

        /// <summary>
        /// Example: frame 2 gives "&lt;image=Textures/RegionInfo/group_bonus rows=3 frame=2
        /// extend_height=true&gt;".
        /// </summary>
        public static string MakeGroupBonusIconString(uint frame)
        {
            return "<image=" + GROUP_BONUS_IMAGE + " rows=3 frame=" + frame + " extend_height=true>";
        }

        /// <summary>
        /// Coroutine: the UnitCustomizer is built on the first MoveNext, before the single yield,
        /// so customizer stays unset until whoever runs the enumerator advances it once.
        /// </summary>
        public static IEnumerator initializeEquipCustomizer(XmlNode equipData)
        {
            customizer = new UnitCustomizer(equipData);
            yield return null;
        }

        /// <summary>
        /// Chains to the four-argument overload with defaults BIG, no explicit size and
        /// extendHeight false.
        /// </summary>
        public static string GetCurrencyIcon(CurrencyType rewardType)
        {
            return GetCurrencyIcon(rewardType, false);
        }

        public static string GetCurrencyIcon(CurrencyType rewardType, bool extendHeight)
        {
            return GetCurrencyIcon(rewardType, Size.Empty, extendHeight);
        }

        public static string GetCurrencyIcon(CurrencyType rewardType, Size size)
        {
            return GetCurrencyIcon(rewardType, size, false);
        }

        /// <summary>
        /// Passing only a Size forces IconSize.BIG for the texture choice.
        /// </summary>
        public static string GetCurrencyIcon(CurrencyType rewardType, Size size, bool extendHeight)
        {
            return GetCurrencyIcon(rewardType, IconSize.BIG, size, extendHeight);
        }

        public static string GetCurrencyIcon(CurrencyType rewardType, IconSize iconSize)
        {
            return GetCurrencyIcon(rewardType, iconSize, false);
        }
            
        /// <summary>
        /// Same chain with the caller's size tier but no explicit pixel dimensions.
        /// </summary>
        public static string GetCurrencyIcon(CurrencyType rewardType, IconSize iconSize, bool extendHeight)
        {
            return GetCurrencyIcon(rewardType, iconSize, Size.Empty, extendHeight);
        }

        /// <summary>
        /// Defaults to BIG and not locked.
        /// </summary>
        public static string GetCurrencyIconPath(CurrencyType rewardType)
        {
            return GetCurrencyIconPath(rewardType, IconSize.BIG);
        }

        public static string GetCurrencyIconPath(CurrencyType rewardType, IconSize iconSize)
        {
            return GetCurrencyIconPath(rewardType, iconSize, false);
        }

        /// <summary>
        /// Result is COMMON_TEXTURE_PATH, then the icon name, then the size postfix, then "_lock"
        /// when locked; for example RUBY, SMALL, locked gives
        /// "textures/common/icons/icon_rubin_small_lock".
        /// </summary>
        public static string GetCurrencyIconPath(CurrencyType rewardType, IconSize iconSize, bool locked)
        {
            string result = COMMON_TEXTURE_PATH;

            switch (rewardType)
            {
                case CurrencyType.STARS:
                    result += ICON_STAR;
                    break;

                case CurrencyType.MONEY:
                    result += ICON_MONEY;
                    break;

                case CurrencyType.RUBY:
                    result += ICON_RUBY;
                    break;

                case CurrencyType.CELLS:
                    result += ICON_CELL;
                    break;

                case CurrencyType.FIGHTS:
                    result += ICON_FIGHT;
                    break;

                case CurrencyType.TOKEN:
                    result += ICON_TOKEN;
                    break;

                case CurrencyType.EXP:
                    result += ICON_EXP;
                    break;

                case CurrencyType.INFLUENCE:
                    result += ICON_INFLUENCE;
                    break;
                    
                case CurrencyType.GLORY:
                    result += ICON_GLORY;
                    break;

                case CurrencyType.ENERGY:
                    result += ICON_ENERGY;
                    break;
                    
                case CurrencyType.WARPOINT:
                    result += ICON_WARPOINT;
                    break;

                case CurrencyType.MECHPOINT:
                    result += ICON_MECHPOINTS;
                    break;
                    
                case CurrencyType.ADS1:
                    result += ICON_ADS1;
                    break;

                case CurrencyType.ADS2:
                    result += ICON_ADS2;
                    break;

                case CurrencyType.ADS3:
                    result += ICON_ADS3;
                    break;

                case CurrencyType.BALL:
                    result += ICON_BALL;
                    break;
            }

            string extension = string.Empty;

            // HUGE shares the BIG branch: it tries "_huge", keeps it by breaking out when the
            // texture is known to exist, and otherwise falls through to "_big"; BIG goes straight
            // to "_big".
            switch (iconSize)
            {
                case IconSize.BIG:
                case IconSize.HUGE:
                    if (iconSize == IconSize.HUGE)
                    {
                        extension = HUGE_ICON_POSTFIX;
                        // The existence check is cached per currency, so the resource lookup and
                        // any error log happen at most once for each currency.
                        if (_hasHugeIconTexture(rewardType, result + extension))
                        {
                            break;
                        }
                    }
                    extension = BIG_ICON_POSTFIX;
                    break;

                case IconSize.SMALL:
                    extension = SMALL_ICON_POSTFIX;
                    break;

                case IconSize.MEDIUM:
                    extension = MEDIUM_ICON_POSTFIX;
                    break;

                // Reached only by values outside the four named sizes, such as an int cast to
                // IconSize; these get the big texture.
                default:
                    extension = BIG_ICON_POSTFIX;
                    break;
            }
            // Applied after any HUGE-to-BIG fallback, so a locked huge request without a huge
            // texture ends in "_big_lock".
            if (locked)
            {
                extension += LOCKED_ICON_POSTFIX;
            }

            return result + extension;
        }

        /// <summary>
        /// Returns the cached answer when one exists; otherwise asks the resource manager through
        /// hasImage, caches the answer whether true or false, and logs an error only on that first
        /// miss. The key is the currency alone, so path is read only on the first call for a given
        /// currency.
        /// </summary>
        private static bool _hasHugeIconTexture(CurrencyType currType, string path)
        {
            bool hasHugeImage = false;
            if (_exceptedHugeIcons.TryGetValue(currType, out hasHugeImage))
            {
                return hasHugeImage;
            }
            hasHugeImage = hasImage(path);
            // Add is reached only after TryGetValue missed, so the key is absent and Add does not
            // throw for a duplicate.
            _exceptedHugeIcons.Add(currType, hasHugeImage);

            if (!hasHugeImage)
            {
                Debug.LogError("Image \"" + path + "\" not found!");
            }

            return hasHugeImage;
        }
        
        public static string GetCurrencyIcon(CurrencyType rewardType, IconSize iconSize, Size size)
        {
            return GetCurrencyIcon(rewardType, iconSize, size, false);
        }

        /// <summary>
        /// Wraps the path in "&lt;nbsp0&gt;&lt;image=...&gt;&lt;nbsp0&gt;"; height and width
        /// attributes appear only when non-zero, and extend_height is written with bool.ToString,
        /// so it reads True or False. This path is never the locked variant.
        /// </summary>
        public static string GetCurrencyIcon(CurrencyType rewardType, IconSize iconSize, Size size, bool extendHeight)
        {
            string result = "<nbsp0><image=";

            // Example: MONEY, SMALL, height 24, width 0, extendHeight false gives
            // "<nbsp0><image=textures/common/icons/icon_money_small height=24
            // extend_height=False><nbsp0>".
            result += GetCurrencyIconPath(rewardType, iconSize) + (!(size.Height != 0) ? string.Empty : " height=" + size.Height) + (!(size.Width != 0) ? string.Empty : " width=" + size.Width) + 
                " extend_height=" + extendHeight + ">" + "<nbsp0>";

            return result;
        }

        /// <summary>
        /// Uses val as its own limit, so a positive value never counts as above the limit and only
        /// negative values get colored.
        /// </summary>
        public static string getCost(int val, CurrencyType iconType, IconSize iconSize)
        {
            return getCost(val, iconType, iconSize, false, false);
        }

        public static string getCost(int val, CurrencyType iconType, IconSize iconSize, bool extendHeight, bool showZero = false)
        {
            return getColoredCost(val, val, iconType, iconSize, extendHeight, showZero);
        }
        
        public static string getColoredCost(int val, int limitVal, CurrencyType iconType, IconSize iconSize)
        {
            return getColoredCost(val, limitVal, iconType, iconSize, false, false);
        }

        /// <summary>
        /// Fills in money formatting and the color 0xFF0000 for values that are negative or above
        /// limitVal.
        /// </summary>
        public static string getColoredCost(int val, int limitVal, CurrencyType iconType, IconSize iconSize, bool extendHeight, bool showZero)
        {
            return getColoredCost(val, limitVal, iconType, iconSize, true, 0xFF0000, extendHeight, showZero);
        }
        
        public static string getColoredCost(int val, int limitVal, CurrencyType iconType, IconSize iconSize, bool formatAsMoney, uint reqColor)
        {
            return getColoredCost(val, limitVal, iconType, iconSize, formatAsMoney, reqColor, false, false);
        }

        public static string getColoredCost(int val, int limitVal, CurrencyType iconType, IconSize iconSize, bool formatAsMoney, uint reqColor,
            bool extendHeight, bool showZero)
        {
            return getColoredCost(val, limitVal, iconType, iconSize, formatAsMoney, true, reqColor, extendHeight, showZero);
        }

        /// <summary>
        /// Returns an empty string when val is 0, unless showZero is set. Otherwise it formats the
        /// number, colors it with reqColor when colored is true and val is negative or above
        /// limitVal, then appends the currency icon. Example: val 1500, limit 1000, money format
        /// gives "1&lt;nbsp&gt;500" wrapped in reqColor, followed by the icon tag.
        /// </summary>
        public static string getColoredCost(int val, int limitVal, CurrencyType iconType, IconSize iconSize, bool formatAsMoney, bool colored, uint reqColor, 
            bool  extendHeight = false, bool showZero = false)
        {
            string result = string.Empty;

            // Equivalent to val != 0 || showZero; the extra val == 0 test changes nothing.
            if (val != 0 || showZero && val == 0)
            {
                // All callers here that choose money formatting pass a maxLength of 9, so long
                // values shrink to a K or M suffix.
                result = !formatAsMoney ? val.ToString() : FormatAsMoney(val, 9);

                if (val < 0 || val > limitVal)
                {
                    if (colored)
                    {
                        result = Gui.FormattedText.getColored(result, reqColor);
                    }
                }

                // The icon never carries explicit pixel dimensions; only the size tier and
                // extendHeight reach it.
                result += GetCurrencyIcon(iconType, iconSize, extendHeight);
            }

            return result;
        }

        /// <summary>
        /// Like getColoredCost, but the amount is always struck through and colored, whatever its
        /// value, and the icon is added only when showIcon is set.
        /// </summary>
        public static string getStrikedCost(int val, CurrencyType iconType, IconSize iconSize, bool formatAsMoney, uint reqColor, 
            bool extendHeight, bool showZero, bool showIcon)
        {
            string result = string.Empty;

            if (val != 0 || showZero && val == 0)
            {
                result = !formatAsMoney ? val.ToString() : FormatAsMoney(val, 9);
                result = Gui.FormattedText.getColored(Gui.FormattedText.getStrike(result, 0.1f, 0), reqColor);

				if( showIcon )
                	result += GetCurrencyIcon(iconType, iconSize, extendHeight);
            }

            return result;
        }

        public static string BuildItemPriceDiscount(IItemPrice priceData, IItemPrice defaultPrice, HeroData hero, IconSize size, uint reqColor = 0xFF0000)
        {
            return BuildItemPriceDiscount(priceData, defaultPrice, hero, size, reqColor, false);
        }

        /// <summary>
        /// Returns empty when priceData or hero is null; defaultPrice is dereferenced without a
        /// check and must be non-null. The old price comes first, struck through per currency, then
        /// a separator, then the current price, colored where it exceeds the hero's balance. The
        /// order of currencies is money, stars, rubies, then the three ads currencies.
        /// </summary>
        public static string BuildItemPriceDiscount(IItemPrice priceData, IItemPrice defaultPrice, HeroData hero, IconSize size, uint reqColor, 
            bool extendHeight)
        {
            string result = string.Empty;

            if (priceData == null)
            {
                return result;
            }

            if (hero == null)
            {
                return result;
            }

            // A struck old amount shows its icon only when the current price has none of that
            // currency, so a currency that is still charged shows its icon once, after the new
            // amount; zero old amounts produce nothing because showZero is false.
            result += getStrikedCost(defaultPrice.Money(), CurrencyType.MONEY, size, true, reqColor, extendHeight, false, priceData.Money() == 0);
            result += getStrikedCost(defaultPrice.Stars(), CurrencyType.STARS, size, true, reqColor, extendHeight, false, priceData.Stars() == 0);
            result += getStrikedCost(defaultPrice.Reals(), CurrencyType.RUBY, size, true, reqColor, extendHeight, false, priceData.Reals() == 0);
            result += getStrikedCost(defaultPrice.Ads1(), CurrencyType.ADS1, size, true, reqColor, extendHeight, false, priceData.Ads1() == 0);
            result += getStrikedCost(defaultPrice.Ads2(), CurrencyType.ADS2, size, true, reqColor, extendHeight, false, priceData.Ads2() == 0);
            result += getStrikedCost(defaultPrice.Ads3(), CurrencyType.ADS3, size, true, reqColor, extendHeight, false, priceData.Ads3() == 0);

			// The separator is added only when some old amount was written, so a price with no old
			// amounts starts directly with the current one.
			if( !string.IsNullOrEmpty( result ) )
				result += "<nbsp>";
			
            // The colored flag is hero.isInited(), so when that returns false no amount is marked
            // even if it exceeds the balance.
            result += getColoredCost(priceData.Money(), hero.money, CurrencyType.MONEY, size, true, hero.isInited(), reqColor, extendHeight, false);
            result += getColoredCost(priceData.Stars(), hero.stars, CurrencyType.STARS, size, true, hero.isInited(), reqColor, extendHeight, false);
            result += getColoredCost(priceData.Reals(), hero.reals, CurrencyType.RUBY, size, true, hero.isInited(), reqColor, extendHeight, false);
            result += getColoredCost(priceData.Ads1(), hero.ads1, CurrencyType.ADS1, size, true, hero.isInited(), reqColor, extendHeight, false);
            result += getColoredCost(priceData.Ads2(), hero.ads2, CurrencyType.ADS2, size, true, hero.isInited(), reqColor, extendHeight, false);
            result += getColoredCost(priceData.Ads3(), hero.ads3, CurrencyType.ADS3, size, true, hero.isInited(), reqColor, extendHeight, false);

			// "-" appears only when every old and current amount was zero.
			if( string.IsNullOrEmpty( result ) )
                result = "-";
            
            return result;
        }

        /// <summary>
        /// Passes reqColor 0, so amounts above the balance are wrapped in color 0 rather than the
        /// 0xFF0000 used by the cost helpers.
        /// </summary>
        public static string BuildItemPrice(IItemPrice priceData, HeroData hero, IconSize size)
        {
            return BuildItemPrice(priceData, hero, size, 0);
        }
        
        public static string BuildItemPrice(IItemPrice priceData, HeroData hero, IconSize size, uint reqColor)
        {
            return BuildItemPrice(priceData, hero, size, reqColor, false, false);
        }

        /// <summary>
        /// Writes only currencies with a positive amount, in the order money, stars, rubies, ads1
        /// to ads3. Because each amount is above zero, showZero has no effect here. A null hero
        /// gives a limit of 0 and turns coloring off, so nothing is marked.
        /// </summary>
        public static string BuildItemPrice(IItemPrice priceData, HeroData hero, IconSize size, uint reqColor, bool extendHeight, bool showZero)
        {
            string result = string.Empty;

            if (priceData == null)
            {
                return result;
            }

            if (priceData.Money() > 0)
            {
                result += getColoredCost(priceData.Money(), hero == null ? 0 : hero.money, CurrencyType.MONEY, size, true, hero != null && hero.isInited(),
                    reqColor, extendHeight, showZero);
            }
            if (priceData.Stars() > 0)
            {
                result += getColoredCost(priceData.Stars(), hero == null ? 0 : hero.stars, CurrencyType.STARS, size, true, hero != null && hero.isInited(),
                    reqColor, extendHeight, showZero);
            }
            if (priceData.Reals() > 0)
            {
                result += getColoredCost(priceData.Reals(), hero == null ? 0 : hero.reals, CurrencyType.RUBY, size, true, hero != null && hero.isInited(),
                    reqColor, extendHeight, showZero);
            }
            if (priceData.Ads1() > 0)
            {
                result += getColoredCost(priceData.Ads1(), hero == null ? 0 : hero.ads1, CurrencyType.ADS1, size, true, hero != null && hero.isInited(),
                    reqColor, extendHeight, showZero);
            }
            if (priceData.Ads2() > 0)
            {
                result += getColoredCost(priceData.Ads2(), hero == null ? 0 : hero.ads2, CurrencyType.ADS2, size, true, hero != null && hero.isInited(),
                    reqColor, extendHeight, showZero);
            }
            if (priceData.Ads3() > 0)
            {
                result += getColoredCost(priceData.Ads3(), hero == null ? 0 : hero.ads3, CurrencyType.ADS3, size, true, hero != null && hero.isInited(),
                    reqColor, extendHeight, showZero);
            }

            // An empty result means the price had no positive amount, which is shown as "-".
            if (string.IsNullOrEmpty(result))
                result = "-";
            
            return result;
        }

        /// <summary>
        /// Forwards data.proto to another BuildHeroCurrency overload and shows "-" for a null
        /// ShopData.
        /// </summary>
        public static string BuildHeroCurrency(ShopData data, HeroData heroData, IconSize iconSize, bool extendHeight, bool showZero)
        {
            if (data != null)
            {
                return BuildHeroCurrency(data.proto, heroData, iconSize, extendHeight, showZero);
            }
            
            return "-";
        }
        
        /// <summary>
        /// heroData is ignored; a non-null shop always shows MusBoxForm.coins with the TOKEN icon,
        /// uncolored.
        /// </summary>
        public static string BuildHeroCurrency(MusBoxShopData data, HeroData heroData, IconSize iconSize, bool extendHeight, bool showZero)
        {
            if (data != null)
            {
                return getColoredCost(MusBoxForm.coins, MusBoxForm.coins, CurrencyType.TOKEN, iconSize, true, false, 0, extendHeight, showZero);
            }
            
            return "-";
        }
        
        /// <summary>
        /// Shows the hero's balance in only one currency: the first that the price uses, checked in
        /// the order money, stars, rubies, ads1 to ads3. The balance is uncolored because colored
        /// is false. A zero balance with showZero false yields an empty string rather than "-". "-"
        /// is returned when priceData or heroData is null or the price has no positive amount.
        /// </summary>
        public static string BuildHeroCurrency(IItemPrice priceData, HeroData heroData, IconSize iconSize, bool extendHeight, bool showZero)
        {   
            if (priceData != null)
            {
                if (heroData != null)
                {
                    if (priceData.Money() > 0)
                    {
                        return getColoredCost(heroData.money, heroData.money, CurrencyType.MONEY, iconSize, true, false, 0, 
                            extendHeight, showZero);
                    }
                    if (priceData.Stars() > 0)
                    {
                        return getColoredCost(heroData.stars, heroData.stars, CurrencyType.STARS, iconSize, true, false, 0, 
                            extendHeight, showZero);
                    }
                    if (priceData.Reals() > 0)
                    {
                        return getColoredCost(heroData.reals, heroData.reals, CurrencyType.RUBY, iconSize, true, false, 0, 
                            extendHeight, showZero);
                    }
                    if (priceData.Ads1() > 0)
                    {
                        return getColoredCost(heroData.ads1, heroData.ads1, CurrencyType.ADS1, iconSize, true, false, 0, 
                            extendHeight, showZero);
                    }
                    if (priceData.Ads2() > 0)
                    {
                        return getColoredCost(heroData.ads2, heroData.ads2, CurrencyType.ADS2, iconSize, true, false, 0, 
                            extendHeight, showZero);
                    }
                    if (priceData.Ads3() > 0)
                    {
                        return getColoredCost(heroData.ads3, heroData.ads3, CurrencyType.ADS3, iconSize, true, false, 0, 
                            extendHeight, showZero);
                    }
                }
            }
            
            return "-";
        }
        
        /// <summary>
        /// Example: resId "sword" returns "textures/items/sword_big" when the resource manager has
        /// that image, otherwise "textures/items/sword".
        /// </summary>
        public static string GetItemIconTagBig(string resId)
        {
            string res = GetItemIconTag(resId);
            return !hasImage(res + BIG_ICON_POSTFIX) ? res : res + BIG_ICON_POSTFIX;
        }
        
        /// <summary>
        /// Returns a bare texture path, not an image tag.
        /// </summary>
        public static string GetItemIconTag(string resId)
        {
            return "textures/items/" + resId;
        }
        
        /// <summary>
        /// Each call queries the resource manager directly; only huge currency icons go through the
        /// cache.
        /// </summary>
        public static bool hasImage(string resId)
        {
            return Gui.ResourceManager.Singleton.HasImage(resId);
        }

        /// <summary>
        /// The MEDIUM default resolves to a height of 60.
        /// </summary>
        public static string GetItemIcon(ItemProto proto, IconSize itemSize = IconSize.MEDIUM)
        {
            return GetItemIcon(proto, itemSize, null, false); 
        }
        
        public static string GetItemIcon(ItemProto proto, IconSize itemSize, string name, bool isCustomText = false)
        {
            int iconSize = GetItemIconSize(itemSize);

            return GetItemIcon(proto, iconSize, name, isCustomText);
        }

        /// <summary>
        /// Any value outside the four named sizes keeps -1, which tells GetItemIcon to write no
        /// size attributes.
        /// </summary>
        public static int GetItemIconSize(IconSize itemSize)
        {
            int iconSize = -1;

            switch (itemSize)
            {
                case IconSize.HUGE:
                    iconSize = 160;
                    break;
                case IconSize.BIG:
                    iconSize = 120;
                    break;
                case IconSize.MEDIUM:
                    iconSize = 60;
                    break;
                case IconSize.SMALL:
                    iconSize = 48;
                    break;
            }

            return iconSize;
        }

        public static string GetItemIcon(ItemProto proto, int itemSize)
        {
            return GetItemIcon(proto, itemSize, null, false);
        }
        
        /// <summary>
        /// Produces "&lt;meta=hint data=ID&gt;&lt;image=textures/items/RES aspect=1 height=N&gt;
        /// NAME&lt;/meta&gt;", so the whole icon and name form one hint region keyed by the item
        /// id. proto must be non-null.
        /// </summary>
        public static string GetItemIcon(ItemProto proto, int itemSize, string name, bool isCustomText)
        {
            string result = "<meta=hint data=" + proto.id + "><image=textures/items/" + proto.resId;
            
            // -1 means no size was chosen; the image then has no aspect or height attribute.
            if (itemSize != -1)
            {
                result += " aspect=1 height=" + itemSize;
            }
            
            result += ">";
            if (!string.IsNullOrEmpty(name))
            {
                // A non-custom name is treated as a text key, localized through TextManager and
                // colored 0x8800; a custom name is inserted as given.
                if (!isCustomText)
                {
                    result += " " + FormattedText.getColored(TextManager.Singleton.GetText(name), 0x8800);
                }
                else
                {
                    result += " " + name;
                }
            }

            result += "</meta>";

            return result;
        }

        /// <summary>
        /// Returns null, not an empty string, for a null or empty shortName, so callers that
        /// concatenate or test the result need to expect null.
        /// </summary>
        public static string GetAbilityIcon(string shortName)
        {
            if (string.IsNullOrEmpty(shortName))
            {
                return null;
            }
            
            string result = "<image=textures/abilities/" + shortName;
            
            result += ">";

            return result;
        }

        /// <summary>
        /// Unlike currency icons, HUGE takes "_huge" directly with no existence check or fallback;
        /// for example ROCK at BIG gives "&lt;image=textures/common/icons/icon_rock_big&gt;".
        /// </summary>
        public static string GetStyleIcon(StyleType styleType, IconSize size)
        {
            string result = "<image=" + COMMON_TEXTURE_PATH;

            string extension;

            switch (size)
            {
                case IconSize.BIG:
                    extension = BIG_ICON_POSTFIX;
                    break;

                case IconSize.HUGE:
                    extension = HUGE_ICON_POSTFIX;
                    break;

                case IconSize.SMALL:
                    extension = SMALL_ICON_POSTFIX;
                    break;

                case IconSize.MEDIUM:
                    extension = MEDIUM_ICON_POSTFIX;
                    break;

                default:
                    extension = BIG_ICON_POSTFIX;
                    break;
            }
            
            switch (styleType)
            {
                case StyleType.STYLE_ROCK:
                    result += ICON_STYLE_ROCK;
                    break;
                case StyleType.STYLE_KARAOKE:
                    result += ICON_STYLE_KARAOKE;
                    break;
                case StyleType.STYLE_RAP:
                    result += ICON_STYLE_RAP;
                    break;
                case StyleType.STYLE_GLAMOUR:
                    result += ICON_STYLE_GLAMOUR;
                    break;
            }

            result += extension + ">";

            return result;
        }

        public static string getColoredReward(int val, CurrencyType iconType, IconSize iconSize)
        {
            return getColoredReward(val, iconType, iconSize, false);
        }
        
        public static string getColoredReward(int val, CurrencyType iconType, IconSize iconSize, bool formatAsMoney)
        {
            return getColoredReward(val, iconType, iconSize, false, false);
        }

        /// <summary>
        /// The limit is int.MaxValue, so no positive value is over it; only negative rewards get
        /// the 0x80FF81 color, and a zero reward returns an empty string.
        /// </summary>
        public static string getColoredReward(int val, CurrencyType iconType, IconSize iconSize, bool formatAsMoney, 
            bool extendHeight)
        {
            return getColoredCost(val, int.MaxValue, iconType, iconSize, formatAsMoney, 0x80FF81, extendHeight, false);
        }

        public static string buildRewardIcons(RewardData rewardData, IconSize iconSize, string delimiter)
        {
            return buildRewardIcons(rewardData, iconSize, delimiter, false);
        }

        /// <summary>
        /// Concatenates every non-zero reward field in a fixed order, with money and rubies
        /// formatted as money and the rest as plain numbers. rewardData must be non-null. Example:
        /// money 2500, exp 10, delimiter ", " gives "2&lt;nbsp&gt;500" plus its icon, then ", ",
        /// then "10" plus its icon.
        /// </summary>
        public static string buildRewardIcons(RewardData rewardData, IconSize iconSize, string delimiter, bool extendHeight)
        {
            string icons = string.Empty;

            if (rewardData.money != 0)
            {
                // The length test puts the delimiter only between entries, never before the first.
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.money, CurrencyType.MONEY, iconSize, true, extendHeight);
            }
            if (rewardData.stars != 0)
            {
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.stars, CurrencyType.STARS, iconSize, false, extendHeight);
            }
            if (rewardData.reals != 0)
            {
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.reals, CurrencyType.RUBY, iconSize, true, extendHeight);
            }
            if (rewardData.stcl != 0)
            {
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.stcl, CurrencyType.CELLS, iconSize, false, extendHeight);
            }
            if (rewardData.ads1 != 0)
            {
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.ads1, CurrencyType.ADS1, iconSize, false, extendHeight);
            }
            if (rewardData.ads2 != 0)
            {
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.ads2, CurrencyType.ADS2, iconSize, false, extendHeight);
            }
            if (rewardData.ads3 != 0)
            {
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.ads3, CurrencyType.ADS3, iconSize, false, extendHeight);
            }
            if (rewardData.fame != 0)
            {
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.fame, CurrencyType.GLORY, iconSize, false, extendHeight);
            }
            if (rewardData.exp != 0)
            {
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.exp, CurrencyType.EXP, iconSize, false, extendHeight);
            }
            if (rewardData.inf != 0)
            {
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.inf, CurrencyType.INFLUENCE, iconSize, false, extendHeight);
            }
            if (rewardData.wcoins != 0)
            {
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.wcoins, CurrencyType.WARPOINT, iconSize, false, extendHeight);
            }
            if (rewardData.mmbcoin != 0)
            {
                if (icons.Length > 0)
                {
                    icons += delimiter;
                }
                icons += GameRender.getColoredReward(rewardData.mmbcoin, CurrencyType.MECHPOINT, iconSize, false, extendHeight);
            }
            return icons;
        }
        
        /// <summary>
        /// One line of a reward display: text, an image path and a count, with item set only for
        /// item rewards, which is what isItem reports.
        /// </summary>
        public class RewardEffectDesc
        {
            public bool isItem
            {
                get{ return item != null;}
            }

            public ItemProto item;
            public string text = string.Empty;
            public string image = string.Empty;
            public int count;
            
            /// <summary>
            /// Returns null for a zero value. In short format text stays empty and only the image
            /// and count are filled. image is a texture path from GetCurrencyIconPath, not a tag,
            /// and count keeps the raw signed value.
            /// </summary>
            public static RewardEffectDesc GetEffectDesc(int value, CurrencyType iconType, IconSize iconSize, bool shortFormat, 
                bool formatAsMoney)
            {
                if (value == 0)
                {
                    return null;
                }

                RewardEffectDesc result = new RewardEffectDesc();
                
                if (!shortFormat)
                {
                    // Positive values get a leading "+", and negatives keep their own "-"; for
                    // example -2000000 as money gives "-2<nbsp>000<nbsp>000", which is then
                    // colored 0xF00000.
                    result.text = (value > 0 ? "+" : string.Empty) + (!formatAsMoney ? value.ToString() : GameRender.FormatAsMoney(value, 9));
                    if (value < 0)
                    {
                        result.text = Gui.FormattedText.getColored(result.text, 0xF00000);
                    }
                }
                result.image = GameRender.GetCurrencyIconPath(iconType, iconSize);
                result.count = value;
                return result;
            }

            /// <summary>
            /// Returns null for null input; the looked-up proto is used without a null check, so
            /// protoId must resolve to a known item.
            /// </summary>
            public static RewardEffectDesc GetItemEffectDesc(ItemProtocolModel itemData, IconSize iconSize, bool shortFormat)
            {
                if (itemData == null)
                {
                    return null;
                }

                ItemProto itemProto = GameData.getItemProto(itemData.protoId);
                string text = TextManager.Singleton.GetText(itemProto.name);

                // A null countDelta counts as 0, so no "Nx" prefix is added.
                int count = itemData.countDelta ?? 0;

                if (!shortFormat)
                {
                    text = Gui.FormattedText.getColored(text, 0x8800);
                    // The bold "Nx" prefix appears only for more than one item; for example 3
                    // gives "3x" before the colored name.
                    if (count > 1)
                    {
                        text = Gui.FormattedText.getBold(count + "x") + text;
                    }
                }

                // Short format stores the bare resId as image, while full format stores the full
                // "textures/items/" path.
                return new RewardEffectDesc
                {
                    text = text,
                    image = shortFormat ? itemProto.resId : GameRender.GetItemIconTag(itemProto.resId),
                    count = count,
                    item = itemProto,
                };
            }
        }

        /// <summary>
        /// Returns null for null rewardData; otherwise it lists currency entries in the same order
        /// as buildRewardIcons, then one entry per item. Currency entries are never null because
        /// zero fields are skipped before the call. A null element in items adds a null entry, and
        /// a reward with nothing in it gives an empty list.
        /// </summary>
        internal static List<RewardEffectDesc> GetEffectsDesc(RewardData rewardData, IconSize iconSize, bool shortFormat)
        {
            if (rewardData == null)
            {
                return null;
            }
            
            List<RewardEffectDesc> result = new List<RewardEffectDesc>();

            if (rewardData.money != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.money, CurrencyType.MONEY, iconSize, shortFormat, true));
            }
            if (rewardData.stars != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.stars, CurrencyType.STARS, iconSize, shortFormat, false));
            }
            if (rewardData.reals != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.reals, CurrencyType.RUBY, iconSize, shortFormat, true));
            }
            if (rewardData.stcl != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.stcl, CurrencyType.CELLS, iconSize, shortFormat, false));
            }
            if (rewardData.ads1 != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.ads1, CurrencyType.ADS1, iconSize, shortFormat, false));
            }
            if (rewardData.ads2 != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.ads2, CurrencyType.ADS2, iconSize, shortFormat, false));
            }
            if (rewardData.ads3 != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.ads3, CurrencyType.ADS3, iconSize, shortFormat, false));
            }
            if (rewardData.fame != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.fame, CurrencyType.GLORY, iconSize, shortFormat, false));
            }
            if (rewardData.exp != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.exp, CurrencyType.EXP, iconSize, shortFormat, false));
            }
            if (rewardData.inf != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.inf, CurrencyType.INFLUENCE, iconSize, shortFormat, false));
            }
            if (rewardData.wcoins != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.wcoins, CurrencyType.WARPOINT, iconSize, shortFormat, false));
            }
            if (rewardData.mmbcoin != 0)
            {
                result.Add(RewardEffectDesc.GetEffectDesc(rewardData.mmbcoin, CurrencyType.MECHPOINT, iconSize, shortFormat, false));
            }
            
            if (rewardData.items != null && rewardData.items.Count > 0)
            {
                foreach (ItemProtocolModel item in rewardData.items)
                {
                    result.Add(RewardEffectDesc.GetItemEffectDesc(item, iconSize, shortFormat));
                }
            }

            return result;
        }

        /// <summary>
        /// splitMiles is the shown length, digits plus one separator per three digits after the
        /// first, minus maxLength. An overflow above 3 drops six digits and appends "M", and any
        /// smaller positive overflow drops three digits and appends "K". Example with 9: 1234567890
        /// gives 10 + 3 - 9 = 4, so "1234M" becomes "1&lt;nbsp&gt;234M"; 123456789 gives 9 + 2 - 9
        /// = 2, so "123&lt;nbsp&gt;456K". value must be above int.MinValue, since Math.Abs throws
        /// OverflowException for it.
        /// </summary>
        public static string FormatAsMoney(int value, int maxLength = 9)
        {
            string strValue = Math.Abs(value).ToString();
            string sign = Math.Sign(value) < 0 ? "-" : string.Empty;
            string suffix = string.Empty;

            var splitMiles = strValue.Length + (strValue.Length - 1) / 3 - maxLength;

            if (splitMiles > 3)
            {
                strValue = strValue.Substring(0, strValue.Length - 6);
                // Empty only when exactly six digits were present, which needs a maxLength well
                // below 9; the result then reads "1M".
                if (string.IsNullOrEmpty(strValue))
                {
                    strValue = "1";
                }
                suffix = "M";
            } 
            else if (splitMiles > 0)
            {
                strValue = strValue.Substring(0, strValue.Length - 3);
                suffix = "K";
            }

            // Inserts from the right every three digits, so each insertion leaves earlier
            // positions unchanged; 1500 gets one insertion at index 1 and becomes "1<nbsp>500".
            for (int i = strValue.Length - 3; i > 0; i -= 3)
            {
                strValue = strValue.Insert(i, "<nbsp>");
            }
            // The sign is added after shortening and grouping, since those worked on the absolute
            // value.
            return sign + strValue + suffix;
        }
        
        /// <summary>
        /// Example: resourceId "wood" gives "&lt;image=textures/taskquests/resources/wood&gt;".
        /// </summary>
        public static string createQuestResourceIcon(string resourceId)
        {
            return string.Format("<image={0}{1}>", TASK_QUESTS_RESOURCES_PATH, resourceId);
        }

        /// <summary>
        /// Passes the emblem's fr, bg, frc and bgc fields through unchanged and turns cl into a
        /// hero style with HeroClassData.getHeroStyleFromLabel; emblem must be non-null.
        /// </summary>
        public static Widget createGroupEmblem(GroupEmblemData emblem, Size parentSize)
        {
            return 
                Animations.ClanEmblemPhotographer.Instance.DrawImage(
                    parentSize, HeroClassData.getHeroStyleFromLabel(emblem.cl), emblem.fr, emblem.bg, emblem.frc, emblem.bgc);
        }
    }
}
