/*
 * Fires one quick twin-pistol volley each time this state is entered, then returns to the main
 * state after a short fixed time. OnEnter does all the work: it shows muzzle flashes at both
 * muzzles, plays the shot sound, adds recoil once, starts the shooting animation and, on the
 * authority only, fires a two-bullet attack. FixedUpdate just waits out the duration. OnExit
 * clears the shooting flag, plays the reload gesture and stops the shot sound using the ID that
 * OnEnter stored.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using EntityStates.Huntress.HuntressWeapon;
using EntityStates.Commando.CommandoWeapon;

namespace PulsePistols
{
	public class PulsePistols : BaseSkillState
	{
        private float duration;
        public GameObject effectPrefab = LegacyResourcesAPI.Load<GameObject>("prefabs/effects/omnieffect/omniimpactvfxhuntress");
        public GameObject hitEffectPrefab = LegacyResourcesAPI.Load<GameObject>("prefabs/effects/impacteffects/impacthuntress");
        public GameObject tracerEffectPrefab = LegacyResourcesAPI.Load<GameObject>("prefabs/effects/tracers/tracernosmoke");
        public float Delay = 0.3f;
        private Animator animator;
        private bool buttonReleased;
        /// <summary>
        /// This is not scaled by attack speed, so every volley lasts 0.05 s of fixed time before
        /// FixedUpdate returns to main.
        /// </summary>
        public static float baseDuration = 0.05f;
        public string muzzleString;
        public string muzzleString1;
        public static string firePistolSoundString;
        /// <summary>
        /// Playing ID returned by the shot sound in OnEnter, kept so OnExit can stop that exact
        /// sound.
        /// </summary>
        private uint ShootID;
        private uint ReloadID;
        public bool hasFired;
        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = baseDuration;
            Ray aimRay = base.GetAimRay();
            this.animator = base.GetModelAnimator();
            base.StartAimMode(aimRay, 2f, false);
            this.muzzleString = "MuzzleR";
            this.muzzleString1 = "MuzzleL";
            EffectManager.SimpleMuzzleFlash(FireArrow.effectPrefab, base.gameObject, this.muzzleString, false);
            EffectManager.SimpleMuzzleFlash(FireArrow.effectPrefab, base.gameObject, this.muzzleString1, false);
            ShootID = AkSoundEngine.PostEvent(Tracer.Sounds.SingleShot0, base.characterBody.gameObject);
            // Recoil is only added while hasFired is false; it is set here and nothing in this
            // class clears it.
            if (!this.hasFired)
            {
                this.hasFired = true;
                base.AddRecoil(-0.4f * FirePistol2.recoilAmplitude, -0.6f * FirePistol2.recoilAmplitude, -0.3f * FirePistol2.recoilAmplitude, 0.3f * FirePistol2.recoilAmplitude);
            }
            base.PlayAnimation("Gesture, Override", "PulsePistols", "PulsePistols.playbackRate", this.duration * 0.5f);
            this.animator.SetBool("isShooting", true);
            // Plays the reload sound when the primary slot shows no stock left on entry.
            if (base.characterBody.skillLocator.primary.stock <= 0)
            {
                AkSoundEngine.PostEvent(Tracer.Sounds.Reload, base.characterBody.gameObject);
            }
            // Only the authority fires the bullets; the flashes, sounds and animations above run
            // on every copy.
            if (base.isAuthority)
            {
             
              // Two bullets, each dealing body damage times attack speed times 0.3. For example,
              // 12 damage at 1.5 attack speed gives 5.4 per bullet, with spread between 0.3 and
              // 0.6 and a range of 300.
              new BulletAttack
                {
                    falloffModel = BulletAttack.FalloffModel.DefaultBullet,
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = aimRay.origin,
                    aimVector = aimRay.direction,
                    minSpread = 0.3f,
                    maxSpread = 0.6f,
                    bulletCount = 2U,
                    procCoefficient = 0.5f,
                    damage = base.characterBody.damage * this.attackSpeedStat * 0.3f,
                    force = 40f,
                    tracerEffectPrefab = tracerEffectPrefab,
                    hitEffectPrefab = hitEffectPrefab,
                    muzzleName = this.muzzleString,
                    isCrit = base.RollCrit(),
                    smartCollision = true,
                    maxDistance = 300f
                }.Fire();
            }
        }

        public override void OnExit()
        {
            this.animator.SetBool("isShooting", false);
            // The reload gesture uses the same 0.05 s duration as its playback time.
            base.PlayAnimation("Reload", "Reload", "Reload.playbackRate", this.duration);
            AkSoundEngine.StopPlayingID(this.ShootID);
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Only the authority ends the state, once fixedAge reaches the 0.05 s duration.
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only a request of Skill priority or higher can interrupt the volley.
            return InterruptPriority.Skill;
        }

    }
}
