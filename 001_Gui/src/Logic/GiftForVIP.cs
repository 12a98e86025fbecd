/*
 * Bound record that maps the short keys id, t and et to heroId, token and expireTime.
 */
using GameUtils;

namespace Logic
{
    public class GiftForVIP : AbstractData
    {

        [PropertyBinder("id")]
        public int heroId;
        [PropertyBinder("t")]
        public int token;
        [PropertyBinder("et")]
        public int expireTime;

        public GiftForVIP()
        {
        }
    }
}
