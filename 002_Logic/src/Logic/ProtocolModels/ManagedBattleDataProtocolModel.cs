/*
 * State of a managed battle: start and finish flags, the battle data as one string, a list of
 * checkpoints, a list of split entries and a split command number. None of the six fields is a
 * nullable value type, and each carries the same number for protobuf and the data model.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ManagedBattleDataProtocolModel : AbstractData
    {
        [DataModelProperty(1, "is", false, false, false, false)]
        [ProtoMember(1)]
        public bool isBattleStart;

        [DataModelProperty(2, "if", false, false, false, false)]
        [ProtoMember(2)]
        public bool isBattleFinished;

        /// <summary>
        /// Held as one string rather than a nested model, so any structure inside it has to be
        /// parsed outside this class.
        /// </summary>
        [DataModelProperty(3, "d", false, false, false, false)]
        [ProtoMember(3)]
        public string battleData;

        [DataModelProperty(4, "cp", false, false, false, false)]
        [ProtoMember(4)]
        public List<ManagedBattleCheckpointDataProtocolModel> checkpoints;

        [DataModelProperty(5, "sd", false, false, false, false)]
        [ProtoMember(5)]
        public List<ManagedBattleSplitDataProtocolModel> splitData;

        [DataModelProperty(6, "scn", false, false, false, false)]
        [ProtoMember(6)]
        public int splitCommandNum;

        /// <summary>
        /// The lists appear by their type names, so this text doesn't show the contents of the
        /// checkpoints or the splits.
        /// </summary>
        public override string ToString()
        {
            return "ManagedBattleDataProtocolModel{" +
                   "isBattleStart=" + isBattleStart +
                   ", isBattleFinished=" + isBattleFinished +
                   ", battleData='" + battleData + '\'' +
                   ", checkpoints=" + checkpoints +
                   ", splitData=" + splitData +
                   ", splitCommandNum=" + splitCommandNum +
                   '}';
        }
    }
}
