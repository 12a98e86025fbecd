/*
 * Base type for the lots sold inside a special offer. Create turns a numeric type id into the
 * matching subclass, and subclasses supply the price, count, item and query through the virtual
 * members, whose base versions return empty values. SendBuyRequest sends the lot's query to its
 * handler. When the reply event arrives, _OnBuyRequest lowers the owning offer's counter by this
 * lot's count, which IsCountAllowsToBuy and the offer's availability check then read.
 */
using static GameCore;
using static Logic.GameRender;

namespace Logic
{
    public class SpecialOfferLotDataBase : AbstractData
    {
        [PropertyBinder("id")]
        public int lotId = 0;

        /// <summary>
        /// Not bound from data; it links the lot back to its offer. If GameData.findSpecialOffer
        /// finds no offer, the counter is left untouched and buying is allowed.
        /// </summary>
        public int OfferId { get; set; }

        [PropertyBinder("ds")]
        public int discountSize = 0;

        [PropertyBinder("dt")]
        public string descriptionTag = string.Empty;

        [PropertyBinder("it")]
        public string infoTag = string.Empty;

        [PropertyBinder("h")]
        public string handler = string.Empty;

        [PropertyBinder("i")]
        public string descImage = string.Empty;      

        /// <summary>
        /// Never assigned in this class, so the Is checks see the enum default unless a subclass
        /// sets it.
        /// </summary>
        protected SpecialOfferLotType _lotType = default(SpecialOfferLotType);

        /// <summary>
        /// Unknown ids give null, so callers must check the result.
        /// </summary>
        public static SpecialOfferLotDataBase Create(int typeId)
        {
            var enumType = (SpecialOfferLotType)typeId;
            switch (enumType)
            {
                case SpecialOfferLotType.Exchanger:
                    return new SpecialOfferLotDataExchanger();

                case SpecialOfferLotType.Item:
                    return new SpecialOfferLotDataItem();

                case SpecialOfferLotType.Inapp:
                    return new SpecialOfferLotDataInapp();
            }

            return null;
        }

        protected virtual AbstractData _GetQueryRequest()
        {
            return null;
        }

        /// <summary>
        /// A lot with count 3 in an offer whose counter is 10 leaves the counter at 7 after the
        /// reply.
        /// </summary>
        protected virtual bool _OnBuyRequest(Event evt)
        {
            // update offer counter
            var offer = GameData.findSpecialOffer(OfferId);
            if (offer != null)
            {
                offer.ChangeCounter(-1 * GetCount());
            }

            return true;
        }

        /// <summary>
        /// Uses the same strict rule as SpecialOfferData._isCountAllows: with a counter of 5, a lot
        /// of 5 cannot be bought but a lot of 4 can. Offers of other types, and missing offers,
        /// allow it.
        /// </summary>
        public virtual bool IsCountAllowsToBuy()
        {
            var offer = GameData.findSpecialOffer(OfferId);
            if (offer != null && offer.type == SpecialOfferData.SpecialOfferType.ItemCountDown)
            {
                return offer.startCounterValue > GetCount();
            }
            else
            {
                return true;
            }
            
        }

        /// <summary>
        /// For lots type Exchanger return true
        /// </summary>
        public bool IsExchanger()
        {
            return _lotType == SpecialOfferLotType.Exchanger;
        }

        /// <summary>
        /// For lots type Inapp return true
        /// </summary>
        public bool IsInApp()
        {
            return _lotType == SpecialOfferLotType.Inapp;
        }

        public SpecialOfferLotType GetLotType()
        {
            return _lotType;
        }

        /// <summary>
        /// True when the lot's custom price asks for any reals or stars.
        /// </summary>
        public bool IsCloseOnBuyCurrencyAllowed()
        {
            CustomPrice cPrice = GetCustomPrice();
            return cPrice.reals > 0 || cPrice.stars > 0;
        }

        public virtual CustomPrice GetCustomPrice()
        {
            return new CustomPrice();
        }

        public virtual ItemProto GetItemProto()
        {
            return null;
        }

        public virtual RewardData GetRewardData()
        {
            return new RewardData();
        }

        public virtual string GetPrice()
        {
            return string.Empty;
        }

        public virtual int GetCount()
        {
            return 0;
        }

        public virtual int GetOldCount()
        {
            return GetCount();
        }

        public virtual string GetDefaultDescription()
        {
            return string.Empty;
        }

        public virtual string GetShortHint()
        {
            return string.Empty;
        }

		public virtual string getShortName() {
			return string.Empty;
		}

        /// <summary>
        /// Because the base _GetQueryRequest returns null, the base class sends nothing and returns
        /// null. The buy listener is attached only when the network call produced a message.
        /// </summary>
        public ClientMsg SendBuyRequest()
        {
            AbstractData buyData = _GetQueryRequest();
            if (buyData != null)
            {
                ClientMsg msg = NetworkClient.SendQuery(handler, buyData);
                if (msg != null)
                {
                    msg.addEventListener(_OnBuyRequest);
                }

                return msg;
            }

            return null;
        }

        /// <summary>
        /// Only the "disc" key is answered. For any other key, result is false and value is left
        /// unchanged.
        /// </summary>
        public virtual void OnContextParams(string key, ref string value, ref bool result)
        {
            result = false;
            switch (key)
            {
                case "disc":
                    value = discountSize.ToString();
                    result = true;
                    break;
            }
        }
    }
}
