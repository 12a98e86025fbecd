/*
 * A battle command that, after base initialization, hands its weapon-effect data to the owning
 * unit when both exist; init always reports false.
 */
namespace Battle
{
    public class WeaponEffectCmd : BattleCommand
    {
        public WeaponEffectCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData)
            : base(battle, type, owner, target, cmdData)
        {
        }

        public override bool init(bool fastView)
        {
            base.init(fastView);
            // The as-cast yields null for any other serializer type, which skips the effect.
            var effectData = cmdData as BattleSerializer.WeaponEffectSerializer;
            if (owner != null && effectData != null)
            {
                owner.applyWeaponEffect(this, effectData);
            }
            return false;
        }
    }
}
