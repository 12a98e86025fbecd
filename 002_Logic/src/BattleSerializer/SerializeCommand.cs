/*
 * Gives the command serializers short names for the command and ability codes, and gives the
 * attack types of older streams names in SerializeHitType. Every value is a compile-time alias of
 * a SerializeHelper constant, so each pair of names always holds equal values. Changing a code
 * therefore means changing SerializeHelper, not this file.
 */
namespace BattleSerializer
{
    /// <summary>
    /// Command codes under the names the command serializers use.
    /// </summary>
    public static class SerializeCommand
    {
        public const int CMD_NONE = SerializeHelper.CMD_NONE;
        public const int CMD_ABILITY = SerializeHelper.CMD_ABILITY;
        public const int CMD_ANIMATION = SerializeHelper.CMD_ANIMATION;
        /// <summary>
        /// The buff names here differ from their sources: CMD_BUFFS is CMD_BUFF_ADDED and
        /// CMD_APPLY_EFFECT is CMD_BUFF_APPLIED.
        /// </summary>
        public const int CMD_BUFFS = SerializeHelper.CMD_BUFF_ADDED;
        public const int CMD_REMOVED_BUFFS = SerializeHelper.CMD_BUFF_REMOVED;
        public const int CMD_APPLY_EFFECT = SerializeHelper.CMD_BUFF_APPLIED;
        public const int CMD_EXTEND_BUFFS = SerializeHelper.CMD_BUFF_EXTEND;
        /// <summary>
        /// These four take SerializeHelper's ABIL_ constants rather than its CMD_ ones, yet are
        /// listed with the commands.
        /// </summary>
        public const int CMD_SABOTAGE = SerializeHelper.ABIL_SABOTAGE;
        public const int CMD_HYPNOSIS = SerializeHelper.ABIL_HYPNOSIS;
        public const int CMD_HUNTSMAN = SerializeHelper.ABIL_HUNTSMAN;
        public const int CMD_ALIENJAWS = SerializeHelper.ABIL_ALIEN_JAWS;
    }

    /// <summary>
    /// Attack type codes of streams older than minor version 3.
    /// </summary>
    public static class SerializeHitType
    {
        public const int HIT = SerializeHelper.HIT_TYPE_HIT;
        public const int CRIT = SerializeHelper.HIT_TYPE_CRIT;
        public const int MISS = SerializeHelper.HIT_TYPE_MISS;
        public const int DODGE = SerializeHelper.HIT_TYPE_DODGE;
    }
}
