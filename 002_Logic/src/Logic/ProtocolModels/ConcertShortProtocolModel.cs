/*
 * Gives a short view of a concert: its id, status and team count plus an optional player status
 * string, under protobuf tags 1 to 4.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [DataModel, ProtoContract]
    public sealed class ConcertShortProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "id", false, false, false, false)]
        public int concertId;

        [ProtoMember(2), DataModelProperty(2, "st", false, false, false, false)]
        public sbyte concertStatus;
        [DataModelProperty(3, "tc", false, false, false, false), ProtoMember(3)]
        public int teamsCount;
        /// <summary>
        /// This is the only reference-type field here, so it is the only one that can be null;
        /// ToString wraps it in single quotes, so a null shows as ''.
        /// </summary>
        [DataModelProperty(4, "pst", true, false, false, false), ProtoMember(4)]
        public string concertPlayerStatus;

        public override string ToString()
        {
            return ("ConcertShortProtocolModel{concertId=" + this.concertId + ", concertStatus=" + this.concertStatus + ", teamsCount=" + this.teamsCount + ", concertPlayerStatus='" + this.concertPlayerStatus + '\'' + '}');
        }
    }
}
