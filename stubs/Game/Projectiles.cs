// Stand-in for the game's projectiles (RoR2.Projectile): fired through ProjectileManager, moved
// forward each step, stuck to what the host sticks them to, and exploded on their fuse, with a
// blast that damages the health components within its radius.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2.Projectile
{
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab, owner, target;
        public Vector3 position;
        public Quaternion rotation;
        public float damage, force;
        public bool crit, useFuseOverride, useSpeedOverride;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        /// <summary>
        /// Ignores the target, team, proc chain, and the speed and fuse overrides, all of which the
        /// game applies.
        /// </summary>
        public void FireProjectile(FireProjectileInfo info)
        {
            var projectile = Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
            projectile.GetComponent<ProjectileController>().owner = info.owner;
            var damage = projectile.GetComponent<ProjectileDamage>();
            if (damage)
            {
                damage.damage = info.damage;
                damage.crit = info.crit;
                damage.force = info.force;
            }
        }
    }

    public class ProjectileController : MonoBehaviour
    {
        public GameObject owner, ghostPrefab, ghost;
        public bool allowPrediction = true;

        /// <summary>Runs through the hooks that mods put on it.</summary>
        void Start() => On.RoR2.Projectile.ProjectileController.Run(this, self => self.StartOriginal());

        void StartOriginal()
        {
            if (ghostPrefab) ghost = Instantiate(ghostPrefab, transform.position, transform.rotation);
        }

        void OnDisable()
        {
            if (ghost) Destroy(ghost);
        }
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage, force;
        public bool crit;
    }

    public class ProjectileSimple : MonoBehaviour
    {
        public float lifetime = 5, desiredForwardSpeed = 40;
        float age;

        void FixedUpdate()
        {
            var stick = GetComponent<ProjectileStickOnImpact>();
            if (!stick || !stick.stuck) transform.position += transform.forward * desiredForwardSpeed * Time.fixedDeltaTime;
            if ((age += Time.fixedDeltaTime) >= lifetime) Destroy(gameObject);
        }
    }

    public class ProjectileStickOnImpact : MonoBehaviour
    {
        public bool ignoreCharacters = true, ignoreWorld;
        public GameObject victim;
        public bool stuck;

        /// <summary>Sticks to what was hit: a hurtbox's body, or the world.</summary>
        public bool TrySticking(Collider hitCollider, Vector3 impactNormal)
        {
            var hurtBox = hitCollider.GetComponent<HurtBox>();
            if (hurtBox ? ignoreCharacters : ignoreWorld) return false;
            victim = hurtBox ? hurtBox.healthComponent.gameObject : hitCollider.gameObject;
            stuck = true;
            transform.position = hitCollider.transform.position;
            return true;
        }

        void FixedUpdate()
        {
            if (stuck && victim) transform.position = victim.transform.position;
        }
    }

    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public static readonly List<(Vector3 position, float radius, float damage)> blasts = new List<(Vector3, float, float)>();
        public float blastRadius, blastDamageCoefficient = 1, lifetime, lifetimeAfterImpact;
        float stopwatch, stopwatchAfterImpact;

        void FixedUpdate()
        {
            stopwatch += Time.fixedDeltaTime;
            var stick = GetComponent<ProjectileStickOnImpact>();
            if (stick && stick.stuck) stopwatchAfterImpact += Time.fixedDeltaTime;
            if (stopwatch >= lifetime || (stick && stick.stuck && stopwatchAfterImpact >= lifetimeAfterImpact)) Detonate();
        }

        public void Detonate()
        {
            if (!this) return;
            float damage = GetComponent<ProjectileDamage>().damage * blastDamageCoefficient;
            var owner = GetComponent<ProjectileController>().owner;
            blasts.Add((transform.position, blastRadius, damage));
            // Hits every health component in range except the owner's, regardless of team, with no
            // falloff or force. The game's blast attack filters by team.
            foreach (var health in FindObjectsOfType<HealthComponent>().Where(h => h.gameObject != owner && Vector3.Distance(h.transform.position, transform.position) <= blastRadius))
                health.TakeDamage(damage);
            Destroy(gameObject);
            enabled = false;
        }
    }

    public class ProjectileDeployToOwner : MonoBehaviour { }
    public class ProjectileGhostController : MonoBehaviour { }
}
