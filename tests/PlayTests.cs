/*
 * Runs each Imp skill through timed input against Lemurian targets. Each test then checks the
 * result through the damage of recorded hits, the Weapon state machine's current state, buffs,
 * position, and the visibility and hurtbox counters. xUnit builds a new PlayTests for every test,
 * so each test starts with its own Session, Imp and empty hit list. Within a test the phases build
 * on one another, so later phases clear Hits or move the Imp back to the origin before asserting.
 * Direct leaves out bleed ticks, so the damage arrays count only direct strikes.
 */
using System.Linq;
using EntityStates;
using RoR2;
using UnityEngine;
using Xunit;

namespace Imp.Tests
{
    // Each skill as a player uses it: the Imp at the origin facing +z, level 1 (damage 10).
    public class PlayTests
    {
        private readonly Session game = new Session().Spawn();

        [Fact]
        public void PrimaryHeldSlashesTwiceHarderAfterABlink()
        {
            // Three units ahead on +z; each slash of 12 is 1.2 times the damage of 10.
            CharacterBody enemy = game.Enemy(0, 0, 3);
            Game.Hold(game.Imp, SkillSlot.Primary, 1f);
            Assert.Equal(new[] { 12f, 12f }, game.Direct(enemy));

            // A blink moves the Imp up the +z axis, so it is put back at the origin to keep the
            // enemy at slashing distance, and Hits is cleared so only the empowered pair is
            // compared.
            Game.Hold(game.Imp, SkillSlot.Utility, 0.1f);
            Game.RunUntilMain(game.Imp, 1f);
            game.Imp.transform.position = Vector3.zero;
            game.Hits.Clear();
            Game.Hold(game.Imp, SkillSlot.Primary, 1f);
            Game.RunUntilMain(game.Imp, 1f);
            // 15 is 1.5 times the damage of 10, against 12 before the blink.
            Assert.Equal(new[] { 15f, 15f }, game.Direct(enemy));
            Assert.False(game.Imp.HasBuff(Imp.SlashBuff));
        }

        [Fact]
        public void PrimaryTappedThrowsTwoSpikes()
        {
            // A 0.05-second tap on an enemy ten units ahead gives two hits of 7, that is 0.7 times
            // the damage of 10.
            CharacterBody enemy = game.Enemy(0, 1, 10);
            Game.Hold(game.Imp, SkillSlot.Primary, 0.05f);
            Game.Run(1f);
            Assert.Equal(new[] { 7f, 7f }, game.Direct(enemy));
        }

        [Fact]
        public void PrimaryReleasedAfterFortyPercentFiresNothingMore()
        {
            CharacterBody near = game.Enemy(0, 0, 3);
            // Holding 0.45 s lets one slash of 12 land, where holding 1 s gives two, and the
            // release adds no spikes.
            Game.Hold(game.Imp, SkillSlot.Primary, 0.45f);
            Game.Run(1f);
            Assert.Equal(new[] { 12f }, game.Direct(near));
        }

        [Fact]
        public void SecondVariantPrimarySlashesANearEnemyAndThrowsSpikesOtherwise()
        {
            // With variant 1, the friendly Lemurian two units ahead is on the Player team and does
            // not count, so with only the far enemy hostile the skill throws spikes.
            Game.SetVariant(game.Imp, SkillSlot.Primary, 1);
            CharacterBody far = game.Enemy(0, 1, 10);
            Game.Spawn(Resources.Load<GameObject>("Prefabs/CharacterBodies/LemurianBody"), new Vector3(0, 0, 2), TeamIndex.Player);
            Game.Hold(game.Imp, SkillSlot.Primary, 1f);
            Assert.Equal(new[] { 7f, 7f }, game.Direct(far));

            // A hostile enemy three units away switches the same input to two slashes of 12.
            CharacterBody near = game.Enemy(0, 0, 3);
            Game.Hold(game.Imp, SkillSlot.Primary, 1f);
            Assert.Equal(new[] { 12f, 12f }, game.Direct(near));
        }

        [Fact]
        public void SecondaryTappedFiresFiveSpikesHeldFiresABeam()
        {
            CharacterBody ahead = game.Enemy(0, 1, 10);
            Game.Hold(game.Imp, SkillSlot.Secondary, 0.05f);
            // Half a second lets all five spikes of 7 land.
            Game.Run(0.5f);
            Assert.Equal(new[] { 7f, 7f, 7f, 7f, 7f }, game.Direct(ahead));

            Game.Run(5f);
            game.Hits.Clear();
            // beside is 0.8 off the aim line and is struck, wide is 1.5 off and is missed, so the
            // beam's reach sideways lies between those offsets.
            CharacterBody beside = game.Enemy(0.8f, 0.6f, 20);
            CharacterBody wide = game.Enemy(1.5f, 0.6f, 20);
            // Nothing lands after 1.9 s of holding; 0.2 s more completes the charge and the beam
            // hits once for 50, five times the damage of 10, with a Stun1s hit.
            Game.Hold(game.Imp, SkillSlot.Secondary, 1.9f);
            Assert.Empty(game.Hits);
            Game.Hold(game.Imp, SkillSlot.Secondary, 0.2f);
            Assert.Equal(new[] { 50f }, game.Direct(beside));
            Assert.Empty(game.Direct(wide));
            Assert.Contains(game.Hits, h => h.hit.damageType == DamageType.Stun1s);

            // 4.5 s after the beam a tap leaves Weapon Idle, and 0.6 s later a tap enters
            // BleedSec2, so the skill becomes usable again between about 4.5 and 5.1 seconds.
            Game.Run(4.5f);
            Game.Hold(game.Imp, SkillSlot.Secondary, 0.05f);
            Assert.IsType<Idle>(game.Weapon.state);
            Game.Run(0.6f);
            Game.Hold(game.Imp, SkillSlot.Secondary, 0.05f);
            Assert.IsType<BleedSec2>(game.Weapon.state);
        }

        [Fact]
        public void SecondaryChargeNeverDropsUnderHalfASecond()
        {
            // Divided by 8, the roughly two-second charge above would end near 0.25 s; here
            // nothing lands by 0.45 s and the beam fires by 0.55 s, which matches the half-second
            // floor.
            game.Imp.baseAttackSpeed = 8f;
            CharacterBody ahead = game.Enemy(0, 0.6f, 10);
            Game.Hold(game.Imp, SkillSlot.Secondary, 0.45f);
            Assert.Empty(game.Direct(ahead));
            Game.Hold(game.Imp, SkillSlot.Secondary, 0.1f);
            Assert.Equal(new[] { 50f }, game.Direct(ahead));
        }

        [Fact]
        public void BlinkMovesAlongTheAimUnseenThenStunsAndBuffs()
        {
            // At z 19 the enemy is within reach of the landing point near z 17.6, so it takes the
            // arrival strike of 10 with Stun1s and proc coefficient 1.
            CharacterBody enemy = game.Enemy(0, 0, 19);
            Game.Hold(game.Imp, SkillSlot.Utility, 0.1f);
            // While blinking, the model's invisibility count and hurtbox deactivator count are
            // both raised.
            Assert.False(game.Visible(game.Imp));
            Assert.False(game.Hittable(game.Imp));
            Game.RunUntilMain(game.Imp, 1f);
            Assert.Equal(17.6, game.Imp.transform.position.z, 0.3);
            Assert.Equal(new[] { 10f }, game.Direct(enemy));
            Assert.Contains(game.Hits, h => h.hit.damageType == DamageType.Stun1s && h.hit.procCoefficient == 1f);
            Assert.True(game.Visible(game.Imp) && game.Hittable(game.Imp));
            // Arrival grants the slash buff that empowers the next primary, BugWings and
            // sprinting; BugWings is gone 1.1 s later and the slash buff within about five
            // seconds.
            Assert.True(game.Imp.HasBuff(Imp.SlashBuff) && game.Imp.HasBuff(BuffIndex.BugWings) && game.Imp.isSprinting);
            Game.Run(1.1f);
            Assert.False(game.Imp.HasBuff(BuffIndex.BugWings));
            Game.Run(4f);
            Assert.False(game.Imp.HasBuff(Imp.SlashBuff));
        }

        [Fact]
        public void BlinkHasTwoChargesAndOnlyStunCanInterruptIt()
        {
            // Mid-blink an Idle at PrioritySkill is refused and a Special press does not replace
            // BleedUtil, while a Stun-priority interrupt succeeds.
            Game.Hold(game.Imp, SkillSlot.Utility, 0.05f);
            Assert.False(game.Weapon.SetInterruptState(new Idle(), InterruptPriority.PrioritySkill));
            Game.Hold(game.Imp, SkillSlot.Special, 0.05f);
            Assert.IsType<BleedUtil>(game.Weapon.state);
            Assert.True(game.Weapon.SetInterruptState(new Idle(), InterruptPriority.Stun));
            Game.Run(0.05f);

            // The interrupted blink still spent a charge, this blink spends the second, and the
            // third press finds none left, so Weapon stays Idle.
            Game.Hold(game.Imp, SkillSlot.Utility, 0.05f);
            Game.RunUntilMain(game.Imp, 1f);
            Game.Hold(game.Imp, SkillSlot.Utility, 0.05f);
            Assert.IsType<Idle>(game.Weapon.state);
        }

        [Fact]
        public void ShadowBlinkKeepsItsHeight()
        {
            // With the aim 45 degrees up, the default blink moves 12.4 on y and 12.4 on z, about
            // 17.5 units along the aim, close to the 17.6 of a flat blink.
            game.Imp.inputBank.aimDirection = new Vector3(0, 1, 1).normalized;
            Game.Hold(game.Imp, SkillSlot.Utility, 0.05f);
            Game.RunUntilMain(game.Imp, 1f);
            Assert.Equal(12.4, game.Imp.transform.position.y, 0.3);
            Assert.Equal(12.4, game.Imp.transform.position.z, 0.3);

            game.Imp.transform.position = Vector3.zero;
            // With the same upward aim, variant 1 keeps y at 0, still covers about 17.6 on z and
            // grants the slash buff.
            Game.SetVariant(game.Imp, SkillSlot.Utility, 1);
            Game.Hold(game.Imp, SkillSlot.Utility, 0.05f);
            Game.RunUntilMain(game.Imp, 1f);
            Assert.Equal(0, game.Imp.transform.position.y, 0.01);
            Assert.Equal(17.6, game.Imp.transform.position.z, 0.3);
            Assert.True(game.Imp.HasBuff(Imp.SlashBuff));
        }

        [Fact]
        public void SpecialTappedPoundsFiveTimesWithTheMotorOff()
        {
            // At 0.85 s into the tapped special the motor is off; once the state is back to main,
            // five hits of 20 have landed, twice the damage of 10, and the motor, visibility and
            // hurtboxes are restored.
            CharacterBody enemy = game.Enemy(0, 0, 3);
            Game.Hold(game.Imp, SkillSlot.Special, 0.1f);
            Game.Run(0.75f);
            Assert.False(game.Imp.GetComponent<CharacterMotor>().enabled);
            Game.RunUntilMain(game.Imp, 1f);
            Assert.Equal(new[] { 20f, 20f, 20f, 20f, 20f }, game.Direct(enemy));
            Assert.True(game.Imp.GetComponent<CharacterMotor>().enabled);
            Assert.True(game.Visible(game.Imp) && game.Hittable(game.Imp));

            // Entered directly, BleedSpecial turns the hurtboxes off by 0.3 s; a Vehicle-priority
            // interrupt ends it, and within 0.05 s they are back, so an early exit still restores
            // them.
            game.Weapon.SetNextState(new BleedSpecial());
            Game.Run(0.3f);
            Assert.False(game.Hittable(game.Imp));
            Assert.True(game.Weapon.SetInterruptState(new Idle(), InterruptPriority.Vehicle));
            Game.Run(0.05f);
            Assert.True(game.Hittable(game.Imp));
        }

        [Fact]
        public void SpecialHeldRaisesJumpPowerThenSlamsOnRelease()
        {
            CharacterBody enemy = game.Enemy(0, 0, 3);
            // While held, jump power is 26, BugWings is on, the Imp is unhittable and nothing has
            // struck; release brings one slam of 75, 7.5 times the damage of 10, and jump power
            // 18.
            Game.Hold(game.Imp, SkillSlot.Special, 1f);
            Assert.Equal(26f, game.Imp.jumpPower);
            Assert.True(game.Imp.HasBuff(BuffIndex.BugWings));
            Assert.False(game.Hittable(game.Imp));
            Assert.Empty(game.Direct(enemy));
            Game.Run(0.05f);
            Assert.Equal(new[] { 75f }, game.Direct(enemy));
            Assert.Equal(18f, game.Imp.jumpPower);
            Assert.True(game.Visible(game.Imp) && game.Hittable(game.Imp));
        }

        [Fact]
        public void PassiveBleedsWhatTheImpHitsAndHealsIt()
        {
            CharacterBody enemy = game.Enemy(0, 0, 3);
            // Health starts at 100; the two slashes leave ten bleed-colored ticks of 2, and health
            // ends at exactly 101.
            game.Imp.healthComponent.health = 100f;
            Game.Hold(game.Imp, SkillSlot.Primary, 1f);
            Game.Run(2f);
            var ticks = game.Hits.Where(h => h.hit.damageColorIndex == DamageColorIndex.Bleed).ToArray();
            Assert.Equal(10, ticks.Length);
            Assert.All(ticks, h => Assert.Equal(2f, h.hit.damage, 3));
            Assert.Equal(101f, game.Imp.healthComponent.health, 3);

            game.Hits.Clear();
            // The blink's arrival strike of 10 lands, but no hit carries BleedOnHit.
            CharacterBody blinked = game.Enemy(0, 0, 19);
            Game.Hold(game.Imp, SkillSlot.Utility, 0.05f);
            Game.Run(2f);
            Assert.Equal(new[] { 10f }, game.Direct(blinked));
            Assert.DoesNotContain(game.Hits, h => h.hit.damageType == DamageType.BleedOnHit);
        }

        [Fact]
        public void UnslottedStatesRunOnTheWeaponMachine()
        {
            CharacterBody enemy = game.Enemy(0, 1, 10);
            // Set on Weapon with no key pressed, BleedSec is still running at 0.19 s, is Idle by
            // 0.69 s, and throws five spikes of 7.
            game.Weapon.SetNextState(new BleedSec());
            Game.Run(0.19f);
            Assert.IsType<BleedSec>(game.Weapon.state);
            Game.Run(0.5f);
            Assert.IsType<Idle>(game.Weapon.state);
            Assert.Equal(new[] { 7f, 7f, 7f, 7f, 7f }, game.Direct(enemy));

            CharacterBody near = game.Enemy(0, 0, 3);
            // BleedSpecial2 turns the motor off within 0.5 s and back on by 1.1 s, landing five
            // hits of 15, 1.5 times the damage of 10, on the enemy three units away.
            game.Weapon.SetNextState(new BleedSpecial2());
            Game.Run(0.5f);
            Assert.False(game.Imp.GetComponent<CharacterMotor>().enabled);
            Game.Run(0.6f);
            Assert.True(game.Imp.GetComponent<CharacterMotor>().enabled);
            Assert.Equal(new[] { 15f, 15f, 15f, 15f, 15f }, game.Direct(near));
        }

        [Fact]
        public void AiMasterSpawnsTheImp()
        {
            // Spawned from the ImpSurvivorMaster prefab on the Monster team, the body must carry
            // the Imp name token and a Primary family with two variants.
            CharacterBody body = Game.SpawnMaster(MasterCatalog.FindMasterPrefab("ImpSurvivorMaster"), Vector3.zero, TeamIndex.Monster);
            Assert.Equal("Imp_NAME", body.baseNameToken);
            Assert.Equal(2, body.GetComponent<RoR2.SkillLocator>().primary.skillFamily.variants.Length);
        }
    }
}
