/*
 * Carries an integer newConcerts in field 1, whose data-model key is "new_concerts" rather than
 * the camel-case field name.
 */
using ProtoBuf;

namespace Logic.ProtocolModels
{
    [DataModel]
    [ProtoContract]
    public sealed class CheatPreCreateConcertsResponseProtocolModel : AbstractData
    {
        [ProtoMember(1)]
        [DataModelProperty(1, "new_concerts", false, false, false, false)]
        public int newConcerts;

        public override string ToString()
        {
            return "CheatPreCreateConcertsResponseProtocolModel{newConcerts=" + newConcerts + '}';
        }
    }
}
