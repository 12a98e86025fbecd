/*
 * Carries one concert's data as a flat set of public fields. protobuf-net serializes them by their
 * ProtoMember numbers, and each DataModelProperty repeats that number with a short string key. The
 * only behaviour is ToString, which writes every field as name=value for logging.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [ProtoContract, DataModel]
    public sealed class ConcertProtocolModel : AbstractData
    {
        /// <summary>
        /// Protobuf matches fields by these numbers, not by C# names, so renaming a field keeps the
        /// wire format, but the name=value text in ToString has to be changed by hand.
        /// </summary>
        [ProtoMember(1), DataModelProperty(1, "id", false, false, false, false)]
        public int concertId;
        [DataModelProperty(2, "protoId", false, false, false, false), ProtoMember(2)]
        public int concertTypeId;
        [DataModelProperty(3, "pl", false, false, false, false), ProtoMember(3)]
        public sbyte concertPlaceId;
        [ProtoMember(4), DataModelProperty(4, "stm", false, false, false, false)]
        public int time;
        [DataModelProperty(5, "tc", false, false, false, false), ProtoMember(5)]
        public int teamsCount;
        [ProtoMember(6), DataModelProperty(6, "st", false, false, false, false)]
        public sbyte status;
        /// <summary>
        /// Number 7 is not assigned in this class, so the tags jump from 6 to 8.
        /// </summary>
        [ProtoMember(8), DataModelProperty(8, "l", false, false, false, false)]
        public sbyte minLevel;
        [ProtoMember(9), DataModelProperty(9, "L", false, false, false, false)]
        public sbyte maxLevel;
        [DataModelProperty(10, "rm", false, false, false, false), ProtoMember(10)]
        public int winTourMoney;
        [ProtoMember(11), DataModelProperty(11, "prm", false, false, false, false)]
        public int winConcertMoney;
        [ProtoMember(12), DataModelProperty(12, "prs", false, false, false, false)]
        public int winConcertStars;
        [ProtoMember(13), DataModelProperty(13, "pri", true, false, false, false)]
        public int? winConcertItemDbId;
        [ProtoMember(14), DataModelProperty(14, "pril", true, false, false, false)]
        public int? winConcertItemLevel;

        public override string ToString()
        {
            return ("ConcertProtocolModel{concertId=" + this.concertId + ", concertTypeId=" + this.concertTypeId + ", concertPlaceId=" + this.concertPlaceId + ", time=" + this.time + ", teamsCount=" + this.teamsCount + ", status=" + this.status + ", minLevel=" + this.minLevel + ", maxLevel=" + this.maxLevel + ", winTourMoney=" + this.winTourMoney + ", winConcertMoney=" + this.winConcertMoney + ", winConcertStars=" + this.winConcertStars + ", winConcertItemDbId=" + this.winConcertItemDbId + ", winConcertItemLevel=" + this.winConcertItemLevel + '}');
        }
    }
}
