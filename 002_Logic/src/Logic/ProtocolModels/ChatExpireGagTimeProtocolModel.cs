/*
 * Pairs a heroId with an integer expireTime as fields 1 and 2 under the short keys "i" and "r";
 * ChatExpireGagTimeListProtocolModel holds a list of these.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatExpireGagTimeProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "i", false, false, false, false)]
        public int heroId;

        [ProtoMember(2)]
        [DataModelProperty(2, "r", false, false, false, false)]
        public int expireTime;

        public override string ToString()
        {
            return "ChatExpireGagTimeProtocolModel{heroId=" + heroId + ", expireTime=" + expireTime + '}';
        }
    }
}
