// Stand-in for the game's own content that the mod loads (RoR2.LegacyResourcesAPI): the Commando
// body, its grenade, its monster master, a few items and plain effect objects, built as prefabs
// with only the components and children that the mod reads.
using System;
using System.Collections.Generic;
using EntityStates;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace RoR2
{
    public static class LegacyResourcesAPI
    {
        static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            if (!loaded.TryGetValue(path, out var asset))
                loaded[path] = asset = GameContent.Build(path);
            return asset as T;
        }
    }

    public static class GameContent
    {
        /// <summary>The game's items, each with the display that Commando's model shows for it.</summary>
        public static readonly List<ItemDef> items = new List<ItemDef>();

        static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name) { isPrefab = true };
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        internal static GameObject Build(string path)
        {
            switch (path.ToLowerInvariant())
            {
                case "prefabs/characterbodies/commandobody": return CommandoBody();
                case "prefabs/charactermasters/commandomonstermaster":
                    var master = Prefab("CommandoMonsterMaster", typeof(CharacterMaster), typeof(Inventory));
                    master.GetComponent<CharacterMaster>().bodyPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
                    return master;
                case "prefabs/projectiles/commandogrenadeprojectile":
                    var grenade = Prefab("CommandoGrenadeProjectile", typeof(NetworkIdentity), typeof(ProjectileController), typeof(ProjectileDamage),
                        typeof(ProjectileSimple), typeof(ProjectileImpactExplosion), typeof(ProjectileDeployToOwner));
                    var explosion = grenade.GetComponent<ProjectileImpactExplosion>();
                    explosion.blastRadius = 11;
                    explosion.lifetime = 3;
                    explosion.lifetimeAfterImpact = 1;
                    return grenade;
                default:
                    return Prefab(System.IO.Path.GetFileName(path));
            }
        }

        static GameObject CommandoBody()
        {
            var body = Prefab("CommandoBody", typeof(NetworkIdentity), typeof(CharacterBody), typeof(SkillLocator), typeof(CharacterDirection),
                typeof(CharacterMotor), typeof(InputBankTest), typeof(CameraTargetParams), typeof(ModelLocator), typeof(TeamComponent),
                typeof(HealthComponent), typeof(Interactor), typeof(InteractionDriver), typeof(CharacterDeathBehavior), typeof(SfxLocator),
                typeof(Rigidbody), typeof(CapsuleCollider), typeof(KinematicCharacterController.KinematicCharacterMotor));
            var stats = body.GetComponent<CharacterBody>();
            stats.baseMaxHealth = 110;
            stats.levelMaxHealth = 33;
            stats.baseDamage = 12;
            stats.levelDamage = 2.4f;
            stats.baseAttackSpeed = 1;
            stats.baseMoveSpeed = 7;
            stats.baseCrit = 1;
            body.GetComponent<CharacterMotor>().mass = 100;
            // A bare object fills cameraParams here; in the game this field holds a
            // CharacterCameraParams asset.
            body.GetComponent<CameraTargetParams>().cameraParams = new object();

            var crosshair = Prefab("StandardCrosshair", typeof(RawImage), typeof(CrosshairController));
            var sprites = new List<CrosshairController.SpritePosition>();
            foreach (var side in new[] { "Left", "Right" })
                sprites.Add(new CrosshairController.SpritePosition { target = (RectTransform)Child(crosshair, side, typeof(RectTransform), typeof(Image)).transform });
            crosshair.GetComponent<CrosshairController>().spriteSpreadPositions = sprites.ToArray();
            stats._defaultCrosshairPrefab = crosshair;

            var machines = new List<EntityStateMachine>();
            foreach (var (name, main) in new[] { ("Body", typeof(GenericCharacterMain)), ("Weapon", typeof(Idle)), ("Slide", typeof(Idle)) })
            {
                var machine = body.AddComponent<EntityStateMachine>();
                machine.customName = name;
                machine.mainStateType = new SerializableEntityStateType(main);
                machines.Add(machine);
            }
            body.AddComponent<NetworkStateMachine>().stateMachines = machines.ToArray();
            var locator = body.GetComponent<SkillLocator>();
            locator.primary = body.AddComponent<GenericSkill>();
            locator.secondary = body.AddComponent<GenericSkill>();
            locator.utility = body.AddComponent<GenericSkill>();
            locator.special = body.AddComponent<GenericSkill>();

            var modelBase = Child(body, "ModelBase");
            Child(body, "CameraPivot");
            stats.aimOriginTransform = Child(body, "AimOrigin").transform;
            var model = Child(modelBase, "mdlCommandoDualies", typeof(Animator), typeof(ChildLocator), typeof(HurtBoxGroup));
            var mesh = Child(model, "CommandoMesh", typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
            mesh.sharedMaterial = new Material((Shader)null) { name = "matCommandoDualies" };
            var chest = Child(model, "Chest", typeof(CapsuleCollider), typeof(HurtBox));
            model.GetComponent<ChildLocator>().transformPairs = new[] { new ChildLocator.NameTransformPair { name = "Chest", transform = chest.transform } };
            var hurtBox = chest.GetComponent<HurtBox>();
            hurtBox.healthComponent = body.GetComponent<HealthComponent>();
            model.GetComponent<HurtBoxGroup>().hurtBoxes = new[] { hurtBox };
            model.GetComponent<HurtBoxGroup>().mainHurtBox = hurtBox;
            var characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = stats;
            characterModel.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = mesh, defaultMaterial = mesh.sharedMaterial } };
            characterModel.itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            var groups = new List<ItemDisplayRuleSet.KeyAssetRuleGroup>();
            foreach (var (item, display) in new[] { ("SecondarySkillMagazine", "DisplayDoubleMag"), ("Syringe", "DisplaySyringeCluster"), ("Bear", "DisplayBear") })
            {
                var def = ScriptableObject.CreateInstance<ItemDef>();
                def.name = item;
                // Item indices here are simply the build order, starting at 0, whereas the game's
                // ItemCatalog assigns indices when it is set up.
                def.itemIndex = (ItemIndex)items.Count;
                items.Add(def);
                var rule = new ItemDisplayRule { followerPrefab = Prefab(display), childName = "Chest", localScale = Vector3.one };
                groups.Add(new ItemDisplayRuleSet.KeyAssetRuleGroup { keyAsset = def, displayRuleGroup = new DisplayRuleGroup { rules = new[] { rule } } });
            }
            characterModel.itemDisplayRuleSet.keyAssetRuleGroups = groups.ToArray();
            var modelLocator = body.GetComponent<ModelLocator>();
            modelLocator.modelBaseTransform = modelBase.transform;
            modelLocator.modelTransform = model.transform;
            return body;
        }
    }
}
