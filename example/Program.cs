// Plays the loader and the game around the plugin: loads it, finishes the game's load, then spawns
// Kratos and uses each of its skills, printing what came back.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using EntityStates;
using RoR2;
using UnityEngine;
using Logger = BepInEx.Logging.Logger;

// Boots the game, starts each plugin class in the KratosMod assembly whose dependency GUIDs are
// all declared by BepInPlugin types in the assembly that defines BepInPlugin, then runs the onLoad
// callbacks those plugins hooked. Boot must come first, since it clears onLoad, the catalogs and
// every static record. Kratos is then spawned from its master, and its names, stats and textures
// are printed, followed by what each skill did, read back from those records.
RoR2Application.Boot();
// The loader starts a plugin only when its hard dependencies are among the plugins at hand.
var modules = typeof(BepInPlugin).Assembly.GetTypes().Select(t => t.GetCustomAttribute<BepInPlugin>()?.GUID);
foreach (Type type in Assembly.Load("KratosMod").GetTypes().Where(t => t.GetCustomAttribute<BepInPlugin>() != null))
{
    BepInPlugin info = type.GetCustomAttribute<BepInPlugin>();
    // Except drops every GUID found in modules and any repeats, so missing names each unmet
    // dependency once; types without BepInPlugin put a null GUID into modules, which matches
    // nothing.
    var missing = type.GetCustomAttributes<BepInDependency>().Select(d => d.DependencyGUID).Except(modules);
    Console.WriteLine($"Plugin {info.Name} {info.Version}: " + (missing.Any() ? "missing " + string.Join(", ", missing) : "started"));
    // Awake is looked up by name as a public instance method and called on a bare instance; a
    // plugin with a missing dependency is reported and never constructed.
    if (!missing.Any()) type.GetMethod("Awake").Invoke(Activator.CreateInstance(type), null);
}
RoR2Application.FinishLoad();
Logger.Messages.ForEach(Console.WriteLine);

SurvivorDef survivor = SurvivorCatalog.survivorDefs.First(s => s.cachedName == "Kratos");
CharacterBody kratos = MasterCatalog.FindMasterPrefab("KratosMaster").GetComponent<CharacterMaster>().SpawnBody();
Console.WriteLine(string.Join("\n", new[] { survivor.displayNameToken, kratos.subtitleNameToken, survivor.descriptionToken }.Select(Language.GetString)));
Console.WriteLine($"Health {kratos.maxHealth}, damage {kratos.damage}, attack speed {kratos.attackSpeed}");
var materials = kratos.GetComponent<ModelLocator>().modelTransform.GetComponentsInChildren<Renderer>().SelectMany(r => r.sharedMaterials);
Console.WriteLine($"Textures: {string.Join(", ", materials.Select(m => m.GetTexture("_MainTex").name))}");

SkillLocator skills = kratos.GetComponent<SkillLocator>();
// Set below the full 180 so a heal from a skill shows as a rise in the printed health.
kratos.healthComponent.health = 100f;
foreach (GenericSkill skill in new[] { skills.primary, skills.secondary, skills.utility, skills.special })
{
    // Shots recorded so far, so the Skip below prints only this skill's shots.
    int shots = BulletAttack.fired.Count;
    Console.Write($"\n{Language.GetString(skill.skillDef.skillNameToken)}: cooldown {skill.skillDef.baseRechargeInterval} s, icon {skill.skillDef.icon.name}, health {kratos.healthComponent.health}, used {skill.ExecuteIfReady()}");
    EntityState state = EntityStateMachine.FindByCustomName(kratos.gameObject, "Weapon").state;
    // Asked while Spartan Rage still runs; the tests expect this secondary use to be refused.
    if (skill == skills.utility) Console.Write($", Blades of Chaos during it taken: {skills.secondary.ExecuteIfReady()}");
    while (state.outer.state == state) state.outer.FixedUpdate();
    Console.WriteLine($", health after {kratos.healthComponent.health}, ran {state.fixedAge:0.00} s");
    BulletAttack.fired.Skip(shots).ToList().ForEach(shot => Console.WriteLine($"  shot: damage {shot.damage}, force {shot.force}"));
}
Console.WriteLine($"\nBuffs: {string.Join(", ", kratos.timedBuffs.Select(b => $"{b.Key.name} {b.Value} s"))}\nSounds: " +
    string.Join(", ", Util.playedSounds) + "\nChat: " + string.Join("\n", Chat.log));
