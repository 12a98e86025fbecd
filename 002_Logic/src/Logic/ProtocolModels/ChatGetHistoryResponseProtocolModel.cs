/*
 * Returns chat history as a list of ChatHistoryDataProtocolModel entries in protobuf field 1,
 * data-model key "hist".
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatGetHistoryResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "hist", false, false, false, false)]
        public List<ChatHistoryDataProtocolModel> histories;

        /// <summary>
        /// Prints the list's type name rather than its items.
        /// </summary>
        public override string ToString()
        {
            return "ChatGetHistoryResponseProtocolModel{histories=" + histories + '}';
        }
    }
}
