// Stand-in for the game's own assembly (RoR2, KinematicCharacterController, HG, AkSoundEngine):
// the components, catalogs and services that the mod and its host touch, with the plain work
// behind them: stats, health, movement, inputs, sounds kept by name, catalogs over what was added.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using R2API;
using UnityEngine;

namespace RoR2
{
    public enum TeamIndex { None = -1, Neutral, Player, Monster }
    public enum HullClassification { Human, Golem, BeetleQueen }
    public enum BodyIndex { None = -1 }
    public enum ItemIndex { None = -1 }
    public enum SceneType { Invalid, Menu, Stage, Cutscene, Intermission }
    public enum DamageColorIndex { Default }
    public struct ProcChainMask { }

    public struct LayerIndex
    {
        public int intVal;
        public static readonly LayerIndex entityPrecise = new LayerIndex { intVal = 14 };
    }

    public class CharacterBody : MonoBehaviour
    {
        [Flags] public enum BodyFlags { None = 0, IgnoreFallDamage = 1, ImmuneToExecutes = 8 }
        public string baseNameToken, subtitleNameToken;
        public BodyFlags bodyFlags;
        public bool rootMotionInMainState, wasLucky, hideCrosshair, isChampion;
        public float mainRootSpeed, baseMaxHealth, levelMaxHealth, baseRegen, levelRegen, baseMaxShield, levelMaxShield;
        public float baseMoveSpeed, levelMoveSpeed, baseAcceleration, baseJumpPower, levelJumpPower, baseDamage, levelDamage;
        public float baseAttackSpeed, levelAttackSpeed, baseCrit, levelCrit, baseArmor, levelArmor, sprintingSpeedMultiplier;
        public int baseJumpCount;
        public GameObject _defaultCrosshairPrefab, currentVehicle, preferredPodPrefab;
        public Transform aimOriginTransform;
        public HullClassification hullClassification;
        public Texture portraitIcon;
        public uint skinIndex;

        public float level = 1, maxHealth, damage, attackSpeed, moveSpeed, crit, spreadBloom, aimTimer;
        public CharacterMaster master;
        public Inventory inventory => master ? master.GetComponent<Inventory>() : null;
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public ModelLocator modelLocator => GetComponent<ModelLocator>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public HealthComponent healthComponent => GetComponent<HealthComponent>();

        void Awake() => RecalculateStats();

        public void RecalculateStats()
        {
            float above = level - 1;
            maxHealth = baseMaxHealth + levelMaxHealth * above;
            damage = baseDamage + levelDamage * above;
            attackSpeed = baseAttackSpeed + levelAttackSpeed * above;
            moveSpeed = baseMoveSpeed + levelMoveSpeed * above;
            crit = baseCrit + levelCrit * above;
        }

        public void SetSpreadBloom(float value, bool canOnlyIncreaseBloom = true) => spreadBloom = canOnlyIncreaseBloom ? Math.Max(spreadBloom, value) : value;
        public void SetAimTimer(float duration) => aimTimer = duration;
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public CharacterBody body;

        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            body = UnityEngine.Object.Instantiate(bodyPrefab, position, rotation).GetComponent<CharacterBody>();
            body.master = this;
            return body;
        }
    }

    public class Inventory : MonoBehaviour
    {
        readonly Dictionary<ItemIndex, int> counts = new Dictionary<ItemIndex, int>();
        public int GetItemCount(ItemIndex item) => counts.TryGetValue(item, out var n) ? n : 0;
        public void GiveItem(ItemIndex item, int count = 1) => counts[item] = GetItemCount(item) + count;
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health, shield, barrier, magnetiCharge, globalDeathEventChanceCoefficient;
        public CharacterBody body;
        public bool dontShowHealthbar;
        public float fullHealth => body ? body.maxHealth : health;
        public bool alive => health > 0;

        void Awake()
        {
            body = GetComponent<CharacterBody>();
            health = fullHealth;
        }

        /// <summary>
        /// Takes a bare number and drains health alone. The game's TakeDamage takes a DamageInfo
        /// and spends barrier and shield before health.
        /// </summary>
        public void TakeDamage(float damage) => health = Math.Max(0, health - damage);
    }

    public class TeamComponent : MonoBehaviour
    {
        public bool hideAllyCardDisplay;
        public TeamIndex teamIndex;
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility, special;
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
        public Transform targetTransform, overrideAnimatorForwardTransform;
        public object rootMotionAccumulator;
        public Animator modelAnimator;
        public bool driveFromRootRotation;
        public float turnSpeed;
        public Vector3 forward = Vector3.forward;

        void FixedUpdate()
        {
            if (moveVector.sqrMagnitude > 0) forward = new Vector3(moveVector.x, 0, moveVector.z).normalized;
            if (targetTransform) targetTransform.rotation = Quaternion.LookRotation(forward);
        }
    }

    public interface ICharacterController { }

    /// <summary>Walks along moveDirection at the body's speed, adds velocity and rootMotion each step.</summary>
    public class CharacterMotor : MonoBehaviour, ICharacterController
    {
        public float walkSpeedPenaltyCoefficient, mass, airControl;
        public CharacterDirection characterDirection;
        public bool muteWalkMotion, disableAirControlUntilCollision, generateParametersOnAwake;
        public bool isGrounded = true;
        public Vector3 velocity, rootMotion, moveDirection;

        public void ApplyForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            if (mass > 0) velocity += force / mass;
        }

        void FixedUpdate()
        {
            var body = GetComponent<CharacterBody>();
            // Moves the transform directly, with no gravity or collision. The game's motor runs
            // through KinematicCharacterMotor.
            transform.position += (moveDirection * (body ? body.moveSpeed : 0) + velocity) * Time.fixedDeltaTime + rootMotion;
            rootMotion = Vector3.zero;
            if (isGrounded) velocity = Vector3.zero;
        }
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down, wasDown;
            public bool justPressed => down && !wasDown;
            public void PushState(bool newState) { wasDown = down; down = newState; }
        }

        public Vector3 moveVector;
        public Vector3 aimDirection = Vector3.forward;
        public ButtonState skill1, skill2, skill3, skill4;

        public Ray GetAimRay()
        {
            var body = GetComponent<CharacterBody>();
            return new Ray(body && body.aimOriginTransform ? body.aimOriginTransform.position : transform.position, aimDirection);
        }
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public object cameraParams;
        public Transform cameraPivotTransform;
        public Vector2 recoil;
        public bool dontRaycastToPivot;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform, modelBaseTransform;
        public bool dontReleaseModelOnDeath, autoUpdateModelTransform, dontDetatchFromParent, noCorpse, normalizeToFloor, preserveModel;
    }

    public class ChildLocator : MonoBehaviour
    {
        public struct NameTransformPair
        {
            public string name;
            public Transform transform;
        }

        public NameTransformPair[] transformPairs = new NameTransformPair[0];
        public Transform FindChild(string childName) => transformPairs.FirstOrDefault(p => p.name == childName).transform;
    }

    public class TemporaryOverlay : MonoBehaviour { }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }

        public CharacterBody body;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        public bool autoPopulateLightInfos;
        public int invisibilityCount;
        public List<TemporaryOverlay> temporaryOverlays = new List<TemporaryOverlay>();
        public ItemDisplayRuleSet itemDisplayRuleSet;
        SkinnedMeshRenderer mainSkinnedMeshRenderer;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
        public void ApplySkin(int skinIndex) => skins[skinIndex].Apply(gameObject);
    }

    /// <summary>A skin; Apply finds its renderers and parts in a model by their path under the root.</summary>
    public class SkinDef : ScriptableObject
    {
        public struct GameObjectActivation { public GameObject gameObject; public bool shouldActivate; }
        public struct MeshReplacement { public Renderer renderer; public Mesh mesh; }
        public struct MinionSkinReplacement { }
        public struct ProjectileGhostReplacement { }

        public SkinDef[] baseSkins;
        public Sprite icon;
        public string nameToken;
        public UnlockableDef unlockableDef;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos;
        public GameObjectActivation[] gameObjectActivations;
        public MeshReplacement[] meshReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;

        public void Apply(GameObject modelObject)
        {
            Transform Match(Component c)
            {
                var path = new List<string>();
                for (var t = c.transform; t != rootObject.transform; t = t.parent) path.Insert(0, t.gameObject.name);
                return path.Count == 0 ? modelObject.transform : modelObject.transform.Find(string.Join("/", path));
            }
            foreach (var info in rendererInfos)
                Match(info.renderer).GetComponent<Renderer>().sharedMaterial = info.defaultMaterial;
            foreach (var activation in gameObjectActivations)
                Match(activation.gameObject.transform).gameObject.SetActive(activation.shouldActivate);
            foreach (var replacement in meshReplacements)
            {
                var target = Match(replacement.renderer);
                if (target.GetComponent<SkinnedMeshRenderer>() is SkinnedMeshRenderer skinned) skinned.sharedMesh = replacement.mesh;
                else target.GetComponent<MeshFilter>().mesh = replacement.mesh;
            }
        }
    }

    public class HurtBox : MonoBehaviour
    {
        public enum DamageModifier { Normal }
        public HealthComponent healthComponent;
        public bool isBullseye;
        public DamageModifier damageModifier;
        public HurtBoxGroup hurtBoxGroup;
        public short indexInGroup;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes;
        public HurtBox mainHurtBox;
        public int bullseyeCount;
        public int hurtBoxesDeactivatorCounter;
    }

    public class CrosshairController : MonoBehaviour
    {
        public struct SpritePosition { public RectTransform target; }
        public SpritePosition[] spriteSpreadPositions;
    }

    public class NetworkStateMachine : MonoBehaviour
    {
        public EntityStateMachine[] stateMachines;
    }

    public class Interactor : MonoBehaviour { public float maxInteractionDistance; }
    public class InteractionDriver : MonoBehaviour { public bool highlightInteractor; }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public EntityStateMachine deathStateMachine;
        public SerializableEntityStateType deathState;
    }

    public class SfxLocator : MonoBehaviour
    {
        public string deathSound, barkSound, openSound, landingSound, fallDamageSound, aliveLoopStart, aliveLoopStop;
    }

    public class FootstepHandler : MonoBehaviour
    {
        public string baseFootstepString, sprintFootstepOverrideString;
        public bool enableFootstepDust;
        public GameObject footstepDustPrefab;
    }

    public class RagdollController : MonoBehaviour
    {
        public Transform[] bones;
        public MonoBehaviour[] componentsToDisableOnRagdoll;
    }

    public class AimAnimator : MonoBehaviour
    {
        public InputBankTest inputBank;
        public CharacterDirection directionComponent;
        public float pitchRangeMax, pitchRangeMin, yawRangeMin, yawRangeMax, pitchGiveupRange, yawGiveupRange, giveupDuration;
    }

    /// <summary>The local player's camera; outside cutscenes it stays behind and above its target.</summary>
    public class CameraRigController : MonoBehaviour
    {
        public static readonly List<CameraRigController> instancesList = new List<CameraRigController>();
        public GameObject target;
        public bool isCutscene;

        void Awake() => instancesList.Add(this);

        void Update()
        {
            if (target && !isCutscene) transform.position = target.transform.position + new Vector3(0, 2, -6);
        }
        void OnDisable() => instancesList.Remove(this);
    }

    public class SurvivorDef : ScriptableObject
    {
        public string cachedName, descriptionToken, outroFlavorToken;
        public Color primaryColor;
        public GameObject bodyPrefab, displayPrefab;
        public float desiredSortPosition;
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName;
        public Func<string> getHowToUnlockString, getUnlockedString;
        public Sprite achievementIcon;
        public int sortScore;
        public bool hidden;
    }

    public class ItemDef : ScriptableObject { public ItemIndex itemIndex; }

    public struct ItemDisplayRule
    {
        public GameObject followerPrefab;
        public string childName;
        public Vector3 localPos, localAngles, localScale;
    }

    public struct DisplayRuleGroup { public ItemDisplayRule[] rules; }

    public class ItemDisplayRuleSet : ScriptableObject
    {
        public struct KeyAssetRuleGroup { public UnityEngine.Object keyAsset; public DisplayRuleGroup displayRuleGroup; }
        public KeyAssetRuleGroup[] keyAssetRuleGroups = new KeyAssetRuleGroup[0];
    }

    public static class ViewablesCatalog
    {
        public class Node
        {
            public readonly string name;
            public Node(string name, bool isFolder, Node parent = null) { this.name = name; }
        }
    }

    public static class BodyCatalog
    {
        /// <summary>The game's bodies, then those the mods added.</summary>
        public static BodyIndex FindBodyIndex(string bodyName)
        {
            // Only CommandoBody comes before the added bodies, so indices differ from the game's
            // full catalog. An unknown name gives -1, which is BodyIndex.None.
            var names = new[] { "CommandoBody" }.Concat(ContentAddition.bodies.Select(b => b.name)).ToList();
            return (BodyIndex)names.IndexOf(bodyName);
        }
    }

    public static class ItemCatalog
    {
        public static ItemIndex FindItemIndex(string name) => GameContent.items.FirstOrDefault(i => i.name == name)?.itemIndex ?? ItemIndex.None;
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string> { ["UNLOCKED_FORMAT"] = "{0}: {1}" };
        public static string GetString(string token) => strings.TryGetValue(token, out var s) ? s : token;
        public static string GetStringFormatted(string token, params object[] args) => string.Format(GetString(token), args);
    }

    public class Run : MonoBehaviour
    {
        public static Run instance;
        public int loopClearCount;
        void Awake() => instance = this;
    }

    public class SceneDef : ScriptableObject
    {
        public SceneType sceneType;
        public bool isFinalStage;
    }

    public static class SceneCatalog
    {
        public static SceneDef currentSceneDef;
        public static SceneDef GetSceneDefForCurrentScene() => currentSceneDef;
    }

    public class Stage : MonoBehaviour
    {
        public static event Action<Stage> onStageStartGlobal;
        void Start() => onStageStartGlobal?.Invoke(this);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAchievementAttribute : Attribute
    {
        public string identifier, unlockableRewardIdentifier, prerequisiteAchievementIdentifier;
        public Type serverTrackerType;

        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, Type serverTrackerType = null)
        {
            this.identifier = identifier;
            this.unlockableRewardIdentifier = unlockableRewardIdentifier;
            this.prerequisiteAchievementIdentifier = prerequisiteAchievementIdentifier;
            this.serverTrackerType = serverTrackerType;
        }
    }

    public static class Util
    {
        public static uint PlaySound(string soundString, GameObject gameObject) => AkSoundEngine.PostEvent(soundString, gameObject);
        /// <summary>
        /// Always true here. In the game this holds only where the object is under local authority:
        /// on the server, or on the client that owns it.
        /// </summary>
        public static bool HasEffectiveAuthority(GameObject gameObject) => true;
    }

    public static class EffectManager
    {
        /// <summary>
        /// Empty here, unlike the game, which spawns the effect at the named muzzle.
        /// </summary>
        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit) { }
    }

    /// <summary>Fires bulletCount rays; each hits the nearest live health component on its line.</summary>
    public class BulletAttack
    {
        public enum FalloffModel { None, DefaultBullet }
        public static readonly List<BulletAttack> fired = new List<BulletAttack>();
        public FalloffModel falloffModel;
        public GameObject owner, weapon, tracerEffectPrefab, hitEffectPrefab;
        public Vector3 origin, aimVector;
        public float minSpread, maxSpread, procCoefficient, damage, force, maxDistance, radius = 1;
        public uint bulletCount;
        public string muzzleName;
        public bool isCrit, smartCollision;

        public void Fire()
        {
            fired.Add(this);
            // Every bullet follows the same ray. Spread, falloff, crit and force are ignored, and
            // hits come from distance to health components rather than from physics raycasts as in
            // the game.
            for (int i = 0; i < bulletCount; i++)
            {
                var ray = new Ray(origin, aimVector);
                var hit = UnityEngine.Object.FindObjectsOfType<HealthComponent>()
                    .Where(h => h.gameObject != owner && h.alive)
                    .Select(h => (h, along: Vector3.Dot(h.transform.position - ray.origin, ray.direction)))
                    .Where(x => x.along >= 0 && x.along <= maxDistance && Vector3.Distance(ray.GetPoint(x.along), x.h.transform.position) <= radius)
                    .OrderBy(x => x.along).Select(x => x.h).FirstOrDefault();
                hit?.TakeDamage(damage);
            }
        }
    }
}

namespace RoR2.ContentManagement
{
    public struct ReadOnlyContentPack { }

    public static class ContentManager
    {
        public static event Action<HG.ReadOnlyArray<ReadOnlyContentPack>> onContentPacksAssigned;
        /// <summary>Raised by the host once the game's content is loaded.</summary>
        public static void AssignContentPacks() => onContentPacksAssigned?.Invoke(new HG.ReadOnlyArray<ReadOnlyContentPack>());
    }
}

namespace RoR2.Achievements
{
    /// <summary>An achievement; the host installs it, and Grant records its unlockable.</summary>
    public class BaseAchievement
    {
        public static readonly List<string> granted = new List<string>();
        public string unlockableIdentifier => GetType().GetCustomAttributes(typeof(RegisterAchievementAttribute), false).Cast<RegisterAchievementAttribute>().First().unlockableRewardIdentifier;
        public virtual void OnInstall() { }
        public virtual void OnUninstall() { }
        public virtual BodyIndex LookUpRequiredBodyIndex() => BodyIndex.None;
        public virtual void OnBodyRequirementMet() { }
        public virtual void OnBodyRequirementBroken() { }
        public void Grant() { if (!granted.Contains(unlockableIdentifier)) granted.Add(unlockableIdentifier); }
    }

    public class BaseServerAchievement
    {
        public virtual void OnInstall() { }
        public virtual void OnUninstall() { }
    }

    public class BasePerSurvivorClearGameMonsoonAchievement : BaseAchievement { }
}

namespace HG
{
    public struct ReadOnlyArray<T> { }
}

namespace HG.Reflection
{
    public class SearchableAttribute : Attribute
    {
        [AttributeUsage(AttributeTargets.Assembly)]
        public class OptInAttribute : Attribute { }
    }
}

namespace KinematicCharacterController
{
    public enum RigidbodyInteractionType { None, Kinematic, SimulatedDynamic }
    public enum StepHandlingMethod { None, Standard, Extra }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        public RoR2.ICharacterController CharacterController;
        public CapsuleCollider Capsule;
        public Rigidbody Rigidbody;
        public bool DetectDiscreteCollisions, PreventSnappingOnLedges, PreserveAttachedRigidbodyMomentum, HasPlanarConstraint;
        public bool LedgeHandling, InteractiveRigidbodyHandling, SafeMovement;
        public float GroundDetectionExtraDistance, MaxStepHeight, MinRequiredStepDepth, MaxStableSlopeAngle, MaxStableDistanceFromLedge, MaxStableDenivelationAngle;
        public RigidbodyInteractionType RigidbodyInteractionType;
        public Vector3 PlanarConstraintAxis;
        public StepHandlingMethod StepHandling;
    }
}

/// <summary>The sound engine: keeps each posted event's name and the object it was posted on.</summary>
public static class AkSoundEngine
{
    public static readonly List<(string name, GameObject gameObject)> posted = new List<(string, GameObject)>();
    public static readonly Dictionary<uint, float> rtpcValues = new Dictionary<uint, float>();

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        posted.Add((eventName, gameObject));
        // Returns the count of events posted so far, not a Wwise playing ID.
        return (uint)posted.Count;
    }

    /// <summary>
    /// Empty here. In Wwise this stops the sound with that playing ID.
    /// </summary>
    public static void StopPlayingID(uint playingId) { }
    public static void SetRTPCValueByPlayingID(string name, float value, uint playingId) => rtpcValues[playingId] = value;
}
