/*
 * Summarizes a group: its name, current and maximum size, leader id, class, stars and reals, with
 * the leader's name and the group id as optional extras. GroupProtocolModel embeds one of these as
 * groupInfo.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel, ProtoContract]
    public sealed class GroupInfoProtocolModel : AbstractData
    {
        /// <summary>
        /// Protobuf tags 2, 3 and 8 are not assigned in this class, so the numbers run 1, then 4 to
        /// 7, then 9 to 12.
        /// </summary>
        [ProtoMember(1), DataModelProperty(1, "name", false, false, false, false)]
        public string name;
        /// <summary>
        /// Both sizes are short, so each is limited to 32,767.
        /// </summary>
        [ProtoMember(4), DataModelProperty(4, "sz", false, false, false, false)]
        public short groupSize;
        [DataModelProperty(5, "szm", false, false, false, false), ProtoMember(5)]
        public short maxGroupSize;
        [ProtoMember(6), DataModelProperty(6, "ldrId", false, false, false, false)]
        public int leeaderId;
        [ProtoMember(7), DataModelProperty(7, "classID", false, false, false, false)]
        public sbyte classId;
        [DataModelProperty(9, "stars", false, false, false, false), ProtoMember(9)]
        public int stars;
        [ProtoMember(10), DataModelProperty(10, "reals", false, false, false, false)]
        public int reals;
        [ProtoMember(11), DataModelProperty(11, "ldr", true, false, false, false)]
        public string leaderName;
        /// <summary>
        /// id is nullable, so a message without tag 12 leaves it null rather than 0.
        /// </summary>
        [DataModelProperty(12, "id", true, false, false, false), ProtoMember(12)]
        public int? id;

        public override string ToString()
        {
            // name and leaderName are quoted in the output, and a null name prints as ''.
            return ("GroupInfoProtocolModel{name='" + this.name + '\'' + ", groupSize=" + this.groupSize + ", maxGroupSize=" + this.maxGroupSize + ", leeaderId=" + this.leeaderId + ", classId=" + this.classId + ", stars=" + this.stars + ", reals=" + this.reals + ", leaderName='" + this.leaderName + '\'' + ", id=" + this.id + '}');
        }
    }
}
