/*
 * Quest item model that adds no fields of its own to the item model.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(DataModelAttribute.ModelType.QUEST_ITEM)]
    public sealed class QuestItemProtocolModel : ItemProtocolModel {
        public override string ToString() {
            return "QuestItemProtocolModel{} " + base.ToString();
        }
    }
}
