/*
 * Carries two strings, handler in field 1 and action in field 2; action's data-model key is "cmd",
 * not "action", and ToString quotes both, printing '' for null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ServiceActionMessageProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "handler", false, false, false, false)]
        public string handler;

        [DataModelProperty(2, "cmd", false, false, false, false)]
        [ProtoMember(2)]
        public string action;

        public override string ToString()
        {
            return "ServiceActionMessageProtocolModel{handler='" + handler + '\'' + ", action='" + action + '\'' + '}';
        }
    }
}
