/*
 * Carries a single integer banId as protobuf field 1 under the data-model key "id"; ToString
 * renders it inside braces after the class name.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatBanNotifyDeleteResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "id", false, false, false, false)]
        public int banId;

        public override string ToString()
        {
            return "ChatBanNotifyDeleteResponseProtocolModel{banId=" + banId + '}';
        }
    }
}
