// Blank placeholders for the game's assets that the plug-in loads by path (Resources.Load):
// every character body has one plain shape, masters hold a CharacterMaster, projectiles the
// projectile components, effects and materials are blank. Also the animator curves of the
// states the skills play.
using System;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using R2API.Utils;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    internal static class Content
    {
        // Equipment display groups of every body's item display rule set, with their follower prefabs.
        private static readonly string[][] equipmentDisplays =
        {
            new[] { "AffixRed", "DisplayEliteHorn" }, new[] { "AffixBlue", "DisplayEliteRhinoHorn" },
            new[] { "AffixWhite", "DisplayEliteIceCrown" }, new[] { "AffixPoison", "DisplayEliteUrchinCrown" },
            new[] { "AffixHaunted", "DisplayEliteStealthCrown" }, new[] { "Jetpack", "DisplayBugWings" },
            new[] { "GoldGat", "DisplayGoldGat" }
        };

        internal static UnityEngine.Object Build(string path)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            path = path.ToLowerInvariant();
            if (path.StartsWith("prefabs/characterbodies/")) return Body(name);
            if (path.StartsWith("prefabs/charactermasters/")) return Master(name);
            if (path.StartsWith("prefabs/projectiles/")) return Projectile(name);
            if (path.StartsWith("prefabs/effects/")) return new GameObject(name);
            if (path.StartsWith("materials/")) return new Material { name = name };
            return null;
        }

        // The model's animator: "DoubleSlash" holds each hand's hit box open through a window, the
        // right hand in the first half of the state, the left hand in the second.
        internal static float AnimatorCurve(string stateName, string parameter, float normalizedTime)
        {
            if (stateName != "DoubleSlash") return 0f;
            if (parameter == "HandR.hitBoxActive") return normalizedTime >= 0.2f && normalizedTime <= 0.4f ? 1f : 0f;
            if (parameter == "HandL.hitBoxActive") return normalizedTime >= 0.6f && normalizedTime <= 0.8f ? 1f : 0f;
            return 0f;
        }

        private static Transform Child(Transform parent, string name, Vector3 localPosition)
        {
            Transform child = new GameObject(name).transform;
            child.parent = parent;
            child.localPosition = localPosition;
            return child;
        }

        private static GenericSkill Skill(GameObject body, int variantCount)
        {
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            // Every variant gets the same blank skill def that enters Idle on the "Weapon"
            // machine, unlike the game, where each body's skills run their own states.
            family.variants = Enumerable.Range(0, variantCount)
                .Select(i => new SkillFamily.Variant { skillDef = new SkillDef { icon = new Sprite(), activationStateMachineName = "Weapon", activationState = new SerializableEntityStateType(typeof(Idle)) } })
                .ToArray();
            GenericSkill skill = body.AddComponent<GenericSkill>();
            skill.SetFieldValue("_skillFamily", family);
            return skill;
        }

        // Faces +z; the hand hit boxes reach from the body to about 4 units in front of it.
        private static GameObject Body(string name)
        {
            GameObject body = new GameObject(name);
            Transform root = body.transform;
            CharacterBody characterBody = body.AddComponent<CharacterBody>();
            characterBody.aimOriginTransform = Child(root, "AimOrigin", new Vector3(0, 1, 0));
            characterBody.baseNameToken = name.ToUpperInvariant() + "_NAME";
            // Every body gets these same stats, 1000 health and 12 damage included, while in the
            // game each body has its own, a Lemurian far less health than 1000.
            characterBody.baseMaxHealth = 1000f;
            characterBody.baseDamage = 12f;
            characterBody.baseMoveSpeed = 7f;
            characterBody.baseJumpPower = 15f;
            characterBody.sprintingSpeedMultiplier = 1.45f;
            characterBody.spreadBloomCurve = new AnimationCurve();
            characterBody.crosshairPrefab = new GameObject("Crosshair");
            characterBody.preferredPodPrefab = new GameObject("Pod");

            Transform modelBase = Child(root, "ModelBase", Vector3.zero);
            Transform model = Child(modelBase, "mdl" + name, Vector3.zero);
            ModelLocator modelLocator = body.AddComponent<ModelLocator>();
            modelLocator.modelBaseTransform = modelBase;
            modelLocator.modelTransform = model;

            SkinnedMeshRenderer mesh = Child(model, "Mesh", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
            CharacterModel characterModel = model.gameObject.AddComponent<CharacterModel>();
            characterModel.SetFieldValue("mainSkinnedMeshRenderer", mesh);
            characterModel.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = mesh, defaultMaterial = new Material() } };
            characterModel.itemDisplayRuleSet = RuleSet();
            model.gameObject.AddComponent<ChildLocator>().transformPairs = new[]
            {
                new ChildLocator.NameTransformPair { name = "Center", transform = Child(model, "Center", new Vector3(0, 1, 0)) },
                new ChildLocator.NameTransformPair { name = "Neck", transform = Child(model, "Neck", new Vector3(0, 1.6f, 0)) }
            };
            foreach (string hand in new[] { "HandR", "HandL" })
            {
                HitBox hitBox = Child(model, hand + "HitBox", new Vector3(0, 1, 2)).gameObject.AddComponent<HitBox>();
                hitBox.transform.localScale = new Vector3(3, 4, 4);
                HitBoxGroup group = model.gameObject.AddComponent<HitBoxGroup>();
                group.groupName = hand;
                group.hitBoxes = new[] { hitBox };
            }
            HealthComponent healthComponent = body.AddComponent<HealthComponent>();
            HurtBoxGroup hurtBoxGroup = model.gameObject.AddComponent<HurtBoxGroup>();
            HurtBox hurtBox = Child(model, "HurtBox", new Vector3(0, 1, 0)).gameObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = healthComponent;
            hurtBoxGroup.hurtBoxes = new[] { hurtBox };
            model.gameObject.AddComponent<Animator>();

            body.AddComponent<SetStateOnHurt>();
            body.AddComponent<DeathRewards>();
            CharacterCameraParams cameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
            cameraParams.standardLocalCameraPos = new Vector3(0, 0, -10 - name.Length / 4f);
            body.AddComponent<CameraTargetParams>().cameraParams = cameraParams;
            body.AddComponent<CharacterDirection>().turnSpeed = 720f;
            body.AddComponent<CharacterMotor>();
            body.AddComponent<KinematicCharacterMotor>().Capsule = body.AddComponent<CapsuleCollider>();
            SkillLocator skillLocator = body.AddComponent<SkillLocator>();
            skillLocator.primary = Skill(body, 1);
            skillLocator.secondary = Skill(body, 1);
            skillLocator.utility = Skill(body, string.Equals(name, "CommandoBody", StringComparison.OrdinalIgnoreCase) ? 2 : 1);
            skillLocator.special = Skill(body, 1);
            body.AddComponent<InputBankTest>();
            body.AddComponent<TeamComponent>();
            body.AddComponent<EntityStateMachine>().customName = "Body";
            body.AddComponent<EntityStateMachine>().customName = "Weapon";
            return body;
        }

        private static ItemDisplayRuleSet RuleSet()
        {
            ItemDisplayRuleSet ruleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            ruleSet.SetFieldValue("namedEquipmentRuleGroups", equipmentDisplays.Select(display => new ItemDisplayRuleSet.NamedRuleGroup
            {
                name = display[0],
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[] { new ItemDisplayRule { ruleType = ItemDisplayRuleType.ParentedPrefab, followerPrefab = new GameObject(display[1]), childName = "Head" } }
                }
            }).ToArray());
            return ruleSet;
        }

        // A master's body is the one of the same name: "commandomonstermaster" spawns CommandoBody.
        private static GameObject Master(string name)
        {
            GameObject master = new GameObject(name);
            string bodyName = name.ToLowerInvariant().Replace("monstermaster", "").Replace("master", "");
            master.AddComponent<CharacterMaster>().bodyPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/" + bodyName + "Body");
            return master;
        }

        private static GameObject Projectile(string name)
        {
            GameObject projectile = new GameObject(name);
            projectile.AddComponent<ProjectileController>();
            projectile.AddComponent<ProjectileDamage>();
            projectile.AddComponent<ProjectileImpactExplosion>();
            projectile.AddComponent<SphereCollider>();
            return projectile;
        }
    }
}
