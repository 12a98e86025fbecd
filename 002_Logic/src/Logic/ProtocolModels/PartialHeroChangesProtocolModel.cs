/*
 * Bundles changes to a hero into one partial response: an int of change flags plus optional parts
 * such as the hero, hints, header, body, inventory, abilities, buffs, conversion, task quests,
 * cars, pets and reward items. Every part except the flags passes the extra true flag in its
 * DataModelProperty. Protobuf numbers run 20, 22 to 28 and 31 to 36, leaving 21, 29 and 30 unused
 * here.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(1)]
    public sealed class PartialHeroChangesProtocolModel : PartialResponseProtocolModel {
        /// <summary>
        /// The parts below are reference types, so any of them can be null, and protobuf-net then
        /// does not write it.
        /// </summary>
        [ProtoMember(20)]
        [DataModelProperty(20, "flags")]
        public int changeFlags;

        [ProtoMember(22)]
        [DataModelProperty(22, "hero", true)]
        public HeroProtocolModel hero;

        [ProtoMember(23)]
        [DataModelProperty(23, "hints", true)]
        public CharacterHintContainerProtocolModel characterHints;

        [ProtoMember(24)]
        [DataModelProperty(24, "rgh", true)]
        public RestoreHintsProtocolModel restoreHints;

        [ProtoMember(25)]
        [DataModelProperty(25, "header", true)]
        public HeroHeaderProtocolModel header;

        [ProtoMember(26)]
        [DataModelProperty(26, "body", true)]
        public HeroBodyProtocolModel body;

        [ProtoMember(27)]
        [DataModelProperty(27, "inv", true)]
        public InventoryListResponseProtocolModel inventory;

        [ProtoMember(28)]
        [DataModelProperty(28, "abil", true)]
        public GetAbilityResponseProtocolModel abilities;

        [ProtoMember(31)]
        [DataModelProperty(31, "buff", true)]
        public GetBuffResponseProtocolModel buffs;

        [ProtoMember(32)]
        [DataModelProperty(32, "conv", true)]
        public HeroConversionProtocolModel heroConversion;

        [ProtoMember(33)]
        [DataModelProperty(33, "taskQuests", true)]
        public TaskQuestListResponseProtocolModel taskQuests;

        [ProtoMember(34)]
        [DataModelProperty(34, "cars", true)]
        public CarListResponseProtocolModel cars;

        /// <summary>
        /// Lists are written as repeated entries, and protobuf-net reads an empty list back as null
        /// unless the list already exists.
        /// </summary>
        [ProtoMember(35)]
        [DataModelProperty(35, "pets", true)]
        public List<PetProtocolModel> pets;

        [ProtoMember(36)]
        [DataModelProperty(36, "rwrd", true)]
        public List<ItemProtocolModel> rewardItems;

        public override string ToString() {
            // Lists print as their type name, not their items, and null parts print as nothing.
            return "PartialHeroChangesProtocolModel{" +
                   "changeFlags=" + changeFlags +
                   ", hero=" + hero +
                   ", characterHints=" + characterHints +
                   ", restoreHints=" + restoreHints +
                   ", header=" + header +
                   ", body=" + body +
                   ", inventory=" + inventory +
                   ", abilities=" + abilities +
                   ", buffs=" + buffs +
                   ", heroConversion=" + heroConversion +
                   ", taskQuests=" + taskQuests +
                   ", cars=" + cars +
                   ", pets=" + pets +
                   ", rewardItems=" + rewardItems +
                   "} " + base.ToString();
        }
    }
}
