// Stand-in for the game's combat (namespaces RoR2, RoR2.Projectile, On.RoR2): health and the
// hooks on TakeDamage, bleeding, the attacks that the skills fire and the projectiles. Hits are
// found among the hurt boxes of the spawned bodies (Host.cs); there is no physics beyond that.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    [Flags]
    public enum DamageType { Generic = 0, Stun1s = 1 << 5, BleedOnHit = 1 << 7 }

    public enum DamageColorIndex { Default, Bleed }

    public enum AttackerFiltering { Default, NeverHit, NeverHitSelf }

    public struct ProcChainMask { }

    public class DamageInfo
    {
        public float damage;
        public bool crit;
        public GameObject attacker;
        public GameObject inflictor;
        public Vector3 position;
        public float procCoefficient = 1f;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health;

        public CharacterBody body { get { return GetComponent<CharacterBody>(); } }
        public float fullHealth { get { return body.maxHealth; } }

        // Runs through the hooks on On.RoR2.HealthComponent.TakeDamage; the innermost lowers health.
        public void TakeDamage(DamageInfo damageInfo) { On.RoR2.HealthComponent.Invoke(this, damageInfo); }

        // What TakeDamage does without hooks: health drops by the damage (no armor, no crit
        // doubling), and a BleedOnHit hit makes the victim bleed from the attacker.
        internal void TakeDamageOrig(DamageInfo damageInfo)
        {
            health = Math.Max(0f, health - damageInfo.damage);
            Game.RecordHit(this, damageInfo);
            CharacterBody attackerBody = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
            if ((damageInfo.damageType & DamageType.BleedOnHit) != 0 && attackerBody)
            {
                Game.bleeds.Add(new Game.Bleed { victim = this, attacker = damageInfo.attacker, tickDamage = attackerBody.damage * 0.2f, ticksLeft = Game.bleedTicks });
            }
        }

        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            float before = health;
            health = Math.Min(fullHealth, health + amount);
            return health - before;
        }

        public void TakeDamageForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            CharacterMotor motor = GetComponent<CharacterMotor>();
            if (motor) motor.velocity += force / motor.mass;
        }
    }

    internal static class Hits
    {
        // The active hurt box of each spawned body that is not of the given team.
        internal static IEnumerable<HurtBox> Targets(TeamIndex sparedTeam)
        {
            return Game.HurtBoxes().Where(hurtBox => TeamComponent.GetObjectTeam(hurtBox.healthComponent.gameObject) != sparedTeam);
        }

        internal static void Hit(HurtBox hurtBox, GameObject attacker, GameObject inflictor, float damage, float procCoefficient, DamageType damageType, bool crit, DamageColorIndex damageColorIndex)
        {
            hurtBox.healthComponent.TakeDamage(new DamageInfo
            {
                damage = damage,
                procCoefficient = procCoefficient,
                damageType = damageType,
                crit = crit,
                attacker = attacker,
                inflictor = inflictor,
                position = hurtBox.transform.position,
                damageColorIndex = damageColorIndex
            });
        }
    }

    public struct BlastAttack
    {
        public enum FalloffModel { None }

        public struct Result
        {
            public int hitCount;
        }

        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public AttackerFiltering attackerFiltering;
        public Vector3 position;
        public float radius;
        public FalloffModel falloffModel;
        public float baseDamage;
        public float procCoefficient;
        public bool crit;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;

        // Hits every body of another team whose hurt box lies within the radius.
        public Result Fire()
        {
            GameObject self = attacker;
            bool spareAttacker = attackerFiltering == AttackerFiltering.NeverHitSelf || attackerFiltering == AttackerFiltering.NeverHit;
            Vector3 center = position;
            float reach = radius;
            HurtBox[] hit = Hits.Targets(teamIndex)
                .Where(hurtBox => !(spareAttacker && hurtBox.healthComponent.gameObject == self))
                .Where(hurtBox => Vector3.Distance(hurtBox.transform.position, center) <= reach).ToArray();
            foreach (HurtBox hurtBox in hit)
            {
                Hits.Hit(hurtBox, attacker, inflictor, baseDamage, procCoefficient, damageType, crit, damageColorIndex);
            }
            return new Result { hitCount = hit.Length };
        }
    }

    public class OverlapAttack
    {
        private readonly List<HealthComponent> ignoredHealthComponents = new List<HealthComponent>();

        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public HitBoxGroup hitBoxGroup;
        public GameObject hitEffectPrefab;
        public float damage = 1f;
        public float procCoefficient = 1f;
        public bool isCrit;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
        public Vector3 forceVector;

        public void ResetIgnoredHealthComponents() { ignoredHealthComponents.Clear(); }

        // Hits each body of another team whose hurt box is inside one of the group's hit boxes,
        // once until the ignore list is reset.
        public bool Fire(List<HurtBox> hitResults = null)
        {
            if (!hitBoxGroup) return false;
            HurtBox[] hit = Hits.Targets(teamIndex)
                .Where(hurtBox => !ignoredHealthComponents.Contains(hurtBox.healthComponent))
                .Where(hurtBox => hitBoxGroup.hitBoxes.Any(hitBox => Inside(hitBox.transform, hurtBox.transform.position))).ToArray();
            foreach (HurtBox hurtBox in hit)
            {
                ignoredHealthComponents.Add(hurtBox.healthComponent);
                hitResults?.Add(hurtBox);
                // forceVector and hitEffectPrefab are never used here, so hits push nothing and
                // spawn no effect, unlike the game's OverlapAttack.
                Hits.Hit(hurtBox, attacker, inflictor, damage, procCoefficient, damageType, isCrit, damageColorIndex);
            }
            return hit.Length > 0;
        }

        private static bool Inside(Transform box, Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(box.rotation) * (point - box.position);
            return Math.Abs(local.x) <= box.localScale.x / 2f && Math.Abs(local.y) <= box.localScale.y / 2f && Math.Abs(local.z) <= box.localScale.z / 2f;
        }
    }

    public class BulletAttack
    {
        public enum FalloffModel { None }

        public GameObject owner;
        public GameObject weapon;
        public Vector3 origin;
        public Vector3 aimVector;
        public uint bulletCount = 1;
        public float maxDistance = 1000f;
        public float radius;
        public float damage = 1f;
        public float force;
        public float procCoefficient = 1f;
        public bool isCrit;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
        public FalloffModel falloffModel;
        public LayerMask stopperMask;
        public bool smartCollision;
        public GameObject tracerEffectPrefab;
        public GameObject hitEffectPrefab;

        // Hits every body of another team within the radius of the ray; characters do not stop it.
        public void Fire()
        {
            // One ray is traced whatever bulletCount holds, and force, stopperMask and the effect
            // prefabs are ignored; the game fires bulletCount bullets, stops them at what
            // stopperMask covers and spawns tracers and hit effects.
            Ray ray = new Ray(origin, aimVector);
            foreach (HurtBox hurtBox in Hits.Targets(TeamComponent.GetObjectTeam(owner)).ToArray())
            {
                Vector3 toTarget = hurtBox.transform.position - ray.origin;
                float along = Vector3.Dot(toTarget, ray.direction);
                if (along >= 0f && along <= maxDistance && (toTarget - ray.direction * along).magnitude <= radius)
                {
                    Hits.Hit(hurtBox, owner, weapon, damage, procCoefficient, damageType, isCrit, damageColorIndex);
                }
            }
        }
    }

    public class BullseyeSearch
    {
        public enum SortMode { Distance }

        private List<HurtBox> candidates = new List<HurtBox>();

        public Vector3 searchOrigin;
        public Vector3 searchDirection;
        public float minDistanceFilter;
        public float maxDistanceFilter = float.PositiveInfinity;
        public float maxAngleFilter = 180f;
        public bool filterByLoS = true;
        public SortMode sortMode = SortMode.Distance;
        public TeamMask teamMaskFilter;

        // Active hurt boxes of the filter's teams within the distances and the angle of the search
        // direction, nearest first.
        public void RefreshCandidates()
        {
            // No line-of-sight test is made even when filterByLoS is true, unlike the game's
            // BullseyeSearch.
            candidates = Game.HurtBoxes()
                .Where(hurtBox => teamMaskFilter.HasTeam(TeamComponent.GetObjectTeam(hurtBox.healthComponent.gameObject))
                    && Vector3.Distance(hurtBox.transform.position, searchOrigin) >= minDistanceFilter
                    && Vector3.Distance(hurtBox.transform.position, searchOrigin) <= maxDistanceFilter
                    && Vector3.Angle(searchDirection, hurtBox.transform.position - searchOrigin) <= maxAngleFilter)
                .OrderBy(hurtBox => Vector3.Distance(hurtBox.transform.position, searchOrigin)).ToList();
        }

        public void FilterOutGameObject(GameObject gameObject) { candidates.RemoveAll(hurtBox => hurtBox.healthComponent.gameObject == gameObject); }

        public IEnumerable<HurtBox> GetResults() { return candidates; }
    }
}

namespace RoR2.Projectile
{
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public GameObject target;
        public float damage;
        public float force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public float speedOverride;
        public float fuseOverride;
    }

    public class ProjectileController : MonoBehaviour
    {
        public float procCoefficient = 1f;
        public GameObject owner;
        internal float speed = 80f;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public DamageType damageType;
    }

    // Explodes where the projectile reaches an enemy body, or where it is when its lifetime ends.
    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public float lifetime = 5f;
        public float lifetimeAfterImpact;
        public float blastRadius = 1f;
        public float blastProcCoefficient = 1f;
        internal float age;

        internal void Explode()
        {
            ProjectileController controller = GetComponent<ProjectileController>();
            ProjectileDamage projectileDamage = GetComponent<ProjectileDamage>();
            new BlastAttack
            {
                attacker = controller.owner,
                inflictor = gameObject,
                teamIndex = TeamComponent.GetObjectTeam(controller.owner),
                position = transform.position,
                radius = blastRadius,
                baseDamage = projectileDamage.damage,
                procCoefficient = controller.procCoefficient * blastProcCoefficient,
                crit = projectileDamage.crit,
                damageType = projectileDamage.damageType,
                damageColorIndex = projectileDamage.damageColorIndex,
                falloffModel = BlastAttack.FalloffModel.None
            }.Fire();
            Destroy(gameObject);
        }
    }

    public class ProjectileManager
    {
        public static ProjectileManager instance = new ProjectileManager();

        public void FireProjectile(FireProjectileInfo fireProjectileInfo)
        {
            GameObject projectile = UnityEngine.Object.Instantiate(fireProjectileInfo.projectilePrefab, fireProjectileInfo.position, fireProjectileInfo.rotation);
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            controller.owner = fireProjectileInfo.owner;
            if (fireProjectileInfo.speedOverride > 0f) controller.speed = fireProjectileInfo.speedOverride;
            ProjectileDamage projectileDamage = projectile.GetComponent<ProjectileDamage>();
            // force and target are not passed on to the projectile here; the game's
            // ProjectileManager hands the force to ProjectileDamage and the target to the
            // projectile's target component.
            projectileDamage.damage = fireProjectileInfo.damage;
            projectileDamage.crit = fireProjectileInfo.crit;
            projectileDamage.damageColorIndex = fireProjectileInfo.damageColorIndex;
            Game.projectiles.Add(controller);
        }

        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit, DamageColorIndex damageColorIndex = DamageColorIndex.Default, GameObject target = null, float speedOverride = -1f)
        {
            FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = prefab,
                position = position,
                rotation = rotation,
                owner = owner,
                damage = damage,
                force = force,
                crit = crit,
                damageColorIndex = damageColorIndex,
                target = target,
                speedOverride = speedOverride
            });
        }
    }
}

namespace On.RoR2
{
    // The hook point that the game's hook generator makes for HealthComponent.TakeDamage: each
    // hook gets the next one in (at last the game's own method) as orig.
    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        public delegate void hook_TakeDamage(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        private static readonly List<hook_TakeDamage> hooks = new List<hook_TakeDamage>();

        public static event hook_TakeDamage TakeDamage
        {
            add { hooks.Add(value); }
            remove { hooks.Remove(value); }
        }

        internal static void Invoke(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo) { Call(hooks.Count - 1)(self, damageInfo); }

        private static orig_TakeDamage Call(int index)
        {
            if (index < 0) return (self, damageInfo) => self.TakeDamageOrig(damageInfo);
            return (self, damageInfo) => hooks[index](Call(index - 1), self, damageInfo);
        }

        internal static void Reset() { hooks.Clear(); }
    }
}
