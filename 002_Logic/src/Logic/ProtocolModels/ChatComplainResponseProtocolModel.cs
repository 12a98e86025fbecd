/*
 * Response with two ints, complainLimit and timeResetLimit, under the keys "cl" and "trl".
 * ChatHeroCarmeInfoProtocolModel uses the same key "cl" for complainLimit, but it names its reset
 * field timeResetComplainLimit and keys it "rcl".
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatComplainResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "cl")]
        [ProtoMember(1)]
        public int complainLimit;
        [DataModelProperty(2, "trl")]
        [ProtoMember(2)]
        public int timeResetLimit;

        public ChatComplainResponseProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatComplainResponseProtocolModel{complainLimit=")
                .Append(complainLimit)
                .Append(", timeResetLimit=")
                .Append(timeResetLimit)
                .Append('}').ToString();
        }
    }
}
