/*
 * Holds a list of strings as repeated field 1 under key "gpis"; ToString prints the List type
 * name, not the strings.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;
    using System.Collections.Generic;

    [DataModel, ProtoContract]
    public sealed class ListGPISResponseProtocolModel : AbstractData
    {
        [DataModelProperty(1, "gpis", false, false, false, false), ProtoMember(1)]
        public List<string> gpis;

        public override string ToString()
        {
            return ("ListGPISResponseProtocolModel{gpis=" + this.gpis + '}');
        }
    }
}
