/*
 * String-keyed bag of values passed to hint forms. The constants name the known keys, such as the
 * "ads" key read by the currency hint.
 */
using System.Collections.Generic;

namespace Gui
{
    public class HintParams
    {
        public const string TRAINING_PARAM = "train";
        public const string BATTLE_PARAM = "battle";
        public const string MARKET_PARAM = "market";
        public const string SHOP_PARAM = "shop";

        public const string NO_PRICE_PARAM = "noPrice";
        public const string HERO_CLASS_PARAM = "heroClassId";
        public const string ADS_PARAM = "ads";
        public const string SHOW_WAIT_ACTION = "showWaitAction";
        public const string HERO_LEVEL_PARAM = "heroLevel";

        private Dictionary<string, object> _params;

        public HintParams()
        {
            _params = new Dictionary<string, object>();
        }

        /// <summary>
        /// Setting an existing key overwrites its value, so each key holds at most one value.
        /// </summary>
        public void SetParam(string p, object val)
        {
            if (_params.ContainsKey(p))
            {
                _params[p] = val;
            }
            else
            {
                _params.Add(p, val);
            }
        }

        /// <summary>
        /// Returns null both for a key that was never set and for a key set to null, so callers
        /// cannot tell these apart.
        /// </summary>
        public object GetValue(string p)
        {
            object val = null;

            bool v = _params.TryGetValue(p, out val);

            if (!v || val == null)
            {
                return null;
            }

            return val;
        }
    }
}
