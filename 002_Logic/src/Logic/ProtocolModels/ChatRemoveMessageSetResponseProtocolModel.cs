/*
 * Names a message author as a string together with an integer roomId, fields 1 and 2 under keys
 * "author" and "room"; ToString quotes the author, printing '' when it is null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatRemoveMessageSetResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "author", false, false, false, false)]
        public string author;

        [ProtoMember(2)]
        [DataModelProperty(2, "room", false, false, false, false)]
        public int roomId;

        public override string ToString()
        {
            return "ChatRemoveMessageSetResponseProtocolModel{author='" + author + '\'' + ", roomId=" + roomId + '}';
        }
    }
}
