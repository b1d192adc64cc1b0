/*
 * Loads the plug-in once into a test host with a config file written at run time, then checks what
 * it added to R2API's ContentAddition lists and that the configured size reaches the crosshair.
 * Game.Load is lazy, so whichever test constructs first does the load and every later call reuses
 * it. The tests assume the lists hold only this plug-in's content, since they use Single and index
 * 0.
 */
using System;
using System.IO;
using System.Linq;
using R2API;
using RoR2;
using UnityEngine;
using Xunit;

/// <summary>
/// The plug-in loads once a test run, as the game loads it once, from a config file that sets the
/// crosshair's size; the tests that run the world share it, one at a time.
/// </summary>
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection { }

public static class Game
{
    /// <summary>
    /// Lazy runs the factory at most once, even if two tests construct at the same moment; a
    /// factory that throws has its exception cached and rethrown on each later access.
    /// </summary>
    static readonly Lazy<bool> loaded = new Lazy<bool>(() =>
    {
        // A new directory on each run keeps an old config from changing the size the crosshair
        // test expects.
        string config = Path.Combine(Path.GetTempPath(), "tracer-config-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(config);
        // The Size of 55 written here is the value the crosshair test checks for width and height.
        File.WriteAllText(Path.Combine(config, "com.Garterio.Tracer.cfg"), "[Crosshair Size]\n\n## Changes the size of the crosshair.\nSize = 55\n");
        Host.LoadPlugin(Path.Combine(AppContext.BaseDirectory, "Tracer.dll"), config);
        return true;
    });

    public static void Load() => _ = loaded.Value;
}

[Collection("Game")]
public class TracerLoadTests
{
    /// <summary>
    /// The load runs from the constructor, so either test can run first.
    /// </summary>
    public TracerLoadTests() => Game.Load();

    [Fact]
    public void LoadingThePluginRegistersTheSurvivorAndAllItsParts()
    {
        var survivor = Assert.Single(ContentAddition.survivors);
        Assert.Equal("Tracer", Language.GetString(survivor.cachedName));
        var body = Assert.Single(ContentAddition.bodies);
        Assert.Same(body, survivor.bodyPrefab);
        Assert.Equal("TracerBody", body.name);
        // The families and their variants are compared in registration order, so reordering either
        // fails the test.
        Assert.Equal(new[] { "PulsePistols", "PulseBomb,QuantumSpike", "Blink,PartingGift", "Recall" },
            ContentAddition.skillFamilies.Select(f => string.Join(",", f.variants.Select(v => v.skillDef.activationState.stateType.Name))));
        Assert.Equal(new[] { "Default", "Graffiti", "Slipstream", "Will O' Wisp", "Punk" }.OrderBy(n => n),
            body.GetComponentInChildren<ModelSkinController>().skins.Select(s => Language.GetString(s.nameToken)).OrderBy(n => n));
        Assert.Equal(new[] { "TracerMinePrefab", "TracerMinePrefabAlt" }, ContentAddition.projectiles.Select(p => p.name));
        Assert.Equal(new[] { "Blink", "Blink2", "Detonate", "PartingGift", "PulseBomb", "PulsePistols", "QuantumSpike", "Recall", "TracerMain" },
            ContentAddition.entityStates.Select(t => t.Name).OrderBy(n => n));
        Assert.Same(body, Assert.Single(ContentAddition.masters).GetComponent<CharacterMaster>().bodyPrefab);
        // Takes the third underscore-separated part of each name; a name with fewer than three
        // parts throws.
        Assert.Equal(new[] { "CHARACTER", "MASTERY", "SPECIAL" }, ContentAddition.unlockables.Select(u => u.cachedName.Split('_')[2]));
        Assert.All(ContentAddition.unlockables, u => Assert.NotNull(u.achievementIcon));
        var rules = body.GetComponentInChildren<CharacterModel>().itemDisplayRuleSet;
        Assert.Contains(rules.keyAssetRuleGroups, g => g.keyAsset.name == "SecondarySkillMagazine" && g.displayRuleGroup.rules.Single().followerPrefab.name == "DisplayDoubleMag");
        Assert.Contains(ContentAddition.skillDefs, d => d.skillName == "TRACER_DETONATE" && d.activationStateMachineName == "Detonate");
    }

    [Fact]
    public void TheCrosshairTakesItsSizeFromTheConfigFile()
    {
        // Index 0 depends on there being exactly one body, which the other test asserts.
        var crosshair = ContentAddition.bodies[0].GetComponent<CharacterBody>()._defaultCrosshairPrefab;
        var image = (RectTransform)crosshair.transform.Find("TracerCrosshairImage");
        Assert.Equal(55, image.sizeDelta.x);
        Assert.Equal(55, image.sizeDelta.y);
    }
}
