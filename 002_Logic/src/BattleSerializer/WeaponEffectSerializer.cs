namespace BattleSerializer
{
    /// <summary>
    /// A weapon effect command: the changes it made sit in the command's changes list.
    /// </summary>
    public class WeaponEffectSerializer : CommandSerializer
    {
        public WeaponEffectSerializer()
        {
        }

        public WeaponEffectSerializer(int cmd) : base(cmd)
        {
        }
    }
}
