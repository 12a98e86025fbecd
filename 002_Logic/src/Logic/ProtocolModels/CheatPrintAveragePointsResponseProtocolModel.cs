/*
 * Holds averagePoints as a string, not a number, in field 1 under key "ap"; ToString quotes it and
 * prints '' when null.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CheatPrintAveragePointsResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "ap", false, false, false, false)]
        public string averagePoints;

        public override string ToString()
        {
            return "CheatPrintAveragePointsResponseProtocolModel{averagePoints='" + averagePoints + '\'' + '}';
        }
    }
}
