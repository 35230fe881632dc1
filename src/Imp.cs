/*
 * Builds a playable survivor from the game's Imp enemy body. When the plugin loads, it reads stat
 * settings from the config file and registers a buff and a damage hook. It then clones and adjusts
 * the Imp body prefab, replaces its skills with four custom skill slots plus a passive
 * description, builds an equipment display rule set, and clones a void spike projectile. Awake
 * runs the sequence once, and most steps share the static myCharacter prefab, so ImpSetup must run
 * before anything that reads it and ReadConfig before ImpSetup reads the stat values. New prefabs
 * reach the game's catalogs through getAdditionalEntries callbacks, and at runtime the damage hook
 * finds the survivor by its baseNameToken and reacts to the void spike's proc coefficient above 1.
 */
using BepInEx;
using BepInEx.Configuration;
using EntityStates;
using KinematicCharacterController;
using R2API;
using R2API.Utils;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

namespace Imp
{
    /// <summary>
    /// BepInEx won't load this plugin without R2API, and R2API loads only the submodules named in
    /// the next attribute, so every R2API class used below must appear in that list.
    /// </summary>
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [R2APISubmoduleDependency(nameof(PrefabAPI),nameof(SurvivorAPI),nameof(LanguageAPI),nameof(LoadoutAPI),nameof(ItemAPI),nameof(DifficultyAPI),nameof(BuffAPI),nameof(EffectAPI))]
    [BepInPlugin("com.Lanvalix.Imp", "Imp", "1.0.0")]

    public class Imp : BaseUnityPlugin
    {
        /// <summary>
        /// Static so that the catalog callbacks, CreateMaster and the other setup methods all reach
        /// the one cloned body prefab; the skill, display and network steps in ImpSetup modify it
        /// in place.
        /// </summary>
        public static GameObject myCharacter;

        /// <summary>
        /// Copy of the body's model used on the character select screen; it is cloned before the
        /// body model is scaled up, so it keeps its own scale.
        /// </summary>
        public GameObject characterDisplay;

        /// <summary>
        /// Cloned character master whose bodyPrefab is pointed at myCharacter in CreateMaster.
        /// </summary>
        public GameObject doppelganger;

        /// <summary>
        /// The config entries are bound in ReadConfig and read once by ImpSetup, so an edited value
        /// only takes effect the next time the setup runs.
        /// </summary>
        private static ConfigEntry<float> baseHealth;

        private static ConfigEntry<float> healthGrowth;

        private static ConfigEntry<float> baseArmor;

        private static ConfigEntry<float> baseDamage;

        private static ConfigEntry<float> damageGrowth;

        private static ConfigEntry<float> baseRegen;

        private static ConfigEntry<float> regenGrowth;

        /// <summary>
        /// Holds the index that BuffAPI hands back in BuffSetup, which is the one to use when
        /// applying or checking the buff.
        /// </summary>
        public static BuffIndex SlashBuff;

        private static ConfigEntry<float> baseJumpPower;

        /// <summary>
        /// Dark red used as the survivor's primary colour in the SurvivorDef.
        /// </summary>
        private static readonly Color CHAR_COLOR = new Color(0.69803923f, 0, 0);

        /// <summary>
        /// Cache of display prefabs keyed by lowercased prefab name, filled by PopulateDisplays and
        /// read by LoadDisplay.
        /// </summary>
        public static Dictionary<string, GameObject> itemDisplayPrefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Projectile prefab cloned and tuned in ProjectileSetup; its proc coefficient of 1.01 is
        /// what the damage hook in BuffSetup tests for.
        /// </summary>
        public static GameObject VoidSpike;

        public static GameObject VoidWave;

        /// <summary>
        /// Refers to the same object as myCharacter once ImpSetup has finished.
        /// </summary>
        public static GameObject ImpPrefab;

        /// <summary>
        /// BepInEx calls this once when the plugin loads. ReadConfig must come first because
        /// ImpSetup copies the config values into the body, and BuffSetup installs the damage hook
        /// before any of the Imp's attacks can happen.
        /// </summary>
        public void Awake()
        {
            // Each Bind returns the entry from the plugin's config file, creating it with the
            // default shown when it is missing, so the defaults apply on first launch, e.g. 150
            // base health and 35 per level.
            ReadConfig();
            BuffSetup();
            ImpSetup();
            ProjectileSetup();
        }

        private void ReadConfig()
        {
            baseDamage = Config.Bind<float>(new ConfigDefinition("Imp", "Damage"), 10, new ConfigDescription("Base damage"));
            damageGrowth = Config.Bind<float>(new ConfigDefinition("Imp", "Damage growth"), 2.35f, new ConfigDescription("Damage per level"));

            baseHealth = Config.Bind<float>(new ConfigDefinition("Imp", "Health"), 150, new ConfigDescription("Base health"));
            healthGrowth = Config.Bind<float>(new ConfigDefinition("Imp", "Health growth"), 35, new ConfigDescription("Health per level"));

            baseArmor = Config.Bind<float>(new ConfigDefinition("Imp", "Armor"), 15, new ConfigDescription("Base armor"));

            baseRegen = Config.Bind<float>(new ConfigDefinition("Imp", "Regen"), 1.3f, new ConfigDescription("Base HP regen"));
            regenGrowth = Config.Bind<float>(new ConfigDefinition("Imp", "Regen growth"), 0.15f, new ConfigDescription("HP regen per level"));

            baseJumpPower = Config.Bind<float>(new ConfigDefinition("Imp", "Jump power"), 18f, new ConfigDescription("Base jump power"));
        }

        private void ImpSetup()
        {
                // Clones the game's Imp body so that the enemy prefab is left untouched; all later
                // edits apply to the clone.
                myCharacter = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/ImpBody"), "Prefabs/CharacterBodies/ImpBody");
                // Taken before the 1.7 scale-up below, so the select-screen model starts at the
                // original size and only gets its own 1.1 scale.
                characterDisplay = PrefabAPI.InstantiateClone(myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "ImpDisplay");

                // The survivor can't be hit-stunned, and the empty logUnlockableName detaches the
                // clone from the enemy's log unlock.
                myCharacter.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
                myCharacter.tag = "Player";
                myCharacter.GetComponent<DeathRewards>().logUnlockableName = "";

                CharacterBody ImpBody = myCharacter.GetComponent<CharacterBody>();

                ///  CHANGES VISUAL  ///
                myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.localScale = Vector3.one * 1.7f;
                // Transform.Translate uses the model base's own axes by default, so this shifts
                // the model by one unit along the root's forward vector as read in those local
                // axes.
                myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject.transform.Translate(myCharacter.transform.forward);
                // Borrows the camera position of the Croco survivor body, so the camera sits at
                // that survivor's offset instead of the enemy's.
                myCharacter.GetComponent<CameraTargetParams>().cameraParams.standardLocalCameraPos = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CameraTargetParams>().cameraParams.standardLocalCameraPos;
                // Moves the point attacks are aimed from one unit up and one unit forward in its
                // local space, to suit the enlarged model.
                myCharacter.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(0, 1, 1));
                foreach (KinematicCharacterMotor KCCMotor in myCharacter.GetComponentsInChildren<KinematicCharacterMotor>())
                {
                    // Grows the collision capsule to match the larger model, e.g. a radius of 0.5
                    // would become 0.8 and a height of 2 would become 2.8; the third argument is
                    // the vertical offset, set to 0.
                    KCCMotor.SetCapsuleDimensions(KCCMotor.Capsule.radius * 1.6f, KCCMotor.Capsule.height * 1.4f, 0);
                }

                // Spread bloom is reset to 0, then the curve and decay time are copied from
                // Commando, so crosshair spread follows Commando's behaviour.
                ImpBody.SetSpreadBloom(0, false);
                ImpBody.spreadBloomCurve = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>().spreadBloomCurve;
                ImpBody.spreadBloomDecayTime = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>().spreadBloomDecayTime;

                //  MAKES DISPLAY CHARACTER BIGGER  //

                characterDisplay.transform.localScale = Vector3.one * 1.1f;

                // The display prefab gets a NetworkIdentity of its own.
                characterDisplay.AddComponent<NetworkIdentity>();

                // A high turn speed lets the body face the aim direction almost at once.
                myCharacter.GetComponent<CharacterDirection>().turnSpeed = 500;

                //  CHARACTER GETS NAME  //
                LanguageAPI.Add("Imp_NAME", "Imp");
                // This token is registered, but the SurvivorDef below is given the assembled
                // description text directly as its descriptionToken.
                LanguageAPI.Add("Imp_DESCRIPTION", "Imp");

                // baseNameToken must stay "Imp_NAME": the damage hook in BuffSetup compares the
                // attacker's baseNameToken to this exact string, and both the bleed blast and the
                // healing stop working if it changes.
                ImpBody.name = "Imp_NAME";
                ImpBody.subtitleNameToken = "Imp";
                ImpBody.baseNameToken = "Imp_NAME";

                //  CHARACTER STATS  //
                ImpBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
                // Stats from ReadConfig; the level values are added per level, e.g. with the
                // defaults a level 3 body has 150 + 2 × 35 = 220 max health.
                ImpBody.baseMaxHealth = baseHealth.Value;
                ImpBody.levelMaxHealth = healthGrowth.Value;
                ImpBody.baseRegen = baseRegen.Value;
                ImpBody.levelRegen = regenGrowth.Value;
                ImpBody.baseDamage = baseDamage.Value;
                ImpBody.levelDamage = damageGrowth.Value;
                ImpBody.baseArmor = baseArmor.Value;
                ImpBody.baseJumpPower = baseJumpPower.Value;
                ImpBody.baseCrit = 1;
                ImpBody.baseMoveSpeed = 8;
                // Crosshair and drop pod come from the Croco survivor, and level movement speed
                // and sprint multiplier from Loader, so those values follow whatever those bodies
                // carry.
                ImpBody.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().crosshairPrefab;
                ImpBody.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CharacterBody>().preferredPodPrefab;
                ImpBody.levelMoveSpeed = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().levelMoveSpeed;
                ImpBody.sprintingSpeedMultiplier = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().sprintingSpeedMultiplier;

                // Higher mass makes the body harder to push around with knockback forces.
                myCharacter.GetComponent<CharacterMotor>().mass = 125;

            //  SURVIVOR DESCRIPTION  //
            string desc = "The Imp is an assassin, that is able to teleport to the Red Plane and gains invisibility." + Environment.NewLine + Environment.NewLine;
            desc = desc + "< ! > Try to keep up bleed stacks on enemies for more damage." + Environment.NewLine + Environment.NewLine;
            desc = desc + "< ! > The Imp relies on his mobility, so use your teleporting skills to evade attacks." + Environment.NewLine + Environment.NewLine;
            desc = desc + "< ! > Even with lower health regeneration, the Imp can survive through healing of bleed stacks." + Environment.NewLine + Environment.NewLine;
            // Makes the clone selectable. The description text goes straight into
            // descriptionToken, while name uses the token registered above.
            SurvivorAPI.AddSurvivor(new SurvivorDef
            {
                    name = "Imp_NAME",
                    unlockableName = "",
                    descriptionToken = desc,
                    primaryColor = CHAR_COLOR,
                    bodyPrefab = myCharacter,
                    displayPrefab = characterDisplay
            });
                // SkillSetup must run before the network registration below, because it destroys
                // and adds GenericSkill components on the prefab.
                SkillSetup();
                ItemDisplaySetup();

                Skins.RegisterSkins();

                // Aliases myCharacter for code that reads ImpPrefab.
                ImpPrefab = myCharacter;

                // The body needs a NetworkIdentity before PrefabAPI.RegisterNetworkPrefab
                // registers it for spawning across the network.
                myCharacter.AddComponent<NetworkIdentity>();
                PrefabAPI.RegisterNetworkPrefab(myCharacter);

                //  BODY CATALOG  //
                BodyCatalog.getAdditionalEntries += list =>
                {
                    list.Add(myCharacter);
                };

                // Must come after myCharacter is final, because the master's bodyPrefab points at
                // it.
                CreateMaster();



        }

        /// <summary>
        /// Removes every GenericSkill on the clone and its children, then rebuilds the four slots
        /// and the passive. DestroyImmediate is used because Destroy would leave the old components
        /// alive until the end of the frame, while the setup methods right after query and add
        /// components at once.
        /// </summary>
        private void SkillSetup()
        {
            var oldSkills = myCharacter.GetComponentsInChildren<GenericSkill>();
            for (int i = 0; i < oldSkills.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(oldSkills[i]);
            }

            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
            PassiveSetup();
        }

        /// <summary>
        /// Builds the primary slot with two variants: one that plays the BleedPrim state and one
        /// that plays BleedPrim2. Both start from a fresh SkillFamily created here.
        /// </summary>
        private void PrimarySetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            LanguageAPI.Add("PrimBleed1_NAME", "Void Claws");
            LanguageAPI.Add("PrimBleed1_DESCRIPTION", "Throw two Void Spikes, dealing <style=cIsDamage>2x70% damage</style> or rend your enemies with sharp claws, dealing <style=cIsDamage>2x120% damage</style>.");

            LanguageAPI.Add("KEYWORD_ImpBleed", "Inflict bleeding on hits, that deals <style=cIsDamage>5x20% damage</style> in 1,3s.");
            LanguageAPI.Add("KEYWORD_Timer", "When releasing the skill button before the imp slashes, you will shoot two Void Spikes. When holding down the button for the whole duration, you will slash the enemy in a melee attack.");

            var primarySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            primarySkillDef.activationState = new SerializableEntityStateType(typeof(BleedPrim));
            primarySkillDef.activationStateMachineName = "Weapon";
            // With required stock and stock consumed both 0, activation never waits on stock, and
            // the zero recharge interval means no cooldown between uses.
            primarySkillDef.baseMaxStock = 0;
            primarySkillDef.baseRechargeInterval = 0f;
            primarySkillDef.beginSkillCooldownOnSkillEnd = true;
            primarySkillDef.canceledFromSprinting = false;
            primarySkillDef.noSprint = false;
            primarySkillDef.fullRestockOnAssign = true;
            primarySkillDef.interruptPriority = InterruptPriority.Any;
            primarySkillDef.isBullets = false;
            primarySkillDef.isCombatSkill = true;
            primarySkillDef.mustKeyPress = false;
            primarySkillDef.noSprint = true;
            primarySkillDef.rechargeStock = 1;
            primarySkillDef.requiredStock = 0;
            primarySkillDef.shootDelay = 0f;
            primarySkillDef.stockToConsume = 0;
            // Icon borrowed from the first variant of the Croco survivor's primary skill family.
            primarySkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            primarySkillDef.skillDescriptionToken = "PrimBleed1_DESCRIPTION";
            primarySkillDef.skillName = "PrimBleed1_NAME";
            primarySkillDef.skillNameToken = "PrimBleed1_NAME";
            primarySkillDef.keywordTokens = new string[] { "KEYWORD_ImpBleed", "KEYWORD_Timer" };

            // AddSkillDef registers the definition, and AddSkill registers the entity state type,
            // so the state can be created and synchronised by the state machine named "Weapon".
            LoadoutAPI.AddSkillDef(primarySkillDef);
            LoadoutAPI.AddSkill(typeof(BleedPrim));

            // A fresh GenericSkill for the slot; SkillSetup has already removed the old ones.
            skillLocator.primary = myCharacter.AddComponent<GenericSkill>();
            var primaryFamily = ScriptableObject.CreateInstance<SkillFamily>();
            primaryFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(primaryFamily);
            // skillFamily has no public setter, so the R2API reflection helper writes the private
            // _skillFamily field directly.
            skillLocator.primary.SetFieldValue("_skillFamily", primaryFamily);
            // Reads the same family object back through the public getter; writes to its variants
            // array change primaryFamily.
            SkillFamily primaryFamily2 = skillLocator.primary.skillFamily;
            primaryFamily2.variants[0] = new SkillFamily.Variant
            {
                skillDef = primarySkillDef,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(primarySkillDef.skillNameToken, false, null)
            };

            ///     SECOND     ///

            LanguageAPI.Add("PrimBleed2_NAME", "Void Claws");
            // Same description text as the first variant; only the keyword tokens differ, adding
            // KEYWORD_BullsEye in place of KEYWORD_Timer.
            LanguageAPI.Add("PrimBleed2_DESCRIPTION", "Throw two Void Spikes, dealing <style=cIsDamage>2x70% damage</style> or rend your enemies with sharp claws, dealing <style=cIsDamage>2x120% damage</style>.");
            LanguageAPI.Add("KEYWORD_BullsEye", "The imp automatically decides wether to shoot spikes or do a doubleslash. If an enemy is in range, he will slash, otherwise he will shoot spikes.");

            var primarySkillDef2 = ScriptableObject.CreateInstance<SkillDef>();
            primarySkillDef2.activationState = new SerializableEntityStateType(typeof(BleedPrim2));
            primarySkillDef2.activationStateMachineName = "Weapon";
            primarySkillDef2.baseMaxStock = 0;
            primarySkillDef2.baseRechargeInterval = 0f;
            primarySkillDef2.beginSkillCooldownOnSkillEnd = true;
            primarySkillDef2.canceledFromSprinting = false;
            primarySkillDef2.noSprint = false;
            primarySkillDef2.fullRestockOnAssign = true;
            primarySkillDef2.interruptPriority = InterruptPriority.Any;
            primarySkillDef2.isBullets = false;
            primarySkillDef2.isCombatSkill = true;
            primarySkillDef2.mustKeyPress = false;
            primarySkillDef2.noSprint = true;
            primarySkillDef2.rechargeStock = 1;
            primarySkillDef2.requiredStock = 0;
            primarySkillDef2.shootDelay = 0f;
            primarySkillDef2.stockToConsume = 0;
            primarySkillDef2.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            primarySkillDef2.skillDescriptionToken = "PrimBleed2_DESCRIPTION";
            primarySkillDef2.skillName = "PrimBleed2_NAME";
            primarySkillDef2.skillNameToken = "PrimBleed2_NAME"; 
            primarySkillDef2.keywordTokens = new string[] { "KEYWORD_ImpBleed", "KEYWORD_BullsEye" };


            LoadoutAPI.AddSkillDef(primarySkillDef2);
            // Besides BleedPrim2, the BleedSec2 state type is also registered here, and it is the
            // activation state of the secondary skill built in SecondarySetup.
            LoadoutAPI.AddSkill(typeof(BleedSec2));
            LoadoutAPI.AddSkill(typeof(BleedPrim2));

            // Array.Resize copies the one-element array into a new two-element array and stores it
            // back in the field through ref, so the new variant lands at index 1 after the one set
            // above.
            Array.Resize(ref primaryFamily2.variants, primaryFamily2.variants.Length + 1);
            primaryFamily2.variants[primaryFamily2.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = primarySkillDef2,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(primarySkillDef2.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Builds the secondary slot with a single variant that plays the BleedSec2 state.
        /// </summary>
        private void SecondarySetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            LanguageAPI.Add("SecBleed1_NAME", "Void Burst");
            LanguageAPI.Add("SecBleed1_DESCRIPTION", "Fire a burst of Void Spikes dealing <style=cIsDamage>5x70% damage</style> or charge a piercing laser that deals <style=cIsDamage>500%damage</style>.");
            LanguageAPI.Add("KEYWORD_Release", "When releasing the button before fully charging, you fire the void spikes. When charged (2s base duration - 0,5s min duration) you will automatically fire a piercing laser.");


            var secondarySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            secondarySkillDef.activationState = new SerializableEntityStateType(typeof(BleedSec2));
            secondarySkillDef.activationStateMachineName = "Weapon";
            // One charge that takes 5 seconds to return, with the cooldown starting only once the
            // skill's state has ended. mustKeyPress means holding the button down does not fire it
            // again.
            secondarySkillDef.baseMaxStock = 1;
            secondarySkillDef.baseRechargeInterval = 5f;
            secondarySkillDef.beginSkillCooldownOnSkillEnd = true;
            secondarySkillDef.canceledFromSprinting = false;
            secondarySkillDef.fullRestockOnAssign = true;
            secondarySkillDef.interruptPriority = InterruptPriority.PrioritySkill;
            secondarySkillDef.isBullets = false;
            secondarySkillDef.isCombatSkill = true;
            secondarySkillDef.mustKeyPress = true;
            secondarySkillDef.noSprint = true;
            secondarySkillDef.rechargeStock = 1;
            secondarySkillDef.requiredStock = 1;
            secondarySkillDef.shootDelay = 0f;
            secondarySkillDef.stockToConsume = 1;
            secondarySkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/BanditBody").GetComponentInChildren<SkillLocator>().primary.skillFamily.variants[0].skillDef.icon;
            secondarySkillDef.skillDescriptionToken = "SecBleed1_DESCRIPTION";
            secondarySkillDef.skillName = "SecBleed1_NAME";
            secondarySkillDef.skillNameToken = "SecBleed1_NAME";
            secondarySkillDef.keywordTokens = new string[] {"KEYWORD_ImpBleed" , "KEYWORD_Release"};

            LoadoutAPI.AddSkillDef(secondarySkillDef);
            // Registers the BleedSec state type, while this slot's definition activates BleedSec2.
            LoadoutAPI.AddSkill(typeof(BleedSec));

            skillLocator.secondary = myCharacter.AddComponent<GenericSkill>();
            var secondaryFamily = ScriptableObject.CreateInstance<SkillFamily>();
            secondaryFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(secondaryFamily);
            skillLocator.secondary.SetFieldValue("_skillFamily", secondaryFamily);
            skillLocator.secondary.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondarySkillDef,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(secondarySkillDef.skillNameToken, false, null)
            };


        }

        /// <summary>
        /// Builds the utility slot with two blink variants, BleedUtil and BleedUtil2, which differ
        /// in their state, keyword tokens, icon and combat flag.
        /// </summary>
        private void UtilitySetup()
        {

            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            LanguageAPI.Add("UtilBleed1_NAME", "Blink");
            LanguageAPI.Add("UtilBleed1_DESCRIPTION", "Teleport forward, while leaving a Void Spike behind. Stun enemies and deal <style=cIsDamage>100% damage</style> when reappearing.");
            
            LanguageAPI.Add("KEYWORD_Slashbuff", "Gain a buff, that increases the damage of the next Double Slash for 25%.");
            LanguageAPI.Add("KEYWORD_Aimdir" , "You can teleport into any direction you're aiming.");
            LanguageAPI.Add("KEYWORD_Blink" , "After reappearing, you gain a short movement speed increase.");

            var utilitySkillDef = ScriptableObject.CreateInstance<SkillDef>();
            utilitySkillDef.activationState = new SerializableEntityStateType(typeof(BleedUtil));
            utilitySkillDef.activationStateMachineName = "Weapon";
            // Two charges, with one charge returned every 4 seconds. beginSkillCooldownOnSkillEnd
            // is false, so recharge carries on while the blink is still running.
            utilitySkillDef.baseMaxStock = 2;
            utilitySkillDef.baseRechargeInterval = 4f;
            utilitySkillDef.beginSkillCooldownOnSkillEnd = false;
            utilitySkillDef.canceledFromSprinting = false;
            utilitySkillDef.fullRestockOnAssign = true;
            utilitySkillDef.interruptPriority = InterruptPriority.PrioritySkill;
            utilitySkillDef.isBullets = false;
            // Marked as not a combat skill, unlike the second variant below, which sets
            // isCombatSkill to true.
            utilitySkillDef.isCombatSkill = false;
            utilitySkillDef.mustKeyPress = true;
            utilitySkillDef.noSprint = true;
            utilitySkillDef.rechargeStock = 1;
            utilitySkillDef.requiredStock = 1;
            utilitySkillDef.shootDelay = 0f;
            utilitySkillDef.stockToConsume = 1;
            // Takes the icon from index 1 of Commando's utility family, so that family must have
            // at least two variants.
            utilitySkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[1].skillDef.icon;
            utilitySkillDef.skillDescriptionToken = "UtilBleed1_DESCRIPTION";
            utilitySkillDef.skillName = "UtilBleed1_NAME";
            utilitySkillDef.skillNameToken = "UtilBleed1_NAME";
            utilitySkillDef.keywordTokens = new string[] {"KEYWORD_ImpBleed", "KEYWORD_Aimdir" , "KEYWORD_Slashbuff" , "KEYWORD_Blink" };

            LoadoutAPI.AddSkillDef(utilitySkillDef);
            LoadoutAPI.AddSkill(typeof(BleedUtil));

            skillLocator.utility = myCharacter.AddComponent<GenericSkill>();
            var utilityFamily = ScriptableObject.CreateInstance<SkillFamily>();
            utilityFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(utilityFamily);
            skillLocator.utility.SetFieldValue("_skillFamily", utilityFamily);
            skillLocator.utility.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = utilitySkillDef,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(utilitySkillDef.skillNameToken, false, null)
            };

            //SECOND//
           LanguageAPI.Add("UtilBleed2_NAME", "Shadow Blink");
            // Same description as the first blink; the keyword list swaps KEYWORD_Aimdir for
            // KEYWORD_Shadow.
            LanguageAPI.Add("UtilBleed2_DESCRIPTION", "Teleport forward, while leaving a Void Spike behind. Stun enemies and deal <style=cIsDamage>100% damage</style> when reappearing.");
            LanguageAPI.Add("KEYWORD_Shadow", "You are only able to teleport on the ground, but you can teleport through enemies.");

            var utilitySkillDef2 = ScriptableObject.CreateInstance<SkillDef>();
            utilitySkillDef2.activationState = new SerializableEntityStateType(typeof(BleedUtil2));
            utilitySkillDef2.activationStateMachineName = "Weapon";
            utilitySkillDef2.baseMaxStock = 2;
            utilitySkillDef2.baseRechargeInterval = 4f;
            utilitySkillDef2.beginSkillCooldownOnSkillEnd = false;
            utilitySkillDef2.canceledFromSprinting = false;
            utilitySkillDef2.fullRestockOnAssign = true;
            utilitySkillDef2.interruptPriority = InterruptPriority.PrioritySkill;
            utilitySkillDef2.isBullets = false;
            utilitySkillDef2.isCombatSkill = true;
            utilitySkillDef2.mustKeyPress = true;
            utilitySkillDef2.noSprint = true;
            utilitySkillDef2.rechargeStock = 1;
            utilitySkillDef2.requiredStock = 1;
            utilitySkillDef2.shootDelay = 0f;
            utilitySkillDef2.stockToConsume = 1;
            utilitySkillDef2.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[0].skillDef.icon;
            utilitySkillDef2.skillDescriptionToken = "UtilBleed2_DESCRIPTION";
            utilitySkillDef2.skillName = "UtilBleed2_NAME";
            utilitySkillDef2.skillNameToken = "UtilBleed2_NAME";
            utilitySkillDef2.keywordTokens = new string[] { "KEYWORD_ImpBleed", "KEYWORD_Shadow", "KEYWORD_Slashbuff", "KEYWORD_Blink" };

            LoadoutAPI.AddSkillDef(utilitySkillDef2);
            LoadoutAPI.AddSkill(typeof(BleedUtil2));


            // Same family object set up above; resizing grows its variants from one to two, with
            // the new entry at index 1.
            SkillFamily utilityFamily2 = skillLocator.utility.skillFamily;
            Array.Resize(ref utilityFamily2.variants, utilityFamily2.variants.Length + 1);
            utilityFamily2.variants[utilityFamily2.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = utilitySkillDef2,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(utilitySkillDef2.skillNameToken, false, null)
            };

        }

        /// <summary>
        /// Builds the special slot with a single variant that plays the BleedSpecial state. It has
        /// one charge and a 7 second recharge that starts when the state ends.
        /// </summary>
        private void SpecialSetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            LanguageAPI.Add("BleedSpecial1_NAME", "Red Plane");
            LanguageAPI.Add("BleedSpecial1_DESCRIPTION", "Angrily smash your claws against the ground, dealing <style=cIsDamage>5x150% damage</style> or temporarily return to the Red Plane for 2,5 seconds and reappear in a brilliant flash of red, dealing <style=cIsDamage>750% damage</style>.");
            LanguageAPI.Add("KEYWORD_Special1", "Increased jump power while moving in Red Plane.");
            LanguageAPI.Add("KEYWORD_Switch", "Holding down the skill button will teleport you to the Red Plane. When just quickly pressing skill button and instantly releasing, you will instead start the Pound attack.");

            var specialSkillDef = ScriptableObject.CreateInstance<SkillDef>();
            specialSkillDef.activationState = new SerializableEntityStateType(typeof(BleedSpecial));
            specialSkillDef.activationStateMachineName = "Weapon";
            specialSkillDef.baseMaxStock = 1;
            specialSkillDef.baseRechargeInterval = 7f;
            specialSkillDef.beginSkillCooldownOnSkillEnd = true;
            specialSkillDef.canceledFromSprinting = false;
            specialSkillDef.fullRestockOnAssign = true;
            specialSkillDef.interruptPriority = InterruptPriority.PrioritySkill;
            specialSkillDef.isBullets = true;
            specialSkillDef.isCombatSkill = true;
            specialSkillDef.mustKeyPress = true;
            specialSkillDef.noSprint = true;
            specialSkillDef.rechargeStock = 1;
            specialSkillDef.requiredStock = 1;
            specialSkillDef.shootDelay = 0f;
            specialSkillDef.stockToConsume = 1;
            // Icon borrowed from the first variant of the Captain survivor's utility family.
            specialSkillDef.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/CaptainBody").GetComponentInChildren<SkillLocator>().utility.skillFamily.variants[0].skillDef.icon;
            specialSkillDef.skillDescriptionToken = "BleedSpecial1_DESCRIPTION";
            specialSkillDef.skillName = "BleedSpecial1_NAME";
            specialSkillDef.skillNameToken = "BleedSpecial1_NAME";
            specialSkillDef.keywordTokens = new string[] {"KEYWORD_ImpBleed" , "KEYWORD_Special1", "KEYWORD_Switch" };

            LoadoutAPI.AddSkillDef(specialSkillDef);
            LoadoutAPI.AddSkill(typeof(BleedSpecial));

            skillLocator.special = myCharacter.AddComponent<GenericSkill>();
            var specialFamily = ScriptableObject.CreateInstance<SkillFamily>();
            specialFamily.variants = new SkillFamily.Variant[1];
            LoadoutAPI.AddSkillFamily(specialFamily);
            skillLocator.special.SetFieldValue("_skillFamily", specialFamily);
            skillLocator.special.skillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = specialSkillDef,
                unlockableName = "",
                viewableNode = new ViewablesCatalog.Node(specialSkillDef.skillNameToken, false, null)
            };
        }


        /// <summary>
        /// Clones Commando's monster master under a new name, adds it to MasterCatalog through the
        /// callback, and points it at the survivor body. The callback reads the doppelganger field
        /// when the catalog builds, so the field must already be assigned by then.
        /// </summary>
        private void CreateMaster()
        {
            doppelganger = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("prefabs/charactermasters/commandomonstermaster"), "ImpSurvivorMaster");
            MasterCatalog.getAdditionalEntries += list =>
            {
                list.Add(doppelganger);
            };

        
            doppelganger.GetComponent<CharacterMaster>().bodyPrefab = myCharacter;
        }

        /// <summary>
        /// Enables the passive shown on the skill screen and sets its name, description and icon.
        /// It adds no GenericSkill, so it can run after the slots in any order.
        /// </summary>
        private void PassiveSetup()
        {
            SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();

            LanguageAPI.Add("BleedPassive_NAME", "Bleed");
            LanguageAPI.Add("BleedPassive_DESCRIPTION", "Every attack inflicts bleed that will deal <style=cIsDamage>5x20% damage</style>. Heal 5% of bleeding damage inflicted on enemies.");

            // The passive is descriptive only here; its healing comes from the damage hook in
            // BuffSetup, not from this skill entry.
            skillLocator.passiveSkill.enabled = true;
            skillLocator.passiveSkill.skillNameToken = "BleedPassive_NAME";
            skillLocator.passiveSkill.skillDescriptionToken = "BleedPassive_DESCRIPTION";
            // Icon borrowed from the first variant of the TreeBot survivor's secondary family.
            skillLocator.passiveSkill.icon = Resources.Load<GameObject>("Prefabs/CharacterBodies/TreeBotBody").GetComponentInChildren<SkillLocator>().secondary.skillFamily.variants[0].skillDef.icon;
        }

        /// <summary>
        /// Registers the non-stacking SlashBuff and installs a global TakeDamage hook that gives
        /// the survivor bleed spread and bleed healing.
        /// </summary>
        public void BuffSetup()
        {
            var myBuff = new BuffDef();
            myBuff.buffIndex = (BuffIndex)64;
            // canStack false means a body carries at most one stack of this buff, and isDebuff
            // false marks it as beneficial.
            myBuff.canStack = false;
            myBuff.eliteIndex = EliteIndex.None;
            myBuff.iconPath = "Textures/BuffIcons/texBuffBleedingIcon";
            myBuff.buffColor = Color.grey;
            myBuff.isDebuff = false;
            myBuff.name = "SlashBuff";


            // BuffAPI returns the index the buff actually receives, and that return value is what
            // SlashBuff keeps.
            SlashBuff = BuffAPI.Add(new CustomBuff(myBuff.name, myBuff));

            // The hook runs for every damage event in the game, not only the Imp's, so each branch
            // first checks that the attacker is this survivor.
            On.RoR2.HealthComponent.TakeDamage += (orig, self, di) =>
            {
                // The original TakeDamage runs first, so the hit is applied before the extra blast
                // or healing.
                orig(self, di);
                // Guards against missing inflictor, victim body, attacker or attacker body before
                // any GetComponent result is dereferenced below.
                if (di.inflictor != null && self != null && self.GetComponent<CharacterBody>() != null && di.attacker != null && di.attacker.GetComponent<CharacterBody>() != null)
                {
                    // ProjectileSetup gives the void spike a proc coefficient of 1.01 and a blast
                    // proc coefficient of 1, which is what lets its hits pass the test of being
                    // above 1. Ordinary hits with a coefficient of at most 1 skip the blast.
                    if (di.attacker.GetComponent<CharacterBody>().baseNameToken == "Imp_NAME" && di.procCoefficient > 1)
                    {
                        // A zero-damage blast with a radius of 1 at the hit position, used only to
                        // apply BleedOnHit to whatever it touches there. Its own hits carry a proc
                        // coefficient of 0.4, which fails the test above 1, so they never start
                        // another blast.
                        BlastAttack blastAttack = new BlastAttack();
                        blastAttack.attacker = di.attacker;
                        blastAttack.inflictor = di.inflictor;
                        // NeverHitSelf keeps the Imp from bleeding itself when it stands inside
                        // the one-unit radius.
                        blastAttack.attackerFiltering = AttackerFiltering.NeverHitSelf;
                        blastAttack.position = di.position;
                        blastAttack.procCoefficient = 0.4f;
                        blastAttack.baseDamage = 0f;
                        blastAttack.radius = 1f;
                        blastAttack.damageType = DamageType.BleedOnHit;
                        blastAttack.Fire();
                    }
                }

                if (di.inflictor != null && self != null && self.GetComponent<CharacterBody>() != null && di.attacker != null && di.attacker.GetComponent<CharacterBody>() != null)
                {
                    // Same guards as above, then the hit must be the Imp's and carry the Bleed
                    // damage colour.
                    if (di.attacker.GetComponent<CharacterBody>().baseNameToken == "Imp_NAME" && di.damageColorIndex == DamageColorIndex.Bleed)
                    {
                        HealthComponent health = di.attacker.GetComponent<HealthComponent>();
                        // Heals the attacker by 5% of the hit's damage, e.g. a 20 damage bleed hit
                        // restores 1 health. The third argument marks it as non-regen healing.
                        health.Heal(di.damage * 0.05f, di.procChainMask, true);
                    }
                }
            };
        }

        /// <summary>
        /// Clones the Imp's void spike projectile, tunes its proc, damage type, lifetimes and
        /// blast, then registers it for networking and adds it to ProjectileCatalog through a
        /// callback.
        /// </summary>
        public void ProjectileSetup()
        {
            VoidSpike = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/Projectiles/ImpVoidspikeProjectile"), "Prefabs/Projectiles/VoidSpikeProjectile");
            // The value just above 1 is the marker the TakeDamage hook in BuffSetup checks before
            // adding the bleed blast.
            VoidSpike.GetComponent<ProjectileController>().procCoefficient = 1.01f;
            VoidSpike.GetComponent<ProjectileDamage>().damageType = DamageType.Generic;
            // The projectile lasts up to 15 seconds in flight and another 15 seconds after it
            // hits, and its explosion covers a radius of 2.5.
            VoidSpike.GetComponent<ProjectileImpactExplosion>().lifetime = 15f;
            VoidSpike.GetComponent<ProjectileImpactExplosion>().blastRadius = 2.5f;
            VoidSpike.GetComponent<ProjectileImpactExplosion>().blastProcCoefficient = 1f;
            VoidSpike.GetComponent<ProjectileImpactExplosion>().lifetimeAfterImpact = 15f;
            // Resets the scale of the transform that holds the SphereCollider to 1 on each axis.
            VoidSpike.GetComponent<SphereCollider>().transform.localScale = Vector3.one;

            // The spawning code needs the prefab registered for networking before it can be
            // spawned across clients.
            PrefabAPI.RegisterNetworkPrefab(VoidSpike);

            ProjectileCatalog.getAdditionalEntries += list =>
            {
                list.Add(VoidSpike);
            };
        }

        /// <summary>
        /// Looks up a cached display prefab by name, case-insensitively, since keys are stored
        /// lowercased. It returns null when the name is unknown or the cached object has been
        /// destroyed, because Unity objects test false once destroyed. PopulateDisplays must run
        /// first or the cache is empty.
        /// </summary>
        private GameObject LoadDisplay(string name)
        {
            if (itemDisplayPrefabs.ContainsKey(name.ToLower()) && itemDisplayPrefabs[name.ToLower()])
            {
                return itemDisplayPrefabs[name.ToLower()];
            }
            return null;
        }

        /// <summary>
        /// Fills itemDisplayPrefabs from Commando's item and equipment display rules. Each rule's
        /// follower prefab is stored under its lowercased name, and when two rules share a name the
        /// first one found is kept.
        /// </summary>
        private void PopulateDisplays()
        {
            // collect item displays from the commando prefab
            ItemDisplayRuleSet itemDisplayRuleSet = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;

            BindingFlags allFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

            // The rule group arrays are non-public fields, so reflection with every binding flag
            // reads them straight off Commando's rule set.
            ItemDisplayRuleSet.NamedRuleGroup[] namedItemRuleGroups = typeof(ItemDisplayRuleSet).GetField("namedItemRuleGroups", allFlags).GetValue(itemDisplayRuleSet) as ItemDisplayRuleSet.NamedRuleGroup[];
            ItemDisplayRuleSet.NamedRuleGroup[] namedEquipmentRuleGroups = typeof(ItemDisplayRuleSet).GetField("namedEquipmentRuleGroups", allFlags).GetValue(itemDisplayRuleSet) as ItemDisplayRuleSet.NamedRuleGroup[];
            foreach (ItemDisplayRuleSet.NamedRuleGroup namedRule in namedItemRuleGroups)
            {
                foreach (ItemDisplayRule rule in namedRule.displayRuleGroup.rules)
                {
                    GameObject followerPrefab = rule.followerPrefab;
                    if (followerPrefab != null)
                    {
                        string key = followerPrefab?.name?.ToLower();
                        if (!itemDisplayPrefabs.ContainsKey(key))
                        {
                            itemDisplayPrefabs[key] = followerPrefab;
                        }
                    }
                }
            }
            foreach (ItemDisplayRuleSet.NamedRuleGroup namedRule in namedEquipmentRuleGroups)
            {
                foreach (ItemDisplayRule rule in namedRule.displayRuleGroup.rules)
                {
                    GameObject followerPrefab = rule.followerPrefab;
                    if (followerPrefab != null)
                    {
                        string key = followerPrefab?.name?.ToLower();
                        if (!itemDisplayPrefabs.ContainsKey(key))
                        {
                            itemDisplayPrefabs[key] = followerPrefab;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds a new display rule set for the survivor. It copies Lemurian's groups for five
        /// elite equipment names, adds custom Jetpack and GoldGat rules, and writes the arrays into
        /// the rule set by reflection. The item group list stays empty, so only equipment has
        /// display rules here.
        /// </summary>
        private void ItemDisplaySetup()
        {
            // Must run before the LoadDisplay calls below, which read the cache this fills.
            PopulateDisplays();
            var itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            var lemurianRuleSet = Resources.Load<GameObject>("Prefabs/CharacterBodies/LemurianBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet;
            List<ItemDisplayRuleSet.NamedRuleGroup> itemRuleGroups = new List<ItemDisplayRuleSet.NamedRuleGroup>();
            List<ItemDisplayRuleSet.NamedRuleGroup> equipmentRuleGroups = new List<ItemDisplayRuleSet.NamedRuleGroup>();
            // FindEquipmentDisplayRuleGroup finds each group by equipment name in Lemurian's rule
            // set, so these elite displays reuse Lemurian's placement.
            equipmentRuleGroups.Add(new ItemDisplayRuleSet.NamedRuleGroup
            {
                name = "AffixRed",
                displayRuleGroup = lemurianRuleSet.FindEquipmentDisplayRuleGroup("AffixRed")
            });
            equipmentRuleGroups.Add(new ItemDisplayRuleSet.NamedRuleGroup
            {
                name = "AffixBlue",
                displayRuleGroup = lemurianRuleSet.FindEquipmentDisplayRuleGroup("AffixBlue")
            });
            equipmentRuleGroups.Add(new ItemDisplayRuleSet.NamedRuleGroup
            {
                name = "AffixWhite",
                displayRuleGroup = lemurianRuleSet.FindEquipmentDisplayRuleGroup("AffixWhite")
            });
            equipmentRuleGroups.Add(new ItemDisplayRuleSet.NamedRuleGroup
            {
                name = "AffixPoison",
                displayRuleGroup = lemurianRuleSet.FindEquipmentDisplayRuleGroup("AffixPoison")
            });
            equipmentRuleGroups.Add(new ItemDisplayRuleSet.NamedRuleGroup
            {
                name = "AffixHaunted",
                displayRuleGroup = lemurianRuleSet.FindEquipmentDisplayRuleGroup("AffixHaunted")
            });
            // The rule attaches the DisplayBugWings prefab from the cache to the model child named
            // "Neck"; LoadDisplay returns null if Commando's rules held no prefab by that name.
            equipmentRuleGroups.Add(new ItemDisplayRuleSet.NamedRuleGroup
            {
                name = "Jetpack",
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayBugWings"),
                            childName = "Neck",
                            localPos = new Vector3(0f, -1f, -0.5f),
                            localAngles = new Vector3(205f, 0f, 0f),
                            localScale = new Vector3(0f, 0f, 0f),
                            limbMask = LimbFlags.None
                        }
                    }
                }
            });

            // The GoldGat rule uses the same pattern, attached to the child named "Center" and
            // turned -90 degrees about the y axis.
            equipmentRuleGroups.Add(new ItemDisplayRuleSet.NamedRuleGroup
            {
                name = "GoldGat",
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = new[]
                    {
                        new ItemDisplayRule
                        {
                            ruleType = ItemDisplayRuleType.ParentedPrefab,
                            followerPrefab = LoadDisplay("DisplayGoldGat"),
                            childName = "Center",
                            localPos = new Vector3(0f, 0f, 0f),
                            localAngles = new Vector3(0f, -90f, 0f),
                            localScale = new Vector3(0f, 0f, 0f),
                            limbMask = LimbFlags.None
                        }
                    }
                }
            });


            BindingFlags allFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

            ItemDisplayRuleSet.NamedRuleGroup[] namedItemRuleGroups = itemRuleGroups.ToArray();
            ItemDisplayRuleSet.NamedRuleGroup[] namedEquipmentRuleGroups = equipmentRuleGroups.ToArray();
            // The fields are non-public, so reflection writes the two arrays in, mirroring how
            // PopulateDisplays reads them.
            typeof(ItemDisplayRuleSet).GetField("namedItemRuleGroups", allFlags).SetValue(itemDisplayRuleSet, namedItemRuleGroups);
            typeof(ItemDisplayRuleSet).GetField("namedEquipmentRuleGroups", allFlags).SetValue(itemDisplayRuleSet, namedEquipmentRuleGroups);

            // Assigns the new rule set to the model's CharacterModel, which replaces the display
            // rules the clone carried over from the Imp enemy.
            myCharacter.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet = itemDisplayRuleSet;
        }
    }
}
