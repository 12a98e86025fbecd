/*
 * Describes a base quest. It has a quest id, a time value and a region id, which read as 0 when
 * not sent. It also has an optional script prize reward, an optional unique flag and an optional
 * avatar id.
 */
using System;
using ProtoBuf;

namespace Logic.ProtocolModels {
    [ProtoContract]
    [DataModel]
    public sealed class QuestBaseProtocolModel : AbstractData {
        [ProtoMember(1)]
        [DataModelProperty(1, "qid", false, false, false, false)]
        public Int32 questId;

        /// <summary>
        /// This is a plain Int32 whose unit is not stated here. A value that was not sent reads as
        /// 0.
        /// </summary>
        [ProtoMember(2)]
        [DataModelProperty(2, "tm", false, false, false, false)]
        public Int32 time;

        /// <summary>
        /// The reward reuses the script prize model. It is null when the quest sends no reward.
        /// </summary>
        [ProtoMember(3)]
        [DataModelProperty(3, "rwd", true, false, false, false)]
        public ScriptPrizeProtocolModel reward;

        [ProtoMember(4)]
        [DataModelProperty(4, "rgn", false, false, false, false)]
        public Int32 regionId;

        /// <summary>
        /// Three states: true, false, or null when not sent.
        /// </summary>
        [ProtoMember(5)]
        [DataModelProperty(5, "unq", true, false, false, false)]
        public Boolean? unique;

        /// <summary>
        /// The avatar id is nullable, so "no avatar" is null rather than 0.
        /// </summary>
        [ProtoMember(6)]
        [DataModelProperty(6, "avid", true, false, false, false)]
        public Int32? avatarId;

        public override string ToString() {
            return "QuestBaseProtocolModel{" +
                "questId=" + questId +
                ", time=" + time +
                ", reward=" + reward +
                ", regionId=" + regionId +
                ", unique=" + unique +
                ", avatarId=" + avatarId +
                '}';
        }
    }
}
