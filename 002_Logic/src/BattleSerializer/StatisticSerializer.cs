/*
 * Holds one unit's battle statistic and moves it to and from a stream in a fixed field order.
 * writeExternal always writes all ten fields. readExternal reads influence and adScores1 only when
 * ver says the stream is new enough. UnitSerializer builds this object on read and sets ver before
 * calling readExternal, so the two methods stay in step with the stream's format.
 */
namespace BattleSerializer
{
    /// <summary>
    /// A unit's battle results: damage, healing and abilities used, and the reward it earned
    /// (influence from minor version 10, ad scores from 14).
    /// </summary>
    public class StatisticSerializer
    {
        /// <summary>
        /// Must be set before readExternal. Left null, the reader treats the stream as older than
        /// version 10 and reads neither influence nor adScores1.
        /// </summary>
        public VersionKeeper ver;
        int totalDamageGiven;
        int maxDamageGiven;
        int healed;
        int abilitiesUsed;
        int exp;
        int fame;
        int money;
        int stars;
        int influence;
        int adScores1;

        /// <summary>
        /// Empty instance for readExternal; every count starts at zero.
        /// </summary>
        public StatisticSerializer()
        {
        }

        public StatisticSerializer(int totalDamageGiven, int maxDamageGiven, int healed, int abilitiesUsed,
                                   int exp, int fame, int money, int stars, int influence, int adScores1)
        {
            this.totalDamageGiven = totalDamageGiven;
            this.maxDamageGiven = maxDamageGiven;
            this.healed = healed;
            this.abilitiesUsed = abilitiesUsed;
            this.exp = exp;
            this.fame = fame;
            this.money = money;
            this.stars = stars;
            this.influence = influence;
            this.adScores1 = adScores1;
        }

        /// <summary>
        /// The order and widths here must match readExternal field for field, or every later field
        /// of the unit is misread.
        /// </summary>
        public void writeExternal(ObjectOutput outObj)
        {
            outObj.writeInt(totalDamageGiven);
            outObj.writeInt(maxDamageGiven);
            outObj.writeInt(healed);
            // Only two bytes are stored, so a count above 32767 wraps: 40000 reads back as -25536.
            outObj.writeShort((short)abilitiesUsed);
            outObj.writeInt(exp);
            outObj.writeInt(fame);
            outObj.writeInt(money);
            outObj.writeInt(stars);
            outObj.writeInt(influence);
            outObj.writeInt(adScores1);
        }

        public void readExternal(ObjectInput inObj)
        {
            totalDamageGiven = inObj.readInt();
            maxDamageGiven = inObj.readInt();
            healed = inObj.readInt();
            abilitiesUsed = inObj.readShort();
            exp = inObj.readInt();
            fame = inObj.readInt();
            money = inObj.readInt();
            stars = inObj.readInt();
            // Streams before version 10 carry no influence; the field keeps its earlier value,
            // which is 0 on a fresh instance.
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_010_BattleInfluence)
            {
                influence = inObj.readInt();
            }
            // Ad scores exist only from version 14 and are skipped in the same way.
            if (ver != null && ver.minorVersion >= SerializeHelper.MinorVersion_014_AdScores)
            {
                adScores1 = inObj.readInt();
            }
        }

        public int TotalDamageGiven { get { return totalDamageGiven; } }
        public int MaxDamageGiven { get { return maxDamageGiven; } }
        public int Healed { get { return healed; } }
        public int AbilitiesUsed { get { return abilitiesUsed; } }
        public int Exp { get { return exp; } }
        public int Fame { get { return fame; } }
        public int Money { get { return money; } }
        public int Stars { get { return stars; } }
        public int Influence { get { return influence; } }
        public int AdScores1 { get { return adScores1; } }

        /// <summary>
        /// One line with every counter, meant for logs.
        /// </summary>
        public override string ToString()
        {
            return "dmg: " + totalDamageGiven + ", max: " + maxDamageGiven + ", heal: " + healed + ", abils: " + abilitiesUsed +
                ", exp: " + exp + ", fame: " + fame + ", money: " + money + ", stars: " + stars + ", inf: " + influence + ", ads1: " + adScores1;
        }
    }
}
