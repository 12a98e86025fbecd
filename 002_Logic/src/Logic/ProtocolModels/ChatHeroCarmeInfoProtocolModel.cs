/*
 * Three ints for the gag expiry time, the complaint limit and the complaint-limit reset time,
 * keyed "teg", "cl" and "rcl". Similar values appear in ChatExpireGagTimeResponceProtocolModel and
 * ChatComplainResponseProtocolModel, but their keys differ. For example, the expiry is "et" there
 * and "teg" here.
 */
using ProtoBuf;
using System.Text;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ChatHeroCarmeInfoProtocolModel : AbstractData
    {
        [DataModelProperty(1, "teg")]
        [ProtoMember(1)]
        public int timeExpireGag;
        [DataModelProperty(2, "cl")]
        [ProtoMember(2)]
        public int complainLimit;
        [DataModelProperty(3, "rcl")]
        [ProtoMember(3)]
        public int timeResetComplainLimit;

        public ChatHeroCarmeInfoProtocolModel()
        {
        }

        public override string ToString()
        {
            return new StringBuilder()
                .Append("ChatHeroCarmeInfoProtocolModel{timeExpireGag=")
                .Append(timeExpireGag)
                .Append(", complainLimit=")
                .Append(complainLimit)
                .Append(", timeResetComplainLimit=")
                .Append(timeResetComplainLimit)
                .Append('}').ToString();
        }
    }
}
