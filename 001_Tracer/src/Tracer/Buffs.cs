/*
 * Runtime behaviours and skill states behind the rewind trail, the charged blink and the pistols.
 * RecallBehaviour samples the body every maxTime / maxCount seconds and keeps at most maxCount
 * positions and ghost models, plus camera poses when a camera is found. Outside potato mode each
 * ghost gets a TracerTemporaryOverlay that raises its material's alpha while recording continues.
 * Setting track to false pauses sampling and freezes those overlays, and Reset clears the history,
 * destroys the ghosts and releases the camera. ChronoTriggers charges while the key is held and
 * then hands off to Blink2 with a speed derived from the charge, PulsePistols fires one bullet per
 * pistol on entry, and MineBehaviour links a spawned projectile to its owner's
 * TickingBombController.
 */
using System.Collections.Generic;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;
using EntityStates.Loader;
using EntityStates.Commando.CommandoWeapon;

namespace Tracer
{
    /// <summary>
    /// Runs once when the projectile starts; if it has no owner, or the owner has no
    /// TickingBombController, it does nothing.
    /// </summary>
    internal class MineBehaviour : MonoBehaviour
    {
        private void Start()
        {
            RoR2.Projectile.ProjectileController controller = GetComponent<RoR2.Projectile.ProjectileController>();
            if (controller && controller.owner)
            {
                TickingBombController tickingBomb = controller.owner.gameObject.GetComponent<TickingBombController>();
                if (tickingBomb)
                {
                    // The ticking bomb on the projectile's owner is handed this projectile as its
                    // bomb before ticking starts.
                    tickingBomb.bomb = gameObject;
                    tickingBomb.StartTicking();
                }
            }
        }
    }

    /// <summary>
    /// Drives _ExternalAlpha on a ghost's own material clone along curve; the clone belongs to this
    /// component and is destroyed with it.
    /// </summary>
    internal class TracerTemporaryOverlay : MonoBehaviour
    {
        private float stopwatch;
        private float duration = 3f;

        /// <summary>
        /// Maps the elapsed fraction of duration to alpha: 0 at the start and 0.45 at 3 s, so 1.5 s
        /// gives 0.225.
        /// </summary>
        private AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 0.45f);

        public Material materialInstance;

        private RecallBehaviour behaviour; 

        public static void AddTemporaryOverlay(RecallBehaviour behaviour, GameObject target, Material mat, CharacterModel characterModel)
        {
            var overlay = target.AddComponent<TracerTemporaryOverlay>();
            overlay.behaviour = behaviour;
            // Each ghost gets its own copy of the material, so changing its alpha leaves the
            // shared source material untouched.
            overlay.materialInstance = new Material(mat);

            // Every base renderer on the ghost gets the same clone, so all of its parts fade
            // together.
            foreach (var rendererInfo in characterModel.baseRendererInfos)
            {
                rendererInfo.renderer.material = overlay.materialInstance;
            }
        }


        private void FixedUpdate()
        {
            // While the owning RecallBehaviour is paused the alpha stays where it is; if that
            // behaviour no longer exists, the fade keeps running.
            if (behaviour && !behaviour.track) return;

            stopwatch += Time.fixedDeltaTime;
            if (materialInstance)
            {
                materialInstance.SetFloat("_ExternalAlpha", curve.Evaluate(stopwatch / duration));
            }
        }

        private void OnDestroy()
        {
            // Releases the clone made in AddTemporaryOverlay along with the ghost.
            Destroy(materialInstance);
        }
    }

    /// <summary>
    /// Expects a HealthComponent, a CharacterDirection and a CharacterBody whose model has a
    /// ChildLocator child named Armature on the same object, since Start reads all of them.
    /// </summary>
    internal class RecallBehaviour : MonoBehaviour
    {
        public float stopwatch = 0;
        public float maxTime = 3f;
        /// <summary>
        /// Samples per recording window: 12 in performance mode and 55 otherwise, read once when
        /// the component is created.
        /// </summary>
        public int maxCount = Tracer.performanceMode.Value ? 12 : 55;

        /// <summary>
        /// Seconds between samples: 3 / 55 ≈ 0.0545 s normally and 3 / 12 = 0.25 s in performance
        /// mode, so a full history spans about maxTime.
        /// </summary>
        public float timeBetweenSaves => maxTime / maxCount;

        public List<Vector3> positions = new List<Vector3>();
        public List<Vector3> camPositions = new List<Vector3>();
        public List<Vector3> directions = new List<Vector3>();
        public List<Quaternion> rotations = new List<Quaternion>();
        public List<GameObject> models = new List<GameObject>();

        public CameraRigController camera;

        private Transform modelTransform;
        private Transform[] bones;
        private CharacterDirection direction;
        private Animator animator;

        public bool track = true;

        private void Start()
        {
            health = GetComponent<HealthComponent>();
            // Full health is the rewind target until the first maxTime window completes.
            lastRecordedHealth = health.fullHealth;

            direction = GetComponent<CharacterDirection>();
            ModelLocator component = GetComponent<CharacterBody>().modelLocator;
            modelTransform = component.modelTransform;
            animator = modelTransform.GetComponent<Animator>();
            // All armature transforms in hierarchy order; ghosts copy poses by matching index into
            // this array.
            bones = modelTransform.GetComponent<ChildLocator>().FindChild("Armature").GetComponentsInChildren<Transform>();
        }

        /// <summary>
        /// Disabling the component wipes the history and ghosts, so tracking starts fresh when it
        /// is enabled again.
        /// </summary>
        private void OnDisable()
        {
            Reset();
        }

        public void Reset()
        {
            // A body that never found a camera, such as a doppelganger, has none to release.
            if (camera) camera.isCutscene = false;
            directions.Clear();
            positions.Clear();
            camPositions.Clear();
            rotations.Clear();
            if (models.Count > 0)
            {
                for (int i = 0; i < models.Count; i++)
                {
                    Destroy(models[i]);
                }
                models.Clear();
            }
            // The current health becomes the rewind target, the health window restarts and
            // tracking resumes.
            lastRecordedHealth = health.health;
            healthStopwatch = 0;
            track = true;
        }

        private HealthComponent health;


        private float healthStopwatch;
        public float lastRecordedHealth = 0;

        private void FixedUpdate()
        {
            // The camera is looked up only where this client has effective authority over the
            // body, and the lookup is retried each tick until a rig targeting this object is
            // found.
            if (!camera && Util.HasEffectiveAuthority(gameObject))
            {
                camera = CameraRigController.instancesList.Find(x => x.target == gameObject);
            }

            // While paused both timers are held at zero, so once track is set again the first
            // sample waits a full interval.
            if (!track)
            {
                stopwatch = 0;
                healthStopwatch = 0;
            }
            else
            {
                if (health)
                {
                    healthStopwatch += Time.fixedDeltaTime;
                    // Every maxTime seconds the current health becomes the value a rewind returns to,
                    // matching the 3-second recording window.
                    if (health && healthStopwatch >= maxTime)
                    {
                        healthStopwatch = 0;
                        lastRecordedHealth = health.health;
                    }
                }

                stopwatch += Time.fixedDeltaTime;

                // Example: with maxCount 55 a sample is taken about every 0.0545 s of fixed time;
                // the stopwatch returns to 0, so any overshoot is dropped.
                if (stopwatch >= timeBetweenSaves)
                {
                    stopwatch = 0;

                    // In potato mode the ghost is an empty object with only a transform, so no
                    // pose copy or overlay is applied.
                    var tracerModel = Tracer.potatoMode.Value ? new GameObject("TracerTrail") : GameObject.Instantiate(Prefabs.tracerModel);
                    tracerModel.transform.position = modelTransform.transform.position;
                    tracerModel.transform.rotation = modelTransform.transform.rotation;
                    tracerModel.transform.localScale = modelTransform.transform.localScale;

                    if (!Tracer.potatoMode.Value)
                    {
                        Transform[] boners = tracerModel.GetComponent<ChildLocator>().FindChild("Armature").GetComponentsInChildren<Transform>();
                        // Copies the live pose bone by bone by index, which relies on the trail
                        // model's armature listing the same bones in the same order.
                        for (int i = 0; i < bones.Length; i++)
                        {
                            if (boners[i])
                            {
                                boners[i].transform.localPosition = bones[i].transform.localPosition;
                                boners[i].transform.localRotation = bones[i].transform.localRotation;
                            }
                        }

                        TracerTemporaryOverlay.AddTemporaryOverlay(this, tracerModel, Prefabs.mat, tracerModel.GetComponent<CharacterModel>());
                    }

                    models.Add(tracerModel);
                    // Once there are more than maxCount ghosts, the oldest is destroyed first, so
                    // at most maxCount stay in the scene.
                    if (models.Count > maxCount)
                    {
                        Destroy(models[0]);
                        models.RemoveAt(0);
                    }

                    directions.Add(direction.forward);
                    positions.Add(transform.position);
                    // Camera samples are recorded only once a camera is found, so camPositions and
                    // rotations can hold fewer entries than positions.
                    if (camera)
                    {
                        rotations.Add(camera.transform.rotation);
                        camPositions.Add(camera.transform.position);
                        if (camPositions.Count > maxCount)
                        {
                            camPositions.RemoveAt(0);
                        }
                        if (rotations.Count > maxCount)
                        {
                            rotations.RemoveAt(0);
                        }
                    }

                    if (positions.Count > maxCount)
                    {
                        positions.RemoveAt(0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Charge-then-dash skill state: the charge grows with fixedAge and drives the loop sound and
    /// spread bloom, and on release the authority picks a Blink2 speed from it.
    /// </summary>
    public class ChronoTriggers : BaseSkillState
    {
        // Blink
        private Vector3 blinkVector = Vector3.zero;
        [SerializeField]
        public float duration = 0.3f;
        [SerializeField]
        public float speedCoefficient = 8f;

        // Main
        [SerializeField]
        public string beginSoundString;
        [SerializeField]
        public string endSoundString;
        public static float minCharge = 25;

        private Transform modelTransform;
        private float stopwatch;
        private CharacterModel characterModel;
        private HurtBoxGroup hurtboxGroup;
        public float baseChargeDuration = 3f;
        private float chargeDuration;
        private float charge;
        private uint soundID;
        private bool playR1;
        private bool playR2;
        private bool playR3;

        public override void OnEnter()
        {
            base.OnEnter();
            playR1 = false;
            playR2 = false;
            playR3 = false;
            // Attack speed shortens the charge: 3 s at 1.0 becomes 1.5 s at 2.0.
            chargeDuration = baseChargeDuration / attackSpeedStat;
            Util.PlaySound(BaseChargeFist.enterSFXString, base.gameObject);
            soundID = Util.PlaySound(BaseChargeFist.startChargeLoopSFXString, base.gameObject);
        }

        public override void Update()
        {
            base.Update();
            // Each cue plays at most once per entry, when a frame sees the charge inside its
            // two-point window around 33, 66 or 99 percent; OnEnter clears the flags.
            float percentCharge = 100 * charge;
            if (!playR1 && percentCharge > 32 && percentCharge < 34)
            {
                playR1 = true;
                AkSoundEngine.PostEvent(Sounds.blinkR1, base.characterBody.gameObject);
            }
            if (!playR2 && percentCharge > 65 && percentCharge < 67)
            {
                playR2 = true;
                AkSoundEngine.PostEvent(Sounds.blinkR2, base.characterBody.gameObject);
            }
            if (!playR3 && percentCharge > 98 && percentCharge < 100)
            {
                playR3 = true;
                AkSoundEngine.PostEvent(Sounds.blinkR3, base.characterBody.gameObject);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Charge is fixedAge as a fraction of chargeDuration, clamped to the range 0 to 1.
            charge = Mathf.Clamp01(base.fixedAge / chargeDuration);

            // The charge loop sound receives the charge as a percentage from 0 to 100.
            AkSoundEngine.SetRTPCValueByPlayingID("loaderShift_chargeAmount", charge * 100, soundID);

            characterBody.SetSpreadBloom(charge);
            characterBody.SetAimTimer(3f);
            if (base.isAuthority)
            {
                AuthorityFixedUpdate();
            }
        }

        private void AuthorityFixedUpdate()
        {
            // Releasing the key ends charging, and the next state is chosen once at that moment,
            // only on the authority.
            if (!ShouldKeepChargingAuthority())
            {
                outer.SetNextState(GetNextStateAuthority());
            }
        }

        protected virtual bool ShouldKeepChargingAuthority()
        {
            return IsKeyDownAuthority();
        }

        protected virtual EntityState GetNextStateAuthority()
        {
            // At or under 25 percent the speed is a fixed 200; above it the speed is 8 per
            // percent, so 50 percent gives 400 and full charge gives 800. Since 8 × 25 = 200, the
            // speed never drops when crossing the threshold.
            float percentCharge = 100 * charge;
            if (percentCharge <= minCharge)
            {
                return new Blink2 { speedCoefficient = 200 };
            }
            else
                return new Blink2 { speedCoefficient = 8 * percentCharge };
        }

        public override void OnExit()
        {          
            base.OnExit();
            // Stops the charge loop started in OnEnter.
            Util.PlaySound(BaseChargeFist.endChargeLoopSFXString, base.gameObject);
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }

    /// <summary>
    /// One trigger pull: both muzzles flash and, on the authority, each pistol fires one bullet;
    /// the state lasts baseDuration (0.05 s) and then returns to main.
    /// </summary>
    public class PulsePistols : BaseSkillState
    {
        public static float baseDuration = 0.05f;
        public GameObject effectPrefab = Prefabs.Load<GameObject>("RoR2/Base/Huntress/OmniImpactVFXHuntress.prefab");
        public GameObject hitEffectPrefab = Prefabs.hiteffect;
        public GameObject tracerEffectPrefab = Prefabs.tracer;
        public float Delay = 0.3f;
        private float duration;
        private Animator animator;
        private bool buttonReleased;
        public string muzzleString;
        public string muzzleString1;
        public static string firePistolSoundString;
        private uint ShootID;
        private uint ReloadID;

        public bool hasFired;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = baseDuration;
            Ray aimRay = base.GetAimRay();
            this.animator = base.GetModelAnimator();
            base.StartAimMode(0.5f, false);
            {
                this.muzzleString = "MuzzleR";
            }

            {
                this.muzzleString1 = "MuzzleL";
            }
            EffectManager.SimpleMuzzleFlash(Prefabs.muzzleflash, base.gameObject, this.muzzleString, false);
            EffectManager.SimpleMuzzleFlash(Prefabs.muzzleflash, base.gameObject, this.muzzleString1, false);
            ShootID = AkSoundEngine.PostEvent(Sounds.SingleShot0, base.characterBody.gameObject);
            //using for triggering recoil
            if (!hasFired)
            {
                hasFired = true;
                base.AddRecoil(-0.4f * FirePistol2.recoilAmplitude, -0.6f * FirePistol2.recoilAmplitude, -0.3f * FirePistol2.recoilAmplitude, 0.3f * FirePistol2.recoilAmplitude);
            }
            //animation work
            base.PlayAnimation("Gesture, Override", "PulsePistols", "PulsePistols.playbackRate", this.duration * 0.5f);
            this.animator.SetBool("isShooting", true);
            // The reload sound plays when the primary's stock is zero or below at entry.
            if (base.characterBody.skillLocator.primary.stock <= 0)
            {
                AkSoundEngine.PostEvent(Sounds.Reload, base.characterBody.gameObject);
            }
            if (base.isAuthority)
            {
                // Damage per bullet is 0.3 × damage × attackSpeedStat, so 12 damage at attack
                // speed 1.5 gives 5.4; crit is rolled separately for each pistol.
                new BulletAttack
                {
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 0.15f,
                    maxSpread = 0.3f,
                    bulletCount = 1U,
                    procCoefficient = 0.5f,
                    damage = base.characterBody.damage * attackSpeedStat * 0.3f,
                    force = 40f,
                    tracerEffectPrefab = tracerEffectPrefab,
                    hitEffectPrefab = hitEffectPrefab,
                    muzzleName = muzzleString,
                    isCrit = base.RollCrit(),
                    smartCollision = true,
                    maxDistance = 300
                }.Fire();
                // Same as the first bullet, except its tracer starts from the left muzzle.
                new BulletAttack
                {
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 0.15f,
                    maxSpread = 0.3f,
                    bulletCount = 1U,
                    procCoefficient = 0.5f,
                    damage = base.characterBody.damage * attackSpeedStat * 0.3f,
                    force = 40f,
                    tracerEffectPrefab = tracerEffectPrefab,
                    hitEffectPrefab = hitEffectPrefab,
                    muzzleName = muzzleString1,
                    isCrit = base.RollCrit(),
                    smartCollision = true,
                    maxDistance = 300
                }.Fire();
            }
        }

        public override void OnExit()
        {
            animator.SetBool("isShooting", false);
            base.PlayAnimation("Reload", "Reload", "Reload.playbackRate", this.duration);
            AkSoundEngine.StopPlayingID(ShootID);
             
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.isAuthority)
            {
                // Holding the primary's recharge stopwatch at zero keeps stock from refilling
                // while this state runs.
                base.skillLocator.primary.rechargeStopwatch = 0;
            }
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
