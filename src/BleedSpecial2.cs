/*
 * Runs a special attack that roots the character and sets off five blasts around it, one every 0.2
 * seconds over one second. OnEnter disables the character motor and OnExit turns it back on.
 * FixedUpdate spaces the blasts with a stopwatch and adds a fading fire overlay on every machine.
 * Only the authority deals damage through detonate, spawns the slam effect and ends the state
 * after the fifth blast.
 */
using EntityStates;
using EntityStates.Commando;
using EntityStates.ImpBossMonster;
using RoR2;
using R2API;
using MonoMod.Cil;
using UnityEngine;
using UnityEngine.Networking;
using RoR2.EntitlementManagement;
using RoR2.UI;
using R2API.Utils;
using RoR2.Projectile;
using EntityStates.ImpMonster;

namespace Imp
    {
        public class BleedSpecial2 : BaseState
    {
        public static float damageCoefficient = 0.8f;

        public static int baseBulletCount = 5;

        private int totalBlastsFired;

        private int blastCount;

        public float stopwatchBetweenShots;

        private Animator modelAnimator;

        private float durationBetweenShots;

        private float duration = 1f;

        public override void OnEnter()
        {
            base.OnEnter();
            blastCount = 5;
            // 1 s split over 5 blasts gives 0.2 s between blasts.
            durationBetweenShots = duration / blastCount;
            Util.PlaySound(GroundPound.initialAttackSoundString, base.gameObject);
            Util.PlaySound(FireVoidspikes.enterSoundString, base.gameObject);
            // Disabling the motor holds the character in place until OnExit enables it again.
            base.characterMotor.enabled = false;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
           
                stopwatchBetweenShots += Time.fixedDeltaTime;
            if (stopwatchBetweenShots >= durationBetweenShots && totalBlastsFired < blastCount)
            {
                // Subtracting the interval instead of resetting keeps leftover time, so the
                // spacing does not drift; at most one blast fires per tick.
                stopwatchBetweenShots -= durationBetweenShots;
                Util.PlaySound(DodgeState.dodgeSoundString, base.gameObject);
                Transform modelTransform = GetModelTransform();
                if (modelTransform)
                {
                    TemporaryOverlay temporaryOverlay = modelTransform.gameObject.AddComponent<TemporaryOverlay>();
                    // Each overlay fades from full to zero over 5 s and then removes itself, so
                    // overlays from several blasts overlap.
                    temporaryOverlay.duration = 5f;
                    temporaryOverlay.animateShaderAlpha = true;
                    temporaryOverlay.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                    temporaryOverlay.destroyComponentOnEnd = true;
                    temporaryOverlay.originalMaterial = Resources.Load<Material>("Materials/matOnFire");
                    temporaryOverlay.AddToCharacerModel(modelTransform.GetComponent<CharacterModel>());
                }
                if (base.isAuthority)
                {
                    detonate();
                        // The effect is placed 1.5 units ahead along the aim and scaled to 7.5,
                        // the same as the blast radius.
                        EffectManager.SpawnEffect(Resources.Load<GameObject>("Prefabs/effects/ImpBossGroundSlam"), new EffectData
                        {
                            origin = base.transform.position + 1.5f * GetAimRay().direction,
                            scale = 7.5f
                        }, transmit: true);
                        PlayAnimation("Gesture, Override", "DoubleSlash", "DoubleSlash.playbackRate", duration / blastCount);
                    }
                // Counts on every machine, so clients without authority also stop adding overlays
                // after five.
                totalBlastsFired++;
            }
            if (totalBlastsFired == blastCount && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
        /// <summary>
        /// Hits enemies within 7.5 units of the body for 1.5 times damageStat with no falloff, and
        /// never the caster; crit is rolled from the body's crit on each blast.
        /// </summary>
        protected BlastAttack.Result detonate()
        {
            BlastAttack blastAttack = new BlastAttack();

            blastAttack.attacker = base.gameObject;
            blastAttack.inflictor = base.gameObject;
            blastAttack.teamIndex = TeamComponent.GetObjectTeam(blastAttack.attacker);
            blastAttack.baseDamage = base.damageStat*1.5f;
            blastAttack.procCoefficient = 1.01f;
                blastAttack.damageType = DamageType.Generic;
            blastAttack.crit = Util.CheckRoll(characterBody.crit, characterBody.master);
            blastAttack.position = characterBody.transform.position;
            blastAttack.radius = 7.5f;
            blastAttack.falloffModel = BlastAttack.FalloffModel.None;
            blastAttack.attackerFiltering = AttackerFiltering.NeverHit;
            return blastAttack.Fire();
        }

        public override void OnExit()
        {
            base.OnExit();
            base.characterMotor.enabled = true;
        }
        /// <summary>
        /// Only states of Frozen priority or higher can interrupt this one, so skills cannot cancel
        /// the blasts.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Frozen;
        }
    }
}
