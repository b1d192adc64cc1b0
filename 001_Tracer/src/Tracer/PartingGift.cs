/*
 * Charges while the skill key is held, then blinks with a speed chosen from the charge reached.
 * FixedUpdate turns elapsed fixed time into a 0-to-1 charge, which drives the loop sound's
 * parameter and the spread bloom. Update reads that charge to post three one-shot cues near one
 * third, two thirds and full. On the authority, releasing the key switches to a Blink2 built by
 * GetNextStateAuthority, and OnExit plays the end sound that closes the loop started in OnEnter.
 */
using EntityStates;
using EntityStates.FireBarrel;
using EntityStates.Loader;
using RoR2;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

namespace Tracer
{
	public class PartingGift : BaseSkillState
	{
        private Transform modelTransform;
        private float stopwatch;
        private Vector3 blinkVector = Vector3.zero;
        [SerializeField]
        public float duration = 0.3f;
        [SerializeField]
        public float speedCoefficient = 8;
        [SerializeField]
        public string beginSoundString;
        [SerializeField]
        public string endSoundString;
        private CharacterModel characterModel;
        private HurtBoxGroup hurtboxGroup;
        public float baseChargeDuration = 3;
        /// <summary>
        /// Charge threshold in percent; at or below it the blink uses a fixed speed of 200.
        /// </summary>
        public static float minCharge = 25;
        private float chargeDuration;
        private float charge;
        private uint soundID;
        /// <summary>
        /// One flag per cue, so each cue plays at most once per entry; OnEnter resets all three.
        /// </summary>
        private bool playR1;
        private bool playR2;
        private bool playR3;

        public override void OnEnter()
		{
            base.OnEnter();
            this.playR1 = false;
            this.playR2 = false;
            this.playR3 = false;
            // Higher attack speed charges faster; for example, 3 / 1.5 gives a 2 s full charge.
            this.chargeDuration = this.baseChargeDuration / this.attackSpeedStat;
            Util.PlaySound(BaseChargeFist.enterSFXString, base.gameObject);
            this.soundID = Util.PlaySound(BaseChargeFist.startChargeLoopSFXString, base.gameObject);
        }

        public override void Update()
        {
            base.Update();
            float chargePercentage = 100f * this.charge;
            // A cue plays only when an Update frame sees the percentage strictly inside its
            // two-point band, here between 32 and 34.
            if (!this.playR1 && chargePercentage > 32 && chargePercentage < 34)
            {
                this.playR1 = true;
                AkSoundEngine.PostEvent(Sounds.blinkR1, base.characterBody.gameObject);
            }
            if (!this.playR2 && chargePercentage > 65 && chargePercentage < 67)
            {
                this.playR2 = true;
                AkSoundEngine.PostEvent(Sounds.blinkR2, base.characterBody.gameObject);
            }
            if (!this.playR3 && chargePercentage > 98 && chargePercentage < 100)
            {
                this.playR3 = true;
                AkSoundEngine.PostEvent(Sounds.blinkR3, base.characterBody.gameObject);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // With a 2 s charge duration, 1 s of fixedAge gives 0.5; the clamp keeps the charge at
            // 1 however long the key is held.
            this.charge = Mathf.Clamp01(base.fixedAge / this.chargeDuration);
            AkSoundEngine.SetRTPCValueByPlayingID("loaderShift_chargeAmount", this.charge * 100f, this.soundID);
            base.characterBody.SetSpreadBloom(this.charge, true);
            base.characterBody.SetAimTimer(3f);
            if (base.isAuthority)
            {
                this.AuthorityFixedUpdate();
            }
        }

        private void AuthorityFixedUpdate()
        {
            if (!this.ShouldKeepChargingAuthority())
            {
                this.outer.SetNextState(this.GetNextStateAuthority());
            }
        }

        protected virtual bool ShouldKeepChargingAuthority()
        {
            return base.IsKeyDownAuthority();
        }

        protected virtual EntityState GetNextStateAuthority()
        {
            float chargePercentage = 100f * this.charge;
            // Above the threshold the speed is 8 times the percentage, so 50 percent gives 400 and
            // a full charge gives 800; at 25 percent or less it stays at 200.
            if (chargePercentage <= minCharge)
            {
                return new Blink2
                {
                    speedCoefficient = 200,
                };
            }
            else
            {
                return new Blink2
                {
                    speedCoefficient = 8 * chargePercentage,
                };
            } 
        }

        public override void OnExit()
        {
            base.OnExit();
            Util.PlaySound(BaseChargeFist.endChargeLoopSFXString, base.gameObject);
        }
    }
}
