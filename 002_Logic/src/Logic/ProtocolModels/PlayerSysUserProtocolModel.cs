/*
 * Carries a numeric id with a name and a description string for a player-side system user record.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class PlayerSysUserProtocolModel : AbstractData {
        [ProtoMember(1)]
        [DataModelProperty(1, "id", false, false, false, false)]
        public Int32 id;

        [ProtoMember(2)]
        [DataModelProperty(2, "name", false, false, false, false)]
        public String name;

        [ProtoMember(3)]
        [DataModelProperty(3, "desc", false, false, false, false)]
        public String description;

        /// <summary>
        /// Name and description are wrapped in single quotes, so a null string prints as ''.
        /// </summary>
        public override string ToString() {
            return "PlayerSysUserProtocolModel{" +
                "id=" + id +
                ", name='" + name + '\'' +
                ", description='" + description + '\'' +
                '}';
        }
    }
}
