/*
 * Holds a list of ChatUserProtocolModel entries plus a separate integer count; count is sent as
 * its own field 2, and nothing here ties it to users.Count.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatGetOnlineUsersResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "users", false, false, false, false)]
        public List<ChatUserProtocolModel> users;

        [ProtoMember(2)]
        [DataModelProperty(2, "count", false, false, false, false)]
        public int count;

        public override string ToString()
        {
            return "ChatGetOnlineUsersResponseProtocolModel{users=" + users + ", count=" + count + '}';
        }
    }
}
