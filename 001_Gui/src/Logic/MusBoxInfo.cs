/*
 * Two data records bound by key. MusBoxBonusInfo holds a bonus type, a cooldown amount and a fury
 * cost, plus a running cooldown counter. MusBoxInfo holds a box type string with its count, coin,
 * superscore, fury and cup values.
 */
namespace Logic
{
    public class MusBoxBonusInfo : AbstractData
    {
        public const int MULTI = 1;
        public const int DESTROY = 2;
        public const int KICK = 3;

        [PropertyBinder("type")]
        public int type;
        [PropertyBinder("cooldown")]
        public int cooldownAmount;
        [PropertyBinder("fury_cost")]
        public int furyCost;
        
        public static int BONUS_COUNT = 3;

        /// <summary>
        /// Starts at 0 from the constructor. The bonus is ready once this counter reaches
        /// cooldownAmount, so a bonus with cooldownAmount 0 is ready at once; fullCooldown makes it
        /// ready immediately and emptyCooldown resets it.
        /// </summary>
        public int curCooldown;

        public MusBoxBonusInfo()
        {
            emptyCooldown();
        }

        public bool isReady()
        {
            return curCooldown >= cooldownAmount;
        }

        public void fullCooldown()
        {
            curCooldown = cooldownAmount;
        }

        public void emptyCooldown()
        {
            curCooldown = 0;
        }
    }

    public class MusBoxInfo : AbstractData
    {
        public static string REGULAR = "regular";
        public static string PLAYER_STYLE = "player_style";
        public static string SMALL_CUP = "small_cup";
        public static string BIG_CUP = "big_cup";

        [PropertyBinder("type")]
        public string type;
        [PropertyBinder("count")]
        public int count;
        [PropertyBinder("coins")]
        public int coins;
        [PropertyBinder("superscore")]
        public int superscore;
        [PropertyBinder("fury")]
        public int fury;
        [PropertyBinder("big_cup")]
        public int bigCup;
        [PropertyBinder("small_cup")]
        public int smallCup;

        /// <summary>
        /// Carries no PropertyBinder, so parsing never fills it.
        /// </summary>
        public string comboText;
    }
}
