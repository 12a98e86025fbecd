/*
 * Pairs an id with an online count. Both are plain Int32 values that read as 0 when not sent.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class StatusEntryProtocolModel : AbstractData {
        [ProtoMember(1)]
        [DataModelProperty(1, "id", false, false, false, false)]
        public Int32 id;

        [ProtoMember(2)]
        [DataModelProperty(2, "online", false, false, false, false)]
        public Int32 online;

        /// <summary>
        /// Prints both numbers with no quoting.
        /// </summary>
        public override string ToString() {
            return "StatusEntryProtocolModel{" +
                "id=" + id +
                ", online=" + online +
                '}';
        }
    }
}
