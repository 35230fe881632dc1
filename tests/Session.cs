/*
 * Builds one test game. It makes a fresh temporary config folder, optionally seeds it with cfg
 * text, starts the plug-in against that folder, loads a scene and appends every reported hit to
 * Hits. Spawn must run before Imp, Weapon or the Imp-reading helpers are used. Direct, Hittable
 * and Visible read results back from the recorded hits and from the model's hurtbox and
 * invisibility counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EntityStates;
using RoR2;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Imp.Tests
{
    // A game started with the plug-in, the Imp spawned as the player at the origin facing +z, and
    // every hit that lands recorded.
    public class Session
    {
        /// <summary>
        /// A unique folder per Session, so cfg text written for one test is not read by another.
        /// </summary>
        public readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "imp-tests-" + Guid.NewGuid());
        public readonly List<(HealthComponent victim, DamageInfo hit)> Hits = new List<(HealthComponent, DamageInfo)>();
        public CharacterBody Imp;

        public Session(string cfg = null)
        {
            Directory.CreateDirectory(ConfigFolder);
            // The cfg file is written before Game.Start, so it is already at CfgPath when the
            // plug-in starts.
            if (cfg != null) File.WriteAllText(CfgPath, cfg);
            Game.Start(ConfigFolder, typeof(global::Imp.Imp));
            Game.LoadScene(Vector3.zero, new Vector3(0, 0, 20));
            // The handler is never removed, so Hits gathers every hit for the life of the game.
            Game.onHit += (victim, hit) => Hits.Add((victim, hit));
        }

        public string CfgPath => Path.Combine(ConfigFolder, "com.Lanvalix.Imp.cfg");

        public Session Spawn()
        {
            Imp = Game.Spawn(global::Imp.Imp.myCharacter, Vector3.zero, TeamIndex.Player);
            return this;
        }

        public CharacterBody Enemy(float x, float y, float z)
        {
            return Game.Spawn(Resources.Load<GameObject>("Prefabs/CharacterBodies/LemurianBody"), new Vector3(x, y, z), TeamIndex.Monster);
        }

        // The damage of each direct hit on the victim: no bleed ticks, no zero-damage bleed blasts.
        public float[] Direct(CharacterBody victim)
        {
            // Rounding to two decimals lets tests compare against exact values such as 12f.
            return Hits.Where(h => h.victim.gameObject == victim.gameObject && h.hit.damage > 0 && h.hit.damageColorIndex == DamageColorIndex.Default)
                .Select(h => (float)Math.Round(h.hit.damage, 2)).ToArray();
        }

        public EntityStateMachine Weapon => EntityStateMachine.FindByCustomName(Imp.gameObject, "Weapon");

        /// <summary>
        /// Any nonzero deactivator count leaves the body unhittable.
        /// </summary>
        public bool Hittable(CharacterBody body) => body.GetComponent<ModelLocator>().modelTransform.GetComponent<HurtBoxGroup>().hurtBoxesDeactivatorCounter == 0;

        public bool Visible(CharacterBody body) => body.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().invisibilityCount == 0;
    }
}
