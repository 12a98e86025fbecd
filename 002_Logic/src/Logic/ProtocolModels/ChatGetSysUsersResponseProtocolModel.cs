/*
 * Carries a list of PlayerSysUserProtocolModel entries in field 1, key "users"; the order of the
 * two attributes on the field does not change either mapping.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatGetSysUsersResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "users", false, false, false, false)]
        [ProtoMember(1)]
        public List<PlayerSysUserProtocolModel> users;

        public override string ToString()
        {
            return "ChatGetSysUsersResponseProtocolModel{users=" + users + '}';
        }
    }
}
