/*
 * Describes an event title by its level, with optional scores and an optional group flag, under
 * protobuf tags 1 to 3.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    [DataModel, ProtoContract]
    public sealed class EventTitleProtocolModel : AbstractData
    {
        [DataModelProperty(1, "lvl", false, false, false, false), ProtoMember(1)]
        public int titleLevel;
        [DataModelProperty(2, "scores", true, false, false, false), ProtoMember(2)]
        public int? scores;
        [DataModelProperty(3, "group", true, false, false, false), ProtoMember(3)]
        public bool? group;

        public override string ToString()
        {
            // @group is the same field as group; the @ is only C# escaping of the contextual
            // keyword, and a null flag prints as nothing.
            return ("EventTitleProtocolModel{titleLevel=" + this.titleLevel + ", scores=" + this.scores + ", group=" + this.@group + '}');
        }
    }
}
