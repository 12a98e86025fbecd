/*
 * Holds concert entry limits and checks a hero against them, reporting each failed limit as its
 * own bit.
 */
namespace Logic
{
    public class ConcertReqData : AbstractData
    {
        public const int REQ_OK = 0;
        public const int REQ_MIN_LEVEL = 1 << 0;
        public const int REQ_MAX_LEVEL = 1 << 1;
        public const int REQ_CLASS = 1 << 2;
        public const int REQ_GROUP = 1 << 3;
        public const int REQ_UNKNOWN = 1 << 4;

        [PropertyBinder]
        public int l;

        [PropertyBinder]
        public int L;

        [PropertyBinder]
        public int c;

        [PropertyBinder]
        public bool t;

        public ConcertReqData()
        {
        }

        /// <summary>
        /// A zero l or L means no bound on that side. c is a class mask tested at bit classID: c=6
        /// with classID 3 gives 8&amp;6=0, so REQ_CLASS is set. A null hero returns REQ_UNKNOWN
        /// alone. Otherwise several bits can combine, and 0 equals REQ_OK.
        /// </summary>
        public int checkReq(HeroData hero, bool group)
        {
            if (hero == null)
                return REQ_UNKNOWN;

            int res = 0;
            int hl = hero.lvl;
            if (this.l > 0 && hl < this.l)
                res |= REQ_MIN_LEVEL;

            if (this.L > 0 && hl > this.L)
                res |= REQ_MAX_LEVEL;

            if (this.c > 0 && ((1 << hero.classID) & this.c) == 0)
                res |= REQ_CLASS;

            if (group && hero.grId == 0)
                res |= REQ_GROUP;

            return res;
        }
    }
}
