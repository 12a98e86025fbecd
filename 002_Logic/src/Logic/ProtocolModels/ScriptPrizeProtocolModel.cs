/*
 * Describes a prize given by a script. It has nullable amounts for many currencies and counters:
 * money, stars, exp, fame, spirit, stem cells, three ad scores, influence, several coin types,
 * promo rating and reals. It also carries optional lists of items, resources, cars and items to
 * use, plus one collection item. Every member is nullable with a true first flag, so a prize
 * carries only the parts that were set. Other models reuse this one as a reward, including quests
 * and rating rank rewards.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class ScriptPrizeProtocolModel : AbstractData {
        /// <summary>
        /// Null means "not part of this prize", which differs from an explicit 0. Callers should
        /// test HasValue before reading Value.
        /// </summary>
        [ProtoMember(1)]
        [DataModelProperty(1, "money", true, false, false, false)]
        public Int32? money;

        [ProtoMember(2)]
        [DataModelProperty(2, "stars", true, false, false, false)]
        public Int32? stars;

        [ProtoMember(3)]
        [DataModelProperty(3, "exp", true, false, false, false)]
        public Int32? exp;

        [ProtoMember(4)]
        [DataModelProperty(4, "fame", true, false, false, false)]
        public Int32? fame;

        [ProtoMember(5)]
        [DataModelProperty(5, "sp", true, false, false, false)]
        public Int32? spirit;

        [ProtoMember(6)]
        [DataModelProperty(6, "stcl", true, false, false, false)]
        public Int32? stemCells;

        /// <summary>
        /// The three ad score fields use keys "ads1" to "ads3", the same key pattern as the ad
        /// switches on the promo event model.
        /// </summary>
        [ProtoMember(7)]
        [DataModelProperty(7, "ads1", true, false, false, false)]
        public Int32? adScores1;

        [ProtoMember(8)]
        [DataModelProperty(8, "ads2", true, false, false, false)]
        public Int32? adScores2;

        [ProtoMember(9)]
        [DataModelProperty(9, "ads3", true, false, false, false)]
        public Int32? adScores3;

        [ProtoMember(10)]
        [DataModelProperty(10, "inf", true, false, false, false)]
        public Int32? influence;

        [ProtoMember(11)]
        [DataModelProperty(11, "wcoins", true, false, false, false)]
        public Int32? warCoins;

        [ProtoMember(12)]
        [DataModelProperty(12, "atoms", true, false, false, false)]
        public Int32? atomicCoins;

        [ProtoMember(13)]
        [DataModelProperty(13, "prrt", true, false, false, false)]
        public Int32? promoRating;

        [ProtoMember(14)]
        [DataModelProperty(14, "dngcoin", true, false, false, false)]
        public Int32? dungeonCoins;

        [ProtoMember(15)]
        [DataModelProperty(15, "pvpcoin", true, false, false, false)]
        public Int32? pvpCoins;

        /// <summary>
        /// Tags skip 16 here and later skip 18–19, 24 and 26–29. protobuf matches values by number,
        /// so those numbers map to no member.
        /// </summary>
        [ProtoMember(17)]
        [DataModelProperty(17, "mmbcoin", true, false, false, false)]
        public Int32? mechRewardCoins;

        /// <summary>
        /// The list is typed by the base item model, so in memory it can hold derived item models
        /// such as pets or studio items.
        /// </summary>
        [ProtoMember(20)]
        [DataModelProperty(20, "itms", true, false, false, false)]
        public List<ItemProtocolModel> items;

        /// <summary>
        /// This is a single collection item, not a list, so at most one can be part of a prize.
        /// </summary>
        [ProtoMember(21)]
        [DataModelProperty(21, "element", true, false, false, false)]
        public CollectionItemProtocolModel collectionItem;

        [ProtoMember(22)]
        [DataModelProperty(22, "res", true, false, false, false)]
        public List<FactoryResourceProtocolModel> resources;

        [ProtoMember(23)]
        [DataModelProperty(23, "cars", true, false, false, false)]
        public List<CarElementProtocolModel> cars;

        /// <summary>
        /// This list has the same element type as items but its own tag and key. Its entries are
        /// kept apart from those in items.
        /// </summary>
        [ProtoMember(25)]
        [DataModelProperty(25, "i2u", true, false, false, false)]
        public List<ItemProtocolModel> itemsToUse;

        /// <summary>
        /// This is the highest tag in the model, and it follows directly after 25.
        /// </summary>
        [ProtoMember(30)]
        [DataModelProperty(30, "reals", true, false, false, false)]
        public Int32? reals;

        /// <summary>
        /// All four lists print as their type names rather than their contents. Null amounts print
        /// as empty text.
        /// </summary>
        public override string ToString() {
            return "ScriptPrizeProtocolModel{" +
                "money=" + money +
                ", stars=" + stars +
                ", exp=" + exp +
                ", fame=" + fame +
                ", spirit=" + spirit +
                ", stemCells=" + stemCells +
                ", adScores1=" + adScores1 +
                ", adScores2=" + adScores2 +
                ", adScores3=" + adScores3 +
                ", influence=" + influence +
                ", warCoins=" + warCoins +
                ", atomicCoins=" + atomicCoins +
                ", promoRating=" + promoRating +
                ", dungeonCoins=" + dungeonCoins +
                ", pvpCoins=" + pvpCoins +
                ", mechRewardCoins=" + mechRewardCoins +
                ", items=" + items +
                ", collectionItem=" + collectionItem +
                ", resources=" + resources +
                ", cars=" + cars +
                ", itemsToUse=" + itemsToUse +
                ", reals=" + reals +
                '}';
        }
    }
}
