/*
 * Is the concert variant of GroupEventDataProtocolModel: protobuf-net nests it under the base's
 * ProtoInclude tag 0x3ea (1002), and it is marked DataModel(2).
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    using System.Collections.Generic;

    [DataModel(2), ProtoContract]
    public sealed class GroupEventConcertProtocolModel : GroupEventDataProtocolModel
    {
        /// <summary>
        /// Fields run from 20 to 0x19 (25). They live in this subtype's own nested message, so they
        /// only need to be unique within it.
        /// </summary>
        [ProtoMember(20), DataModelProperty(20, "t", false, false, false, false)]
        public int subtype;
        [ProtoMember(0x15), DataModelProperty(0x15, "id", false, false, false, false)]
        public int concertId;
        [DataModelProperty(0x16, "pid", false, false, false, false), ProtoMember(0x16)]
        public int concertPrototypeId;
        [DataModelProperty(0x17, "sg", false, false, false, false), ProtoMember(0x17)]
        public int concertSubGroup;
        [ProtoMember(0x18), DataModelProperty(0x18, "rate", false, false, false, false)]
        public int rating;
        [ProtoMember(0x19), DataModelProperty(0x19, "team", true, false, false, false)]
        public List<ConcertGrandPriTeamMemberProtocolModel> team;

        public override string ToString()
        {
            // Appends base.ToString() after "} ", so the text ends with the
            // GroupEventDataProtocolModel{type=...} part.
            return string.Concat(new object[] { "GroupEventConcertProtocolModel{subtype=", this.subtype, ", concertId=", this.concertId, ", concertPrototypeId=", this.concertPrototypeId, ", concertSubGroup=", this.concertSubGroup, ", rating=", this.rating, ", team=", this.team, "} ", base.ToString() });
        }
    }
}
