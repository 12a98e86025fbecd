/*
 * Holds six strings under protobuf-net numbers 1 to 6, and is nested inside
 * GetDestinyIdAttachTokenResponseProtocolModel as its data field.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class DestinyIdDataProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "id", false, false, false, false)]
        public string id;
        [ProtoMember(2), DataModelProperty(2, "username", false, false, false, false)]
        public string username;
        [ProtoMember(3), DataModelProperty(3, "project", false, false, false, false)]
        public string project;
        [DataModelProperty(4, "time", false, false, false, false), ProtoMember(4)]
        public string time;
        [ProtoMember(5), DataModelProperty(5, "salt", false, false, false, false)]
        public string salt;
        /// <summary>
        /// The field numbers are the wire identity: reordering these declarations is harmless, but
        /// renumbering breaks exchange with peers that use the old numbers.
        /// </summary>
        [DataModelProperty(6, "sign", false, false, false, false), ProtoMember(6)]
        public string sign;

        public override string ToString()
        {
            // Each value is wrapped in single quotes, so a null string leaves empty quotes, as in
            // username=''.
            return ("DestinyIdDataProtocolModel{id='" + this.id + '\'' + ", username='" + this.username + '\'' + ", project='" + this.project + '\'' + ", time='" + this.time + '\'' + ", salt='" + this.salt + '\'' + ", sign='" + this.sign + '\'' + '}');
        }
    }
}
