/*
 * Shows buffs and a weapon effect taking hold on the owner. In fast view, init calls apply
 * directly, which pushes the weapon effect and every buff change into the owner. In normal view,
 * init instead queues animated actions carrying those changes and returns whether anything was
 * queued. addApplyActions chooses the animations for each buff from its ability's short name.
 */
using UnityEngine;

using GameUtils;
using BattleSerializer;
using Logic;


namespace Battle
{
    public class BuffsAppliedCmd : BattleCommand
    {
        const float BUFF_DELLAY = 0.5f;

        public BuffsAppliedCmd(BattleController battle, int type, BattleUnit owner, BattleUnit target, BattleSerializer.CommandSerializer cmdData) : base(battle, type, owner, target, cmdData)
        {
        }
        
        public override bool init(bool fastView)
        {
            base.init(fastView);

            // res stays false unless the weapon effect or at least one known, changed buff
            // produced actions, so a payload with nothing visible returns false.
            if (!fastView)
            {
                BuffsApplyCmdSerializer cd = this.cmdData as BuffsApplyCmdSerializer;

                bool res = false;
                if (cd != null && owner != null)
                {
                    if (cd.weaponEffect != null)
                    {
                        addWeaponEffectAction(cd.weaponEffect);
                        res = true;
                    }
                    if (cd.buffs != null)
                    {
                        foreach (BattleSerializer.BuffChangeSerializer b in cd.buffs)
                        {
                            // A buff id the owner does not hold, or a change that reports no
                            // difference, is skipped without queuing anything.
                            BattleSerializer.BuffSerializer buff = owner.findBuff(b.buffId);
                            if (buff != null && b.change.isChanged())
                            {
                                res = true;
                                addApplyActions(buff, b);
                            }
                        }
                    }
                }

                // Reports whether any action was queued; in this branch apply is not called by
                // init.
                return res;
            }
            else
                apply();
            
            return false;
        }

        /// <summary>
        /// Applies the weapon effect first, then each buff change in list order through
        /// owner.applyBuff, passing this command along.
        /// </summary>
        public override void apply()
        {
            base.apply();
            
            BuffsApplyCmdSerializer cd = this.cmdData as BuffsApplyCmdSerializer;

            if (cd != null && owner != null)
            {
                if (cd.weaponEffect != null)
                    owner.applyChanges(cd.weaponEffect, fastView);

                if (cd.buffs != null && cd.buffs.Count > 0)
                {
                    foreach (BattleSerializer.BuffChangeSerializer b in cd.buffs)
                        owner.applyBuff(b.buffId, b.change, this);

                }
            }
        }

        /// <summary>
        /// Most cases queue a short effect action (0.01) on the current idle animation, then an
        /// action on the hurt animation carrying the change under "data". A buff with no ability
        /// prototype queues nothing and returns false.
        /// </summary>
        private bool addApplyActions(BattleSerializer.BuffSerializer buff, BattleSerializer.BuffChangeSerializer ch)
        {
            AbilityProto proto = (buff != null) ? GameData.abilityProto(buff.abilityId) : null;

            if (proto != null)
            {
                switch (proto.shortName)
                {
                    case ("curse"):
                        // Pets play the curse effect on their idle animation, then a separate hurt
                        // animation marked noMove. Other units get effect and data together in one
                        // action based on CURSE_HURT.
                        if (owner.isPet())
                        {
                            addAction(owner.CurIdleAnim(), 0.01, IDataParams.Create.Add("data", ch).Add("effect", "effect_curse").Add("calibrate", true), typeof(CurseBuffAction));
                            addAction(owner.CurHurtAnim(), 0, IDataParams.Create.Add("noMove", true));
                        }
                        else
                            addAction(owner.CurHurtAnim(GameEnum.eAnims.CURSE_HURT), 0, IDataParams.Create.Add("data", ch).Add("effect", "effect_curse").Add("calibrate", true), typeof(CurseBuffAction));
                        return true;
                    case ("airstrike"):
                    case ("zblast"):
                    case ("burning"):
                        addAction(owner.CurIdleAnim(), 0.01, IDataParams.Create.Add("effect", "effect_fire").Add("calibrate", true).Add("cm", true), typeof(BuffEffectAction));
                        addAction(owner.CurHurtAnim(), 0, IDataParams.Create.Add("data", ch), typeof(ApplyBuffAction));
                        return true;
                    case ("chainsaw"):
                    case ("bleeding"):
                        addAction(owner.CurIdleAnim(), 0.01, IDataParams.Create.Add("effect", "effect_bleeding").Add("calibrate", true).Add("cm", true), typeof(BuffEffectAction));
                        addAction(owner.CurHurtAnim(), 0, IDataParams.Create.Add("data", ch), typeof(ApplyBuffAction));
                        return true;
                    // Unlike the damaging buffs, the heal keeps the idle animation for the data
                    // action and passes 0.3 instead of 0.
                    case ("dukeHeal"):
                        addAction(owner.CurIdleAnim(), 0.01, IDataParams.Create.Add("effect", "effect_dracula_heal").Add("calibrate", true).Add("cm", true), typeof(BuffEffectAction));
                        addAction(owner.CurIdleAnim(), 0.3, IDataParams.Create.Add("data", ch), typeof(ApplyBuffAction));
                        return true;
                    case ("jaw"):
                        addAction(owner.CurIdleAnim(), 0.01, IDataParams.Create.Add("effect", "effect_acid").Add("calibrate", true).Add("cm", true), typeof(BuffEffectAction));
                        addAction(owner.CurHurtAnim(), 0, IDataParams.Create.Add("data", ch), typeof(ApplyBuffAction));
                        return true;
                    // Any other ability uses the idle animation with dt 0.5. It switches to the
                    // hurt animation with dt 0 when isHurted reports damage against the owner's
                    // current hit points.
                    default:
                        GameEnum.eAnims anim = owner.CurIdleAnim();
                        float dt = 0.5f;
                        if (ch.change.isHurted(owner.hitPoints))
                        {
                            anim = owner.CurHurtAnim();
                            dt = 0;
                        }
                        addAction(anim, dt, IDataParams.Create.Add("data", ch), typeof(ApplyBuffAction));
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes the same idle-or-hurt choice as the default buff case, but for the weapon effect.
        /// The change goes into an ApplyChangesAction under the "change" key, and the method always
        /// returns true.
        /// </summary>
        private bool addWeaponEffectAction(BattleSerializer.ChangesSerializer ch)
        {
            GameEnum.eAnims anim = owner.CurIdleAnim();
            float dt = 0.5f;
            if (ch.isHurted(owner.hitPoints))
            {
                anim = owner.CurHurtAnim();
                dt = 0;
            }

            addAction(anim, dt, IDataParams.Create.Add("change", ch), typeof(ApplyChangesAction));
            return true;
        }
    }
}
