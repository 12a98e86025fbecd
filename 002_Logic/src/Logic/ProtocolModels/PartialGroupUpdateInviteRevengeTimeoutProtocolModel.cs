/*
 * Carries a list of InviteRevengeTimeoutProtocolModel entries as a partial response, as protobuf
 * field 20 under DataModel number 52.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(52)]
    public sealed class PartialGroupUpdateInviteRevengeTimeoutProtocolModel : PartialResponseProtocolModel {
        [ProtoMember(20)]
        [DataModelProperty(20, "l")]
        public List<InviteRevengeTimeoutProtocolModel> changeList;

        public override string ToString() {
            // Concatenating the list prints its type name, not its entries, and a null list prints
            // as nothing.
            return "PartialGroupUpdateInviteRevengeTimeoutProtocolModel{" +
                   "changeList=" + changeList +
                   "} " + base.ToString();
        }
    }
}
