/*
 * Models a special-offer lot bought with real money through an in-app store. _parseElement reads
 * the d element's JSON into an item prototype, a short name and a price; the description and hint
 * overrides use the prototype, GetPrice formats the price or, on iOS devices, takes the store's
 * localized string, and _GetQueryRequest picks a club or shop purchase request by prototype type.
 * GetCount reports one unit regardless of the data.
 */
namespace Logic
{
    using Common;
    using LitJson;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Tablets.Billing.Apple;

    public class SpecialOfferLotDataInapp : SpecialOfferLotDataBase
    {
        private ItemProto _itemProto;
        private double _price;
        /// <summary>
        /// Name used on iOS devices to find the in-app item whose store product supplies the
        /// localized price; also returned by getShortName.
        /// </summary>
        private string _shortName;

        public SpecialOfferLotDataInapp()
        {
            this._lotType = SpecialOfferLotType.Inapp;
        }

        public override string GetDefaultDescription()
        {
            // Club account prototypes get a duration text instead of the prototype's name; with no
            // prototype the base text is used.
            if ((this._itemProto is ClubItemProto) && (this._itemProto as ClubItemProto).isAccount())
            {
                return TextHelper.MakeClubAccountDurationText((this._itemProto as ClubItemProto).value, 0, true, false, 0, 0, true, false, 0, false);
            }
            if (this._itemProto != null)
            {
                return TextManager.Singleton.ParseAndFormat(this._itemProto.name);
            }
            return base.GetDefaultDescription();
        }

        public override int GetCount()
        {
            return 1;
        }

        public override string GetPrice()
        {
            // The default text formats the price as US currency under a fixed en-US culture, e.g.
            // 4.99 becomes $4.99 whatever the device culture.
            string str = this._price.ToString("C", new CultureInfo("en-US"));
            // On iOS devices the store product's formattedPrice replaces it, but only when both
            // the in-app item for _shortName and its product are found; otherwise the US-formatted
            // text stays.
            if (Config.Platform.iOS_Device)
            {
                InAppItemProto inAppItem = GameData.getInAppItem(this._shortName);
                if (inAppItem != null)
                {
                    ProductModel product = StoreHandler.GetProduct(inAppItem.storeId);
                    if (product != null)
                    {
                        str = product.formattedPrice;
                    }
                }
            }
            return str;
        }

        public override ItemProto GetItemProto()
        {
            return this._itemProto;
        }

        public override string getShortName()
        {
            return this._shortName;
        }

        public override string GetShortHint()
        {
            if (this._itemProto != null)
            {
                string hints = this._itemProto.desc;
                return TextManager.Singleton.ParseAndFormat(hints);
            }
            return base.GetShortHint();
        }

        public override RewardData GetRewardData()
        {
            RewardData reward = new RewardData();
            if (this._itemProto != null)
            {
                // Club prototypes give an empty reward with no items list; other prototypes give a
                // list holding one item of that prototype with countDelta 1.
                if (this._itemProto is ClubItemProto)
                {
                    return reward;
                }
                reward.items = new List<Logic.ProtocolModels.ItemProtocolModel>();
                Logic.ProtocolModels.ItemProtocolModel model = new Logic.ProtocolModels.ItemProtocolModel();
                reward.items.Add(model);
                model.protoId = this._itemProto.id;
                model.countDelta = 1;
            }
            return reward;
        }

        public override void OnContextParams(string key, ref string value, ref bool result)
        {
            result = false;
            switch (key)
            {
                // op shows the prototype's own item price and np the real-money text from
                // GetPrice; val is filled only for club prototypes. Each of these keys sets result
                // true, with an empty string when its data is missing.
                case "op":
                    value = string.Empty;
                    if (this._itemProto != null)
                    {
                        value = GameRender.BuildItemPrice(this._itemProto, null, GameRender.IconSize.MEDIUM);
                    }
                    result = true;
                    break;

                case "np":
                    value = string.Empty;
                    if (this._itemProto != null)
                    {
                        value = this.GetPrice();
                    }
                    result = true;
                    break;

                case "val":
                    value = string.Empty;
                    if (this._itemProto is ClubItemProto)
                    {
                        ClubItemProto proto = this._itemProto as ClubItemProto;
                        if (proto != null)
                        {
                            value = TextHelper.MakeClupAccountDurationText(proto.value);
                        }
                    }
                    result = true;
                    break;

                default:
                    base.OnContextParams(key, ref value, ref result);
                    break;
            }
        }

        protected override bool _parseElement(string fieldName, object fieldValue)
        {
            if ((fieldName == "d") && (fieldValue != null))
            {
                string jsonText = fieldValue.ToString();
                if (!string.IsNullOrEmpty(jsonText))
                {
                    JsonData data = JsonExtention.getJsonData(jsonText);
                    if ((object) data != null)
                    {
                        // A missing item key still looks up prototype id 0; the result is stored
                        // as returned, and the other overrides handle a null prototype.
                        int itemProtoId = !data.Contains("item") ? 0 : data["item"].GetInt();
                        ItemProto proto = GameData.getItemProto(itemProtoId);
                        this._itemProto = proto;
                        this._shortName = !data.Contains("shortName") ? null : data["shortName"].GetString();
                        // A missing shortName stays null and a missing price becomes 0.0, which
                        // the default formatting shows as $0.00.
                        this._price = !data.Contains("price") ? 0.0 : data["price"].GetDouble();
                        return true;
                    }
                }
            }
            return base._parseElement(fieldName, fieldValue);
        }

        /// <summary>
        /// Without a prototype null is returned. Club purchases send the lot id as itemId plus the
        /// offer id, while other items send the prototype id with the offer and lot ids.
        /// </summary>
        protected override AbstractData _GetQueryRequest()
        {
            if (this._itemProto == null)
            {
                return null;
            }
            if (this._itemProto is ClubItemProto)
            {
                return new Logic.ProtocolModels.ClubBuyRequestProtocolModel { itemId = new int?(this.lotId), specialOfferId = new int?(base.OfferId) };
            }
            return new Logic.ProtocolModels.ShopBuyRequestProtocolModel { itemPrototypeId = this._itemProto.id, specialOfferId = new int?(base.OfferId), specialOfferLotId = new int?(this.lotId) };
        }
    }
}
