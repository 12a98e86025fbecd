/*
 * Holds the server time as a long in field 1; if the field is absent, serverTime stays 0 after
 * deserialization.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class GetServerTimeResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "tm", false, false, false, false), ProtoMember(1)]
        public long serverTime;

        public override string ToString()
        {
            return ("GetServerTimeResponseProtocolModel{serverTime=" + this.serverTime + '}');
        }
    }
}
