/*
 * Response with two integer fields, spirit and spiritReady, under the keys "sp" and "spr". Both
 * are plain ints, so ToString always prints a number for each, and that number is zero for a field
 * never assigned.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharPointTakeResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "sp")]
        [ProtoMember(1)]
        public int spirit;
        [DataModelProperty(2, "spr")]
        [ProtoMember(2)]
        public int spiritReady;

        public CharPointTakeResponseProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("CharPointTakeResponseProtocolModel{spirit=")
                .Append(spirit)
                .Append(", spiritReady=")
                .Append(spiritReady)
                .Append('}').ToString();
        }
    }
}
