/*
 * Runs a primary attack that becomes either a two-hit melee combo or a pair of VoidSpikes,
 * depending on how long skill1 is held. OnEnter scales the duration by attack speed, prepares an
 * OverlapAttack and starts the DoubleSlash gesture. FixedUpdate picks the branch and drives it on
 * the authority, then returns to main once fixedAge reaches the duration. Releasing early sets
 * attacktype to 1 and fires spikes; holding lets HandleSlash hit with the right hand, then the
 * left. OnExit clears SlashBuff.
 */
namespace Imp
{
    using System;
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.Networking;
    using RoR2.Projectile;
    using RoR2;
    using EntityStates;

    public class BleedPrim : BaseState
    {
        public static float baseDuration = 1f;

        public static float procCoefficient;

        public static float selfForce = 2f;
        public static float forceMagnitude = 16f;
        public float damageCoefficient = 1.2f;
        public static GameObject hitEffectPrefab;
        public static GameObject swipeEffectPrefab;
        public static string enterSoundString;
        public static string slashSoundString;
        OverlapAttack attack;
        Animator modelAnimator;
        float duration;
        int slashCount;
        public int spikesfired;
        public float stopWatch;

        public int attacktype;


        Transform modelTransform;

        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 2 the state lasts 0.5 s, so the spike marks below fall at 0.2 s and
            // 0.25 s.
            this.duration = BleedPrim.baseDuration / this.attackSpeedStat;

            this.spikesfired = 0;
            this.stopWatch = 0;
            
            this.modelAnimator = base.GetModelAnimator();
            this.modelTransform = base.GetModelTransform();
            this.attack = new OverlapAttack();
            this.attack.damage = this.damageCoefficient * this.damageStat;
            this.attack.attacker = this.gameObject;
            this.attack.inflictor = this.gameObject;
            this.attack.teamIndex = TeamComponent.GetObjectTeam(this.attack.attacker);

            // With SlashBuff, which BleedUtil grants on exit, the hit deals 1.2 × 1.25 = 1.5 ×
            // damageStat. At damageStat 12 that is 18 instead of 14.4.
            if(base.characterBody.HasBuff(Imp.SlashBuff))
            {
                this.attack.damage = damageCoefficient * this.damageStat * 1.25f;
            }

            else
            {
                this.attack.damage = this.damageCoefficient * this.damageStat;
            }

            this.attack.hitEffectPrefab = EntityStates.ImpMonster.DoubleSlash.hitEffectPrefab;
            this.attack.isCrit = Util.CheckRoll(this.critStat, base.characterBody.master);
            this.attack.procCoefficient = 1.01f;
            this.attack.damageType = DamageType.Generic;
            
            base.characterBody.SetAimTimer(this.duration);
            Util.PlayScaledSound(EntityStates.ImpMonster.DoubleSlash.enterSoundString, base.gameObject, this.attackSpeedStat);
            if (this.modelAnimator)
            {
                // Both gesture layers play over 90% of the duration, so the swing ends just before
                // the state can.
                base.PlayAnimation("Gesture, Additive", "DoubleSlash", "DoubleSlash.playbackRate",  this.duration * 0.9f);
                base.PlayAnimation("Gesture, Override", "DoubleSlash", "DoubleSlash.playbackRate", this.duration * 0.9f);
            }
        }

        public override void OnExit()
        {
            // Clearing the buff here limits the 1.25x boost to one use of this state.
            if (base.characterBody.HasBuff(Imp.SlashBuff))
            {
                base.characterBody.ClearTimedBuffs(Imp.SlashBuff);
            }

            base.OnExit();
        }

        /// <summary>
        /// Hits with one hand once its animator curve passes 0.1; slashCount then advances, so each
        /// hand hits on a single tick.
        /// </summary>
        private void HandleSlash(string animatorParamName, string muzzleName, string hitBoxGroupName)
        {
            if (this.modelAnimator.GetFloat(animatorParamName) > 0.1f)
            {
                Util.PlaySound(EntityStates.ImpMonster.DoubleSlash.slashSoundString, base.gameObject);
                EffectManager.SimpleMuzzleFlash(EntityStates.ImpMonster.DoubleSlash.swipeEffectPrefab, base.gameObject, muzzleName,  true);
                this.slashCount++;

                if (this.modelTransform)
                {
                    // Without a model transform the hitbox group is left unchanged.
                    this.attack.hitBoxGroup = Array.Find<HitBoxGroup>(this.modelTransform.GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == hitBoxGroupName);
                }
                if (base.healthComponent)
                {
                    // Each swing nudges the body forward by selfForce, 2.
                    base.healthComponent.TakeDamageForce(base.characterDirection.forward * selfForce, true, false);
                }
                // Clearing the ignore list lets a target hit by the right hand be hit again by the
                // left.
                this.attack.ResetIgnoredHealthComponents();

                if (base.characterDirection)
                {
                    this.attack.forceVector = base.characterDirection.forward * EntityStates.ImpMonster.DoubleSlash.forceMagnitude;
                }
                this.attack.Fire(null);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            this.stopWatch += Time.fixedDeltaTime;

            // attacktype only moves from 0 to 1, and only before 40% of the duration; a button
            // still held at that point locks in the melee branch.
            if (base.isAuthority && !base.inputBank.skill1.down && this.stopWatch < this.duration * 0.4f)
            {
                this.attacktype = 1;
            }

            if (this.attacktype == 1 && base.isAuthority)
            {
                Ray aimRay = base.GetAimRay();

                // The first spike leaves at 40% of the duration and the second at 50%; a tick that
                // crosses both marks fires both. Spike damage reuses BleedSec's 0.7 coefficient.
                if(this.stopWatch >= duration * 0.4f && this.spikesfired == 0)
                {
                    ProjectileManager.instance.FireProjectile(Imp.VoidSpike, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * BleedSec.damageCoefficient, 0f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, -1f);

                    this.spikesfired++;
                }

                if(this.stopWatch >= this.duration * 0.5f && this.spikesfired < 2)
                {
                    ProjectileManager.instance.FireProjectile(Imp.VoidSpike, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, this.damageStat * BleedSec.damageCoefficient, 0f, Util.CheckRoll(this.critStat, base.characterBody.master), DamageColorIndex.Default, null, -1f);

                    this.spikesfired++;
                }
            }

            // Melee runs only while skill1 stays held on the 0 branch. The switch covers
            // slashCount 0 and 1 only, so at most two hits land.
            if (base.isAuthority && this.modelAnimator && base.inputBank.skill1.down && this.attacktype == 0)
            {
                switch (this.slashCount)
                {
                    case 0:
                        this.HandleSlash("HandR.hitBoxActive", "SwipeRight", "HandR");
                        break;
                    case 1:
                        this.HandleSlash("HandL.hitBoxActive", "SwipeLeft", "HandL");
                        break;
                }
            }



            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
