/*
 * Sends the settings for a new group: four text fields as fields 1 to 4 and four nullable numeric
 * fields as 5 to 8.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [ProtoContract, DataModel]
    public sealed class GroupCreateRequestProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "name", true, false, false, false)]
        public string name;
        [DataModelProperty(2, "web", true, false, false, false), ProtoMember(2)]
        public string web;
        [DataModelProperty(3, "desc", true, false, false, false), ProtoMember(3)]
        public string description;
        [ProtoMember(4), DataModelProperty(4, "slogan", true, false, false, false)]
        public string slogan;
        /// <summary>
        /// This field and the next three pass an extra string argument "-1" to DataModelProperty,
        /// which the text fields above do not.
        /// </summary>
        [DataModelProperty(5, "fr", true, false, false, false, "-1"), ProtoMember(5)]
        public int? emblem;
        [ProtoMember(6), DataModelProperty(6, "bg", true, false, false, false, "-1")]
        public int? emblemBack;
        /// <summary>
        /// The two colours are sbyte, so each must lie between -128 and 127, while emblem and
        /// emblemBack are full ints.
        /// </summary>
        [ProtoMember(7), DataModelProperty(7, "color1", true, false, false, false, "-1")]
        public sbyte? color1;
        [DataModelProperty(8, "color2", true, false, false, false, "-1"), ProtoMember(8)]
        public sbyte? color2;

        public override string ToString()
        {
            // Null numeric fields print as nothing, for example "emblem=," in the output.
            return ("GroupCreateRequestProtocolModel{name='" + this.name + '\'' + ", web='" + this.web + '\'' + ", description='" + this.description + '\'' + ", slogan='" + this.slogan + '\'' + ", emblem=" + this.emblem + ", emblemBack=" + this.emblemBack + ", color1=" + this.color1 + ", color2=" + this.color2 + '}');
        }
    }
}
