/*
 * Builds and registers a playable Risk of Rain 2 survivor. It clones the game's Commando body, AI
 * master, crosshair and grenade, then rewrites their components through R2API. Awake binds three
 * config entries and then calls the setup steps in a fixed order, because each later step reads
 * static objects that an earlier one filled, chiefly characterPrefab. CreatePrefab does most of
 * the work: a new model hierarchy, retuned body components, five skins, two bomb projectiles and
 * an extra networked state machine. A projectile-start hook hands each placed alternate bomb to
 * its owner's TickingBombController, and a content-pack callback runs the late item-display step.
 */
using BepInEx;
using R2API.Utils;
using R2API;
using RoR2;
using EntityStates;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using R2API.Networking;
using UnityEngine.Networking;
using KinematicCharacterController;
using RoR2.Skills;
using UnityEngine.Rendering;
using UnityEngine.UI;
using System;
using BepInEx.Configuration;

namespace Tracer
{
    /// <summary>
    /// The plugin hard-depends on R2API and requests several of its submodules; the code below uses
    /// PrefabAPI, LanguageAPI and LoadoutAPI from them. The network compatibility rule requires
    /// every player in a lobby to run this plugin at the same version. The body, both bombs and
    /// their ghosts are cloned as networked prefabs, and their registration has to line up on each
    /// machine.
    /// </summary>
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(MODUID, "Tracer", "1.5.3")]

    [R2APISubmoduleDependency(nameof(PrefabAPI), nameof(SoundAPI), nameof(ItemAPI), nameof(LanguageAPI), nameof(LoadoutAPI))]

    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]

    public class Tracer : BaseUnityPlugin
    {
        /// <summary>
        /// The identifier BepInEx uses for this plugin. BepInEx also names the plugin's config file
        /// after it, so changing the string moves the settings to a new file and leaves the old
        /// values behind.
        /// </summary>
        public const string MODUID = "com.Garterio.Tracer";

        /// <summary>
        /// The body prefab CreatePrefab builds once and then keeps editing. RegisterCharacter, the
        /// four skill setup methods and CreateDoppelganger all read it, so each of them has to run
        /// after CreatePrefab.
        /// </summary>
        public static GameObject characterPrefab;

        /// <summary>
        /// Filled by RegisterCharacter with the character-select display, a networked clone of the
        /// model base. It is an instance field, so it lives on the plugin object rather than being
        /// shared statically.
        /// </summary>
        public GameObject characterDisplay;

        /// <summary>
        /// Filled by CreateDoppelganger with the AI master prefab, a clone of Commando's monster
        /// master whose body is swapped for characterPrefab.
        /// </summary>
        public GameObject doppelganger;

        /// <summary>
        /// Passed to the SurvivorDef as its primary colour. RGB (1, 0.7, 0) is full red, 70 percent
        /// green and no blue, an orange tone.
        /// </summary>
        private static readonly Color characterColor = new Color(1f, 0.7f, 0f);

        /// <summary>
        /// Built at the top of CreatePrefab and then assigned as the body's default crosshair. It
        /// has to exist before the CharacterBody block in that method runs.
        /// </summary>
        public static GameObject Crosshair;

        /// <summary>
        /// Read once while CreatePrefab sizes the crosshair image. A value changed in the config
        /// file therefore only takes effect on the next start.
        /// </summary>
        public static ConfigEntry<float> crosshairSize;

        /// <summary>
        /// Public and static so code outside this class can read the setting. Awake binds it before
        /// any setup step runs.
        /// </summary>
        public static ConfigEntry<bool> performanceMode;

        /// <summary>
        /// Bound alongside performanceMode in the same Performance section. Like it, it is public
        /// and static for readers outside this class.
        /// </summary>
        public static ConfigEntry<bool> potatoMode;

        /// <summary>
        /// Created and registered in SecondarySetup but placed in no skill family there. This
        /// static field is how the skill stays reachable once setup is over.
        /// </summary>
        public static SkillDef detonateSkillDef;

        /// <summary>
        /// Meant to be raised with the run's time when something reduces it; nothing in this
        /// version does.
        /// </summary>
        public static event Action<float> onTimeReduced;

        /// <summary>
        /// The sticky bomb with a 20-unit blast, built in CreatePrefab. Its clone name lacks the
        /// Alt marker, so the projectile-start hook passes over it.
        /// </summary>
        public static GameObject minePrefab;

        /// <summary>
        /// The sticky bomb variant with a 1-unit blast and timers of 999999 seconds. Spawned copies
        /// carry TracerMinePrefabAlt in their name, which is the string the projectile-start hook
        /// matches before handing the bomb to the owner's TickingBombController.
        /// </summary>
        public static GameObject minePrefabAlt;

        /// <summary>
        /// Unity calls this once when the plugin loads, and the order of the calls matters.
        /// CreatePrefab pulls models, textures and icons from Assets, so PopulateAssets comes
        /// first. RegisterCharacter and CreateDoppelganger both need the finished characterPrefab.
        /// Hooks are attached only after the prefabs they look for exist.
        /// </summary>
        private void Awake() {
            // Each Bind reads or creates an entry in this plugin's BepInEx config file, keyed by
            // section and key. The third argument is the default written when the entry is
            // missing; with the default 40, the crosshair image is built 40 by 40 units.
            crosshairSize = Config.Bind("Crosshair Size", "Size", 40.0f, "Changes the size of the crosshair.");
            performanceMode = Config.Bind("Performance", "Performance Mode", false, "Recall keeps 12 positions instead of 55.");
            potatoMode = Config.Bind("Performance", "Potato Mode", false, "Recall's trail keeps empty objects instead of copies of the model.");

            // Must come before CreatePrefab. That method and the skill setup read the model
            // bundle, textures, portraits, skill icons and bomb mesh through Assets fields.
            Assets.PopulateAssets();
            // Runs before the body exists. None of the five skins built later ties itself to an
            // unlockable: every SkinDefInfo in CreatePrefab sets UnlockableDef to null.
            Achievements.RegisterUnlockables();
            CreatePrefab();
            RegisterStates();
            RegisterCharacter();
            CreateDoppelganger();

            // Attached after CreatePrefab, so the projectile hook can already match clones of
            // minePrefabAlt by name as soon as any are fired.
            Hooks();

            // Displays are registered and populated right away during loading. SetIDRS is held
            // back until the content-pack callback attached in Hooks fires.
            ItemDisplays.RegisterDisplays();
            ItemDisplays.PopulateDisplays();
        }

        private void Hooks()
        {
            // The handler ignores its argument and uses the event only as a point late in loading,
            // after content packs have been assigned, at which to run ItemDisplays.SetIDRS.
            RoR2.ContentManagement.ContentManager.onContentPacksAssigned += LateSetup;

            // This MonoMod On hook wraps ProjectileController.Start for every projectile in the
            // game, not just this plugin's two bombs. The body of the handler therefore runs very
            // often and filters by name before doing any work.
            On.RoR2.Projectile.ProjectileController.Start += ProjectileController_Start;
        }

        /// <summary>
        /// Calls orig first, so the game's own Start has finished before anything here reads the
        /// projectile. Only objects whose name contains TracerMinePrefabAlt go further; Unity adds
        /// a (Clone) suffix to spawned copies, and Contains still matches. On a match, the owner's
        /// TickingBombController receives the bomb object and then StartTicking. An owner without
        /// that component leaves the projectile untouched.
        /// </summary>
        private void ProjectileController_Start(On.RoR2.Projectile.ProjectileController.orig_Start orig, RoR2.Projectile.ProjectileController self)
        {
            orig(self);

            // The nested checks guard the chain one link at a time: self, its object, the name
            // test, the owner and the owner's object. Unity's bool conversion on
            // UnityEngine.Object also treats destroyed objects as false, so a projectile or owner
            // destroyed in the meantime stops here instead of throwing.
            if (self)
                if (self && self.gameObject)
                    if (self.gameObject.name.Contains("TracerMinePrefabAlt"))
                        if (self.owner)
                            if (self.owner.gameObject)
                            {
                                // CreatePrefab adds TickingBombController to characterPrefab, so
                                // owners spawned from this body have one. Any other owner gets
                                // null back, and the block below is skipped.
                                var component = self.owner.gameObject.GetComponent<TickingBombController>();

                                if (component)
                                {
                                    // The bomb reference is stored before StartTicking is called,
                                    // so the controller already holds this projectile when ticking
                                    // begins. Swapping the two lines would start ticking with the
                                    // previous or empty bomb field.
                                    component.bomb = self.gameObject;
                                    component.StartTicking();
                                }
                            }
        }

        /// <summary>
        /// The content-pack array is not inspected. The method exists only to run SetIDRS at the
        /// moment content packs are assigned.
        /// </summary>
        private void LateSetup(HG.ReadOnlyArray<RoR2.ContentManagement.ReadOnlyContentPack> obj)
        {
            ItemDisplays.SetIDRS();
        }

        /// <summary>
        /// Destroys the three children the Commando clone brings (ModelBase, CameraPivot and
        /// AimOrigin) and returns Tracer's model loaded from the asset bundle. CreatePrefab then
        /// builds new objects under the same three names. Object.Destroy is deferred to the end of
        /// the frame, so old and new objects briefly exist side by side. If any of the three
        /// children is missing, Find returns null and the call throws.
        /// </summary>
        private static GameObject CreateModel(GameObject main)
        {
            UnityEngine.Object.Destroy(main.transform.Find("ModelBase").gameObject);
            UnityEngine.Object.Destroy(main.transform.Find("CameraPivot").gameObject);
            UnityEngine.Object.Destroy(main.transform.Find("AimOrigin").gameObject);

            GameObject model = Assets.MainAssetBundle.LoadAsset<GameObject>("Tracermdl");
            
            return model;
        }

        /// <summary>
        /// Builds, in this order: the crosshair, the body clone, both bombs with their ghosts, the
        /// model hierarchy, the body components, five skins, the hurtbox, the trail copy and the
        /// Detonate state machine. Every result lands in a static field or on the shared
        /// characterPrefab, so this is meant to run once, before RegisterCharacter. Clones made
        /// with true are networked prefabs; the crosshair and the trail copy pass false.
        /// </summary>
        internal static void CreatePrefab()
        {
            // Starts from Commando's crosshair so the CrosshairController and the layout the HUD
            // expects are already in place. The next lines strip out its visuals.
            Crosshair = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CharacterBody>()._defaultCrosshairPrefab, "TracerCrosshair", false);
            // The root RawImage and every child object are destroyed, so the only thing left to
            // draw is the single Image added below. The foreach is not disturbed, because Destroy
            // only takes effect at the end of the frame.
            UnityEngine.Object.Destroy(Crosshair.GetComponent<RawImage>());
            foreach (Transform transform in Crosshair.transform) {
                Destroy(transform.gameObject);
            }

            // With an empty spread-position array, the CrosshairController has no sprites to push
            // outward as spread grows. The new image therefore stays put whatever the weapon's
            // spread.
            Crosshair.GetComponent<CrosshairController>().spriteSpreadPositions = Array.Empty<CrosshairController.SpritePosition>();

            // Created with a RectTransform from the start, because the cast on the next line needs
            // one and would otherwise yield null.
            var crosshairImage = new GameObject("TracerCrosshairImage", typeof(RectTransform));

            var rectTransform = crosshairImage.transform as RectTransform;
            rectTransform.localPosition = new Vector2(0, 0);
            // Both axes take the same config value, which gives a square: 40 by 40 with the
            // default. preserveAspect, set below, keeps a non-square sprite from stretching inside
            // that square.
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, crosshairSize.Value);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, crosshairSize.Value);
            crosshairImage.transform.SetParent(Crosshair.transform);

            // The sprite comes from the asset bundle under the name crosshair. If the asset is
            // missing, the Image gets a null sprite.
            crosshairImage.AddComponent<Image>().sprite = Assets.MainAssetBundle.LoadAsset<Sprite>("crosshair");
            crosshairImage.GetComponent<Image>().preserveAspect = true;
            // Shifts the image 8 units below the crosshair object's centre. Changing this moves
            // where the drawn reticle sits relative to the true aim point.
            crosshairImage.GetComponent<Image>().rectTransform.localPosition = new Vector3(0, -8, 0);



            // The body is a networked clone of Commando's, so every component Commando has is
            // reused and only retuned below, from CharacterBody and the motor to HealthComponent
            // and the state machines. RecallBehaviour and TickingBombController are extras; the
            // projectile hook above looks up the second one on the owner.
            characterPrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody"), "TracerBody", true);
            characterPrefab.AddComponent<RecallBehaviour>();
            characterPrefab.AddComponent<TickingBombController>();
            // With localPlayerAuthority on, UNet lets the owning client hold authority over this
            // object's networked state, rather than only the server.
            characterPrefab.GetComponent<NetworkIdentity>().localPlayerAuthority = true;

            // A networked copy of Commando's grenade that keeps its controller, explosion and
            // damage components. The lines below make it sticky, swap its visuals and widen its
            // blast.
            minePrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("prefabs/projectiles/CommandoGrenadeProjectile"), "TracerMinePrefab", true);

            var projectileController = minePrefab.GetComponent<RoR2.Projectile.ProjectileController>();
            // Added on top of the grenade's own components. With ignoreCharacters and ignoreWorld
            // both set to false below, the bomb sticks to whatever it hits first, whether terrain
            // or a character.
            var projectileStick = minePrefab.AddComponent<RoR2.Projectile.ProjectileStickOnImpact>();
            var projectileExplosive = minePrefab.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>();

            // ProjectileDeployToOwner is removed from this bomb, from both ghosts and from the
            // alternate bomb, so none of the four objects carries it.
            UnityEngine.Object.Destroy(minePrefab.GetComponent<RoR2.Projectile.ProjectileDeployToOwner>());

            // The ghost is the visual copy a ProjectileController drives. It is built from the
            // bomb model in Assets and given a NetworkIdentity and a ProjectileGhostController
            // before being linked to the bomb a few lines down.
            GameObject ghostPrefab = PrefabAPI.InstantiateClone(Assets.pulseBombmdl, "CommandoGrenadeGhost", true);
            UnityEngine.Object.Destroy(ghostPrefab.GetComponent<RoR2.Projectile.ProjectileDeployToOwner>());
            ghostPrefab.AddComponent<NetworkIdentity>();
            ghostPrefab.AddComponent<RoR2.Projectile.ProjectileGhostController>();

            projectileController.ghostPrefab = ghostPrefab;
            // With prediction off, clients do not create a local predicted copy when firing. The
            // bomb appears only once the server-spawned projectile reaches them.
            projectileController.allowPrediction = false;

            projectileStick.ignoreCharacters = false;
            projectileStick.ignoreWorld = false;

            // The radius is in world units, so the explosion reaches targets up to 20 units from
            // where the bomb is stuck, a sphere 40 units across.
            projectileExplosive.blastRadius = 20f;

            // Built exactly like the first ghost but as a separate prefab, so later changes to one
            // ghost do not reach the other.
            GameObject ghostPrefabAlt = PrefabAPI.InstantiateClone(Assets.pulseBombmdl, "TracerPulseBombAltGhost", true);
            UnityEngine.Object.Destroy(ghostPrefabAlt.GetComponent<RoR2.Projectile.ProjectileDeployToOwner>());
            ghostPrefabAlt.AddComponent<NetworkIdentity>();
            ghostPrefabAlt.AddComponent<RoR2.Projectile.ProjectileGhostController>();

            // A second clone of the same grenade. Its name is the string the Start hook searches
            // for, so renaming it requires changing that string in ProjectileController_Start as
            // well.
            minePrefabAlt = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("prefabs/projectiles/CommandoGrenadeProjectile"), "TracerMinePrefabAlt", true);

            var projectileControllerAlt = minePrefabAlt.GetComponent<RoR2.Projectile.ProjectileController>();
            var projectileStickAlt = minePrefabAlt.AddComponent<RoR2.Projectile.ProjectileStickOnImpact>();
            var projectileExplosiveAlt = minePrefabAlt.GetComponent<RoR2.Projectile.ProjectileImpactExplosion>();
            var projectileDamageAlt = minePrefabAlt.GetComponent<RoR2.Projectile.ProjectileDamage>();
            var projectileSimpleAlt = minePrefabAlt.GetComponent<RoR2.Projectile.ProjectileSimple>();
            // This uses the plugin's inherited Destroy rather than UnityEngine.Object.Destroy. It
            // is the same Unity call and is likewise deferred to the end of the frame.
            Destroy(minePrefabAlt.GetComponent<RoR2.Projectile.ProjectileDeployToOwner>());

            projectileControllerAlt.ghostPrefab = ghostPrefabAlt;
            projectileControllerAlt.allowPrediction = false;

            projectileStickAlt.ignoreCharacters = false;
            projectileStickAlt.ignoreWorld = false;

            // A 1-unit radius keeps the alternate bomb's explosion tiny. The three timers of
            // 999999 seconds come to about 11.6 days (999999 / 86400), so in any normal run the
            // bomb is never removed by these timers.
            projectileExplosiveAlt.blastRadius = 1f;
            projectileExplosiveAlt.lifetimeAfterImpact = 999999;
            projectileExplosiveAlt.lifetime = 999999;

            projectileSimpleAlt.lifetime = 999999;

            // Both bombs are added to the content pack, which is how the game's projectile catalog
            // learns about them and can index them.
            ContentAddition.AddProjectile(minePrefab);
            ContentAddition.AddProjectile(minePrefabAlt);



            // Returns the bundle model while the old Commando children wait for destruction.
            // Everything below parents a new hierarchy under characterPrefab.
            var model = CreateModel(characterPrefab);

            //model base
            var modelBase = new GameObject("ModelBase");
            // The hierarchy is characterPrefab, then ModelBase 0.94 below the root, then
            // CameraPivot, AimOrigin and the model inside ModelBase. Relative to the body root,
            // the pivot ends up at -0.94 + 1 = 0.06 and the aim origin at -0.94 + 0.8 = -0.14.
            modelBase.transform.parent = characterPrefab.transform;
            modelBase.transform.localPosition = new Vector3(0f, -.94f, 0f);
            modelBase.transform.localRotation = Quaternion.identity;
            modelBase.transform.localScale = new Vector3(1f, 1f, 1f);

            //cam pivot
            var cameraPivot = new GameObject("CameraPivot");
            // The pivot is a child of ModelBase, not of the model. It therefore follows
            // ModelBase's position and rotation but not the model's animation.
            cameraPivot.transform.parent = modelBase.transform;
            cameraPivot.transform.localPosition = new Vector3(0f, 1f, 0f);
            cameraPivot.transform.localRotation = Quaternion.identity;
            cameraPivot.transform.localScale = Vector3.one;

            //aim origin
            var aimOrigin = new GameObject("AimOrigin");
            // Becomes characterBody.aimOriginTransform further down, sitting 0.14 below the body
            // root. Moving it shifts the point aim rays start from.
            aimOrigin.transform.parent = modelBase.transform;
            aimOrigin.transform.localPosition = new Vector3(0f, .8f, 0f);
            aimOrigin.transform.localRotation = Quaternion.identity;
            aimOrigin.transform.localScale = Vector3.one;

            //model
            Transform modelTransform = model.transform;
            // The model sits at ModelBase's origin with unit scale and no rotation.
            // CharacterDirection rotates ModelBase, and the model turns with it as a child.
            modelTransform.parent = modelBase.transform;
            modelTransform.localPosition = Vector3.zero;
            modelTransform.localScale = new Vector3(1f, 1f, 1f);
            modelTransform.localRotation = Quaternion.identity;



            //character direction component
            var characterDirection = characterPrefab.GetComponent<CharacterDirection>();
            // targetTransform is ModelBase, so turning rotates the whole visual hierarchy while
            // the body root stays put. Root rotation is off, and the animator is taken from the
            // new model rather than Commando's.
            characterDirection.moveVector = Vector3.zero;
            characterDirection.targetTransform = modelBase.transform;
            characterDirection.overrideAnimatorForwardTransform = null;
            characterDirection.rootMotionAccumulator = null;
            characterDirection.modelAnimator = model.GetComponentInChildren<Animator>();
            characterDirection.driveFromRootRotation = false;
            // At 720 degrees per second, a full about-face of 180 degrees takes 180 / 720 = 0.25
            // seconds.
            characterDirection.turnSpeed = 720f;

            //character body component
            var characterBody = characterPrefab.GetComponent<CharacterBody>();
            // Both are language tokens rather than display text. RegisterCharacter supplies their
            // text through LanguageAPI.
            characterBody.baseNameToken = "TRACER_NAME";
            characterBody.subtitleNameToken = "TRACER_SUBTITLE";
            // The enum is assigned, not OR-ed, so ImmuneToExecutes replaces every flag the
            // Commando clone had.
            characterBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            characterBody.rootMotionInMainState = false;
            characterBody.mainRootSpeed = 0f;
            // Each per-level field is added once for each level above 1. At level 3, max health is
            // 100 + 2 × 33 = 166, regen is 1 + 2 × 0.25 = 1.5 and damage is 12 + 2 × 2.4 = 16.8.
            // Move speed, attack speed, crit, armor, shield and jump power stay flat.
            characterBody.baseMaxHealth = 100f;
            characterBody.levelMaxHealth = 33f;
            characterBody.baseRegen = 1f;
            characterBody.levelRegen = 0.25f;
            characterBody.baseMaxShield = 0f;
            characterBody.levelMaxShield = 0f;
            // Sprinting multiplies this base by sprintingSpeedMultiplier: 7 × 1.45 = 10.15 before
            // items.
            characterBody.baseMoveSpeed = 7f;
            characterBody.levelMoveSpeed = 0f;
            characterBody.baseAcceleration = 80f;
            characterBody.baseJumpPower = 15f;
            characterBody.levelJumpPower = 0f;
            characterBody.baseDamage = 12f;
            characterBody.levelDamage = 2.4f;
            characterBody.baseAttackSpeed = 1f;
            characterBody.levelAttackSpeed = 0f;
            characterBody.baseCrit = 1f;
            characterBody.levelCrit = 0f;
            characterBody.baseArmor = 0f;
            characterBody.levelArmor = 0f;
            // One jump, with no extra air jumps unless items add them.
            characterBody.baseJumpCount = 1;
            characterBody.sprintingSpeedMultiplier = 1.45f;
            characterBody.wasLucky = false;
            // Points at the crosshair built at the top of this method, which is why that block has
            // to run first.
            characterBody._defaultCrosshairPrefab = Crosshair;
            characterBody.hideCrosshair = false;
            characterBody.aimOriginTransform = aimOrigin.transform;
            characterBody.hullClassification = HullClassification.Human;
            characterBody.portraitIcon = Assets.charPortrait;
            characterBody.isChampion = false;
            characterBody.currentVehicle = null;
            characterBody.skinIndex = 0u;
            characterBody.preferredPodPrefab = null;

            //character motor component
            var characterMotor = characterPrefab.GetComponent<CharacterMotor>();
            characterMotor.walkSpeedPenaltyCoefficient = 1f;
            characterMotor.characterDirection = characterDirection;
            characterMotor.muteWalkMotion = false;
            // The motor's mass matches the rigidbody's 80 set further down. airControl 0.25 scales
            // steering in the air to a quarter of that on the ground.
            characterMotor.mass = 80f;
            characterMotor.airControl = 0.25f;
            characterMotor.disableAirControlUntilCollision = false;
            characterMotor.generateParametersOnAwake = true;

            //input bank test component
            var inputBankTest = characterPrefab.GetComponent<InputBankTest>();
            inputBankTest.moveVector = Vector3.zero;

            //camera target params component
            var cameraTargetParams = characterPrefab.GetComponent<CameraTargetParams>();
            // Camera distances and angles are borrowed from Commando's prefab. The pivot transform
            // is left null here, and recoil starts at zero.
            cameraTargetParams.cameraParams = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponent<CameraTargetParams>().cameraParams;
            cameraTargetParams.cameraPivotTransform = null;
            cameraTargetParams.recoil = Vector2.zero;
            cameraTargetParams.dontRaycastToPivot = false;

            //model locator component
            var modelLocator = characterPrefab.GetComponent<ModelLocator>();
            // Binds the body to the new model and to ModelBase. A few lines down, this method
            // reads modelTransform back to find the model object, and RegisterCharacter clones
            // modelBaseTransform for the select-screen display.
            modelLocator.modelTransform = modelTransform;
            modelLocator.modelBaseTransform = modelBase.transform;
            modelLocator.dontReleaseModelOnDeath = false;
            modelLocator.autoUpdateModelTransform = true;
            modelLocator.dontDetatchFromParent = false;
            modelLocator.noCorpse = false;
            modelLocator.normalizeToFloor = false;
            modelLocator.preserveModel = false;

            //child locator component
            var childLocator = model.GetComponent<ChildLocator>();

            //character model component
            var characterModel = model.AddComponent<CharacterModel>();
            // baseRendererInfos fixes the slot order the rest of the method relies on: 0 body, 1
            // Decals, 2 Eyes, 3 EyeLashes, 4 holoparticle, 5 Hair, 6 Glasses, 7 GunR, 8 GunL.
            // Every skin addresses renderers and materials by these indices, so inserting or
            // reordering an entry shifts all of them. The guns use MeshRenderer and the rest
            // SkinnedMeshRenderer, and each FindChild name has to exist in the model's
            // ChildLocator.
            characterModel.body = characterBody;
            characterModel.baseRendererInfos = new CharacterModel.RendererInfo[] {
                new CharacterModel.RendererInfo {
                    defaultMaterial = model.GetComponentInChildren<SkinnedMeshRenderer>().material,
                    renderer = model.GetComponentInChildren<SkinnedMeshRenderer>(),
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },
                new CharacterModel.RendererInfo {
                    renderer = childLocator.FindChild("Decals").GetComponentInChildren<SkinnedMeshRenderer>(),
                    defaultMaterial = childLocator.FindChild("Decals").GetComponentInChildren<SkinnedMeshRenderer>().material,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },
                new CharacterModel.RendererInfo {
                    renderer = childLocator.FindChild("Eyes").GetComponentInChildren<SkinnedMeshRenderer>(),
                    defaultMaterial = childLocator.FindChild("Eyes").GetComponentInChildren<SkinnedMeshRenderer>().material,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },
                new CharacterModel.RendererInfo {
                    renderer = childLocator.FindChild("EyeLashes").GetComponentInChildren<SkinnedMeshRenderer>(),
                    defaultMaterial = childLocator.FindChild("EyeLashes").GetComponentInChildren<SkinnedMeshRenderer>().material,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },
                new CharacterModel.RendererInfo {
                    renderer = childLocator.FindChild("holoparticle").GetComponentInChildren<SkinnedMeshRenderer>(),
                    defaultMaterial = childLocator.FindChild("holoparticle").GetComponentInChildren<SkinnedMeshRenderer>().material,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },
                new CharacterModel.RendererInfo {
                    renderer = childLocator.FindChild("Hair").GetComponentInChildren<SkinnedMeshRenderer>(),
                    defaultMaterial = childLocator.FindChild("Hair").GetComponentInChildren<SkinnedMeshRenderer>().material,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },
                new CharacterModel.RendererInfo {
                    renderer = childLocator.FindChild("Glasses").GetComponentInChildren<SkinnedMeshRenderer>(),
                    defaultMaterial = childLocator.FindChild("Glasses").GetComponentInChildren<SkinnedMeshRenderer>().material,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },
                new CharacterModel.RendererInfo {
                    renderer = childLocator.FindChild("GunR").GetComponentInChildren<MeshRenderer>(),
                    defaultMaterial = childLocator.FindChild("GunR").GetComponentInChildren<MeshRenderer>().material,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                },
                new CharacterModel.RendererInfo {
                    renderer = childLocator.FindChild("GunL").GetComponentInChildren<MeshRenderer>(),
                    defaultMaterial = childLocator.FindChild("GunL").GetComponentInChildren<MeshRenderer>().material,
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                }
            };
            // Light infos are gathered automatically, the model starts visible with an
            // invisibility count of zero, and an empty overlay list is supplied rather than left
            // null.
            characterModel.autoPopulateLightInfos = true;
            characterModel.invisibilityCount = 0;
            characterModel.temporaryOverlays = new List<TemporaryOverlay>();



            // mainSkinnedMeshRenderer is not public, so it is written by reflection. It takes the
            // body renderer from slot 0, and is read back the same way a few lines down to build
            // each skin's first mesh replacement.
            Reflection.SetFieldValue<SkinnedMeshRenderer>(characterModel, "mainSkinnedMeshRenderer", characterModel.baseRendererInfos[0].renderer.gameObject.GetComponent<SkinnedMeshRenderer>());

            //model skin controller
            GameObject modelObject = characterPrefab.GetComponentInChildren<ModelLocator>().modelTransform.gameObject;
            CharacterModel component = modelObject.GetComponent<CharacterModel>();
            ModelSkinController skinController = modelObject.AddComponent<ModelSkinController>();

            // Reads back the renderer written by reflection just above. It is the same renderer as
            // rendererInfos[0].renderer, so the skins' slot-0 entries could use either.
            SkinnedMeshRenderer mainSkinnedMeshRenderer = Reflection.GetFieldValue<SkinnedMeshRenderer>(component, "mainSkinnedMeshRenderer");

            // Registers display text for the tokens each SkinDefInfo uses as its name.
            LanguageAPI.Add("TRACERBODY_DEFAULT_SKIN_NAME", "Default");
            LanguageAPI.Add("TRACERBODY_GRAFFITI_SKIN_NAME", "Graffiti");
            LanguageAPI.Add("TRACERBODY_SLIPSTREAM_SKIN_NAME", "Slipstream");
            LanguageAPI.Add("TRACERBODY_WILLOWISP_SKIN_NAME", "Will O' Wisp");
            LanguageAPI.Add("TRACERBODY_PUNK_SKIN_NAME", "Punk");

            // The live baseRendererInfos array. It is used only to pick renderers by slot for mesh
            // replacements; material edits are made on copies and never written into this array.
            CharacterModel.RendererInfo[] rendererInfos = component.baseRendererInfos;
            
            // The default skin lists all eight child objects as active and maps each renderer back
            // to its original mesh. A skin only changes the objects and renderers it lists, so
            // choosing this one after another restores what that skin hid or replaced. Its
            // renderer infos start as baseRendererInfos and are swapped for edited copies before
            // the SkinDef is created.
            R2API.LoadoutAPI.SkinDefInfo defaultSkinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>() ,
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("Decals").gameObject,
                        shouldActivate = true
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("Eyes").gameObject,
                        shouldActivate = true
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("EyeLashes").gameObject,
                        shouldActivate = true
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("holoparticle").gameObject,
                        shouldActivate = true
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("Hair").gameObject,
                        shouldActivate = true
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("Glasses").gameObject,
                        shouldActivate = true
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("GunR").gameObject,
                        shouldActivate = true
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("GunL").gameObject,
                        shouldActivate = true
                    }
                },
                Icon = Assets.charPortraitSkin,
                MeshReplacements = new[]
               {
                    new SkinDef.MeshReplacement
                    {
                        renderer = mainSkinnedMeshRenderer,
                        mesh = mainSkinnedMeshRenderer.sharedMesh
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[1].renderer,
                        mesh = childLocator.FindChild("Decals").gameObject.GetComponent<SkinnedMeshRenderer>().sharedMesh
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[2].renderer,
                        mesh = childLocator.FindChild("Eyes").gameObject.GetComponent<SkinnedMeshRenderer>().sharedMesh
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[3].renderer,
                        mesh = childLocator.FindChild("EyeLashes").gameObject.GetComponent<SkinnedMeshRenderer>().sharedMesh
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[4].renderer,
                        mesh = childLocator.FindChild("holoparticle").gameObject.GetComponent<SkinnedMeshRenderer>().sharedMesh
                    },
                   new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[5].renderer,
                        mesh = childLocator.FindChild("Hair").gameObject.GetComponent<SkinnedMeshRenderer>().sharedMesh
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[6].renderer,
                        mesh = childLocator.FindChild("Glasses").gameObject.GetComponent<SkinnedMeshRenderer>().sharedMesh
                    },
                   new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[7].renderer,
                        mesh = childLocator.FindChild("GunR").gameObject.GetComponent<MeshFilter>().mesh
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[8].renderer,
                        mesh = childLocator.FindChild("GunL").gameObject.GetComponent<MeshFilter>().mesh
                    }
               },
                Name = "TRACERBODY_DEFAULT_SKIN_NAME",
                NameToken = "TRACERBODY_DEFAULT_SKIN_NAME",
                RendererInfos = component.baseRendererInfos,
                RootObject = modelObject,
                UnlockableDef = null,
            };

            // CopyTo copies the RendererInfo structs, so edits to unlockRendererInfos leave
            // baseRendererInfos untouched. The materials inside remain shared references until a
            // slot is given a new one.
            CharacterModel.RendererInfo[] defaultRendererInfos = defaultSkinDefInfo.RendererInfos;
            CharacterModel.RendererInfo[] unlockRendererInfos = new CharacterModel.RendererInfo[defaultRendererInfos.Length];
            defaultRendererInfos.CopyTo(unlockRendererInfos, 0);
            // Each material block checks that the slot had a material, then copies Commando's
            // first body material to keep the game's shader and feeds it textures from the bundle
            // material. The bundle materials use Unity's standard names (_MainTex, _EmissionMap,
            // _BumpMap), while this shader is given _MainTex, _EmTex and _NormalTex. That is why
            // textures are moved one property at a time instead of using the bundle material
            // directly.
            var tempMat = unlockRendererInfos[0].defaultMaterial;
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("Body").GetTexture("_MainTex"));
                // _EmColor and _EmPower set the glow. Here it is cyan at power 1; blocks that set
                // power 0 give their slot no emission strength, whatever colour they carry.
                tempMat.SetColor("_EmColor", Color.cyan);
                tempMat.SetFloat("_EmPower", 1);
                tempMat.SetTexture("_EmTex", Assets.MainAssetBundle.LoadAsset<Material>("Body").GetTexture("_EmissionMap"));
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("Body").GetTexture("_BumpMap"));
                unlockRendererInfos[0].defaultMaterial = tempMat;
            }
            tempMat = unlockRendererInfos[1].defaultMaterial;
            if (tempMat)
            {
                // Decals, and below them EyeLashes and Glasses, take the bundle material as it is,
                // without a shader copy.
                tempMat = Assets.MainAssetBundle.LoadAsset<Material>("Decals");
                unlockRendererInfos[1].defaultMaterial = tempMat;
            }
            tempMat = unlockRendererInfos[2].defaultMaterial;
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("Eyes").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.white);
                tempMat.SetFloat("_EmPower", 0);
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("Eyes").GetTexture("_BumpMap"));
                unlockRendererInfos[2].defaultMaterial = tempMat;
            }
            tempMat = unlockRendererInfos[3].defaultMaterial;
            if (tempMat)
            {
                tempMat = Assets.MainAssetBundle.LoadAsset<Material>("EyeLashes");
                unlockRendererInfos[3].defaultMaterial = tempMat;
            }
            // From the eyelash slot on, each guard tests tempMat as the previous block left it,
            // without reading the next slot's material first. Slots 4 to 8 are therefore rebuilt
            // whenever the prior load produced a material, whatever those slots held before.
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("holoparticle").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.cyan);
                tempMat.SetFloat("_EmPower", 1);
                tempMat.SetTexture("_EmTex", Assets.MainAssetBundle.LoadAsset<Material>("holoparticle").GetTexture("_EmissionMap"));
                tempMat.SetFloat("_NormalStrength", 1);
                // The holoparticle material gets colour and a cyan glow but no normal texture.
                unlockRendererInfos[4].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("Hair").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.white);
                tempMat.SetFloat("_EmPower", 0);
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("Hair").GetTexture("_BumpMap"));
                unlockRendererInfos[5].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                tempMat = Assets.MainAssetBundle.LoadAsset<Material>("Glasses");
                unlockRendererInfos[6].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("Gun").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.cyan);
                tempMat.SetFloat("_EmPower", 0);
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("Gun").GetTexture("_BumpMap"));
                // One material instance is shared by both guns, so a later change to either slot's
                // material shows on both.
                unlockRendererInfos[7].defaultMaterial = tempMat;
                unlockRendererInfos[8].defaultMaterial = tempMat;
            }
            // The edited copies replace the info's renderer infos before CreateNewSkinDef reads
            // them. Moving this line below that call would give the skin the unedited infos.
            defaultSkinDefInfo.RendererInfos = unlockRendererInfos;

            // LoadoutAPI builds a SkinDef from the info. The result is one of the five entries put
            // into skinController.skins further down.
            var defaultSkin = LoadoutAPI.CreateNewSkinDef(defaultSkinDefInfo);

            // Graffiti lists no object activations, so it leaves the child objects in whatever
            // state the model already has. It replaces every mesh except holoparticle (slot 4).
            // The RendererInfos set here are overwritten with edited copies below.
            R2API.LoadoutAPI.SkinDefInfo graffitiSkinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                    
                },
                Icon = Assets.charPortraitSkinGraffiti,
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        renderer = mainSkinnedMeshRenderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("body-graffiti")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[1].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("decals-graffiti")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[2].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("eyes-graffiti")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[3].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("eyelashes-graffiti")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[5].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("hair-graffiti")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[6].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("glasses-graffiti")
                    },
                     new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[7].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("gunR-graffiti")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[8].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("gunL-graffiti")
                    }
                },
                Name = "TRACERBODY_GRAFFITI_SKIN_NAME",
                NameToken = "TRACERBODY_GRAFFITI_SKIN_NAME",
                RendererInfos = component.baseRendererInfos,
                RootObject = modelObject,
                UnlockableDef = null,
            };

            // This copy starts from defaultSkinDefInfo.RendererInfos, which now holds the default
            // skin's edited array rather than baseRendererInfos. Any slot a later skin does not
            // rebuild inherits the default skin's material. Graffiti's holoparticle slot, for
            // example, keeps the default cyan holoparticle material.
            defaultRendererInfos = defaultSkinDefInfo.RendererInfos;
            unlockRendererInfos = new CharacterModel.RendererInfo[defaultRendererInfos.Length];
            defaultRendererInfos.CopyTo(unlockRendererInfos, 0);
            tempMat = unlockRendererInfos[0].defaultMaterial;
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("body-graffiti").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.cyan);
                tempMat.SetFloat("_EmPower", 1);
                tempMat.SetTexture("_EmTex", Assets.MainAssetBundle.LoadAsset<Material>("body-graffiti").GetTexture("_EmissionMap"));
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("body-graffiti").GetTexture("_BumpMap"));
                unlockRendererInfos[0].defaultMaterial = tempMat;
            }
            tempMat = unlockRendererInfos[1].defaultMaterial;
            if (tempMat)
            {
                // Decals use the bundle's graffiti decal material directly.
                tempMat = Assets.MainAssetBundle.LoadAsset<Material>("decals-graffiti");
                unlockRendererInfos[1].defaultMaterial = tempMat;
            }
            tempMat = unlockRendererInfos[2].defaultMaterial;
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("Eyes").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.white);
                tempMat.SetFloat("_EmPower", 0);
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("Eyes").GetTexture("_BumpMap"));
                unlockRendererInfos[2].defaultMaterial = tempMat;
            }
            tempMat = unlockRendererInfos[3].defaultMaterial;
            if (tempMat)
            {
                tempMat = Assets.MainAssetBundle.LoadAsset<Material>("EyeLashes");
                unlockRendererInfos[3].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("hair-graffiti").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.white);
                tempMat.SetFloat("_EmPower", 0);
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("hair-graffiti").GetTexture("_BumpMap"));
                unlockRendererInfos[5].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                tempMat = Assets.MainAssetBundle.LoadAsset<Material>("Glasses");
                unlockRendererInfos[6].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                // Both gun slots receive this single glowing graffiti gun material instance.
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-graffiti").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.cyan);
                tempMat.SetFloat("_EmPower", 1);
                tempMat.SetTexture("_EmTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-graffiti").GetTexture("_EmissionMap"));
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-graffiti").GetTexture("_BumpMap"));
                unlockRendererInfos[7].defaultMaterial = tempMat;
                unlockRendererInfos[8].defaultMaterial = tempMat;
            }
            graffitiSkinDefInfo.RendererInfos = unlockRendererInfos;

            var graffitiSkin = LoadoutAPI.CreateNewSkinDef(graffitiSkinDefInfo);

            // Punk hides Decals, Glasses, Eyes and EyeLashes and replaces only the body, hair and
            // gun meshes (slots 0, 5, 7 and 8). Those are also the only slots whose materials it
            // rebuilds below, so slots 1 to 4 and 6 carry the default skin's materials.
            R2API.LoadoutAPI.SkinDefInfo punkSkinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("Decals").gameObject,
                        shouldActivate = false
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("Glasses").gameObject,
                        shouldActivate = false
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("Eyes").gameObject,
                        shouldActivate = false
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("EyeLashes").gameObject,
                        shouldActivate = false
                    }
                },
                Icon = Assets.charPortraitSkinPunk,
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        renderer = mainSkinnedMeshRenderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("body-punk")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[5].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("hair-punk")
                    },
                     new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[7].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("gunR-punk")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[8].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("gunL-punk")
                    }
                },
                Name = "TRACERBODY_PUNK_SKIN_NAME",
                NameToken = "TRACERBODY_PUNK_SKIN_NAME",
                RendererInfos = component.baseRendererInfos,
                RootObject = modelObject,
                UnlockableDef = null,
            };

            defaultRendererInfos = defaultSkinDefInfo.RendererInfos;
            unlockRendererInfos = new CharacterModel.RendererInfo[defaultRendererInfos.Length];
            defaultRendererInfos.CopyTo(unlockRendererInfos, 0);
            tempMat = unlockRendererInfos[0].defaultMaterial;
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("body-punk").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.cyan);
                tempMat.SetFloat("_EmPower", 1);
                tempMat.SetTexture("_EmTex", Assets.MainAssetBundle.LoadAsset<Material>("body-punk").GetTexture("_EmissionMap"));
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("body-punk").GetTexture("_BumpMap"));
                unlockRendererInfos[0].defaultMaterial = tempMat;
            }
            // This guard tests the body material built just above, so the hair and gun blocks run
            // whenever slot 0 was rebuilt.
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("hair-punk").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.white);
                tempMat.SetFloat("_EmPower", 0);
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("hair-punk").GetTexture("_BumpMap"));
                unlockRendererInfos[5].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-punk").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.cyan);
                tempMat.SetFloat("_EmPower", 1);
                tempMat.SetTexture("_EmTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-punk").GetTexture("_EmissionMap"));
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-punk").GetTexture("_BumpMap"));
                unlockRendererInfos[7].defaultMaterial = tempMat;
                unlockRendererInfos[8].defaultMaterial = tempMat;
            }
            punkSkinDefInfo.RendererInfos = unlockRendererInfos;

            var punkSkin = LoadoutAPI.CreateNewSkinDef(punkSkinDefInfo);

            // Slipstream hides Decals and holoparticle and replaces every mesh except theirs
            // (slots 1 and 4). Hair reuses the default hair textures, while glasses and guns get
            // slipstream textures.
            R2API.LoadoutAPI.SkinDefInfo slipstreamSkinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("Decals").gameObject,
                        shouldActivate = false
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("holoparticle").gameObject,
                        shouldActivate = false
                    }
                },
                Icon = Assets.charPortraitSkinSlipstream,
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        renderer = mainSkinnedMeshRenderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("body-slipstream")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[2].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("eyes-slipstream")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[3].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("eyelashes-slipstream")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[5].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("hair-slipstream")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[6].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("glasses-slipstream")
                    },
                     new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[7].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("gunR-slipstream")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[8].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("gunL-slipstream")
                    }
                },
                Name = "TRACERBODY_SLIPSTREAM_SKIN_NAME",
                NameToken = "TRACERBODY_SLIPSTREAM_SKIN_NAME",
                RendererInfos = component.baseRendererInfos,
                RootObject = modelObject,
                UnlockableDef = null,
            };

            defaultRendererInfos = defaultSkinDefInfo.RendererInfos;
            unlockRendererInfos = new CharacterModel.RendererInfo[defaultRendererInfos.Length];
            defaultRendererInfos.CopyTo(unlockRendererInfos, 0);
            tempMat = unlockRendererInfos[0].defaultMaterial;
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("body-slipstream").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.cyan);
                // Unlike the other skins' bodies, this body material has emission power 0 and no
                // emission texture.
                tempMat.SetFloat("_EmPower", 0);
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("body-slipstream").GetTexture("_BumpMap"));
                unlockRendererInfos[0].defaultMaterial = tempMat;
            }
            tempMat = unlockRendererInfos[2].defaultMaterial;
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("Eyes").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.white);
                tempMat.SetFloat("_EmPower", 0);
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("Eyes").GetTexture("_BumpMap"));
                unlockRendererInfos[2].defaultMaterial = tempMat;
            }
            tempMat = unlockRendererInfos[3].defaultMaterial;
            if (tempMat)
            {
                tempMat = Assets.MainAssetBundle.LoadAsset<Material>("EyeLashes");
                unlockRendererInfos[3].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("Hair").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.white);
                tempMat.SetFloat("_EmPower", 0);
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("Hair").GetTexture("_BumpMap"));
                unlockRendererInfos[5].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                // The slipstream glasses material gets a shader copy with colour only: no glow and
                // no normal texture.
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("glasses-slipstream").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.white);
                tempMat.SetFloat("_EmPower", 0);
                tempMat.SetFloat("_NormalStrength", 1);
                unlockRendererInfos[6].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-slipstream").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", Color.cyan);
                tempMat.SetFloat("_EmPower", 1);
                tempMat.SetTexture("_EmTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-slipstream").GetTexture("_EmissionMap"));
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-slipstream").GetTexture("_BumpMap"));
                unlockRendererInfos[7].defaultMaterial = tempMat;
                unlockRendererInfos[8].defaultMaterial = tempMat;
            }
            slipstreamSkinDefInfo.RendererInfos = unlockRendererInfos;

            var slipstreamSkin = LoadoutAPI.CreateNewSkinDef(slipstreamSkinDefInfo);

            // Will O' Wisp hides Glasses and holoparticle. Slot 1, the Decals renderer, gets the
            // pieces-wisp mesh.
            R2API.LoadoutAPI.SkinDefInfo willOWispSkinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("Glasses").gameObject,
                        shouldActivate = false
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = childLocator.FindChild("holoparticle").gameObject,
                        shouldActivate = false
                    }
                },
                Icon = Assets.charPortraitSkinWillOWisp,
                MeshReplacements = new[]
                {
                    new SkinDef.MeshReplacement
                    {
                        renderer = mainSkinnedMeshRenderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("body-wisp")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[1].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("pieces-wisp")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[2].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("eyes-wisp")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[3].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("eyelashes-wisp")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[5].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("hair-wisp")
                    },
                     new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[7].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("gunR-wisp")
                    },
                    new SkinDef.MeshReplacement
                    {
                        renderer = rendererInfos[8].renderer,
                        mesh = Assets.MainAssetBundle.LoadAsset<Mesh>("gunL-wisp")
                    }
                },
                Name = "TRACERBODY_WILLOWISP_SKIN_NAME",
                NameToken = "TRACERBODY_WILLOWISP_SKIN_NAME",
                RendererInfos = component.baseRendererInfos,
                RootObject = modelObject,
                UnlockableDef = null,
            };

            defaultRendererInfos = defaultSkinDefInfo.RendererInfos;
            unlockRendererInfos = new CharacterModel.RendererInfo[defaultRendererInfos.Length];
            defaultRendererInfos.CopyTo(unlockRendererInfos, 0);
            tempMat = unlockRendererInfos[0].defaultMaterial;
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("body-wisp").GetTexture("_MainTex"));
                // Every wisp material uses the emission colour (0, 0.9, 0.5), no red with strong
                // green and half blue, at power 1.
                tempMat.SetColor("_EmColor", new Color(0f, 0.9f, 0.5f));
                tempMat.SetFloat("_EmPower", 1);
                tempMat.SetTexture("_EmTex", Assets.MainAssetBundle.LoadAsset<Material>("body-wisp").GetTexture("_EmissionMap"));
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("body-wisp").GetTexture("_BumpMap"));
                unlockRendererInfos[0].defaultMaterial = tempMat;
                // Slot 1 receives the same instance as the body. The pieces-wisp mesh is therefore
                // drawn with the body's material and textures.
                unlockRendererInfos[1].defaultMaterial = tempMat;
            }
            tempMat = unlockRendererInfos[2].defaultMaterial;
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("eyes-wisp").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", new Color(0f, 0.9f, 0.5f));
                tempMat.SetFloat("_EmPower", 1);
                tempMat.SetTexture("_EmTex", Assets.MainAssetBundle.LoadAsset<Material>("eyes-wisp").GetTexture("_EmissionMap"));
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("eyes-wisp").GetTexture("_BumpMap"));
                unlockRendererInfos[2].defaultMaterial = tempMat;
            }
            tempMat = unlockRendererInfos[3].defaultMaterial;
            if (tempMat)
            {
                tempMat = Assets.MainAssetBundle.LoadAsset<Material>("eyelashes-wisp");
                unlockRendererInfos[3].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("hair-wisp").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", new Color(0f, 0.9f, 0.5f));
                tempMat.SetFloat("_EmPower", 1);
                tempMat.SetTexture("_EmTex", Assets.MainAssetBundle.LoadAsset<Material>("hair-wisp").GetTexture("_EmissionMap"));
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("hair-wisp").GetTexture("_BumpMap"));
                unlockRendererInfos[5].defaultMaterial = tempMat;
            }
            if (tempMat)
            {
                tempMat = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<RoR2.CharacterModel>().baseRendererInfos[0].defaultMaterial);
                tempMat.SetColor("_Color", Color.white);
                tempMat.SetTexture("_MainTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-wisp").GetTexture("_MainTex"));
                tempMat.SetColor("_EmColor", new Color(0f, 0.9f, 0.5f));
                tempMat.SetFloat("_EmPower", 1);
                tempMat.SetTexture("_EmTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-wisp").GetTexture("_EmissionMap"));
                tempMat.SetFloat("_NormalStrength", 1);
                tempMat.SetTexture("_NormalTex", Assets.MainAssetBundle.LoadAsset<Material>("gun-wisp").GetTexture("_BumpMap"));
                unlockRendererInfos[7].defaultMaterial = tempMat;
                unlockRendererInfos[8].defaultMaterial = tempMat;
            }
            willOWispSkinDefInfo.RendererInfos = unlockRendererInfos;

            var willOWispSkin = LoadoutAPI.CreateNewSkinDef(willOWispSkinDefInfo);

            //skin controller finish
            skinController.skins = new[] { defaultSkin, graffitiSkin, punkSkin , slipstreamSkin, willOWispSkin };

            //set this stuff
            TeamComponent teamComponent = characterPrefab.GetComponent<TeamComponent>();
            teamComponent.hideAllyCardDisplay = false;
            // TeamIndex.None is the value stored on the prefab itself.
            teamComponent.teamIndex = TeamIndex.None;

            //health component
            var healthComponent = characterPrefab.GetComponent<HealthComponent>();
            // These are the prefab's starting values: full 100 health, no shield or barrier, and a
            // health bar that is shown.
            healthComponent.health = 100f;
            healthComponent.shield = 0f;
            healthComponent.barrier = 0f;
            healthComponent.magnetiCharge = 0f;
            healthComponent.body = null;
            healthComponent.dontShowHealthbar = false;
            healthComponent.globalDeathEventChanceCoefficient = 1f;

            //interactor component
            characterPrefab.GetComponent<Interactor>().maxInteractionDistance = 3f;

            //interaction driver component
            characterPrefab.GetComponent<InteractionDriver>().highlightInteractor = true;

            //character death behavior component
            var characterDeathBehavior = characterPrefab.GetComponent<CharacterDeathBehavior>();
            // GetComponent returns the first EntityStateMachine on the prefab. The Detonate
            // machine is appended at the end of this method, after the cloned machines, so it is
            // not the one picked here. Death then plays GenericCharacterDeath on the chosen
            // machine.
            characterDeathBehavior.deathStateMachine = characterPrefab.GetComponent<EntityStateMachine>();
            characterDeathBehavior.deathState = new SerializableEntityStateType(typeof(EntityStates.GenericCharacterDeath));

            //sfx locator component
            var sfxLocator = characterPrefab.GetComponent<SfxLocator>();
            // Event names for the game's sound system. The empty strings leave bark, open and
            // alive-loop sounds unset.
            sfxLocator.deathSound = "Play_ui_player_death";
            sfxLocator.barkSound = "";
            sfxLocator.openSound = "";
            sfxLocator.landingSound = "Play_char_land";
            sfxLocator.fallDamageSound = "Play_char_land_fall_damage";
            sfxLocator.aliveLoopStart = "";
            sfxLocator.aliveLoopStop = "";

            //rigidbody component
            var rigidBody = characterPrefab.GetComponent<Rigidbody>();
            // The rigidbody is kinematic with gravity off, so Unity physics never moves the body
            // directly. The kinematic character motor configured below handles movement.
            rigidBody.mass = 80f;
            rigidBody.drag = 0f;
            rigidBody.angularDrag = 0f;
            rigidBody.useGravity = false;
            rigidBody.isKinematic = true;
            rigidBody.interpolation = RigidbodyInterpolation.None;
            rigidBody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rigidBody.constraints = RigidbodyConstraints.None;

            //capsule collider component
            var characterCapsule = characterPrefab.GetComponent<CapsuleCollider>();
            characterCapsule.isTrigger = false;
            characterCapsule.material = null;
            // A capsule 1.3 tall with radius 0.24, centred on the root, spans from -0.65 to +0.65
            // vertically. Direction 1 is Unity's Y axis.
            characterCapsule.center = new Vector3(0f, 0f, 0f);
            characterCapsule.radius = 0.24f;
            characterCapsule.height = 1.3f;
            characterCapsule.direction = 1;

            //kinematic character motor component
            var motor = characterPrefab.GetComponent<KinematicCharacterMotor>();
            // The kinematic motor is wired to CharacterMotor as its controller and to the same
            // capsule and rigidbody configured above.
            motor.CharacterController = characterMotor;
            motor.Capsule = characterCapsule;
            motor.Rigidbody = rigidBody;
            characterCapsule.radius = 0.24f;
            characterCapsule.height = 1.3f;
            characterCapsule.center = new Vector3(0f, 0f, 0f);
            characterCapsule.material = null;

            motor.DetectDiscreteCollisions = false;
            motor.GroundDetectionExtraDistance = 0f;
            // Slopes up to 55 degrees count as stable ground. With StepHandling set to None
            // further down, the 0.2 step height does not produce stepping.
            motor.MaxStepHeight = 0.2f;
            motor.MinRequiredStepDepth = 0.1f;
            motor.MaxStableSlopeAngle = 55f;
            motor.MaxStableDistanceFromLedge = 0.5f;
            motor.PreventSnappingOnLedges = false;
            motor.MaxStableDenivelationAngle = 55f;
            motor.RigidbodyInteractionType = RigidbodyInteractionType.None;
            motor.PreserveAttachedRigidbodyMomentum = true;
            motor.HasPlanarConstraint = false;
            motor.PlanarConstraintAxis = Vector3.up;
            motor.StepHandling = StepHandlingMethod.None;
            motor.LedgeHandling = true;
            motor.InteractiveRigidbodyHandling = true;
            motor.SafeMovement = false;

            //hurt box group component
            var hurtBoxGroup = model.AddComponent<HurtBoxGroup>();
            // The hurtbox goes on the first CapsuleCollider found under the model; a model without
            // one makes this line throw. The collider is moved to the entityPrecise layer. As the
            // group's only hurtbox it is index 0, the main hurtbox and the single bullseye, so the
            // array, indexInGroup and bullseyeCount have to change together if more are added.
            var mainHurtbox = model.GetComponentInChildren<CapsuleCollider>().gameObject.AddComponent<HurtBox>();
            mainHurtbox.gameObject.layer = LayerIndex.entityPrecise.intVal;
            mainHurtbox.healthComponent = healthComponent;
            mainHurtbox.isBullseye = true;
            mainHurtbox.damageModifier = HurtBox.DamageModifier.Normal;
            mainHurtbox.hurtBoxGroup = hurtBoxGroup;
            mainHurtbox.indexInGroup = 0;
            hurtBoxGroup.hurtBoxes = new HurtBox[]
            {
                mainHurtbox
            };
            // bullseyeCount matches the one hurtbox flagged isBullseye above.
            hurtBoxGroup.mainHurtBox = mainHurtbox;
            hurtBoxGroup.bullseyeCount = 1;

            // Recall's ghost trail copies the finished model and fades its own material.
            Prefabs.tracerModel = PrefabAPI.InstantiateClone(model, "TracerTrail", false);
            // The trail copy is taken at this point, so it carries the CharacterModel, skin
            // controller and hurtbox but not the footstep handler, ragdoll or aim animator added
            // below. Moving the clone line changes what the copy includes. The trail material is
            // built from the default body texture.
            Prefabs.mat = Prefabs.InstantiateMaterial(Assets.MainAssetBundle.LoadAsset<Material>("Body").GetTexture("_MainTex"));

            //footstep handler component
            var footstepHandler = model.AddComponent<FootstepHandler>();
            // Footsteps play the player footstep event with dust enabled. The empty override
            // leaves sprinting on the base sound.
            footstepHandler.baseFootstepString = "Play_player_footstep";
            footstepHandler.sprintFootstepOverrideString = "";
            footstepHandler.enableFootstepDust = true;
            footstepHandler.footstepDustPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/GenericFootstepDust");

            //ragdoll controller component
            var ragdollController = model.AddComponent<RagdollController>();
            // No bones are listed, so this RagdollController has nothing to turn into physics
            // bodies.
            ragdollController.bones = null;
            ragdollController.componentsToDisableOnRagdoll = null;

            //aim animator component
            var aimAnimator = model.AddComponent<AimAnimator>();
            // The aim animator reads the input bank and direction set up above. Aim is followed
            // from -50 to 55 degrees of pitch and from -44 to 44 degrees of yaw around the facing
            // direction.
            aimAnimator.inputBank = inputBankTest;
            aimAnimator.directionComponent = characterDirection;
            aimAnimator.pitchRangeMax = 55f;
            aimAnimator.pitchRangeMin = -50f;
            aimAnimator.yawRangeMin = -44f;
            aimAnimator.yawRangeMax = 44f;
            aimAnimator.pitchGiveupRange = 30f;
            aimAnimator.yawGiveupRange = 10f;
            aimAnimator.giveupDuration = 8f;



            //entity state machine component
            var mainEntityStateMachine = characterBody.GetComponent<EntityStateMachine>();
            // TracerMain replaces Commando's main state on the cloned main machine. RegisterStates
            // adds its type to the content pack.
            mainEntityStateMachine.mainStateType = new SerializableEntityStateType(typeof(TracerMain));

            //detonate state machine component
            var detonateStateMachine = characterPrefab.AddComponent<EntityStateMachine>();
            detonateStateMachine.customName = "Detonate";
            detonateStateMachine.initialStateType = new SerializableEntityStateType(typeof(EntityStates.Idle));
            detonateStateMachine.mainStateType = new SerializableEntityStateType(typeof(EntityStates.Idle));

            //network state machine component
            var networkStateMachine = characterBody.GetComponent<NetworkStateMachine>();
            // stateMachines is an array, so it is copied into a list, extended and written back. A
            // machine left out of it would not have its state changes sent over the network.
            var stateMachines = networkStateMachine.stateMachines.ToList();
            stateMachines.Add(detonateStateMachine);
            networkStateMachine.stateMachines = stateMachines.ToArray();
        }

        /// <summary>
        /// Builds the select-screen display, adds the name, description and outro text, registers
        /// the SurvivorDef, sets up the skills and registers the body, in that order. Until
        /// SkillSetup runs, characterPrefab still carries Commando's GenericSkills.
        /// </summary>
        private void RegisterCharacter()
        {
            //adding a display, basically just a clone of the prefab minus all the other components 
            characterDisplay = PrefabAPI.InstantiateClone(characterPrefab.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "TracerDisplay", true);
            characterDisplay.AddComponent<NetworkIdentity>();
            // Tracermdl has to be a direct child of the display root, or Find returns null and
            // this line throws. Both guns are hidden on the select screen.
            ChildLocator childLocator = characterDisplay.transform.Find("Tracermdl").GetComponent<ChildLocator>();
            childLocator.FindChild("GunR").gameObject.SetActive(false);
            childLocator.FindChild("GunL").gameObject.SetActive(false);
            // The display's skin controller refers to the same SkinDef objects as the body's, so
            // this loop edits materials the body also uses. Every renderer info needs a material,
            // because its name is read unconditionally.
            SkinDef[] skinDefs = characterDisplay.GetComponentInChildren<ModelSkinController>().skins;
            for (int i = 0; i < skinDefs.Length; i++)
            {
                CharacterModel.RendererInfo[] defaultRendererInfos = skinDefs[i].rendererInfos;
                for (int j = 0; j < defaultRendererInfos.Length; j++)
                {
                    // Unity appends (Clone) to the name of a material made with Instantiate, so
                    // this test picks out the shader copies CreatePrefab made from the Commando
                    // material. Clearing their shader keywords drops the keywords those copies
                    // inherited from the source.
                    if (defaultRendererInfos[j].defaultMaterial.name.Contains("matCommandoDualies(Clone)")) defaultRendererInfos[j].defaultMaterial.shaderKeywords = null;
                }
            }
            var characterDescription = "Tracer is an extremely fast-paced character who has a moderate amount of health and damage but a ton of mobility. Her play style is to " +
                " hop around the battlefield and keep dashing in and out of combat constantly." + Environment.NewLine + Environment.NewLine;
            var characterOutro = "..and so she left, and the cavalry was there no more.";
            // The text is registered under the same tokens the CharacterBody and SurvivorDef point
            // to. A mismatched token would show up as the raw token name in game.
            LanguageAPI.Add("TRACER_NAME", "Tracer");
            LanguageAPI.Add("TRACER_DESCRIPTION", characterDescription);
            LanguageAPI.Add("TRACER_SUBTITLE", "Tracer");
            LanguageAPI.Add("TRACER_OUTRO", characterOutro);
            
            //creating the new survivor
            var survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            // The name token doubles as the survivor's internal name. desiredSortPosition 14 sets
            // where the survivor is placed in the select-screen order.
            survivorDef.cachedName = "TRACER_NAME";
            survivorDef.descriptionToken = "TRACER_DESCRIPTION";
            survivorDef.primaryColor = characterColor;
            survivorDef.bodyPrefab = characterPrefab;
            survivorDef.displayPrefab = characterDisplay;
            survivorDef.outroFlavorToken = "TRACER_OUTRO";
            // The survivor is registered before SkillSetup and AddBody. It holds characterPrefab
            // by reference, so later changes to that prefab still apply to it.
            survivorDef.desiredSortPosition = 14f;
            ContentAddition.AddSurvivorDef(survivorDef);

            //setting the skills and the skill loadout
            SkillSetup();

            //adding the body to the game
            ContentAddition.AddBody(characterPrefab);
        }

        /// <summary>
        /// Adds every state type the skills and TracerMain refer to, so the game's entity-state
        /// catalog can serialize those types and send them over the network. Each call writes
        /// wasAdded, and the next call overwrites it.
        /// </summary>
        private void RegisterStates()
        {
            bool wasAdded = default;
            ContentAddition.AddEntityState<global::PulsePistols.PulsePistols>(out wasAdded);
            ContentAddition.AddEntityState<PulseBomb>(out wasAdded);
            ContentAddition.AddEntityState<Blink>(out wasAdded);
            ContentAddition.AddEntityState<Blink2>(out wasAdded);
            ContentAddition.AddEntityState<PartingGift>(out wasAdded);
            ContentAddition.AddEntityState<Recall>(out wasAdded);
            ContentAddition.AddEntityState<Detonate>(out wasAdded);
            ContentAddition.AddEntityState<QuantumSpike>(out wasAdded);
            ContentAddition.AddEntityState<TracerMain>(out wasAdded);
        }

        /// <summary>
        /// The Commando clone brings its own GenericSkill components. DestroyImmediate removes them
        /// at once rather than at the end of the frame, so the four setup methods add skills to a
        /// prefab without leftovers.
        /// </summary>
        private void SkillSetup()
        {
            foreach (GenericSkill obj in characterPrefab.GetComponentsInChildren<GenericSkill>())
            {
                // Searches children as well as the root, so any GenericSkill the clone holds
                // anywhere in its hierarchy is removed.
                DestroyImmediate(obj);
            }

            // Each setup method fills one SkillLocator slot, from primary to special.
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }

        /// <summary>
        /// Every setup method follows the same pattern. It registers name and description text and
        /// creates and registers a SkillDef. It then adds a GenericSkill for the SkillLocator slot,
        /// gives that skill a new SkillFamily through reflection, fills the variants and registers
        /// the family.
        /// </summary>
        private void PrimarySetup()
        {
            SkillLocator primarySkillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("TRACER_PULSEPISTOLS", "Pulse Pistols");
            LanguageAPI.Add("TRACER_PULSEPISTOLS_DESCRIPTION", "Tracer rapid-fires both of her pistols for 30% damage. Damage increases with Attack Speed.");
            SkillDef primary = ScriptableObject.CreateInstance<SkillDef>();
            // The pistols run on the machine named Weapon, which they share with both utility
            // skills.
            primary.activationState = new SerializableEntityStateType(typeof(global::PulsePistols.PulsePistols));
            primary.activationStateMachineName = "Weapon";
            // 40 stock at 2 per activation gives 20 activations from full, and requiredStock 1
            // still allows one with a single round left. A recharge tick adds rechargeStock 40,
            // refilling the whole magazine one second after the firing state ends, because the
            // cooldown begins on skill end. mustKeyPress is false, so holding the key fires
            // repeatedly.
            primary.baseMaxStock = 40;
            primary.baseRechargeInterval = 1;
            primary.beginSkillCooldownOnSkillEnd = true;
            primary.canceledFromSprinting = false;
            primary.fullRestockOnAssign = true;
            primary.interruptPriority = InterruptPriority.Any;
            primary.isCombatSkill = true;
            primary.mustKeyPress = false;
            primary.cancelSprintingOnActivation = false;
            primary.rechargeStock = 40;
            primary.requiredStock = 1;
            primary.stockToConsume = 2;
            primary.icon = Assets.icon1;
            primary.skillDescriptionToken = "TRACER_PULSEPISTOLS_DESCRIPTION";
            primary.skillName = "TRACER_PULSEPISTOLS";
            primary.skillNameToken = "TRACER_PULSEPISTOLS";
            ContentAddition.AddSkillDef(primary);

            primarySkillLocator.primary = characterPrefab.AddComponent<GenericSkill>();
            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            // _skillFamily is private, so it is written by reflection. That write is what makes
            // skillFamily, read on the next line, return the new family whose empty variant slot
            // is filled below.
            R2API.Utils.Reflection.SetFieldValue<SkillFamily>(primarySkillLocator.primary, "_skillFamily", newFamily);
            SkillFamily primaryFamily = primarySkillLocator.primary.skillFamily;

            primaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = primary,
                viewableNode = new ViewablesCatalog.Node(primary.skillNameToken, false, null)
            };

            ContentAddition.AddSkillFamily(primaryFamily);
        }

        private void SecondarySetup()
        {
            SkillLocator secondarySkillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("TRACER_PULSEBOMB", "Pulse Bomb");
            LanguageAPI.Add("TRACER_PULSEBOMB_DESCRIPTION", "Tracer lobs a large bomb that adheres to any surface or unfortunate opponent it lands on. After a brief delay, the bomb explodes, " +
                "dealing 1000% damage to all enemies within its blast radius.");
            SkillDef secondary = ScriptableObject.CreateInstance<SkillDef>();
            secondary.activationState = new SerializableEntityStateType(typeof(PulseBomb));
            // Runs on the machine named Slide, separate from Weapon, so throwing a bomb does not
            // replace a state running on the pistols' machine.
            secondary.activationStateMachineName = "Slide";
            secondary.baseMaxStock = 1;
            // One charge that comes back 8 seconds after the throw state ends.
            secondary.baseRechargeInterval = 8;
            secondary.beginSkillCooldownOnSkillEnd = true;
            secondary.canceledFromSprinting = false;
            secondary.fullRestockOnAssign = false;
            secondary.interruptPriority = InterruptPriority.Any;
            secondary.isCombatSkill = true;
            secondary.mustKeyPress = true;
            secondary.cancelSprintingOnActivation = false;
            secondary.rechargeStock = 1;
            secondary.requiredStock = 1;
            secondary.stockToConsume = 1;
            secondary.icon = Assets.icon2;
            secondary.skillDescriptionToken = "TRACER_PULSEBOMB_DESCRIPTION";
            secondary.skillName = "TRACER_PULSEBOMB";
            secondary.skillNameToken = "TRACER_PULSEBOMB";
            ContentAddition.AddSkillDef(secondary);

            secondarySkillLocator.secondary = characterPrefab.AddComponent<GenericSkill>();
            var secondFamily = ScriptableObject.CreateInstance<SkillFamily>();
            secondFamily.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue<SkillFamily>(secondarySkillLocator.secondary, "_skillFamily", secondFamily);
            SkillFamily secondaryFamily = secondarySkillLocator.secondary.skillFamily;

            secondaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = secondary,
                viewableNode = new ViewablesCatalog.Node(secondary.skillNameToken, false, null)
            };

            ContentAddition.AddSkillFamily(secondaryFamily);

            LanguageAPI.Add("TRACER_QUANTUMSPIKE", "Ticking Bomb");
            LanguageAPI.Add("TRACER_QUANTUMSPIKE_DESCRIPTION", "Tracer throws a large bomb that adheres to an unfortunate opponent it lands on and activates itself. Every second it is active," +
                " it's damage increases by 200%. Can be detonated at any time.");
            // The same local is reused for the second variant. The first SkillDef is already
            // registered and placed in the family, so reassigning the variable does not affect it.
            secondary = ScriptableObject.CreateInstance<SkillDef>();
            secondary.activationState = new SerializableEntityStateType(typeof(QuantumSpike));
            secondary.activationStateMachineName = "Slide";
            secondary.baseMaxStock = 1;
            // One charge on a 12-second recharge, started when the skill's state ends.
            secondary.baseRechargeInterval = 12;
            secondary.beginSkillCooldownOnSkillEnd = true;
            secondary.canceledFromSprinting = false;
            secondary.fullRestockOnAssign = false;
            secondary.interruptPriority = InterruptPriority.Any;
            secondary.isCombatSkill = true;
            secondary.mustKeyPress = true;
            secondary.cancelSprintingOnActivation = false;
            secondary.rechargeStock = 1;
            secondary.requiredStock = 1;
            secondary.stockToConsume = 1;
            // dontAllowPastMaxStocks keeps the charge count at the 1 set by baseMaxStock, even
            // when something would otherwise add stock beyond it.
            secondary.dontAllowPastMaxStocks = true;
            secondary.icon = Assets.icon2Alt;
            secondary.skillDescriptionToken = "TRACER_QUANTUMSPIKE_DESCRIPTION";
            secondary.skillName = "TRACER_QUANTUMSPIKE";
            secondary.skillNameToken = "TRACER_QUANTUMSPIKE";
            ContentAddition.AddSkillDef(secondary);

            // Resize creates an array one longer and stores it back into the family's variants
            // field. The family object registered above therefore sees the added entry, and Length
            // - 1 is its new last index, here 1.
            Array.Resize(ref secondaryFamily.variants, secondaryFamily.variants.Length + 1);

            secondaryFamily.variants[secondaryFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = secondary,
                viewableNode = new ViewablesCatalog.Node(secondary.skillNameToken, false, null)
            };

            // TracerMain puts this skill on the secondary slot while the ticking bomb has a victim.
            LanguageAPI.Add("TRACER_DETONATE", "Detonate");
            LanguageAPI.Add("TRACER_DETONATE_DESCRIPTION", "Detonate the active Ticking Bomb.");
            // Zero recharge interval, zero required stock and zero stock consumed together let
            // Detonate activate whenever it sits on a slot, with no charges spent. It runs on the
            // Detonate machine that CreatePrefab appends to the body.
            detonateSkillDef = ScriptableObject.CreateInstance<SkillDef>();
            detonateSkillDef.activationState = new SerializableEntityStateType(typeof(Detonate));
            detonateSkillDef.activationStateMachineName = "Detonate";
            detonateSkillDef.baseMaxStock = 1;
            detonateSkillDef.baseRechargeInterval = 0f;
            detonateSkillDef.beginSkillCooldownOnSkillEnd = true;
            detonateSkillDef.canceledFromSprinting = false;
            detonateSkillDef.fullRestockOnAssign = false;
            detonateSkillDef.interruptPriority = InterruptPriority.Any;
            detonateSkillDef.isCombatSkill = true;
            detonateSkillDef.mustKeyPress = true;
            detonateSkillDef.cancelSprintingOnActivation = false;
            detonateSkillDef.rechargeStock = 0;
            detonateSkillDef.requiredStock = 0;
            detonateSkillDef.stockToConsume = 0;
            detonateSkillDef.icon = Assets.icon2AltD;
            detonateSkillDef.skillDescriptionToken = "TRACER_DETONATE_DESCRIPTION";
            detonateSkillDef.skillName = "TRACER_DETONATE";
            detonateSkillDef.skillNameToken = "TRACER_DETONATE";
            ContentAddition.AddSkillDef(detonateSkillDef);
        }

        private void UtilitySetup()
        {
            SkillLocator utilitySkillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("TRACER_BLINK", "Blink");
            LanguageAPI.Add("TRACER_BLINK_DESCRIPTION", "Tracer zips horizontally through space in the direction she’s moving, and reappears several yards away. " +
                "She stores up to three charges of the blink ability and generates more every few seconds");
            // Three charges, and each 3-second recharge tick returns one, so refilling from empty
            // takes 3 × 3 = 9 seconds. It is not a combat skill.
            SkillDef utility = ScriptableObject.CreateInstance<SkillDef>();
            utility.activationState = new SerializableEntityStateType(typeof(Blink));
            // Weapon is also the pistols' machine, so starting a blink replaces a running pistol
            // state there, subject to the states' interrupt priorities.
            utility.activationStateMachineName = "Weapon";
            utility.baseMaxStock = 3;
            utility.baseRechargeInterval = 3;
            utility.beginSkillCooldownOnSkillEnd = true;
            utility.canceledFromSprinting = false;
            utility.fullRestockOnAssign = false;
            utility.interruptPriority = InterruptPriority.Any;
            utility.isCombatSkill = false;
            utility.mustKeyPress = true;
            utility.cancelSprintingOnActivation = false;
            utility.rechargeStock = 1;
            utility.requiredStock = 1;
            utility.stockToConsume = 1;
            utility.icon = Assets.icon3;
            utility.skillDescriptionToken = "TRACER_BLINK_DESCRIPTION";
            utility.skillName = "TRACER_BLINK";
            utility.skillNameToken = "TRACER_BLINK";
            ContentAddition.AddSkillDef(utility);

            utilitySkillLocator.utility = characterPrefab.AddComponent<GenericSkill>();
            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue<SkillFamily>(utilitySkillLocator.utility, "_skillFamily", newFamily);
            SkillFamily utilityFamily = utilitySkillLocator.utility.skillFamily;

            utilityFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = utility,
                viewableNode = new ViewablesCatalog.Node(utility.skillNameToken, false, null)
            };

            ContentAddition.AddSkillFamily(utilityFamily);

            // The second utility variant is added to the same family after that family has been
            // registered. Resizing its variants array below reaches the registered object.
            LanguageAPI.Add("TRACER_PARTINGGIFT", "Chrono Triggers");
            LanguageAPI.Add("TRACER_PARTINGGIFT_DESCRIPTION", "Tracer charges her blink for up to 3 seconds, gradually increasing the warp distance.");
            // A single charge on a 4-second recharge, also on the Weapon machine.
            utility = ScriptableObject.CreateInstance<SkillDef>();
            utility.activationState = new SerializableEntityStateType(typeof(PartingGift));
            utility.activationStateMachineName = "Weapon";
            utility.baseMaxStock = 1;
            utility.baseRechargeInterval = 4;
            utility.beginSkillCooldownOnSkillEnd = true;
            utility.canceledFromSprinting = false;
            utility.fullRestockOnAssign = false;
            utility.interruptPriority = InterruptPriority.Any;
            utility.isCombatSkill = false;
            utility.mustKeyPress = true;
            utility.cancelSprintingOnActivation = false;
            utility.rechargeStock = 1;
            utility.requiredStock = 1;
            utility.stockToConsume = 1;
            utility.icon = Assets.icon3Alt;
            utility.skillDescriptionToken = "TRACER_PARTINGGIFT_DESCRIPTION";
            utility.skillName = "TRACER_PARTINGGIFT";
            utility.skillNameToken = "TRACER_PARTINGGIFT";
            ContentAddition.AddSkillDef(utility);

            // Like the secondary, the family object was already registered, and the resized array
            // is written back into it.
            Array.Resize(ref utilityFamily.variants, utilityFamily.variants.Length + 1);

            utilityFamily.variants[utilityFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = utility,
                viewableNode = new ViewablesCatalog.Node(utility.skillNameToken, false, null)
            };
        }

        /// <summary>
        /// Recall is the only variant in the special family and runs on the machine named Body, not
        /// on Weapon or Slide.
        /// </summary>
        private void SpecialSetup()
        {
            SkillLocator specialSkillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("TRACER_RECALL", "Recall");
            LanguageAPI.Add("TRACER_RECALL_DESCRIPTION", "Tracer bounds backward in time, restoring 25% health and reloads her ammo.");
            SkillDef special = ScriptableObject.CreateInstance<SkillDef>();
            special.activationState = new SerializableEntityStateType(typeof(Recall));
            special.activationStateMachineName = "Body";
            special.baseMaxStock = 1;
            // One charge on a 12-second recharge that starts when the Recall state ends.
            special.baseRechargeInterval = 12;
            special.beginSkillCooldownOnSkillEnd = true;
            special.canceledFromSprinting = false;
            special.fullRestockOnAssign = false;
            special.interruptPriority = InterruptPriority.Any;
            special.isCombatSkill = false;
            special.mustKeyPress = true;
            special.cancelSprintingOnActivation = false;
            special.rechargeStock = 1;
            special.requiredStock = 1;
            special.stockToConsume = 1;
            special.icon = Assets.icon4;
            special.skillDescriptionToken = "TRACER_RECALL_DESCRIPTION";
            special.skillName = "TRACER_RECALL";
            special.skillNameToken = "TRACER_RECALL";
            ContentAddition.AddSkillDef(special);

            specialSkillLocator.special = characterPrefab.AddComponent<GenericSkill>();
            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue<SkillFamily>(specialSkillLocator.special, "_skillFamily", newFamily);
            SkillFamily specialFamily = specialSkillLocator.special.skillFamily;

            specialFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = special,
                viewableNode = new ViewablesCatalog.Node(special.skillNameToken, false, null)
            };

            ContentAddition.AddSkillFamily(specialFamily);
        }

        /// <summary>
        /// Clones Commando's AI master, keeping its AI components, and points it at this body.
        /// Registering the master lets the game spawn it like any other master.
        /// </summary>
        private void CreateDoppelganger()
        {
            doppelganger = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/CommandoMonsterMaster"), "TracerMaster", true);
            ContentAddition.AddMaster(doppelganger);

            CharacterMaster characterMaster = doppelganger.GetComponent<CharacterMaster>();
            // Only the body is swapped. The master's AI settings stay as Commando's master defined
            // them.
            characterMaster.bodyPrefab = characterPrefab;
        }
    }
}
