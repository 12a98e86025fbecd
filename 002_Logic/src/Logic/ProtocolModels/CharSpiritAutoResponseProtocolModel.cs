/*
 * Response describing spirit state: current amount, reserved amount, an auto flag, a one-time
 * amount and an end time, each under a short key. Its fields, types, numbers and keys exactly
 * match CharSpiritMakeResponseProtocolModel. The two stay interchangeable on the wire only while
 * they are kept alike.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CharSpiritAutoResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "sp")]
        [ProtoMember(1)]
        public int spirit;
        [DataModelProperty(2, "sprv")]
        [ProtoMember(2)]
        public int spiritReserved;
        /// <summary>
        /// auto is the only bool here, so Append(bool) prints it as True or False.
        /// </summary>
        [DataModelProperty(3, "auto")]
        [ProtoMember(3)]
        public bool auto;
        [DataModelProperty(4, "spot")]
        [ProtoMember(4)]
        public int spiritOneTime;
        [DataModelProperty(5, "spt")]
        [ProtoMember(5)]
        public int spiritEndTime;

        public CharSpiritAutoResponseProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("CharSpiritAutoResponseProtocolModel{spirit=")
                .Append(spirit)
                .Append(", spiritReserved=")
                .Append(spiritReserved)
                .Append(", auto=")
                .Append(auto)
                .Append(", spiritOneTime=")
                .Append(spiritOneTime)
                .Append(", spiritEndTime=")
                .Append(spiritEndTime)
                .Append('}').ToString();
        }
    }
}
