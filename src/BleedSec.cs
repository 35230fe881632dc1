/*
 * Fires a quick volley of VoidSpike projectiles as a secondary attack. OnEnter sets the duration
 * to 0.2 s divided by attack speed, plays the enter sound and the DoubleSlash gesture, and holds
 * the aim. Each FixedUpdate on the authority then launches one spike through FireSpike until five
 * have left, and returns to main once fixedAge reaches the duration. The spike is fired before the
 * exit check in the same tick. If the duration runs out in fewer than five fixed steps, fewer than
 * five spikes are fired.
 */
namespace Imp
{
    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.Networking;
    using RoR2.Projectile;
    using RoR2;
    using EntityStates;

    public class BleedSec : BaseState
    {
        public static float damageCoefficient = 0.7f;
        /// <summary>
        /// At attack speed 2 the state lasts 0.1 s.
        /// </summary>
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


        Transform modelTransform;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = BleedSec.baseDuration / this.attackSpeedStat;
            this.modelAnimator = base.GetModelAnimator();
            this.modelTransform = base.GetModelTransform();
            // Five spikes per use; projectilesfired counts them against this limit.
            this.projectileCount = 5;
            Util.PlaySound(EntityStates.ImpBossMonster.FireVoidspikes.enterSoundString, base.gameObject);
            this.projectilesfired = 0;
            if (this.modelAnimator)
            {
                base.PlayAnimation("Gesture, Override", "DoubleSlash", "DoubleSlash.playbackRate", this.duration);
            }
            if (base.characterBody)
            {
                base.characterBody.SetAimTimer(this.duration);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Each tick fires at most one spike, so five spikes need five ticks. Without an
            // animator no spike fires.
            if (base.isAuthority && this.modelAnimator && this.projectilesfired < this.projectileCount)
            {
                EffectManager.SimpleMuzzleFlash(EntityStates.ImpBossMonster.FireVoidspikes.swipeEffectPrefab, base.gameObject, "FireVoidspikesL", true);
                Util.PlaySound(EntityStates.ImpBossMonster.FireVoidspikes.attackSoundString, base.gameObject);
                Ray aimRay = this.GetAimRay();

                FireSpike(aimRay, 0f, 0f, 175f);
                this.projectilesfired++;
            }
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        /// <summary>
        /// Builds one projectile along the aim ray with a random spread of up to 5 degrees. It
        /// deals 0.7 × damageStat at a fixed speed of 175.
        /// </summary>
        void FireSpike(Ray aimRay, float bonusPitch, float bonusYaw, float speed)
        {
            Vector3 dir = Util.ApplySpread(aimRay.direction, 0f, 5f, 1f, 1f, 0f, 0f);

            FireProjectileInfo fireProjectileInfo = default(FireProjectileInfo);
            fireProjectileInfo.projectilePrefab = Imp.VoidSpike;
            fireProjectileInfo.position = aimRay.origin;
            fireProjectileInfo.rotation = Util.QuaternionSafeLookRotation(dir);
            fireProjectileInfo.owner = this.gameObject;
            fireProjectileInfo.damage = this.damageStat * BleedSec.damageCoefficient;
            fireProjectileInfo.force = 0f;
            // Crit is rolled separately for each spike.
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
