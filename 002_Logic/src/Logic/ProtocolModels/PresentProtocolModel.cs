/*
 * Present item model that adds no fields of its own to the item model.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(DataModelAttribute.ModelType.PRESENT)]
    public sealed class PresentProtocolModel : ItemProtocolModel {
        /// <summary>
        /// Appends the base item's text after an empty brace pair.
        /// </summary>
        public override string ToString() {
            return "PresentProtocolModel{} " + base.ToString();
        }
    }
}
