/*
 * Lets the secondary skill be either tapped for a spike volley or held for a charged laser.
 * OnEnter sets a charge window of 2 s divided by attack speed, parents a charge effect to the
 * model's Center child and plays the enter sound. Each FixedUpdate on the authority, a released
 * skill2 fires one VoidSpike per tick until five have left, then returns to main. A skill2 still
 * held once stopwatch reaches chargeWait fires a single stunning bullet from the Neck child and
 * returns to main. OnExit destroys the charge effect.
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

    public class BleedSec2 : BaseState
    {
        public static float damageCoefficient = 0.7f;
        public static float baseDuration = 0.2f;
        public static GameObject hitEffectPrefab;
        public static GameObject swipeEffectPrefab;
        public static string enterSoundString;
        public static string attackSoundString;
        public int projectileCount = 0;
        public int projectilesfired = 0;
        public static float projectileYawSpread = 0f;
        public static float projectileDamageCoefficient;
        public static float projectileSpeed;
        public static float projectileSpeedPerProjectile;
        public static GameObject projectilePrefab;
        OverlapAttack attack;
        Animator modelAnimator;
        float duration;
        int slashCount;
        public int attacktype;

        public float stopwatch = 0;

        public GameObject chargeInstance;

        public bool charger;

        Transform modelTransform;

        public override void OnEnter()
        {
            base.OnEnter();

            // At attack speed 1 the window is 2 s; at attack speed 2 it is 1 s.
            this.duration = 2f / this.attackSpeedStat;
            this.modelAnimator = base.GetModelAnimator();
            this.modelTransform = base.GetModelTransform();
            this.projectileCount = 5;

            Transform modelTransform = base.GetModelTransform();
            Transform center = modelTransform.GetComponent<ChildLocator>().FindChild("Center");
            if (center)
            {
                this.chargeInstance = UnityEngine.Object.Instantiate<GameObject>(EntityStates.LemurianBruiserMonster.ChargeMegaFireball.chargeEffectPrefab, center.position, center.rotation);
                this.chargeInstance.transform.parent = center;
                // The particles are stretched to the window. At attack speed 4 or less, they end
                // just as the charged shot becomes available.
                ScaleParticleSystemDuration durationScaler = this.chargeInstance.GetComponent<ScaleParticleSystemDuration>();
                if (durationScaler)
                {
                    durationScaler.newDuration = this.duration;
                }
            }

            Util.PlaySound(EntityStates.ImpBossMonster.FireVoidspikes.enterSoundString, base.gameObject);
            this.projectilesfired = 0;
            if (base.characterBody)
            {
                base.characterBody.SetAimTimer(this.duration);
            }
        }

        public override void OnExit()
        {
            // This removes the charge effect whichever branch ended the state, and also on an
            // interrupt.
            if (this.chargeInstance)
            {
                EntityState.Destroy(this.chargeInstance);
            }

            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            float chargeWait;

            // Above attack speed 4 the wait is a flat 0.5 s rather than the window. At attack
            // speed 5 the window is 0.4 s but the laser waits 0.5 s; at attack speed 2 both are 1
            // s.
            if(this.attackSpeedStat > 4)
            {
                chargeWait = 0.5f;
            }
            else
            {
                chargeWait = this.duration;
            }

            this.stopwatch += Time.fixedDeltaTime;

            Ray aimRay = GetAimRay();

            // Letting go of skill2 starts the volley: each tick the button stays up fires one
            // spike, and the fifth returns to main. Pressing again mid-volley pauses the spikes
            // and can still reach the laser branch once stopwatch passes chargeWait.
            if (!base.inputBank.skill2.down && base.isAuthority)
            {
                if (this.modelAnimator && this.projectilesfired < this.projectileCount)
                {
                    // Each spike replays the gesture over 0.2 s divided by attack speed.
                    base.PlayAnimation("Gesture, Override", "DoubleSlash", "DoubleSlash.playbackRate", BleedSec2.baseDuration / this.attackSpeedStat);

                    EffectManager.SimpleMuzzleFlash(EntityStates.ImpBossMonster.FireVoidspikes.swipeEffectPrefab, base.gameObject, "FireVoidspikesL", true);
                    Util.PlaySound(EntityStates.ImpBossMonster.FireVoidspikes.attackSoundString, base.gameObject);
                    FireSpike(this.GetAimRay(), 0f, 0f, 175f);
                    this.projectilesfired++;
                }
                if (this.projectilesfired >= this.projectileCount && base.isAuthority)
                {
                    this.outer.SetNextStateToMain();
                    return;
                }
            }


            // The window itself has no exit. A held button keeps the state running until stopwatch
            // reaches chargeWait, then fires once.
            if (base.isAuthority && base.inputBank.skill2.down && this.stopwatch >= chargeWait)
            {
                Util.PlaySound(EntityStates.GolemMonster.FireLaser.attackSoundString, base.gameObject);

                // One hitscan ray from the Neck child along the aim direction, stopped by world
                // geometry. It deals 5 × damageStat with 1000 force, a 1 s stun and no falloff: 60
                // damage at damageStat 12.
                BulletAttack bulletAttack = new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = base.GetModelTransform().GetComponent<ChildLocator>().FindChild("Neck").transform.position,
                    aimVector = aimRay.direction,
                    bulletCount = 1U,
                    falloffModel = BulletAttack.FalloffModel.None,
                };
                bulletAttack.stopperMask = LayerIndex.world.mask;
                bulletAttack.procCoefficient = 1.01f;
                bulletAttack.damage = 5f * this.damageStat;
                bulletAttack.force = 1000f;
                bulletAttack.tracerEffectPrefab = Resources.Load<GameObject>("Prefabs/Effects/Tracers/TracerGolem");
                bulletAttack.hitEffectPrefab = EntityStates.GolemMonster.FireLaser.hitEffectPrefab;
                bulletAttack.isCrit = Util.CheckRoll(this.critStat, base.characterBody.master);
                bulletAttack.radius = 1f;
                bulletAttack.smartCollision = true;
                bulletAttack.damageType = DamageType.Stun1s;
                bulletAttack.Fire();

                this.outer.SetNextStateToMain();
                return;
            }


        }

        /// <summary>
        /// Same spike as BleedSec's, but damage reads this class's coefficient, which is also 0.7.
        /// </summary>
        void FireSpike(Ray aimRay, float bonusPitch, float bonusYaw, float speed)
        {
            Vector3 dir = Util.ApplySpread(aimRay.direction, 0f, 5f, 1f, 1f, 0f, 0f);

            FireProjectileInfo fireProjectileInfo = default(FireProjectileInfo);
            fireProjectileInfo.projectilePrefab = Imp.VoidSpike;
            fireProjectileInfo.position = aimRay.origin;
            fireProjectileInfo.rotation = Util.QuaternionSafeLookRotation(dir);
            fireProjectileInfo.owner = this.gameObject;
            fireProjectileInfo.damage = this.damageStat * BleedSec2.damageCoefficient;
            fireProjectileInfo.force = 0f;
            fireProjectileInfo.crit = Util.CheckRoll(this.critStat, this.characterBody.master);
            fireProjectileInfo.damageColorIndex = DamageColorIndex.Default;
            fireProjectileInfo.target = null;
            fireProjectileInfo.speedOverride = 175f;
            fireProjectileInfo.fuseOverride = -1f;
            ProjectileManager.instance.FireProjectile(fireProjectileInfo);
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
