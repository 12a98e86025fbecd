/*
 * Signals that a group war started; it adds no fields, so ToString shows empty braces before the
 * base text.
 */
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel(37)]
    public sealed class PartialGroupWarStartedProtocolModel : PartialResponseProtocolModel {
        public override string ToString() {
            return "PartialGroupWarStartedProtocolModel{} " + base.ToString();
        }
    }
}
