/*
 * Sends one group name string as field 1 under key "name"; ToString prints it quoted, or as
 * groupName='' when null.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [DataModel, ProtoContract]
    public sealed class GroupCheckRequestProtocolModel : AbstractData
    {
        [DataModelProperty(1, "name", true, false, false, false), ProtoMember(1)]
        public string groupName;

        public override string ToString()
        {
            return ("GroupCheckRequestProtocolModel{groupName='" + this.groupName + '\'' + '}');
        }
    }
}
