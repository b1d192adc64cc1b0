using EntityStates;
using RoR2;
using UnityEngine;

namespace Tracer
{
    /// <summary>
    /// Zips horizontally the way she moves, or the way she faces when standing still, and
    /// reappears several yards away; hidden and untargetable meanwhile.
    /// </summary>
    public class Blink : BaseState
    {
        private Transform modelTransform;
        private float stopwatch;
        private Vector3 blinkVector = Vector3.zero;
        [SerializeField]
        public float duration = 0.3f;
        [SerializeField]
        public float speedCoefficient = 8f;
        [SerializeField]
        public string beginSoundString = Sounds.Blink;
        [SerializeField]
        public string endSoundString = Sounds.Blink;
        private CharacterModel characterModel;
        private HurtBoxGroup hurtboxGroup;

        /// <summary>Metres a second: at 7 move speed a Blink covers 7 × 8 × 0.3 = 16.8 m.</summary>
        protected virtual float blinkSpeed => moveSpeedStat * speedCoefficient;

        public override void OnEnter()
        {
            base.OnEnter();
            Util.PlaySound(beginSoundString, gameObject);
            modelTransform = GetModelTransform();
            if (modelTransform)
            {
                characterModel = modelTransform.GetComponent<CharacterModel>();
                hurtboxGroup = modelTransform.GetComponent<HurtBoxGroup>();
            }
            if (characterModel) characterModel.invisibilityCount++;
            if (hurtboxGroup) hurtboxGroup.hurtBoxesDeactivatorCounter++;
            Vector3 direction = inputBank && inputBank.moveVector != Vector3.zero ? inputBank.moveVector : characterDirection.forward;
            blinkVector = new Vector3(direction.x, 0f, direction.z).normalized;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            stopwatch += Time.fixedDeltaTime;
            if (characterMotor)
            {
                characterMotor.velocity = Vector3.zero;
                characterMotor.rootMotion += blinkVector * (blinkSpeed * Time.fixedDeltaTime);
            }
            if (stopwatch >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            Util.PlaySound(endSoundString, gameObject);
            if (characterModel) characterModel.invisibilityCount--;
            if (hurtboxGroup) hurtboxGroup.hurtBoxesDeactivatorCounter--;
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }

    /// <summary>
    /// The charged blink that Chrono Triggers hands over to: speedCoefficient 200, a low charge,
    /// goes about as far as a Blink, and full charge, 800, four times as far.
    /// </summary>
    public class Blink2 : Blink
    {
        protected override float blinkSpeed => base.blinkSpeed / 25f;
    }
}
