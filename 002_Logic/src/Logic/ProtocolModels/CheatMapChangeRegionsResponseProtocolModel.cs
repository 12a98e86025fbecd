/*
 * Carries one integer regionId as protobuf field 1 under key "rid"; ToString prints it in braces,
 * for example regionId=3.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CheatMapChangeRegionsResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "rid", false, false, false, false)]
        public int regionId;

        public override string ToString()
        {
            return "CheatMapChangeRegionsResponseProtocolModel{regionId=" + regionId + '}';
        }
    }
}
