/*
 * Throws a mine and swaps the secondary skill to a detonate skill until Detonate runs. OnEnter
 * builds a fresh SkillDef whose activation state is Detonate and stores it, along with the
 * character's secondary slot, in static fields. It applies that SkillDef as a Contextual override,
 * then calls Mine to fire the projectile. Detonate later reads the same static fields to remove
 * the override, so the stored SkillDef must be the one that was set.
 */
using EntityStates;
using EntityStates.Commando.CommandoWeapon;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using static RoR2.Skills.SkillCatalog;

namespace Tracer
{
    public class QuantumSpike : BaseState
    {
        public static GameObject effectPrefab;
        public static GameObject projectilePrefab;

        private float duration;

        /// <summary>
        /// Shared with Detonate and replaced on every entry, so it holds the SkillDef from the
        /// latest throw.
        /// </summary>
        public static RoR2.Skills.SkillDef SkillDef;
        /// <summary>
        /// Null when the character has no SkillLocator, in which case no override is applied.
        /// </summary>
        public static GenericSkill secondarySkillSlot;


        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = 0.1f;
            base.PlayAnimation("FullBody, Override", "BombThrow", "BombThrow.playbackRate", this.duration);

            // A new SkillDef instance is created on every entry rather than reused.
            SkillDef = ScriptableObject.CreateInstance<RoR2.Skills.SkillDef>();
            SkillDef.activationState = new SerializableEntityStateType(typeof(Detonate));
            // The detonate skill runs in the entity state machine named "Detonate".
            SkillDef.activationStateMachineName = "Detonate";
            SkillDef.baseMaxStock = 1;
            SkillDef.baseRechargeInterval = 0f;
            SkillDef.beginSkillCooldownOnSkillEnd = true;
            SkillDef.canceledFromSprinting = false;
            SkillDef.fullRestockOnAssign = false;
            SkillDef.interruptPriority = InterruptPriority.Any;
            SkillDef.isCombatSkill = true;
            SkillDef.mustKeyPress = true;
            SkillDef.cancelSprintingOnActivation = false;
            // With zero recharge, required stock and stock to consume, the detonate skill can be
            // activated without any stock.
            SkillDef.rechargeStock = 0;
            SkillDef.requiredStock = 0;
            SkillDef.stockToConsume = 0;
            SkillDef.icon = Assets.icon2AltD;
            SkillDef.skillDescriptionToken = "TRACER_DETONATE_DESCRIPTION";
            SkillDef.skillName = "TRACER_DETONATE";
            SkillDef.skillNameToken = "TRACER_DETONATE";
            QuantumSpike.secondarySkillSlot = (base.skillLocator ? base.skillLocator.secondary : null);
            if(QuantumSpike.secondarySkillSlot)
            {
                secondarySkillSlot.SetSkillOverride(base.gameObject, SkillDef, GenericSkill.SkillOverridePriority.Contextual);
            }
            Mine();
        }

        public void Mine()
        {
            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);
            // Only the authority fires the alternate mine, at twice body damage, from the aim
            // origin.
            if (base.isAuthority)
            {
                ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                {
                    crit = base.RollCrit(),
                    damage = base.characterBody.damage * 2,
                    damageColorIndex = DamageColorIndex.Default,
                    force = 500,
                    owner = base.gameObject,
                    position = aimRay.origin,
                    procChainMask = default(ProcChainMask),
                    projectilePrefab = Tracer.minePrefabAlt,
                    rotation = Quaternion.LookRotation(base.GetAimRay().direction),
                    useFuseOverride = false,
                    useSpeedOverride = false,
                    target = null
                });
            }
            if (base.characterMotor && !base.characterMotor.isGrounded)
            {
                // The push is the reverse aim direction with its vertical part halved, used
                // without further scaling; aiming straight down gives (0, 0.5, 0).
                Vector3 vector = -aimRay.direction;
                vector.y *= 0.5f;
                base.characterMotor.ApplyForce(vector, true, false);
            }
            // The attach sound plays only when the alternate prefab has no
            // ProjectileStickOnImpact.
            if (!Tracer.minePrefabAlt.GetComponent<ProjectileStickOnImpact>())
            {
                AkSoundEngine.PostEvent(Sounds.BombAttach, base.characterBody.gameObject);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only a request of Vehicle priority or higher can interrupt this state.
            return InterruptPriority.Vehicle;
        }
    }
}
