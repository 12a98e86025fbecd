/*
 * Battle search request: a signed-byte type, a short from/to pair, an optional name, a money flag
 * and a region id, all numbered the same for protobuf and the data model.
 */
using ProtoBuf;
using System.Runtime.CompilerServices;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class BattleFindRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "t", false, false, false, false, "0")]
        [ProtoMember(1)]
        public sbyte type;

        /// <summary>
        /// Both from and to are shorts, so each must lie in -32768 to 32767; nothing here checks
        /// that from is not greater than to.
        /// </summary>
        [ProtoMember(2)]
        [DataModelProperty(2, "l", false, false, false, false, "0")]
        public short from;

        [DataModelProperty(3, "l2", false, false, false, false, "0")]
        [ProtoMember(3)]
        public short to;

        [DataModelProperty(4, "n", true, false, false, false)]
        [ProtoMember(4)]
        public string name;

        /// <summary>
        /// A plain bool, so a new instance starts false even though its attribute carries the
        /// string "true".
        /// </summary>
        [DataModelProperty(5, "m", false, false, false, false, "true")]
        [ProtoMember(5)]
        public bool money;

        [DataModelProperty(6, "r", false, false, false, false, "0")]
        [ProtoMember(6)]
        public int regionId;

        public override string ToString()
        {
            return "BattleFindRequestProtocolModel{" + "type=" + type + ", from=" + from + ", to=" + to + ", name='" +
                   name + '\'' + ", money=" + money + ", regionId=" + regionId + '}';
        }
    }
}
