using System;
using System.IO;
using System.Linq;
using R2API;
using RoR2;
using UnityEngine;

// Usage: Example [config folder]; the default is the config folder beside the program.
string config = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "config");
Host.LoadPlugin(Path.Combine(AppContext.BaseDirectory, "Tracer.dll"), config);

foreach (var survivor in ContentAddition.survivors)
    Console.WriteLine($"survivor: {Language.GetString(survivor.cachedName)} ({survivor.cachedName}), body {survivor.bodyPrefab.name}, display {survivor.displayPrefab.name}");
Console.WriteLine("bodies: " + string.Join(", ", ContentAddition.bodies.Select(b => b.name)));
foreach (var family in ContentAddition.skillFamilies)
    Console.WriteLine("skill family: " + string.Join(", ", family.variants.Select(v => $"{Language.GetString(v.skillDef.skillNameToken)} ({v.skillDef.activationState.stateType.Name} on {v.skillDef.activationStateMachineName})")));
var body = ContentAddition.bodies[0];
Console.WriteLine("skins: " + string.Join(", ", body.GetComponentInChildren<ModelSkinController>().skins.Select(s => Language.GetString(s.nameToken))));
Console.WriteLine("projectiles: " + string.Join(", ", ContentAddition.projectiles.Select(p => p.name)));
Console.WriteLine("entity states: " + string.Join(", ", ContentAddition.entityStates.Select(t => t.Name)));
foreach (var master in ContentAddition.masters)
    Console.WriteLine($"doppelganger: {master.name}, body {master.GetComponent<CharacterMaster>().bodyPrefab.name}");
foreach (var unlockable in ContentAddition.unlockables)
    Console.WriteLine($"unlockable: {unlockable.cachedName}: {unlockable.getHowToUnlockString()}");
var rules = body.GetComponentInChildren<CharacterModel>().itemDisplayRuleSet;
foreach (var group in rules.keyAssetRuleGroups)
    Console.WriteLine($"item display: {group.keyAsset.name} shows " + string.Join(", ", group.displayRuleGroup.rules.Select(r => $"{r.followerPrefab.name} on {r.childName}")));
var crosshair = (RectTransform)body.GetComponent<CharacterBody>()._defaultCrosshairPrefab.transform.Find("TracerCrosshairImage");
Console.WriteLine($"crosshair: {crosshair.sizeDelta.x} x {crosshair.sizeDelta.y}");
