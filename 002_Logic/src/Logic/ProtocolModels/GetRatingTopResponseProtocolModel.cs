/*
 * Carries three name strings under fields 1 to 3, with the keys "r1", "r2" and "r3".
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [ProtoContract, DataModel]
    public sealed class GetRatingTopResponseProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "r1", true, false, false, false)]
        public string name1;
        [ProtoMember(2), DataModelProperty(2, "r2", true, false, false, false)]
        public string name2;
        [DataModelProperty(3, "r3", true, false, false, false), ProtoMember(3)]
        public string name3;

        public override string ToString()
        {
            // Any null name prints as empty quotes, so a message with only name1 set ends with
            // name2='', name3=''}.
            return ("GetRatingTopResponseProtocolModel{name1='" + this.name1 + '\'' + ", name2='" + this.name2 + '\'' + ", name3='" + this.name3 + '\'' + '}');
        }
    }
}
