/*
 * Holds a list of ClubGetListGiftForVipItemProtocolModel entries and a giftShortName string under
 * protobuf field numbers 10 and 11; these numbers are part of the wire format, so changing them
 * breaks decoding by peers.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class ClubGetListGiftForVipResponseProtocolModel : AbstractData
    {
        [ProtoMember(10)]
        [DataModelProperty(10, "l", false, false, false, false)]
        public List<ClubGetListGiftForVipItemProtocolModel> list;

        [ProtoMember(11)]
        [DataModelProperty(11, "sn", false, false, false, false)]
        public string giftShortName;

        public override string ToString()
        {
            return "ClubGetListGiftForVipResponseProtocolModel{list=" + list + ", giftShortName='" + giftShortName + '\'' + '}';
        }
    }
}
