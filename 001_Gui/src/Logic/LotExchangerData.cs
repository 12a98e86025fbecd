/*
 * Reads an exchange lot's parameters from a JSON object in Create and exposes them read-only.
 * DstCount is not stored but recomputed from ExchangeRate and SrcCount on every read, so it always
 * follows the current rate and count.
 */
namespace Logic
{
    using LitJson;
    using System;

    public class LotExchangerData
    {
        private int _count;
        private SpecialOfferData.SpecialOfferBalanceType _dstCurrency;
        private double _exchangeRate;
        private int _oldDstCount;
        private SpecialOfferData.SpecialOfferBalanceType _srcCurrency;

        public LotExchangerData()
        {
        }

        public void Create(JsonData jsonData)
        {
            // Missing srcCurr or dstCurr keys become the enum value 0 of SpecialOfferBalanceType.
            int num = !jsonData.Contains("srcCurr") ? 0 : jsonData["srcCurr"].GetInt();
            this._srcCurrency = (SpecialOfferData.SpecialOfferBalanceType) num;
            num = !jsonData.Contains("dstCurr") ? 0 : jsonData["dstCurr"].GetInt();
            this._dstCurrency = (SpecialOfferData.SpecialOfferBalanceType) num;
            // Reset first so a repeat Create without a usable rate leaves 0 rather than the
            // previous rate; a rate that is neither double nor int also stays 0.
            this._exchangeRate = 0.0;
            if (jsonData.Contains("rate"))
            {
                if (jsonData["rate"].IsDouble)
                {
                    this._exchangeRate = jsonData["rate"].GetDouble();
                }
                else if (jsonData["rate"].IsInt)
                {
                    this._exchangeRate = jsonData["rate"].GetInt();
                }
            }
            // count and oldDstCount likewise default to 0 when absent; unlike rate, they are read
            // with GetInt without a type check, so present values must be integers.
            this._count = !jsonData.Contains("count") ? 0 : jsonData["count"].GetInt();
            this._oldDstCount = !jsonData.Contains("oldDstCount") ? 0 : jsonData["oldDstCount"].GetInt();
        }

        public int OldDstCount
        {
            get
            {
                return this._oldDstCount;
            }
        }

        public SpecialOfferData.SpecialOfferBalanceType SrcCurrency
        {
            get
            {
                return this._srcCurrency;
            }
        }

        public SpecialOfferData.SpecialOfferBalanceType DstCurrency
        {
            get
            {
                return this._dstCurrency;
            }
        }

        public double ExchangeRate
        {
            get
            {
                return this._exchangeRate;
            }
        }

        public int SrcCount
        {
            get
            {
                return this._count;
            }
        }

        public int DstCount
        {
            get
            {
                // Example: rate 2.5 and count 3 give 7.5, truncated by the int cast to 7; a zero
                // rate gives 0.
                return (int) (this.ExchangeRate * this.SrcCount);
            }
        }
    }
}
