/*
 * Holds the four integer results reported for a concert, serialized by protobuf-net under tags 1
 * to 4 with matching DataModelProperty numbers; ToString prints them for logs.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [DataModel, ProtoContract]
    public sealed class ConcertResultProtocolModel : AbstractData
    {
        [DataModelProperty(1, "l", false, false, false, false), ProtoMember(1)]
        public int level;
        /// <summary>
        /// The key "pl" is the same string ConcertProtocolModel uses for concertPlaceId, so a key
        /// only identifies a field within its own class.
        /// </summary>
        [ProtoMember(2), DataModelProperty(2, "pl", false, false, false, false)]
        public int rating;
        [DataModelProperty(3, "f", false, false, false, false), ProtoMember(3)]
        public int fightsCount;
        [DataModelProperty(4, "fs", false, false, false, false), ProtoMember(4)]
        public int fightsSkipped;

        public override string ToString()
        {
            return ("ConcertResultProtocolModel{level=" + this.level + ", rating=" + this.rating + ", fightsCount=" + this.fightsCount + ", fightsSkipped=" + this.fightsSkipped + '}');
        }
    }
}
