/*
 * Upgrade model for quest items that adds no fields to the item upgrade model.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(DataModelAttribute.ModelType.QUEST_ITEM)]
    public sealed class QuestItemUpgradeProtocolModel : ItemUpgradeProtocolModel {
        public override string ToString() {
            return "QuestItemUpgradeProtocolModel{} " + base.ToString();
        }
    }
}
