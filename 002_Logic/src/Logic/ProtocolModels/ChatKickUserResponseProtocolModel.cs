/*
 * Carries one string name as field 1; ToString wraps it in single quotes, so a null name prints as
 * name=''.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatKickUserResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "name", false, false, false, false)]
        public string name;

        public override string ToString()
        {
            return "ChatKickUserResponseProtocolModel{name='" + name + '\'' + '}';
        }
    }
}
