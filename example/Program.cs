// The host's part of a game session, on the game stand-in: load the plug-in, spawn the Imp as
// the player, then play the commands read from standard input, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using RoR2;
using UnityEngine;

// Starts Game with the Imp plug-in and a config folder beside the executable, prints the single
// registered survivor with each skill slot's variants and its passive, then builds a scene, spawns
// that survivor for the player team and logs each hit that Game.onHit reports. It then reads
// commands from standard input until the stream ends, and each line drives Game or the Imp before
// a status line for the Imp and every other body. A line that fails to parse is echoed as
// unreadable and skips that status print.
string configFolder = Path.Combine(AppContext.BaseDirectory, "config");
Game.Start(configFolder, typeof(Imp.Imp));
Console.WriteLine($"config: {Path.Combine(configFolder, "com.Lanvalix.Imp.cfg")}");
// Single throws unless exactly one survivor is registered.
SurvivorDef survivor = SurvivorCatalog.survivorDefs.Single();
Console.WriteLine($"survivor: {Language.GetString(survivor.name)}");
SkillLocator skills = survivor.bodyPrefab.GetComponent<SkillLocator>();
foreach (SkillSlot slot in Enum.GetValues<SkillSlot>())
{
    // Each variant is printed with its index, the number the variant command expects.
    Console.WriteLine($"{slot}: " + string.Join(", ", skills.GetSkill(slot).skillFamily.variants.Select((v, i) => $"{i} {Language.GetString(v.skillDef.skillNameToken)}")));
}
Console.WriteLine($"Passive: {Language.GetString(skills.passiveSkill.skillNameToken)}");

Game.LoadScene(Vector3.zero, new Vector3(10, 0, 0), new Vector3(0, 0, 10));
CharacterBody imp = Game.Spawn(survivor.bodyPrefab, Vector3.zero, TeamIndex.Player);
Game.onHit += (victim, hit) => Console.WriteLine(
    $"hit {victim.name}: {hit.damage:0.##} proc {hit.procCoefficient:0.##} {hit.damageType} {hit.damageColorIndex}");

string line;
while ((line = Console.ReadLine()) != null)
{
    // Empty entries are dropped, so extra spaces don't shift argument positions and a blank line
    // is skipped.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    try
    {
        // Invariant culture keeps "0.5" valid in any locale; a missing word throws
        // IndexOutOfRangeException and a bad number FormatException, both caught below.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        Vector3 Point() => new Vector3(Number(1), Number(2), Number(3));
        // Case-insensitive, so "utility" works; an unknown name throws ArgumentException.
        SkillSlot Slot() => Enum.Parse<SkillSlot>(words[1], true);
        switch (words[0])
        {
            case "enemy":
                Game.Spawn(Resources.Load<GameObject>("Prefabs/CharacterBodies/LemurianBody"), Point(), TeamIndex.Monster);
                break;
            case "aim":
                imp.inputBank.aimDirection = Point().normalized;
                break;
            case "variant":
                // The cast truncates: "variant utility 1.9" selects variant 1.
                Game.SetVariant(imp, Slot(), (int)Number(2));
                break;
            case "hold":
                Game.Hold(imp, Slot(), Number(2));
                Game.RunUntilMain(imp, 10f);
                break;
            case "wait":
                Game.Run(Number(1));
                break;
            default:
                throw new FormatException();
        }
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
    {
        Console.WriteLine($"cannot read: {line}");
        continue;
    }
    string buffs = string.Join(", ", Enumerable.Range(0, BuffCatalog.buffDefs.Count)
        .Where(i => imp.HasBuff((BuffIndex)i)).Select(i => BuffCatalog.buffDefs[i].name));
    Console.WriteLine($"Imp at {imp.transform.position}, health {imp.healthComponent.health:0.##}, buffs [{buffs}]");
    foreach (CharacterBody enemy in Game.bodies.Where(b => b != imp))
    {
        Console.WriteLine($"  {enemy.name} at {enemy.transform.position}: health {enemy.healthComponent.health:0.##}");
    }
}
