/*
 * Carries one string eval as field 1; ToString wraps it in single quotes, so null prints as
 * eval=''.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CheatEvalRequestProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "eval", false, false, false, false)]
        public string eval;

        public override string ToString()
        {
            return "CheatEvalRequestProtocolModel{eval='" + eval + '\'' + '}';
        }
    }
}
