/*
 * Wraps one UseResultProtocolModel in field 1, the same shape as
 * ClubBuffItemResponseProtocolModel; a null useResult prints as useResult=}.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubBuyStimulatorResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "useResult", true, true, false, false)]
        [ProtoMember(1)]
        public UseResultProtocolModel useResult;

        public override string ToString()
        {
            return "ClubBuyStimulatorResponseProtocolModel{useResult=" + useResult + '}';
        }
    }
}
