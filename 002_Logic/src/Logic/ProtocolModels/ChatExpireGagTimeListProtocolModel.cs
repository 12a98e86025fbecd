/*
 * Wraps a list of ChatExpireGagTimeProtocolModel entries as repeated protobuf field 1 under the
 * short key "l".
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatExpireGagTimeListProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "l", false, false, false, false)]
        public List<ChatExpireGagTimeProtocolModel> list;

        /// <summary>
        /// List&lt;T&gt; does not override ToString, so this prints the list's type name, not its
        /// entries.
        /// </summary>
        public override string ToString()
        {
            return "ChatExpireGagTimeListProtocolModel{list=" + list + '}';
        }
    }
}
