/*
 * Represents one hero's request to join a group: the hero id, a creation time, a status, the
 * hero's message text and, optionally, the full hero info.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [ProtoContract, DataModel]
    public sealed class GroupJoinRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "hid", false, false, false, false), ProtoMember(1)]
        public int heroId;
        [ProtoMember(2), DataModelProperty(2, "tm", false, false, false, false)]
        public long createTime;
        [DataModelProperty(3, "st", false, false, false, false), ProtoMember(3)]
        public sbyte status;

        [DataModelProperty(4, "msg", false, false, false, false), ProtoMember(4)]
        public string message;
        /// <summary>
        /// hero is a nested HeroInfoProtocolModel; protobuf-net writes it as an embedded message,
        /// and ToString prints it through its own ToString.
        /// </summary>
        [DataModelProperty(5, "hero", true, true, false, false), ProtoMember(5)]
        public HeroInfoProtocolModel hero;

        public override string ToString()
        {
            return "GroupJoinRequestProtocolModel{heroId=" + heroId + ", createTime=" + createTime + ", status=" + status + ", message='" + message + '\'' + ", hero=" + hero + '}';
        }
    }
}
