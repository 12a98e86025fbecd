/*
 * Describes one achievement's state: id, current level, progress toward that level's maximum, the
 * last rewarded level with its prize, and hints. Fields are plain public members filled through
 * protobuf-net, each tagged with the same number as the first argument of its DataModelProperty.
 */
using proto.protobuf.util;
using System.Collections.Generic;
using System.Text;
using System;

namespace Logic.ProtocolModels
{
    /**
     * Модель достижения
     */
    [DataModel, ProtoBuf.ProtoContract]
    public sealed class AchievementProtocolModel : AbstractData
    {
        public AchievementProtocolModel()
            : base()
        {
        }

        /**
         * Идентификатор
         */
        [DataModelProperty(1, "id", false, false, false, false), ProtoBuf.ProtoMember(1, IsRequired = false)]
        public Int32 id;

        /**
         * Текущий уровень
         */
        [DataModelProperty(2, "lvl", false, false, false, false), ProtoBuf.ProtoMember(2, IsRequired = false)]
        public Int32 level;

        /**
         * Текущий прогресс выполнения текущего уровня
         */
        [DataModelProperty(3, "pr", false, false, false, false), ProtoBuf.ProtoMember(3, IsRequired = false)]
        public Int32 progress;

        /**
         * Максимальный прогресс выполнения текущего уровня
         */
        [DataModelProperty(4, "max", false, false, false, false), ProtoBuf.ProtoMember(4, IsRequired = false)]
        public Int32 progressMax;

        /**
         * Уровень, получивший награду
         */
        [DataModelProperty(5, "rwdlvl", false, false, false, false), ProtoBuf.ProtoMember(5, IsRequired = false)]
        public int rewardLevel;

        /**
         * Полученная награда. Отсутвует, если награда ещё не была получена
         */
        [DataModelProperty(6, "rwd", true, false, false, false), ProtoBuf.ProtoMember(6, IsRequired = false)]
        public ScriptPrizeProtocolModel reward;

        /**
         * Подсказки
         */
        [DataModelProperty(7, "hint", true, false, false, false), ProtoBuf.ProtoMember(7, IsRequired = false)]
        public Dictionary<String, ObjectValue> hints;

        public override String ToString()
        {
            // Builds the same brace-and-comma layout as the other models, but through a
            // StringBuilder.
            StringBuilder sb = new StringBuilder("AchievementProtocolModel{");
            sb.Append("id=").Append(id);
            sb.Append(", level=").Append(level);
            // progress and progressMax both refer to the current level, e.g. progress 3 with
            // progressMax 10 means three of ten steps done on this level.
            sb.Append(", progress=").Append(progress);
            sb.Append(", progressMax=").Append(progressMax);
            sb.Append(", rewardLevel=").Append(rewardLevel);
            // Appending a null object adds nothing, so an unrewarded achievement shows "reward="
            // with nothing after it; otherwise the nested model's own ToString is inlined.
            sb.Append(", reward=").Append(reward);
            // A non-null Dictionary has no content-aware ToString, so only its type name appears
            // here.
            sb.Append(", hints=").Append(hints);
            sb.Append('}');
            return sb.ToString();
        }
    }
}
