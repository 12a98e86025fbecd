/*
 * Upgrade model for stimulators, also registered under MEDKIT; it adds no fields to the item
 * upgrade model.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(DataModelAttribute.ModelType.MEDKIT)]
    public sealed class StimulatorUpgradeProtocolModel : ItemUpgradeProtocolModel {
        public override string ToString() {
            return "StimulatorUpgradeProtocolModel{} " + base.ToString();
        }
    }
}
