/*
 * Describes one special offer and decides whether it can be shown. CheckAvailability combines
 * three tests. First, the current server time must fall inside a window narrowed by _TIME_LAG at
 * both ends. Second, an ItemCountDown offer must still have a lot whose count is below its
 * counter. Third, the nested showConditions must pass through the shared
 * GameData.specialOfferChecker. The type and balance type arrive as names and are parsed
 * case-insensitively, and lot purchases lower the counter through ChangeCounter.
 */
using static GameCore;
using static Logic.GameRender;
using System;
using System.Collections.Generic;

namespace Logic
{
    public class SpecialOfferData : AbstractData
    {
        public enum SpecialOfferType
        {
            OneTimeOffer,
            ItemCountDown,
            TimerBased
        }

        public enum SpecialOfferBalanceType
        {
            Money,
            Stars,
            Reals
        }

        /// <summary>
        /// The unit is seconds, since StartTime and EndTime are compared with server milliseconds
        /// divided by 1000. With st 1000 and et 5000, the offer is visible from 1300 to 4700
        /// inclusive.
        /// </summary>
        const int _TIME_LAG = 300;

        [PropertyBinder("id")]
		public int offerId = 0;

        [PropertyBinder("st")]
        int startTime = 0;
        public int StartTime
        {
            get { return startTime + _TIME_LAG; }
        }

        [PropertyBinder("et")]
        int endTime = 0;
        public int EndTime
        {
            get { return endTime - _TIME_LAG; }
        }

        [PropertyBinder("cv")]
        public int startCounterValue = 0;     

        /// <summary>
        /// Not bound by attribute; it is set from field "t" in _parseElement. Only ItemCountDown
        /// changes behaviour in this class.
        /// </summary>
        public SpecialOfferType type = default(SpecialOfferType);

        public SpecialOfferBalanceType balanceType = default(SpecialOfferBalanceType);

        [PropertyBinder("ht")]
        public string headerTag = string.Empty;

        [PropertyBinder("h2")]
        public string header2Tag = string.Empty;

        [PropertyBinder("ui")]
        public string urlImage = string.Empty;

        [PropertyBinder("hn")]
        public string hotNewsIconUrl = string.Empty;

        [PropertyBinder("bu")]
        public string buttonUrl = string.Empty;

        [PropertyBinder("ad")]
        public string advertTag = string.Empty;

        [PropertyBinder("a2")]
        public string advert2Tag = string.Empty;

        public List<List<SpecialOfferConditionData>> showConditions = new List<List<SpecialOfferConditionData>>();

        public List<SpecialOfferLotDataBase> lots = new List<SpecialOfferLotDataBase>();

        #region Abstract data
        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if (fieldName == "t" && fieldValue != null)
            {
                type = (SpecialOfferType)Enum.Parse(typeof(SpecialOfferType), fieldValue.ToString(), true);
                return true;
            }

            if (fieldName == "bt" && fieldValue != null)
            {
                balanceType = (SpecialOfferBalanceType)Enum.Parse(typeof(SpecialOfferBalanceType), fieldValue.ToString(), true);
                return true;
            }

            return base._parseElement(fieldName, fieldValue);
        }
        #endregion // Abstract data

        public bool _checkTimeLimits()
        {
            // Integer division drops the milliseconds, and both ends of the window are inclusive.
            int currentTime = (int)(global::GameCore.LogicSession.serverTimeL / 1000);
            return StartTime <= currentTime && currentTime <= EndTime;
        }

        /// <summary> return true if specialOffer available to display </summary>
        public bool CheckAvailability()
        {
            // The && order short-circuits. Show conditions are evaluated, and event flags read,
            // only for offers that are inside their time window and have counter room.
            return _checkTimeLimits() && _isCountAllows() && _isAllowedToShow();
        }

        /// <summary> Check if counter allows to buy items from this offer </summary>
        private bool _isCountAllows()
        {
            // A lot qualifies only if its count is strictly below the counter. With a counter of
            // 5, lots of 5 and 3 pass because of the 3, but a single lot of 5 does not. An
            // ItemCountDown offer with no lots is never shown.
            if (type == SpecialOfferType.ItemCountDown)
            {
                // if at least one item is allowed to purchase - show this offer
                bool result = false;
                foreach (var oneLot in lots)
                {
                    if (startCounterValue > oneLot.GetCount())
                    {
                        result = true;
                        break;
                    }
                }

                return result;
            }
            
            return true;
        }

        private bool _isAllowedToShow()
        {
            // Returns false when either of the two is null; both must be non-null for the loop to
            // run.
            if (showConditions == null || GameData.specialOfferChecker == null)
            {
                return false;
            }

            bool result = true;
            // The outer list is ANDed and each inner list is ORed, whatever the loop variable
            // names say: [[A, B], [C]] means (A or B) and C. An empty outer list shows the offer,
            // and an empty inner list hides it. Both loops stop at the first result that settles
            // the outcome.
            foreach (var orCond in showConditions)
            {
                bool orResult = false;
                foreach (var andCond in orCond)
                {
                    orResult = orResult || GameData.specialOfferChecker.CheckCondition(andCond, offerId);
                    if (orResult)
                    {
                        break;
                    }
                }

                result = result && orResult;
                if (!result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Reals map to RUBY, and any value without a case here stays MONEY.
        /// </summary>
        public static GameRender.CurrencyType BallanceTypeToCurrencyType(SpecialOfferData.SpecialOfferBalanceType bType)
        {
            var currType = GameRender.CurrencyType.MONEY;
            switch (bType)
            {
                case SpecialOfferData.SpecialOfferBalanceType.Money:
                    currType = GameRender.CurrencyType.MONEY;
                    break;
                case SpecialOfferData.SpecialOfferBalanceType.Reals:
                    currType = GameRender.CurrencyType.RUBY;
                    break;
                case SpecialOfferData.SpecialOfferBalanceType.Stars:
                    currType = GameRender.CurrencyType.STARS;
                    break;
            }

            return currType;
        }

        public void ChangeCounter(int delta)
        {
            // No clamping is applied, so the counter can drop to zero or below. It then fails the
            // strict counter test for every lot whose count is zero or more.
            startCounterValue += delta;
        }

        public long GetRemainingOfferTime()
        {
            // Returns the milliseconds left until the lag-adjusted EndTime, never negative. With
            // EndTime 4700 and a server time of 4,000,000 ms, this returns 700,000.
            return Math.Max(EndTime * 1000L - global::GameCore.LogicSession.serverTimeL, 0L);
        }
    }
}
