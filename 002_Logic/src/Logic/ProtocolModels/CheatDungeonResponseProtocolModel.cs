/*
 * Extends PartialResponseProtocolModel with a dungeonId in protobuf field 10; ToString appends
 * base.ToString() after "} ", so the base fields follow in the text.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel(50)]
    [ProtoContract]
    public sealed class CheatDungeonResponseProtocolModel : PartialResponseProtocolModel
    {
        [ProtoMember(10)]
        [DataModelProperty(10, "dungeonId", false, false, false, false)]
        public int dungeonId;

        public override string ToString()
        {
            return "CheatDungeonResponseProtocolModel{dungeonId=" + dungeonId + "} " + base.ToString();
        }
    }
}
