// Stand-in for the game's own loop, the host part that the tests and the example share: start
// the game (load the plug-ins with the stand-in loader, build the catalogs), load a scene with
// ground nodes, spawn bodies, and play them tick by tick from a player's keys and aim.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.Navigation;
using RoR2.Projectile;
using UnityEngine;

namespace RoR2
{
    public static class Game
    {
        internal class Bleed
        {
            public HealthComponent victim;
            public GameObject attacker;
            public float tickDamage;
            public int ticksLeft;
            public float timer;
        }

        public const float bleedDuration = 1.3f;
        public const int bleedTicks = 5;

        internal static readonly List<Bleed> bleeds = new List<Bleed>();
        internal static readonly List<ProjectileController> projectiles = new List<ProjectileController>();

        public static readonly List<CharacterBody> bodies = new List<CharacterBody>();

        // Every hit as it lands, after the victim's health has dropped.
        public static event Action<HealthComponent, DamageInfo> onHit;

        // A new game: everything of the last one is gone, the plug-ins load, the catalogs build.
        public static void Start(string configFolder, params Type[] pluginTypes)
        {
            foreach (CharacterBody body in bodies) UnityEngine.Object.Destroy(body.gameObject);
            bodies.Clear();
            bleeds.Clear();
            projectiles.Clear();
            onHit = null;
            SceneInfo.instance = null;
            Resources.UnloadAll();
            Language.strings.Clear();
            BuffCatalog.Reset();
            EntityStateCatalog.stateTypes.Clear();
            EntityStateCatalog.stateTypes.Add(typeof(Idle));
            Skills.SkillCatalog.skillDefs.Clear();
            Skills.SkillCatalog.skillFamilies.Clear();
            SurvivorCatalog.survivorDefs.Clear();
            R2API.PrefabAPI.networkPrefabs.Clear();
            BodyCatalog.Reset();
            MasterCatalog.Reset();
            ProjectileCatalog.Reset();
            On.RoR2.HealthComponent.Reset();
            ProjectileManager.instance = new ProjectileManager();

            foreach (Type pluginType in pluginTypes) BepInEx.Chainloader.LoadPlugin(pluginType, configFolder);
            BodyCatalog.Init();
            MasterCatalog.Init();
            ProjectileCatalog.Init();
        }

        public static void LoadScene(params Vector3[] groundNodes)
        {
            SceneInfo.instance = new GameObject("SceneInfo").AddComponent<SceneInfo>();
            SceneInfo.instance.groundNodes = ScriptableObject.CreateInstance<NodeGraph>();
            SceneInfo.instance.groundNodes.nodePositions = groundNodes;
        }

        // A body from its prefab, on a team, at a level, with full health and each slot on
        // its first variant.
        public static CharacterBody Spawn(GameObject bodyPrefab, Vector3 position, TeamIndex team, int level = 1)
        {
            CharacterBody body = UnityEngine.Object.Instantiate(bodyPrefab, position, Quaternion.identity).GetComponent<CharacterBody>();
            body.level = level;
            body.GetComponent<TeamComponent>().teamIndex = team;
            body.healthComponent.health = body.maxHealth;
            foreach (EntityStateMachine machine in body.GetComponents<EntityStateMachine>())
            {
                machine.SetState(EntityStateCatalog.InstantiateState(machine.mainStateType));
            }
            foreach (SkillSlot slot in Enum.GetValues(typeof(SkillSlot))) body.GetComponent<SkillLocator>().GetSkill(slot).SetVariant(0);
            bodies.Add(body);
            return body;
        }

        // A master and the body it names.
        public static CharacterBody SpawnMaster(GameObject masterPrefab, Vector3 position, TeamIndex team)
        {
            CharacterMaster master = UnityEngine.Object.Instantiate(masterPrefab).GetComponent<CharacterMaster>();
            CharacterBody body = Spawn(master.bodyPrefab, position, team);
            body.master = master;
            return body;
        }

        public static void SetVariant(CharacterBody body, SkillSlot slot, int variantIndex)
        {
            body.GetComponent<SkillLocator>().GetSkill(slot).SetVariant(variantIndex);
        }

        // The player holds the slot's key that long, then lets go.
        public static void Hold(CharacterBody body, SkillSlot slot, float seconds)
        {
            body.inputBank.keys[(int)slot] = true;
            Run(seconds);
            body.inputBank.keys[(int)slot] = false;
        }

        public static void Run(float seconds)
        {
            int ticks = (int)Math.Round(seconds / Time.fixedDeltaTime);
            for (int i = 0; i < ticks; i++) Tick();
        }

        // Runs until the body's Weapon machine is back in its main state, or the time is up.
        public static bool RunUntilMain(CharacterBody body, float maxSeconds)
        {
            EntityStateMachine weapon = EntityStateMachine.FindByCustomName(body.gameObject, "Weapon");
            for (float t = 0f; t < maxSeconds; t += Time.fixedDeltaTime)
            {
                Tick();
                if (weapon.state.GetType() == weapon.mainStateType.stateType) return true;
            }
            return false;
        }

        public static void Tick()
        {
            float dt = Time.fixedDeltaTime;
            CharacterBody[] alive = bodies.Where(body => body).ToArray();
            foreach (CharacterBody body in alive)
            {
                body.inputBank.PushKeys();
                foreach (SkillSlot slot in Enum.GetValues(typeof(SkillSlot)))
                {
                    body.GetComponent<SkillLocator>().GetSkill(slot).Tick(body.inputBank.Button(slot), dt);
                }
            }
            foreach (CharacterBody body in alive)
            {
                foreach (EntityStateMachine machine in body.GetComponents<EntityStateMachine>()) machine.FixedUpdate();
            }
            foreach (CharacterBody body in alive)
            {
                body.GetComponent<CharacterMotor>().Move(dt);
                body.GetComponentInChildren<Animator>().Advance(dt);
                body.TickBuffs(dt);
            }
            foreach (ProjectileController projectile in projectiles.ToArray()) Fly(projectile, dt);
            projectiles.RemoveAll(projectile => !projectile);
            foreach (Bleed bleed in bleeds.ToArray()) TickBleed(bleed, dt);
            bleeds.RemoveAll(bleed => bleed.ticksLeft <= 0 || !bleed.victim);
        }

        // A projectile flies along its rotation; it explodes on reaching an enemy body, or when its
        // lifetime runs out.
        private static void Fly(ProjectileController projectile, float dt)
        {
            ProjectileImpactExplosion explosion = projectile.GetComponent<ProjectileImpactExplosion>();
            Transform transform = projectile.transform;
            Vector3 start = transform.position;
            Vector3 step = transform.forward * (projectile.speed * dt);
            float reach = projectile.GetComponent<SphereCollider>().radius + 1f;
            foreach (HurtBox hurtBox in Hits.Targets(TeamComponent.GetObjectTeam(projectile.owner)))
            {
                float along = Math.Max(0f, Math.Min(1f, Vector3.Dot(hurtBox.transform.position - start, step) / Vector3.Dot(step, step)));
                if (Vector3.Distance(start + step * along, hurtBox.transform.position) <= reach)
                {
                    transform.position = start + step * along;
                    explosion.Explode();
                    return;
                }
            }
            transform.position = start + step;
            explosion.age += dt;
            if (explosion.age >= explosion.lifetime) explosion.Explode();
        }

        // Bleeding deals its ticks spread evenly over its duration, as hits of the Bleed colour.
        private static void TickBleed(Bleed bleed, float dt)
        {
            bleed.timer += dt;
            if (bleed.timer < bleedDuration / bleedTicks || !bleed.victim) return;
            bleed.timer -= bleedDuration / bleedTicks;
            bleed.ticksLeft--;
            bleed.victim.TakeDamage(new DamageInfo
            {
                damage = bleed.tickDamage,
                attacker = bleed.attacker,
                inflictor = bleed.victim.gameObject,
                position = bleed.victim.transform.position,
                procCoefficient = 0f,
                damageColorIndex = DamageColorIndex.Bleed
            });
        }

        // The hurt boxes of the spawned bodies that can be hit now.
        internal static IEnumerable<HurtBox> HurtBoxes()
        {
            return bodies.Where(body => body)
                .Select(body => body.GetComponent<ModelLocator>().modelTransform.GetComponent<HurtBoxGroup>())
                .Where(group => group.hurtBoxesDeactivatorCounter <= 0)
                .SelectMany(group => group.hurtBoxes);
        }

        internal static void RecordHit(HealthComponent victim, DamageInfo damageInfo) { onHit?.Invoke(victim, damageInfo); }
    }
}
