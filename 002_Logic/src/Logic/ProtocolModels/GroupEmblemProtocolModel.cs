/*
 * Describes a group emblem as front and back ids, each with its own colour, plus an optional hero
 * class label.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [ProtoContract, DataModel]
    public sealed class GroupEmblemProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "fr", false, false, false, false)]
        public int front;
        [DataModelProperty(2, "bg", false, false, false, false), ProtoMember(2)]
        public int back;
        /// <summary>
        /// The two colours are sbyte and limited to -128 to 127, while the front and back ids are
        /// full ints.
        /// </summary>
        [DataModelProperty(3, "frc", false, false, false, false), ProtoMember(3)]
        public sbyte frontColor;
        [DataModelProperty(4, "bgc", false, false, false, false), ProtoMember(4)]
        public sbyte backColor;
        [DataModelProperty(5, "cl", true, false, false, false), ProtoMember(5)]
        public string heroClassLabel;

        public override string ToString()
        {
            // Only heroClassLabel is quoted in the output, and a null label prints as ''.
            return ("GroupEmblemProtocolModel{front=" + this.front + ", back=" + this.back + ", frontColor=" + this.frontColor + ", backColor=" + this.backColor + ", heroClassLabel='" + this.heroClassLabel + '\'' + '}');
        }
    }
}
