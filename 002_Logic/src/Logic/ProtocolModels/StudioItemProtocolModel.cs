/*
 * Describes a studio item as five optional Int32 values added to the item model: three stats,
 * talent and money. Each has tags from 101 and an extra "0" as the last DataModelProperty
 * argument.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(DataModelAttribute.ModelType.STUDIO_ITEM)]
    public sealed class StudioItemProtocolModel : ItemProtocolModel {
        /// <summary>
        /// Each stat is nullable, so an unsent value stays null rather than 0. Read it with
        /// HasValue or GetValueOrDefault.
        /// </summary>
        [ProtoMember(101)]
        [DataModelProperty(101, "str", true, false, false, false, "0")]
        public Int32? strength;

        [ProtoMember(102)]
        [DataModelProperty(102, "dex", true, false, false, false, "0")]
        public Int32? dexterity;

        [ProtoMember(103)]
        [DataModelProperty(103, "vit", true, false, false, false, "0")]
        public Int32? vitality;

        [ProtoMember(104)]
        [DataModelProperty(104, "talent", true, false, false, false, "0")]
        public Int32? talent;

        /// <summary>
        /// Money here uses the same "money" key string as the prize models, but it is a field of
        /// the studio item.
        /// </summary>
        [ProtoMember(105)]
        [DataModelProperty(105, "money", true, false, false, false, "0")]
        public Int32? money;

        /// <summary>
        /// Null stats print as empty text, and then the base item's text follows after the closing
        /// brace.
        /// </summary>
        public override string ToString() {
            return "StudioItemProtocolModel{" +
                "strength=" + strength +
                ", dexterity=" + dexterity +
                ", vitality=" + vitality +
                ", talent=" + talent +
                ", money=" + money +
                "} " + base.ToString();
        }
    }
}
