/*
 * Extends DungeonBaseProtocolModel with an integer refresh price at field 21; ToString prints its
 * own field first, then appends the base type's text after "} ".
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [ProtoContract]
    [DataModel(2)]
    public sealed class AtomicGameProtocolModel : DungeonBaseProtocolModel
    {
        [DataModelProperty(21, "rf", false, false, false, false)]
        [ProtoMember(21)]
        public int refreshPrice;

        public override string ToString()
        {
            return "AtomicGameProtocolModel{" + "refreshPrice=" + refreshPrice + "} " + base.ToString();
        }
    }
}
