using System;

namespace Logic.ProtocolModels
{
    /// <summary>
    /// An entry in a collection. id and collectionId come from independent tables, so they must not
    /// be swapped.
    /// </summary>
    [DataModel, ProtoBuf.ProtoContract]
    public sealed class CollectionItemProtocolModel : AbstractData
    {
        public CollectionItemProtocolModel() : base()
        {
        }

        /**
         * Идентификатор коллекции
         */
        [DataModelProperty(1, "id", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
        public Int32 id;

        /**
         * "protoId", а не id, потому что id коллекций в таблице PUBLIC.COLLECTION_PROTOS
         * абсолютно независимы от id этих коллекций в таблице PUBLIC.COLLECTIONS.
         *
         * А в БД в таблице PUBLIC.COLLECTIONS взаимодействие идёт именно по protoId.
         */
        [DataModelProperty(2, "protoId", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
        public Int32 collectionId;

        /// <summary>
        /// Position of the item within the collection.
        /// </summary>
        [DataModelProperty(3, "pos", false, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
        public Int32 position;

        /// <summary>
        /// Concatenation is used here; all three fields are Int32, so absent values print as 0.
        /// </summary>
        public override string ToString()
        {
            return "CollectionItemProtocolModel{" +
                "id=" + id +
                ", collectionId=" + collectionId +
                ", position=" + position +
                '}';
        }
    }
}
