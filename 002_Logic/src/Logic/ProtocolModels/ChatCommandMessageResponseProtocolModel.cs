/*
 * Carries one integer ok as protobuf field 1 under key "ok"; ToString renders it in braces, for
 * example ok=1.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatCommandMessageResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "ok", false, false, false, false)]
        public int ok;

        public override string ToString()
        {
            return "ChatCommandMessageResponseProtocolModel{ok=" + ok + '}';
        }
    }
}
