/*
 * Describes one chat user with eight fields numbered 1 to 8: integer ids and times, name and
 * ipAddress strings, level, and a signed-byte cacheMiss.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatUserProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "hid", false, false, false, false)]
        public int heroId;

        [ProtoMember(2)]
        [DataModelProperty(2, "pid", false, false, false, false)]
        public int pid;

        [ProtoMember(3)]
        [DataModelProperty(3, "lt", false, false, false, false)]
        public int loginTime;

        [ProtoMember(4)]
        [DataModelProperty(4, "name", false, false, false, false)]
        public string name;

        [ProtoMember(5)]
        [DataModelProperty(5, "ip", false, false, false, false)]
        public string ipAddress;

        [ProtoMember(6)]
        [DataModelProperty(6, "crt", false, false, false, false)]
        public int creationTime;

        [ProtoMember(7)]
        [DataModelProperty(7, "lvl", false, false, false, false)]
        public int level;

        /// <summary>
        /// cacheMiss is an sbyte rather than a bool, so it prints numerically, for example
        /// cacheMiss=1, and can carry values other than 0 and 1.
        /// </summary>
        [ProtoMember(8)]
        [DataModelProperty(8, "cachemiss", false, false, false, false)]
        public sbyte cacheMiss;

        public override string ToString()
        {
            // String fields are wrapped in single quotes; a null name or ipAddress prints as ''.
            return "ChatUserProtocolModel{heroId=" + heroId + ", pid=" + pid + ", loginTime=" + loginTime + ", name='" + name + '\'' + ", ipAddress='" + ipAddress + '\'' + ", creationTime=" + creationTime + ", level=" + level + ", cacheMiss=" + cacheMiss + '}';
        }
    }
}
