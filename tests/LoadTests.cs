using System.IO;
using System.Linq;
using KinematicCharacterController;
using R2API.Utils;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using Xunit;

namespace Imp.Tests
{
    public class LoadTests
    {
        [Fact]
        public void LoadFillsTheCatalogsWithTheImp()
        {
            new Session("[Imp]\nDamage = 12\nHealth = 200\n");

            SurvivorDef survivor = SurvivorCatalog.survivorDefs.Single();
            Assert.Equal("Imp_NAME", survivor.name);
            GameObject body = survivor.bodyPrefab;
            CharacterBody stats = body.GetComponent<CharacterBody>();
            Assert.Equal(new[] { 12f, 2.35f, 200f, 35f, 15f, 18f, 8f }, new[] { stats.baseDamage, stats.levelDamage, stats.baseMaxHealth, stats.levelMaxHealth, stats.baseArmor, stats.baseJumpPower, stats.baseMoveSpeed });
            Assert.Equal("Player", body.tag);
            Assert.False(body.GetComponent<SetStateOnHurt>().canBeHitStunned);
            CapsuleCollider capsule = body.GetComponent<KinematicCharacterMotor>().Capsule;
            CapsuleCollider impCapsule = Resources.Load<GameObject>("Prefabs/CharacterBodies/ImpBody").GetComponent<KinematicCharacterMotor>().Capsule;
            Assert.Equal(impCapsule.radius * 1.6f, capsule.radius, 4);
            Assert.Equal(impCapsule.height * 1.4f, capsule.height, 4);
            Assert.Equal(1.7f, body.GetComponent<ModelLocator>().modelBaseTransform.localScale.x);
            Assert.Equal(1.1f, survivor.displayPrefab.transform.localScale.x);

            Assert.Contains(body, BodyCatalog.bodyPrefabs);
            Assert.Same(body, MasterCatalog.FindMasterPrefab("ImpSurvivorMaster").GetComponent<CharacterMaster>().bodyPrefab);
            Assert.Equal(1.01f, ProjectileCatalog.projectilePrefabs.Single().GetComponent<ProjectileController>().procCoefficient);
            Assert.Equal("SlashBuff", BuffCatalog.GetBuffDef(Imp.SlashBuff).name);
            Assert.Equal("Void Claws", Language.GetString("PrimBleed1_NAME"));
            Assert.Equal("Shadow Blink", Language.GetString("UtilBleed2_NAME"));

            SkillLocator skills = body.GetComponent<SkillLocator>();
            string[] States(GenericSkill slot) => slot.skillFamily.variants.Select(v => v.skillDef.activationState.stateType.Name).ToArray();
            Assert.Equal(new[] { "BleedPrim", "BleedPrim2" }, States(skills.primary));
            Assert.Equal(new[] { "BleedSec2" }, States(skills.secondary));
            Assert.Equal(new[] { "BleedUtil", "BleedUtil2" }, States(skills.utility));
            Assert.Equal(new[] { "BleedSpecial" }, States(skills.special));
            Assert.Equal("BleedPassive_NAME", skills.passiveSkill.skillNameToken);
            Assert.Contains(typeof(BleedPrim2), EntityStateCatalog.stateTypes);

            CharacterModel model = body.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>();
            SkinDef skin = model.GetComponent<ModelSkinController>().skins.Single();
            Assert.Equal("DEFAULT_SKIN_NAME", skin.nameToken);
            Assert.Equal(model.baseRendererInfos, skin.rendererInfos);
            Assert.Empty(model.itemDisplayRuleSet.GetFieldValue<ItemDisplayRuleSet.NamedRuleGroup[]>("namedItemRuleGroups"));
            var equipment = model.itemDisplayRuleSet.GetFieldValue<ItemDisplayRuleSet.NamedRuleGroup[]>("namedEquipmentRuleGroups");
            Assert.Equal(new[] { "AffixRed", "AffixBlue", "AffixWhite", "AffixPoison", "AffixHaunted", "Jetpack", "GoldGat" }, equipment.Select(g => g.name));
            ItemDisplayRule wings = model.itemDisplayRuleSet.FindEquipmentDisplayRuleGroup("Jetpack").rules.Single();
            Assert.Equal(("DisplayBugWings", "Neck"), (wings.followerPrefab.name, wings.childName));
            ItemDisplayRule gat = model.itemDisplayRuleSet.FindEquipmentDisplayRuleGroup("GoldGat").rules.Single();
            Assert.Equal(("DisplayGoldGat", "Center"), (gat.followerPrefab.name, gat.childName));
        }

        [Fact]
        public void ConfigFallsBackToDefaultsAndIsWrittenWhenMissing()
        {
            Session session = new Session("[Imp]\ndamage = 12\nHealth = lots\nArmor = 20\n");
            CharacterBody stats = Imp.myCharacter.GetComponent<CharacterBody>();
            Assert.Equal(new[] { 10f, 150f, 20f }, new[] { stats.baseDamage, stats.baseMaxHealth, stats.baseArmor });

            session = new Session();
            string[] entries = File.ReadAllLines(session.CfgPath).Where(line => line.Contains(" = ")).ToArray();
            Assert.Equal(8, entries.Length);
            Assert.Contains("Damage = 10", entries);
        }
    }
}
