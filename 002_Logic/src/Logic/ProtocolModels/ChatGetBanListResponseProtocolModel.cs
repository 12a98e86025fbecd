/*
 * Returns an integer total alongside a list of ChatBanProtocolModel entries, protobuf fields 1 and
 * 2; nothing here ties total to the list's length.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatGetBanListResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "total", false, false, false, false)]
        public int total;

        [ProtoMember(2)]
        [DataModelProperty(2, "bans", false, false, false, false)]
        public List<ChatBanProtocolModel> bans;

        /// <summary>
        /// bans is a List, whose ToString yields its type name, so the ban entries do not appear in
        /// this text.
        /// </summary>
        public override string ToString()
        {
            return "ChatGetBanListResponseProtocolModel{total=" + total + ", bans=" + bans + '}';
        }
    }
}
