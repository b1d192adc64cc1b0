using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace Tracer
{
    /// <summary>
    /// Tracer's item display rules: the rules and display prefabs of Commando, whose body hers is
    /// cloned from, put on her model's own rule set.
    /// </summary>
    internal static class ItemDisplays
    {
        private static ItemDisplayRuleSet itemDisplayRuleSet;
        private static readonly Dictionary<string, GameObject> itemDisplayPrefabs = new Dictionary<string, GameObject>();

        private static ItemDisplayRuleSet CommandoRules()
        {
            return LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<CharacterModel>().itemDisplayRuleSet;
        }

        /// <summary>Gives Tracer's model its rule set; SetIDRS fills it.</summary>
        public static void RegisterDisplays()
        {
            itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            itemDisplayRuleSet.name = "idrsTracer";
            Tracer.characterPrefab.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet = itemDisplayRuleSet;
        }

        /// <summary>Collects the display prefabs by name.</summary>
        public static void PopulateDisplays()
        {
            foreach (var group in CommandoRules().keyAssetRuleGroups)
                foreach (var rule in group.displayRuleGroup.rules)
                    if (rule.followerPrefab) itemDisplayPrefabs[rule.followerPrefab.name.ToLowerInvariant()] = rule.followerPrefab;
        }

        private static GameObject LoadDisplay(string name)
        {
            return itemDisplayPrefabs.TryGetValue(name.ToLowerInvariant(), out var display) ? display : null;
        }

        /// <summary>Once content packs are assigned: each of Commando's items gets the same display.</summary>
        public static void SetIDRS()
        {
            itemDisplayRuleSet.keyAssetRuleGroups = CommandoRules().keyAssetRuleGroups.Select(group => new ItemDisplayRuleSet.KeyAssetRuleGroup
            {
                keyAsset = group.keyAsset,
                displayRuleGroup = new DisplayRuleGroup
                {
                    rules = group.displayRuleGroup.rules.Select(rule => new ItemDisplayRule
                    {
                        followerPrefab = LoadDisplay(rule.followerPrefab.name),
                        childName = rule.childName,
                        localPos = rule.localPos,
                        localAngles = rule.localAngles,
                        localScale = rule.localScale
                    }).ToArray()
                }
            }).ToArray();
        }
    }
}
