/*
 * Sends a list of friend id strings in field 1 and a social string in field 2; ToString quotes
 * social but prints only the list's type name for friends.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    using System.Collections.Generic;

    [ProtoContract, DataModel]
    public sealed class GetSocialFriendRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "friends", false, false, false, false), ProtoMember(1)]
        public List<string> friends;
        [DataModelProperty(2, "social", false, false, false, false), ProtoMember(2)]
        public string social;

        public override string ToString()
        {
            return ("GetSocialFriendRequestProtocolModel{friends=" + this.friends + ", social='" + this.social + '\'' + '}');
        }
    }
}
