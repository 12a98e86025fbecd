/*
 * Reports one id with an online value, both ints in fields 1 and 2, so online is a number rather
 * than a bool.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [ProtoContract, DataModel]
    public sealed class OnlineStatusProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "id", false, false, false, false)]
        public int id;
        [DataModelProperty(2, "online", false, false, false, false), ProtoMember(2)]
        public int online;

        public override string ToString()
        {
            return ("OnlineStatusProtocolModel{id=" + this.id + ", online=" + this.online + '}');
        }
    }
}
