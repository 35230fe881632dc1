// Stand-in for the game (namespaces RoR2, RoR2.Skills, RoR2.Navigation, KinematicCharacterController
// and the few that the plug-in only names): the components of a character, its skills, buffs and
// catalogs. The loop that plays them is in Host.cs, the attacks in Combat.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.Navigation;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// Imitates the game's character pieces. Catalogs are filled through their getAdditionalEntries
    /// events when Init runs. Buffs are kept as timers that TickBuffs counts down. Button states
    /// are pushed from keys each tick. Skills recharge stock and put their activation state on the
    /// named state machine when their key asks for it. Health and damage follow only base and level
    /// values.
    /// </summary>
    public enum BuffIndex { None = -1, BugWings, Count }

    public enum EliteIndex { None = -1 }

    public enum TeamIndex { None = -1, Neutral, Player, Monster }

    public enum HullClassification { Human }

    public enum SkillSlot { Primary, Secondary, Utility, Special }

    public enum ItemDisplayRuleType { ParentedPrefab }

    [Flags]
    public enum LimbFlags { None = 0 }

    public class BuffDef
    {
        public string name;
        public BuffIndex buffIndex;
        public Color buffColor;
        public bool canStack;
        public EliteIndex eliteIndex;
        public string iconPath;
        public bool isDebuff;
    }

    public static class BuffCatalog
    {
        public static readonly List<BuffDef> buffDefs = new List<BuffDef>();

        internal static void Reset()
        {
            buffDefs.Clear();
            buffDefs.Add(new BuffDef { name = "BugWings", buffIndex = BuffIndex.BugWings, eliteIndex = EliteIndex.None });
        }

        public static BuffDef GetBuffDef(BuffIndex buffIndex) { return buffDefs[(int)buffIndex]; }
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        // What the game shows for a token: its text, or the token itself when it has none.
        public static string GetString(string token) { return strings.TryGetValue(token, out string text) ? text : token; }
    }

    public class SurvivorDef
    {
        public string name;
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
        public string descriptionToken;
        public Color primaryColor;
        public string unlockableName;
    }

    public static class SurvivorCatalog
    {
        public static readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
    }

    public static class EntityStateCatalog
    {
        public static readonly List<Type> stateTypes = new List<Type>();

        public static EntityState InstantiateState(SerializableEntityStateType serializableStateType)
        {
            return (EntityState)Activator.CreateInstance(serializableStateType.stateType);
        }
    }

    public static class BodyCatalog
    {
        public static event Action<List<GameObject>> getAdditionalEntries;

        public static GameObject[] bodyPrefabs = new GameObject[0];

        internal static void Init() { bodyPrefabs = Catalogs.Build(getAdditionalEntries); }

        internal static void Reset() { getAdditionalEntries = null; bodyPrefabs = new GameObject[0]; }
    }

    public static class MasterCatalog
    {
        public static event Action<List<GameObject>> getAdditionalEntries;

        public static GameObject[] masterPrefabs = new GameObject[0];

        internal static void Init() { masterPrefabs = Catalogs.Build(getAdditionalEntries); }

        internal static void Reset() { getAdditionalEntries = null; masterPrefabs = new GameObject[0]; }

        public static GameObject FindMasterPrefab(string name) { return masterPrefabs.FirstOrDefault(master => master.name == name); }
    }

    public static class ProjectileCatalog
    {
        public static event Action<List<GameObject>> getAdditionalEntries;

        public static GameObject[] projectilePrefabs = new GameObject[0];

        internal static void Init() { projectilePrefabs = Catalogs.Build(getAdditionalEntries); }

        internal static void Reset() { getAdditionalEntries = null; projectilePrefabs = new GameObject[0]; }
    }

    internal static class Catalogs
    {
        internal static GameObject[] Build(Action<List<GameObject>> getAdditionalEntries)
        {
            List<GameObject> entries = new List<GameObject>();
            getAdditionalEntries?.Invoke(entries);
            return entries.ToArray();
        }
    }

    public static class ViewablesCatalog
    {
        public class Node
        {
            public readonly string name;

            public Node(string name, bool isFolder, Node parent = null) { this.name = name; }
        }
    }

    public class CharacterBody : MonoBehaviour
    {
        [Flags]
        public enum BodyFlags { None = 0, ImmuneToExecutes = 1 << 3 }

        internal class TimedBuff
        {
            public BuffIndex buffIndex;
            public float timer;
        }

        internal List<TimedBuff> timedBuffs = new List<TimedBuff>();

        public string baseNameToken;
        public string subtitleNameToken;
        public BodyFlags bodyFlags;
        public Transform aimOriginTransform;
        public HullClassification hullClassification;
        public GameObject crosshairPrefab;
        public GameObject preferredPodPrefab;
        public AnimationCurve spreadBloomCurve;
        public float spreadBloomDecayTime;

        public float baseMaxHealth;
        public float levelMaxHealth;
        public float baseRegen;
        public float levelRegen;
        public float baseDamage;
        public float levelDamage;
        public float baseArmor;
        public float baseCrit;
        public float baseMoveSpeed;
        public float levelMoveSpeed;
        public float baseAttackSpeed = 1f;
        public float baseJumpPower;
        public float sprintingSpeedMultiplier;

        public float level = 1f;
        public bool isSprinting;
        public CharacterMaster master;

        public float maxHealth { get { return baseMaxHealth + levelMaxHealth * (level - 1f); } }
        public float damage { get { return baseDamage + levelDamage * (level - 1f); } }
        /// <summary>
        /// attackSpeed, moveSpeed and crit give only the base values in this stub, and moveSpeed
        /// ignores isSprinting and sprintingSpeedMultiplier. In the game these stats also grow with
        /// level and items, and sprinting multiplies move speed.
        /// </summary>
        public float attackSpeed { get { return baseAttackSpeed; } }
        public float moveSpeed { get { return baseMoveSpeed; } }
        public float crit { get { return baseCrit; } }
        public float jumpPower { get { return baseJumpPower; } }

        public Vector3 footPosition { get { return transform.position; } }

        public InputBankTest inputBank { get { return GetComponent<InputBankTest>(); } }
        public HealthComponent healthComponent { get { return GetComponent<HealthComponent>(); } }

        public bool HasBuff(BuffIndex buffType) { return GetBuffCount(buffType) > 0; }

        public int GetBuffCount(BuffIndex buffType) { return timedBuffs.Count(buff => buff.buffIndex == buffType); }

        // A non-stacking buff that is already there is refreshed instead of added again.
        public void AddTimedBuff(BuffIndex buffType, float duration)
        {
            TimedBuff held = timedBuffs.FirstOrDefault(buff => buff.buffIndex == buffType);
            if (held != null && !BuffCatalog.GetBuffDef(buffType).canStack) held.timer = Math.Max(held.timer, duration);
            else timedBuffs.Add(new TimedBuff { buffIndex = buffType, timer = duration });
        }

        public void ClearTimedBuffs(BuffIndex buffType) { timedBuffs.RemoveAll(buff => buff.buffIndex == buffType); }

        internal void TickBuffs(float deltaTime)
        {
            foreach (TimedBuff buff in timedBuffs) buff.timer -= deltaTime;
            timedBuffs.RemoveAll(buff => buff.timer <= 0f);
        }

        /// <summary>
        /// Both do nothing in this stub. In the game, SetAimTimer keeps the body turned toward its
        /// aim for the duration, and SetSpreadBloom raises the spread shown on the crosshair.
        /// </summary>
        public void SetAimTimer(float duration) { }

        public void SetSpreadBloom(float value, bool canOnlyIncreaseBloom = true) { }
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelBaseTransform;
        public Transform modelTransform;
    }

    public class SetStateOnHurt : MonoBehaviour
    {
        public bool canBeHitStunned = true;
    }

    public class DeathRewards : MonoBehaviour
    {
        public string logUnlockableName = "";
    }

    public class CharacterCameraParams : ScriptableObject
    {
        public Vector3 standardLocalCameraPos;
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public CharacterCameraParams cameraParams;
    }

    public class CharacterDirection : MonoBehaviour
    {
        public float turnSpeed;

        public Vector3 forward { get { return transform.forward; } }
    }

    // Moves the body each tick by its root motion and velocity, while enabled.
    public class CharacterMotor : MonoBehaviour
    {
        public float mass = 100f;
        public Vector3 velocity;
        public Vector3 rootMotion;

        internal void Move(float deltaTime)
        {
            if (!enabled) return;
            transform.position += rootMotion + velocity * deltaTime;
            rootMotion = Vector3.zero;
        }
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;

        public static TeamIndex GetObjectTeam(GameObject gameObject)
        {
            TeamComponent team = gameObject ? gameObject.GetComponent<TeamComponent>() : null;
            return team ? team.teamIndex : TeamIndex.None;
        }
    }

    // A set of teams; the default holds every team.
    public struct TeamMask
    {
        private int excluded;

        public static TeamMask GetEnemyTeams(TeamIndex teamIndex) { return new TeamMask { excluded = 1 << (int)teamIndex }; }

        internal bool HasTeam(TeamIndex teamIndex) { return (excluded & 1 << (int)teamIndex) == 0; }
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down;
            private bool wasDown;

            public bool justPressed { get { return down && !wasDown; } }
            public bool justReleased { get { return !down && wasDown; } }

            public void PushState(bool newState)
            {
                wasDown = down;
                down = newState;
            }
        }

        public ButtonState skill1;
        public ButtonState skill2;
        public ButtonState skill3;
        public ButtonState skill4;
        public Vector3 aimDirection = Vector3.forward;

        // The player's keys, pushed into the button states at the start of each tick.
        internal bool[] keys = new bool[4];

        internal void PushKeys()
        {
            skill1.PushState(keys[0]);
            skill2.PushState(keys[1]);
            skill3.PushState(keys[2]);
            skill4.PushState(keys[3]);
        }

        internal ButtonState Button(SkillSlot slot) { return new[] { skill1, skill2, skill3, skill4 }[(int)slot]; }
    }

    public class SkillLocator : MonoBehaviour
    {
        [Serializable]
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken;
            public string skillDescriptionToken;
            public Sprite icon;
        }

        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
        public GenericSkill special;
        public PassiveSkill passiveSkill;

        public GenericSkill GetSkill(SkillSlot slot) { return new[] { primary, secondary, utility, special }[(int)slot]; }
    }

    // One skill slot: the loadout's variant of its family, with stock that recharges, executed
    // from its key on the "Weapon" state machine as the SkillDef says.
    public class GenericSkill : MonoBehaviour
    {
        [SerializeField]
        private SkillFamily _skillFamily;
        private float rechargeStopwatch;

        public SkillFamily skillFamily { get { return _skillFamily; } }
        public SkillDef skillDef { get; private set; }
        public int stock;

        public int maxStock { get { return skillDef.baseMaxStock; } }

        public void SetVariant(int variantIndex)
        {
            skillDef = _skillFamily.variants[variantIndex].skillDef;
            if (skillDef.fullRestockOnAssign) stock = maxStock;
            rechargeStopwatch = 0f;
        }

        internal void Tick(InputBankTest.ButtonState key, float deltaTime)
        {
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName);
            if (skillDef.beginSkillCooldownOnSkillEnd && machine.state != null && machine.state.GetType() == skillDef.activationState.stateType)
            {
                rechargeStopwatch = 0f;
            }
            else if (stock < maxStock)
            {
                rechargeStopwatch += deltaTime;
                if (rechargeStopwatch >= skillDef.baseRechargeInterval)
                {
                    rechargeStopwatch -= skillDef.baseRechargeInterval;
                    stock = Math.Min(maxStock, stock + skillDef.rechargeStock);
                }
            }
            bool wanted = skillDef.mustKeyPress ? key.justPressed : key.down;
            if (wanted && stock >= skillDef.requiredStock
                && machine.SetInterruptState(EntityStateCatalog.InstantiateState(skillDef.activationState), skillDef.interruptPriority))
            {
                stock -= skillDef.stockToConsume;
            }
        }
    }

    public class ChildLocator : MonoBehaviour
    {
        [Serializable]
        public struct NameTransformPair
        {
            public string name;
            public Transform transform;
        }

        public NameTransformPair[] transformPairs = new NameTransformPair[0];

        public Transform FindChild(string childName) { return transformPairs.FirstOrDefault(pair => pair.name == childName).transform; }
    }

    public class CharacterModel : MonoBehaviour
    {
        [Serializable]
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
        }

        [SerializeField]
        private SkinnedMeshRenderer mainSkinnedMeshRenderer;

        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        public ItemDisplayRuleSet itemDisplayRuleSet;
        public int invisibilityCount;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes = new HurtBox[0];
        public int hurtBoxesDeactivatorCounter;
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
    }

    public class HitBox : MonoBehaviour { }

    public class HitBoxGroup : MonoBehaviour
    {
        public string groupName;
        public HitBox[] hitBoxes = new HitBox[0];
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];
    }

    public class SkinDef : ScriptableObject
    {
        public struct GameObjectActivation { }

        public struct MeshReplacement { }

        public struct ProjectileGhostReplacement { }

        public struct MinionSkinReplacement { }

        public string nameToken;
        public Sprite icon;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos;
    }

    public struct ItemDisplayRule
    {
        public ItemDisplayRuleType ruleType;
        public GameObject followerPrefab;
        public string childName;
        public Vector3 localPos;
        public Vector3 localAngles;
        public Vector3 localScale;
        public LimbFlags limbMask;
    }

    public struct DisplayRuleGroup
    {
        public ItemDisplayRule[] rules;
    }

    public class ItemDisplayRuleSet : ScriptableObject
    {
        [Serializable]
        public struct NamedRuleGroup
        {
            public string name;
            public DisplayRuleGroup displayRuleGroup;
        }

        [SerializeField]
        private NamedRuleGroup[] namedItemRuleGroups = new NamedRuleGroup[0];
        [SerializeField]
        private NamedRuleGroup[] namedEquipmentRuleGroups = new NamedRuleGroup[0];

        public DisplayRuleGroup FindEquipmentDisplayRuleGroup(string equipmentName)
        {
            return namedEquipmentRuleGroups.FirstOrDefault(group => group.name == equipmentName).displayRuleGroup;
        }
    }

    public class TemporaryOverlay : MonoBehaviour
    {
        public float duration;
        public bool destroyComponentOnEnd;
        public Material originalMaterial;
        public CharacterModel inspectorCharacterModel;
        public AnimationCurve alphaCurve;
        public bool animateShaderAlpha;

        /// <summary>
        /// This stub only remembers the model. In the game this also adds the overlay to the model,
        /// so its material is drawn over the character.
        /// </summary>
        public void AddToCharacerModel(CharacterModel characterModel) { inspectorCharacterModel = characterModel; }
    }

    public class ScaleParticleSystemDuration : MonoBehaviour
    {
        public float newDuration;
    }

    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation;
        public float scale;
    }

    // Effects are not drawn here: there is no renderer.
    public static class EffectManager
    {
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) { }

        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit) { }
    }

    public struct LayerIndex
    {
        public LayerMask mask;

        public static LayerIndex world { get { return new LayerIndex { mask = new LayerMask { value = 1 } }; } }
    }

    public class SceneInfo : MonoBehaviour
    {
        public static SceneInfo instance;

        public NodeGraph groundNodes;
    }

    public static class Util
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// effectOriginMaster is ignored in this stub, so luck has no effect on the roll. In the
        /// game, a master's luck adds rerolls.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster effectOriginMaster = null)
        {
            return percentChance > 0f && random.NextDouble() * 100.0 < percentChance;
        }

        // Sounds are not played here.
        public static uint PlaySound(string soundString, GameObject gameObject) { return 0; }

        public static uint PlayScaledSound(string soundString, GameObject gameObject, float playbackRate) { return 0; }

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward)
        {
            return forward.magnitude > 1e-5f ? Quaternion.LookRotation(forward) : Quaternion.identity;
        }

        public static Vector3 GetCorePosition(GameObject bodyObject) { return bodyObject.transform.position; }

        // Turns the aim by a random angle of up to maxSpread degrees, scaled per axis, plus the bonus.
        public static Vector3 ApplySpread(Vector3 aimDirection, float minSpread, float maxSpread, float spreadYawScale, float spreadPitchScale, float bonusYaw = 0f, float bonusPitch = 0f)
        {
            float spread = minSpread + (float)random.NextDouble() * (maxSpread - minSpread);
            float around = (float)(random.NextDouble() * 2.0 * Math.PI);
            Quaternion aim = QuaternionSafeLookRotation(aimDirection);
            float yaw = spread * (float)Math.Cos(around) * spreadYawScale + bonusYaw;
            float pitch = spread * (float)Math.Sin(around) * spreadPitchScale + bonusPitch;
            return aim * (Quaternion.AngleAxis(yaw, Vector3.up) * (Quaternion.AngleAxis(pitch, new Vector3(1, 0, 0)) * Vector3.forward));
        }
    }
}

namespace RoR2.Navigation
{
    public class NodeGraph : ScriptableObject
    {
        public struct NodeIndex
        {
            public int nodeIndex;

            public static readonly NodeIndex invalid = new NodeIndex { nodeIndex = -1 };
        }

        internal Vector3[] nodePositions = new Vector3[0];

        public NodeIndex FindClosestNode(Vector3 position, HullClassification hullClassification)
        {
            NodeIndex closest = NodeIndex.invalid;
            for (int i = 0; i < nodePositions.Length; i++)
            {
                if (closest.nodeIndex < 0 || Vector3.Distance(nodePositions[i], position) < Vector3.Distance(nodePositions[closest.nodeIndex], position))
                {
                    closest.nodeIndex = i;
                }
            }
            return closest;
        }

        public bool GetNodePosition(NodeIndex nodeIndex, out Vector3 position)
        {
            bool valid = nodeIndex.nodeIndex >= 0 && nodeIndex.nodeIndex < nodePositions.Length;
            position = valid ? nodePositions[nodeIndex.nodeIndex] : Vector3.zero;
            return valid;
        }
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public int baseMaxStock = 1;
        public float baseRechargeInterval = 1f;
        public bool beginSkillCooldownOnSkillEnd;
        public bool canceledFromSprinting;
        public bool noSprint;
        public bool fullRestockOnAssign = true;
        public InterruptPriority interruptPriority = InterruptPriority.Any;
        public bool isBullets;
        public bool isCombatSkill = true;
        public bool mustKeyPress;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public float shootDelay;
        public int stockToConsume = 1;
        public Sprite icon;
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public string[] keywordTokens;
    }

    public class SkillFamily : ScriptableObject
    {
        [Serializable]
        public struct Variant
        {
            public SkillDef skillDef;
            public string unlockableName;
            public ViewablesCatalog.Node viewableNode;
        }

        public Variant[] variants = new Variant[0];
    }

    public static class SkillCatalog
    {
        public static readonly List<SkillDef> skillDefs = new List<SkillDef>();
        public static readonly List<SkillFamily> skillFamilies = new List<SkillFamily>();
    }
}

namespace RoR2.CharacterAI
{
    public class BaseAI : MonoBehaviour { }
}

namespace RoR2.UI
{
    public class HUD : MonoBehaviour { }
}

namespace RoR2.EntitlementManagement
{
    public class EntitlementManager { }
}

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public CapsuleCollider Capsule;

        /// <summary>
        /// yOffset is ignored in this stub, so the capsule's center stays where it was. The real
        /// motor also moves the capsule's center by that offset.
        /// </summary>
        public void SetCapsuleDimensions(float radius, float height, float yOffset)
        {
            Capsule.radius = radius;
            Capsule.height = height;
        }
    }
}

namespace MonoMod.Cil
{
    public class ILContext { }
}
