using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using R2API;
using RoR2;
using RoR2.Achievements;
using RoR2.ContentManagement;
using UnityEngine;

/// <summary>The game's part, as far as the plug-in needs it: loading it and running the world.</summary>
public static class Host
{
    /// <summary>
    /// Loads the plug-in as BepInEx does: finds the [BepInPlugin] class in the dll and adds it to
    /// a game object, so that its Awake runs; then the game loads its content and runs a step.
    /// </summary>
    public static BaseUnityPlugin LoadPlugin(string dll, string configFolder)
    {
        Paths.ConfigPath = configFolder;
        Type type = Assembly.LoadFrom(dll).GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
        var plugin = (BaseUnityPlugin)new GameObject(type.Name).AddComponent(type);
        ContentManager.AssignContentPacks();
        Simulation.Step();
        return plugin;
    }

    /// <summary>
    /// Spawns the player's survivor from its bodyPrefab through a master with an inventory, with
    /// the local camera on it; the loadout picks each slot's variant (0 is the first).
    /// </summary>
    public static CharacterBody SpawnPlayer(Vector3 position, int secondary = 0, int utility = 0)
    {
        var master = new GameObject("PlayerMaster").AddComponent<CharacterMaster>();
        master.gameObject.AddComponent<Inventory>();
        master.bodyPrefab = ContentAddition.survivors[0].bodyPrefab;
        var body = master.SpawnBody(position, Quaternion.identity);
        body.GetComponent<TeamComponent>().teamIndex = TeamIndex.Player;
        body.skillLocator.secondary.SetBaseSkill(body.skillLocator.secondary.skillFamily.variants[secondary].skillDef);
        body.skillLocator.utility.SetBaseSkill(body.skillLocator.utility.skillFamily.variants[utility].skillDef);
        new GameObject("CameraRig").AddComponent<CameraRigController>().target = body.gameObject;
        Simulation.Step();
        return body;
    }

    /// <summary>The game's Commando as a level 10 monster.</summary>
    public static CharacterBody SpawnEnemy(Vector3 position)
    {
        var body = UnityEngine.Object.Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody"), position, Quaternion.identity).GetComponent<CharacterBody>();
        body.GetComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
        body.level = 10;
        body.RecalculateStats();
        body.healthComponent.health = body.healthComponent.fullHealth;
        return body;
    }

    /// <summary>Runs the world for the steps, with the button (1 primary to 4 special, 0 none) held.</summary>
    public static void Step(CharacterBody body, int steps, int button = 0)
    {
        for (int i = 0; i < steps; i++)
        {
            if (body)
            {
                var bank = body.inputBank;
                bank.skill1.PushState(button == 1);
                bank.skill2.PushState(button == 2);
                bank.skill3.PushState(button == 3);
                bank.skill4.PushState(button == 4);
            }
            Simulation.Step();
        }
    }

    /// <summary>Presses the button for one step and lets it go for the next.</summary>
    public static void Press(CharacterBody body, int button)
    {
        Step(body, 1, button);
        Step(body, 1);
    }

    /// <summary>What physics would do on impact: sticks a flying projectile of the owner to the victim's hurtbox.</summary>
    public static GameObject StickProjectile(CharacterBody owner, CharacterBody victim)
    {
        var projectile = UnityEngine.Object.FindObjectsOfType<RoR2.Projectile.ProjectileController>().Last(p => p.owner == owner.gameObject);
        var hurtBox = victim.modelLocator.modelTransform.GetComponentInChildren<HurtBoxGroup>().mainHurtBox;
        projectile.GetComponent<RoR2.Projectile.ProjectileStickOnImpact>().TrySticking(hurtBox.GetComponent<Collider>(), Vector3.up);
        return projectile.gameObject;
    }

    /// <summary>Installs the achievements that the plug-in registers, as the game's achievement manager does.</summary>
    public static List<BaseAchievement> InstallAchievements(Assembly plugin)
    {
        var achievements = plugin.GetTypes().Where(t => t.GetCustomAttribute<RegisterAchievementAttribute>() != null)
            .Select(t => (BaseAchievement)Activator.CreateInstance(t)).ToList();
        achievements.ForEach(a => a.OnInstall());
        return achievements;
    }

    /// <summary>Starts a stage of the run, as the game does when a scene loads.</summary>
    public static void StartStage(int loopClearCount, SceneType sceneType)
    {
        if (!Run.instance) new GameObject("Run").AddComponent<Run>();
        Run.instance.loopClearCount = loopClearCount;
        SceneCatalog.currentSceneDef = ScriptableObject.CreateInstance<SceneDef>();
        SceneCatalog.currentSceneDef.sceneType = sceneType;
        new GameObject("Stage").AddComponent<Stage>();
        Simulation.Step();
    }
}
