/*
 * Holds a session token string and an optional expiry value. It is the one class here left
 * unsealed, and it declares a protobuf subtype.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    /// <summary>
    /// protobuf-net writes the subtype's data under field 1001, so reading this contract can yield
    /// the subtype instance. Tag 1001 must not collide with this class's own member tags.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(1001, typeof(NotifyLoginSuccessResponseProtocolModel))]
    [DataModel]
    public class SessionTokenProtocolModel : AbstractData {
        [ProtoMember(1)]
        [DataModelProperty(1, "id", false, false, false, false)]
        public String tokenId;

        /// <summary>
        /// The expiry is a nullable Int32, so a token sent without it keeps null rather than 0.
        /// </summary>
        [ProtoMember(2)]
        [DataModelProperty(2, "exp", true, false, false, false)]
        public Int32? expiresAt;

        public override string ToString() {
            return "SessionTokenProtocolModel{" +
                "tokenId='" + tokenId + '\'' +
                ", expiresAt=" + expiresAt +
                '}';
        }
    }
}
