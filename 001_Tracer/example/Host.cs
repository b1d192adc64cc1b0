using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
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
}
