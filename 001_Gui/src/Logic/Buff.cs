/*
 * Holds one active buff: its item proto id, its end time tm in seconds, and optional hint data.
 * Binding routes the "hint" field to _parseHints, which builds a HintData; every other field uses
 * the base parsing. The proto, remaining-time text and hint lookups all read this bound state.
 */
using System.Security.AccessControl;
using Common;
using GameUtils;

namespace Logic
{
	public class Buff : AbstractData
	{
		[PropertyBinder]
		public int			protoId;
		[PropertyBinder]
        public int		    tm;
        [PropertyBinder]
        public int          lvl    = 0;

        [PropertyBinder]
        public bool         energy = false;
        [PropertyBinder]
        public bool         fights = false;

        protected HintData _hintData;

        /// <summary>
        /// Null when protoId is 0, and also when the looked-up item proto is not a StimProto.
        /// </summary>
        public StimProto proto {
			get {
				if (protoId != 0)
					return GameData.getItemProto(protoId) as StimProto;
                return null;
			}
		}

        public Buff()
        {
        }

        /// <summary>
        /// Returning true marks "hint" as handled, so the base parser does not also bind it.
        /// </summary>
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "hint" && fieldValue != null)
            {
                _parseHints(fieldValue);
                return true;
            }
            return base._parseElement(fieldName, fieldValue);
        }

        /// <summary>
        /// Only protoId is compared; two buffs of one proto with different tm or lvl count as
        /// equal.
        /// </summary>
        public bool isEqual(Buff data)
        {
            return (data != null && data.protoId == protoId);
        }

        public HintData getHintData()
        {
            return _hintData;
        }

        /// <summary>
        /// tm is in seconds and stm in milliseconds. For example, tm 1000 and stm 999,700,000 give
        /// 300,000 ms, which is exactly 5 minutes and takes the first branch. Under an hour the
        /// time is rounded to 5-minute steps, and otherwise it is truncated.
        /// </summary>
        public string buildExpiredText(long stm)
        {
            long ms = (tm * 1000L) - stm;
            string resultStr = string.Empty;
            if (ms <= 5 * 60 * 1000)
            {
                resultStr = TextHelper.MakeTimeDiff(Utils.truncateTime(ms), true, true);
            }
            else if (ms < 60 * 60 * 1000)
            {
                resultStr = TextHelper.MakeTimeDiff(Utils.truncateMin(ms, 5 * 60 * 1000), true, false);
            }
            else
            {
                resultStr = TextHelper.MakeTimeDiff(Utils.truncateTime(ms), true, false);
            }
            return resultStr;
        }

        public void resetHints()
        {
            _hintData = null;
        }

        /// <summary>
        /// When GetHints returns null, any earlier _hintData is kept.
        /// </summary>
        protected virtual void _parseHints(object obj)
        {
            var hints = AbstractData.GetHints(obj);
            if (hints != null)
            {
                _hintData = new HintData();
                _hintData.setData(HintHelper.parseHints(hints));
            }
        }

        public object getHint(string name)
        {
            return _hintData != null ? _hintData.getHint(name) : null;
        }

        public bool hintsInited()
        {
            return _hintData != null;
        }
	}
}
