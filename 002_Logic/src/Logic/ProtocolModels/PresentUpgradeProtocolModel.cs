/*
 * Upgrade model for presents that adds no fields to the item upgrade model.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(DataModelAttribute.ModelType.PRESENT)]
    public sealed class PresentUpgradeProtocolModel : ItemUpgradeProtocolModel {
        /// <summary>
        /// The empty braces mark that this subtype has no own fields.
        /// </summary>
        public override string ToString() {
            return "PresentUpgradeProtocolModel{} " + base.ToString();
        }
    }
}
