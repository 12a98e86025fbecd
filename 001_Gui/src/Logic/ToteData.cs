/*
 * Holds one tote round as bound from data, plus local fields for the last update time and new
 * stakes. The stake cutoff is bt - 1 and the fake battle time is bt + 9. The currency code cr maps
 * to a currency type, with money as the fallback.
 */
using System.Collections.Generic;
using static Logic.GameRender;
using Logic.ProtocolModels;

namespace Logic
{
    public class ToteData : AbstractData
    {
        public const int TOTE_MAKE_BETS_TIME_DELTA = 1;
        public const int TOTE_FAKE_BATTLE_TIME_DELTA = 9;

        [PropertyBinder]
        public int id;

        [PropertyBinder]
        public int bt;

        [PropertyBinder]
        public List<int> hr;

        [PropertyBinder]
        public int pr;

        [PropertyBinder]
        public int cr;

        [PropertyBinder]
        public long ev;

        [PropertyBinder]
        public int mns;

        [PropertyBinder]
        public int mxs;

        [PropertyBinder]
        public string hn;

        [PropertyBinder]
        public int pi;

        [PropertyBinder]
        public int ni;

        [PropertyBinder]
        public int ci;

        [PropertyBinder]
        public int sm;

        [PropertyBinder]
        public int jp;

        [PropertyBinder]
        public List<ToteStakeProtocolModel> stk;

        [PropertyBinder]
        public ToteRewardProtocolModel reward;

        [PropertyBinder]
        public long fe;

        [PropertyBinder]
        public List<int> jm;

        [PropertyBinder]
        public List<ToteParticipantProtocolModel> pc;

        public long lastToteUpdateTime;
        /// <summary>
        /// Starts as an empty list; this class neither binds nor fills it.
        /// </summary>
        public List<ToteStakeProtocolModel> newStakes = new System.Collections.Generic.List<ToteStakeProtocolModel>();

        public ToteData()
        {
        }

        public CurrencyType getCurrencyType()
        {
            // Delegates to the static overload with this round's cr.
            return ToteData.getCurrencyType(this.cr);
        }

        public int getAllowStakesTime()
        {
            // For example, bt 100 gives 99 here and 109 from getFakeBattleTime.
            return this.bt - TOTE_MAKE_BETS_TIME_DELTA;
        }

        public int getFakeBattleTime()
        {
            return this.bt + TOTE_FAKE_BATTLE_TIME_DELTA;
        }

        public static CurrencyType getCurrencyType(int cr)
        {
            CurrencyType result;
            // Codes 0, 1 and 2 select money, stars and ruby; any other code, negative ones
            // included, falls back to money.
            switch (cr)
            {
                case 0:
                    result = CurrencyType.MONEY;
                    break;
                case 1:
                    result = CurrencyType.STARS;
                    break;
                case 2:
                    result = CurrencyType.RUBY;
                    break;
                default:
                    result = CurrencyType.MONEY;
                    break;
            }
            return result;
        }
    }
}
