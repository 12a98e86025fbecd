/*
 * Describes one social friend as fields 1 to 3: a HeroShortProtocolModel, an optional group emblem
 * and a social id string. GetSocialFriendResponseProtocolModel holds a list of these.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class SocialFriendDataProtocolModel : AbstractData
    {
        /// <summary>
        /// Only this field passes true as the fourth DataModelProperty argument; the emblem and
        /// socialId fields pass true as the third instead.
        /// </summary>
        [ProtoMember(1), DataModelProperty(1, "hero", false, true, false, false)]
        public HeroShortProtocolModel hero;
        [ProtoMember(2), DataModelProperty(2, "emblem", true, false, false, false)]
        public GroupEmblemProtocolModel emblem;
        [DataModelProperty(3, "socialId", true, false, false, false), ProtoMember(3)]
        public string socialId;

        public override string ToString()
        {
            return ("SocialFriendDataProtocolModel{hero=" + this.hero + ", emblem=" + this.emblem + ", socialId='" + this.socialId + '\'' + '}');
        }
    }
}
