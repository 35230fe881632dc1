/*
 * Runs a primary attack state that, in its first 0.4 seconds, picks between two melee slashes and
 * two void spike projectiles, depending on whether an enemy is close in front of the aim. OnEnter
 * builds one OverlapAttack and one BullseyeSearch that the rest of the state reuses. FixedUpdate
 * refreshes the search each tick on the authority and settles attacktype. It then either fires
 * spikes at fixed fractions of the duration or hands off to HandleSlash, which fires the shared
 * attack once per hand. The state ends when its scaled duration elapses, and OnExit consumes the
 * slash buff.
 */
using EntityStates;
using EntityStates.ImpMonster;
using RoR2;
using RoR2.Projectile;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;


namespace Imp
{
        public class BleedPrim2 : BaseState
    {

        /// <summary>
        /// Slash damage coefficient; with the slash buff it is raised by a quarter, so 1.2 becomes
        /// 1.5 times damageStat.
        /// </summary>
        public float damageCoefficient = 1.2f;

        public static float baseDuration;

        public static float procCoefficient;

        public static float selfForce;

        public static float forceMagnitude;



        public static GameObject hitEffectPrefab;

        public static GameObject swipeEffectPrefab;

        public static string enterSoundString;

        public static string slashSoundString;

        private OverlapAttack attack;

        private Animator modelAnimator;

        private float duration;

        /// <summary>
        /// Counts slashes fired, from 0 to 2; it selects which hand HandleSlash runs next and, once
        /// nonzero, keeps attacktype from going back to 0.
        /// </summary>
        private int slashCount;

        private Transform modelTransform;

        /// <summary>
        /// Counts void spikes fired, from 0 to 2; once nonzero it keeps attacktype from switching
        /// to 1.
        /// </summary>
        public int spikesfired = 0;
        public float stopWatch = 0f;
        /// <summary>
        /// 0 means spikes and 1 means slashes; it starts at 0, so the state fires spikes unless a
        /// target is found early.
        /// </summary>
        public int attacktype = 0;

        private BullseyeSearch enemyFinder;

        /// <summary>
        /// Nearest enemy from the latest search; only the authority updates it.
        /// </summary>
        private HurtBox foundAnyTarget;

        /// <summary>
        /// Sets shared tuning values once for all instances; the 1 s baseDuration is divided by
        /// attack speed in OnEnter.
        /// </summary>
        static BleedPrim2()
        {
            baseDuration = 1f;
            selfForce = 2f;
            forceMagnitude = 16f;
        }
        public override void OnEnter()
        {
            base.OnEnter();
            // Every timing below that is tied to duration shrinks with attack speed: at
            // attackSpeedStat 2, duration is 0.5 s.
            duration = baseDuration / attackSpeedStat;
            spikesfired = 0;
            stopWatch = 0f;
            modelAnimator = GetModelAnimator();
            modelTransform = GetModelTransform();

                attack = new OverlapAttack();
                attack.damage = damageCoefficient * damageStat;
                attack.attacker = base.gameObject;
                attack.inflictor = base.gameObject;
                attack.teamIndex = TeamComponent.GetObjectTeam(attack.attacker);

            // With damageStat 12, a slash deals 14.4 without the buff and 18 with it; OnExit
            // clears the buff, so this cast uses it up.
            if (base.characterBody.HasBuff(Imp.SlashBuff))
            {
                attack.damage = (1.25f * damageCoefficient ) * damageStat;
            } else
            {
                attack.damage = damageCoefficient * damageStat;
            }

            attack.hitEffectPrefab = DoubleSlash.hitEffectPrefab;
                // Crit is rolled once here, so both slashes share the result; each spike rolls its
                // own crit when fired.
                attack.isCrit = Util.CheckRoll(critStat, base.characterBody.master);
                attack.procCoefficient = 1.01f;
                attack.damageType = DamageType.Generic;
                characterBody.SetAimTimer(duration);
                Util.PlayScaledSound(DoubleSlash.enterSoundString, base.gameObject, attackSpeedStat);

                if (modelAnimator)
            {
                // Both gesture layers play the same clip scaled to 90% of the duration, so the
                // clip finishes just before the state ends.
                PlayAnimation("Gesture, Additive", "DoubleSlash", "DoubleSlash.playbackRate", duration * 0.9f);
                PlayAnimation("Gesture, Override", "DoubleSlash", "DoubleSlash.playbackRate", duration * 0.9f);
            }
            Ray aimRay = GetAimRay();
            // Finds the nearest enemy within 5 units and a 55° cone of the aim, with line of sight
            // required; allies are not counted.
            enemyFinder = new BullseyeSearch();
            enemyFinder.maxDistanceFilter = 5f;
            enemyFinder.maxAngleFilter = 55f;
            enemyFinder.minDistanceFilter = 0f;
            enemyFinder.searchOrigin = aimRay.origin;
            enemyFinder.searchDirection = aimRay.direction;
            enemyFinder.filterByLoS = true;
            enemyFinder.teamMaskFilter = TeamMask.GetEnemyTeams(attack.teamIndex);
            enemyFinder.sortMode = BullseyeSearch.SortMode.Distance;
        }

        /// <summary>
        /// Clears the slash buff so the damage bonus read in OnEnter is consumed whether the state
        /// ends normally or is interrupted.
        /// </summary>
        public override void OnExit()
        {
            if (characterBody.HasBuff(Imp.SlashBuff))
            {
                characterBody.ClearTimedBuffs(Imp.SlashBuff);
            }
            base.OnExit();
        }

        /// <summary>
        /// Fires one slash once the named animator float rises above 0.1. slashCount is incremented
        /// at once and decides which hand the caller runs next, so each hand fires on a single tick
        /// only.
        /// </summary>
        private void HandleSlash(string animatorParamName, string muzzleName, string hitBoxGroupName)
        {
                
            if (modelAnimator.GetFloat(animatorParamName) > 0.1f)
            {
                Util.PlaySound(DoubleSlash.slashSoundString, base.gameObject);
                EffectManager.SimpleMuzzleFlash(DoubleSlash.swipeEffectPrefab, base.gameObject, muzzleName, transmit: true);
                slashCount++;
                    if (modelTransform)
                    {
                        // Picks the hitbox group whose name matches this hand.
                        attack.hitBoxGroup = Array.Find(modelTransform.GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == hitBoxGroupName);
                    }
                    if (base.healthComponent)
                    {
                        // A push of selfForce (2) along the facing direction nudges the character
                        // forward with each slash.
                        base.healthComponent.TakeDamageForce(base.characterDirection.forward * selfForce, alwaysApply: true, disableAirControlUntilCollision: false);
                    }
                    // OverlapAttack remembers whom it already hit; clearing that list lets the
                    // second slash hit targets the first one struck.
                    attack.ResetIgnoredHealthComponents();
                    if (base.characterDirection)
                    {
                        // Knockback follows the facing direction with the magnitude taken from
                        // DoubleSlash.
                        attack.forceVector = base.characterDirection.forward * DoubleSlash.forceMagnitude;
                    }
                    attack.Fire();
                
            }
        }
        

            public override void FixedUpdate()
            {
                base.FixedUpdate();
                Ray aimRay = GetAimRay();
            // The search origin and direction follow the current aim each tick, and the caster is
            // filtered out before the nearest result is taken.
            if (base.isAuthority)
            {
                enemyFinder.searchOrigin = aimRay.origin;
                enemyFinder.searchDirection = aimRay.direction;
                enemyFinder.RefreshCandidates();
                enemyFinder.FilterOutGameObject(base.gameObject);
                foundAnyTarget = enemyFinder.GetResults().FirstOrDefault();
            }
            // Counts real seconds, unlike the duration thresholds below, which shrink with attack
            // speed.
            stopWatch += Time.fixedDeltaTime;


            // Slashing versus spikes can change only during the first 0.4 s, measured in real
            // seconds, and not once a spike or a slash has gone out.
            if (foundAnyTarget && stopWatch < 0.4f && spikesfired == 0)
            {
                attacktype = 1;
            }
            if (!foundAnyTarget && stopWatch < 0.4f && slashCount == 0)
            {
                attacktype = 0;
            }
            if (attacktype == 0)
            {
                if (base.isAuthority)
                {

                    // Spikes fire at 40% and 50% of the duration, which is 0.4 s and 0.5 s at
                    // attack speed 1. If both thresholds pass on one tick, both spikes fire on
                    // that tick, because the second check sees spikesfired as 1.
                    if (stopWatch >= duration * 0.4f && spikesfired == 0)
                    {
                        // Each spike flies along the aim with damage scaled by
                        // BleedSec.damageCoefficient and zero force.
                        ProjectileManager.instance.FireProjectile(Imp.VoidSpike, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, damageStat * BleedSec.damageCoefficient, 0f, Util.CheckRoll(critStat, base.characterBody.master), DamageColorIndex.Default, null, -1f);
                        spikesfired++;
                    }
                    if (stopWatch >= duration * 0.5f && spikesfired < 2)
                    {
                        ProjectileManager.instance.FireProjectile(Imp.VoidSpike, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), base.gameObject, damageStat * BleedSec.damageCoefficient, 0f, Util.CheckRoll(critStat, base.characterBody.master), DamageColorIndex.Default, null, -1f);
                        spikesfired++;
                    }
                }
            }
            if (base.isAuthority && modelAnimator && attacktype == 1)
                {


                    // Right hand first, then left; after two slashes no case matches and the state
                    // waits out its duration.
                    switch (slashCount)
                    {
                        case 0:
                            HandleSlash("HandR.hitBoxActive", "SwipeRight", "HandR");
                            break;
                        case 1:
                            HandleSlash("HandL.hitBoxActive", "SwipeLeft", "HandL");
                            break;
                    }
                }
                // Only the authority returns the machine to its main state, once the full duration
                // has passed.
                if (base.fixedAge >= duration && base.isAuthority)
                {
                    outer.SetNextStateToMain();
                }
            }
            /// <summary>
            /// Only states of PrioritySkill or higher can interrupt this one.
            /// </summary>
            public override InterruptPriority GetMinimumInterruptPriority()
            {
                return InterruptPriority.PrioritySkill;
            }
        }
    }
