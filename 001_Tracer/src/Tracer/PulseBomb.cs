/*
 * Throws one mine projectile and returns to the main state after 0.1 s. OnEnter plays the throw
 * animation and has the authority fire Tracer.minePrefab at ten times body damage. If the
 * character is airborne, it pushes the character back along the reverse of its aim. It also posts
 * the attach sound when the prefab has no ProjectileStickOnImpact.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace Tracer
{
    public class PulseBomb : BaseState
    {
        public int bulletCountCurrent = 1;
        public static GameObject effectPrefab;
        public static GameObject projectilePrefab;

        public static float damageCoefficient;

        public static float force;

        public static float selfForce;

        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            // The same 0.1 s is also used as the throw animation's playback duration.
            this.duration = 0.1f;
            Ray aimRay = base.GetAimRay();
            base.StartAimMode(aimRay, 2f, false);
            base.PlayAnimation("FullBody, Override", "BombThrow", "BombThrow.playbackRate", this.duration);
            // Only the authority spawns the projectile; the push and the sound below run on every
            // copy.
            if (base.isAuthority)
            {
                ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                {
                    crit = base.RollCrit(),
                    damage = base.characterBody.damage * 10,
                    damageColorIndex = DamageColorIndex.Default,
                    force = 500,
                    owner = base.gameObject,
                    position = aimRay.origin,
                    procChainMask = default(ProcChainMask),
                    projectilePrefab = Tracer.minePrefab,
                    rotation = Quaternion.LookRotation(base.GetAimRay().direction),
                    useFuseOverride = false,
                    useSpeedOverride = false,
                    target = null
                });
            }
            if (base.characterMotor && !base.characterMotor.isGrounded)
            {
                // The push is the opposite of the aim times selfForce, with its vertical part
                // halved; for example, aiming straight down with selfForce 1000 gives an upward
                // push of 500.
                Vector3 force = -aimRay.direction * selfForce;
                force.y *= 0.5f;
                base.characterMotor.ApplyForce(force, true, false);
            }
            if (!Tracer.minePrefab.GetComponent<ProjectileStickOnImpact>())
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
            // Any request can interrupt this state.
            return InterruptPriority.Any;
        }
    }
}
