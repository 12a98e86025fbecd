/*
 * Reports whether a player exists, along with an optional name and level.
 */
namespace Logic.ProtocolModels
{
    using ProtoBuf;

    [ProtoContract, DataModel]
    public sealed class GetPlayerExistResponseProtocolModel : AbstractData
    {
        /// <summary>
        /// A plain bool: when field 1 is absent from the bytes, deserialization leaves it false, so
        /// a missing value reads the same as not existing.
        /// </summary>
        [ProtoMember(1), DataModelProperty(1, "exist", false, false, false, false)]
        public bool exist;
        [ProtoMember(2), DataModelProperty(2, "name", true, false, false, false)]
        public string name;
        [ProtoMember(3), DataModelProperty(3, "lvl", true, false, false, false)]
        public int? level;

        public override string ToString()
        {
            return ("GetPlayerExistResponseProtocolModel{exist=" + this.exist + ", name='" + this.name + '\'' + ", level=" + this.level + '}');
        }
    }
}
