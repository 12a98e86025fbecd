/*
 * Holds SocialFriendDataProtocolModel entries as repeated field 1; an empty list writes no bytes
 * for that field.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    using System.Collections.Generic;

    [DataModel, ProtoContract]
    public sealed class GetSocialFriendResponseProtocolModel : AbstractData
    {
        [ProtoMember(1), DataModelProperty(1, "friends", true, false, false, false)]
        public List<SocialFriendDataProtocolModel> friends;

        public override string ToString()
        {
            return ("GetSocialFriendResponseProtocolModel{friends=" + this.friends + '}');
        }
    }
}
