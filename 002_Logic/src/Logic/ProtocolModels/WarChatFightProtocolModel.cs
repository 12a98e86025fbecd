/*
 * Fight record holding an attacker id and name, a list of revenger names, a defender name and a
 * win flag, under the keys "id", "n", "r", "d" and "w". Only the id and the flag are value types,
 * so every other field can be null, and ToString shows each of those as empty.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class WarChatFightProtocolModel : AbstractData
    {
        [DataModelProperty(1, "id")]
        [ProtoMember(1)]
        public int attackerId;
        [DataModelProperty(2, "n")]
        [ProtoMember(2)]
        public string attackerName;
        /// <summary>
        /// revengers is a List&lt;string&gt;, so Append(object) prints the list's type name rather
        /// than the names, and nothing at all when the list is null.
        /// </summary>
        [DataModelProperty(3, "r")]
        [ProtoMember(3)]
        public List<string> revengers;
        [DataModelProperty(4, "d")]
        [ProtoMember(4)]
        public string defenderName;
        [DataModelProperty(5, "w")]
        [ProtoMember(5)]
        public bool win;
        public WarChatFightProtocolModel()
        {
        }

        public override string ToString()
        {
            // win goes through Append(bool), so it appears as True or False.
            return new StringBuilder()
                .Append("WarChatFightProtocolModel{attackerId=")
                .Append(attackerId)
                .Append(", attackerName='")
                .Append(attackerName)
                .Append('\'')
                .Append(", revengers=")
                .Append(revengers)
                .Append(", defenderName='")
                .Append(defenderName)
                .Append('\'')
                .Append(", win=")
                .Append(win).Append('}')
                .ToString();
        }
    }
}
