/*
 * Holds per-club cooldown and price records, a list that looks them up by club id, and the club
 * prototypes that GameData.getGroupClub returns. ClubCooldown compares a caller's time against its
 * tm scaled by 1000. It also renders its nonzero prices as a delimited string of colored currency
 * icons. ClubCooldownsList.checkClub accepts a club only when its prototype exists, and for a
 * promo prototype only when the list also holds a record for that club. GroupClubProto fills three
 * bonus slots and three chance slots from string fields during parsing, and builds localization
 * tags from its id.
 */
using System.Collections.Generic;

namespace Logic.Group
{
    public class ClubCooldown : AbstractData
    {
        [PropertyBinder]
        public int clubId;

        [PropertyBinder]
        public int tm;

        [PropertyBinder]
        public int money;

        [PropertyBinder]
        public int stars;

        [PropertyBinder]
        public int reals;

        [PropertyBinder]
        public int ads1;

        [PropertyBinder]
        public int ads2;

        [PropertyBinder]
        public int ads3;

        public ClubCooldown() { }

        public GroupClubProto proto()
        {
            return GameData.getGroupClub(clubId);
        }

        /// <summary>
        /// The stored tm is multiplied by 1000 in long arithmetic, so large values do not overflow
        /// int. The promo flag flips the test: a promo club passes once stm reaches the threshold,
        /// and a non-promo one passes only before it. Example: tm 1700 gives a threshold of
        /// 1700000, so stm 1700000 returns true for promo and false otherwise.
        /// </summary>
        public bool isUnlocked(long stm, bool promo)
        {
            long threshold = (long)tm * 1000L;
            return promo ? stm >= threshold : stm < threshold;
        }

        /// <summary>
        /// True as soon as any one of the six price fields is positive; negative values alone do
        /// not count here, while buildClubCooldownIcons shows any nonzero field.
        /// </summary>
        public bool hasCustomPrice()
        {
            return money > 0 || stars > 0 || reals > 0 || ads1 > 0 || ads2 > 0 || ads3 > 0;
        }

        /// <summary>
        /// Convenience overload that always passes false for extendHeight.
        /// </summary>
        public static string buildClubCooldownIcons(ClubCooldown cooldownData, GameRender.IconSize iconSize, string delimiter)
        {
            return buildClubCooldownIcons(cooldownData, iconSize, delimiter, false);
        }

        /// <summary>
        /// Appends one colored reward per nonzero field in a fixed order: money, stars, reals,
        /// ads1, ads2, ads3. The delimiter goes only between entries, so a record with only stars
        /// and ads2 set yields the stars icon, the delimiter, then the ads2 icon, with no leading
        /// or trailing delimiter. All fields zero gives an empty string. Only the money entry
        /// passes true as the fourth argument of getColoredReward.
        /// </summary>
        public static string buildClubCooldownIcons(ClubCooldown cooldownData, GameRender.IconSize iconSize, string delimiter, bool extendHeight)
        {
            string res = string.Empty;
            if (cooldownData.money != 0)
            {
                if (res.Length > 0) res += delimiter;
                res += GameRender.getColoredReward(cooldownData.money, GameRender.CurrencyType.MONEY, iconSize, true, extendHeight);
            }
            if (cooldownData.stars != 0)
            {
                if (res.Length > 0) res += delimiter;
                res += GameRender.getColoredReward(cooldownData.stars, GameRender.CurrencyType.STARS, iconSize, false, extendHeight);
            }
            if (cooldownData.reals != 0)
            {
                if (res.Length > 0) res += delimiter;
                res += GameRender.getColoredReward(cooldownData.reals, GameRender.CurrencyType.RUBY, iconSize, false, extendHeight);
            }
            if (cooldownData.ads1 != 0)
            {
                if (res.Length > 0) res += delimiter;
                res += GameRender.getColoredReward(cooldownData.ads1, GameRender.CurrencyType.ADS1, iconSize, false, extendHeight);
            }
            if (cooldownData.ads2 != 0)
            {
                if (res.Length > 0) res += delimiter;
                res += GameRender.getColoredReward(cooldownData.ads2, GameRender.CurrencyType.ADS2, iconSize, false, extendHeight);
            }
            if (cooldownData.ads3 != 0)
            {
                if (res.Length > 0) res += delimiter;
                res += GameRender.getColoredReward(cooldownData.ads3, GameRender.CurrencyType.ADS3, iconSize, false, extendHeight);
            }
            return res;
        }
    }

    public class ClubCooldownsList : AbstractData
    {
        public List<ClubCooldown> list;

        public ClubCooldownsList() { }

        /// <summary>
        /// Linear scan that returns the first record with a matching clubId, or null when the list
        /// is missing or has no match; with duplicate ids the earliest entry wins.
        /// </summary>
        public ClubCooldown find(int clubId)
        {
            if (list != null)
            {
                foreach (ClubCooldown lClubData in list)
                {
                    if (lClubData.clubId == clubId) return lClubData;
                }
            }
            return null;
        }

        /// <summary>
        /// Rejects ids of zero or below and ids with no prototype. A non-promo prototype is
        /// accepted even without a cooldown record, while a promo one also needs a record in the
        /// list. Example: club 5 marked promo with no record returns false.
        /// </summary>
        public bool checkClub(int clubId)
        {
            if (clubId > 0)
            {
                GroupClubProto lProto = GameData.getGroupClub(clubId);
                if (lProto != null)
                {
                    if (lProto.promo && find(clubId) == null) return false;
                    return true;
                }
            }
            return false;
        }

        public bool isEmpty()
        {
            return list == null || list.Count == 0;
        }
    }

    public class GroupClubProto : AbstractData
    {
        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public string shortName;

        [PropertyBinder]
        public int unlockMoney;

        [PropertyBinder]
        public int unlockReals;

        [PropertyBinder]
        public int unlockTime;

        [PropertyBinder]
        public int actionPrice;

        [PropertyBinder]
        public int actionTime;

        [PropertyBinder]
        public bool promo;

        /// <summary>
        /// Three fixed slots indexed 0 to 2, preset to zero so that _parseAndPlace can assign by
        /// index without growing the list.
        /// </summary>
        public List<int> bonuses = new List<int> { 0, 0, 0 };
        public List<int> bonusChances = new List<int> { 0, 0, 0 };

        public GroupClubProto() { }

        public override int getId()
        {
            return id;
        }

        /// <summary>
        /// Zero-pads the id to six digits, so id 42 gives TBL_GROUP_CLUB_000042_NAME; ids of zero
        /// or below give an empty string.
        /// </summary>
        public static string getGroupClubTagName(int id)
        {
            return id > 0 ? string.Format("TBL_GROUP_CLUB_{0:D6}_NAME", id) : string.Empty;
        }

        public static string getGroupClubTagDesc(int id)
        {
            return id > 0 ? string.Format("TBL_GROUP_CLUB_{0:D6}_DESCRIPTION", id) : string.Empty;
        }

        public string name
        {
            get
            {
                return getGroupClubTagName(id);
            }
        }

        public string desc
        {
            get
            {
                return getGroupClubTagDesc(id);
            }
        }

        /// <summary>
        /// The six bonus fields map to list slots rather than bound fields, so they are handled
        /// here with a cast to string and reported as consumed. Any other field goes to the base
        /// parser.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "bonus1")
            {
                _parseAndPlace((string)fieldValue, bonuses, 0);
                return true;
            }
            else if (fieldName == "bonus2")
            {
                _parseAndPlace((string)fieldValue, bonuses, 1);
                return true;
            }
            else if (fieldName == "bonus3")
            {
                _parseAndPlace((string)fieldValue, bonuses, 2);
                return true;
            }
            else if (fieldName == "bonus1Chance")
            {
                _parseAndPlace((string)fieldValue, bonusChances, 0);
                return true;
            }
            else if (fieldName == "bonus2Chance")
            {
                _parseAndPlace((string)fieldValue, bonusChances, 1);
                return true;
            }
            else if (fieldName == "bonus3Chance")
            {
                _parseAndPlace((string)fieldValue, bonusChances, 2);
                return true;
            }
            return base._parseElement(fieldName, fieldValue);
        }

        /// <summary>
        /// int.TryParse sets res to 0 on failure, so a malformed or null string stores zero in the
        /// slot instead of throwing.
        /// </summary>
        private void _parseAndPlace(string val, List<int> list, int index)
        {
            int res = 0;
            int.TryParse(val, out res);
            list[index] = res;
        }

        /// <summary>
        /// A club with a positive id counts as unlimited when its unlockTime is zero; id 0 is never
        /// unlimited.
        /// </summary>
        public bool unlimited
        {
            get
            {
                return id > 0 && unlockTime == 0;
            }
        }
    }
}
