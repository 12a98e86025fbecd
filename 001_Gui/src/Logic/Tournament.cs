/*
 * Describes a tournament bound from data and derives its name and description tag keys from the
 * id. checkReq tests whether a hero may enter a concert. It returns a bit mask of REQ_ flags so
 * that several failed requirements show at once: REQ_OK when all pass, REQ_UNKNOWN when hero or
 * concert is null.
 */
using System.Runtime.CompilerServices;

namespace Logic
{
    public class Tournament : AbstractData
    {
        /// <summary>
        /// The flags are distinct powers of two, so they can be combined with | and tested with
        /// &amp;.
        /// </summary>
        public const int REQ_OK = 0;

        public const int REQ_MIN_LEVEL = 1;

        public const int REQ_MAX_LEVEL = 2;

        public const int REQ_CLASS = 4;

        public const int REQ_GROUP = 8;

        public const int REQ_TICKET = 16;

        public const int REQ_UNKNOWN = 32;

        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public bool group;

        [PropertyBinder]
        public int winners;

        [PropertyBinder]
        public int min;

        [PropertyBinder]
        public int max;

        [PropertyBinder]
        public int team;

        [PropertyBinder]
        public int reqClass;

        [PropertyBinder]
        public bool reqTicket;

        [PropertyBinder]
        public int tourFame;

        [PropertyBinder]
        public int tourExp;

        [PropertyBinder]
        public int fame;

        [PropertyBinder]
        public int exp;

        public override int getId()
        {
            return this.id;
        }

        /// <summary>
        /// Uses concert type keys, so id 5 gives TBL_CONCERT_TYPE_000005_NAME; ids of zero or below
        /// give empty.
        /// </summary>
        public static string getTournamentTagName(int id)
        {
            string result;
            if (id <= 0)
            {
                result = string.Empty;
            }
            else
            {
                result = string.Format("TBL_CONCERT_TYPE_{0:D6}_NAME", id);
            }
            return result;
        }

        public static string getTournamentTagDesc(int id)
        {
            string result;
            if (id <= 0)
            {
                result = string.Empty;
            }
            else
            {
                result = string.Format("TBL_CONCERT_TYPE_{0:D6}_DESCRIPTION", id);
            }
            return result;
        }

        public string name
        {
            get
            {
                return Tournament.getTournamentTagName(this.id);
            }
        }

        public string desc
        {
            get
            {
                return Tournament.getTournamentTagDesc(this.id);
            }
        }

        public int checkReq(HeroData hero, ConcertData concert)
        {
            if (hero == null || concert == null)
            {
                return Tournament.REQ_UNKNOWN;
            }
            int num = 0;
            int lvl = hero.lvl;
            // Both level bounds come from the concert's l and L and are inclusive; for example,
            // level 10 with l 10 and L 20 passes both checks.
            if (lvl < concert.l)
            {
                num |= Tournament.REQ_MIN_LEVEL;
            }
            if (lvl > concert.L)
            {
                num |= Tournament.REQ_MAX_LEVEL;
            }
            // reqClass is a bit mask. For example, classID 2 tests bit value 4, so reqClass 6
            // accepts class 1 or 2, and reqClass 0 skips the check.
            if (this.reqClass > 0 && (1 << hero.classID & this.reqClass) == 0)
            {
                num |= Tournament.REQ_CLASS;
            }
            // Group tournaments need a non-zero group id on the hero.
            if (this.group && hero.grId == 0)
            {
                num |= Tournament.REQ_GROUP;
            }
            return num;
        }
    }
}
