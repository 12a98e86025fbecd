/*
 * Stimulator item model registered under the MEDKIT model type; it adds no fields of its own.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(DataModelAttribute.ModelType.MEDKIT)]
    public sealed class StimulatorProtocolModel : ItemProtocolModel {
        public override string ToString() {
            return "StimulatorProtocolModel{} " + base.ToString();
        }
    }
}
