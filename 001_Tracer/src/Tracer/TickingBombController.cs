using RoR2.Projectile;
using UnityEngine;

namespace Tracer
{
    /// <summary>
    /// Sits on Tracer's body and holds her thrown ticking bomb. Once ticking, the bomb's damage
    /// rises by 200% of its thrown damage each second, until Detonate explodes it.
    /// </summary>
    public class TickingBombController : MonoBehaviour
    {
        /// <summary>The thrown bomb, handed over when it starts; null once it is gone.</summary>
        public GameObject bomb;

        private bool ticking;
        private float stopwatch;
        private float thrownDamage;

        /// <summary>What the bomb is stuck to, or null while it flies or after it is gone.</summary>
        public GameObject victim
        {
            get
            {
                ProjectileStickOnImpact stick = bomb ? bomb.GetComponent<ProjectileStickOnImpact>() : null;
                return stick ? stick.victim : null;
            }
        }

        public void StartTicking()
        {
            ticking = true;
            stopwatch = 0;
            thrownDamage = bomb.GetComponent<ProjectileDamage>().damage;
        }

        private void FixedUpdate()
        {
            if (!ticking) return;
            if (!bomb)
            {
                ticking = false;
                return;
            }
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch >= 1f)
            {
                stopwatch -= 1f;
                bomb.GetComponent<ProjectileDamage>().damage += 2f * thrownDamage;
            }
        }

        /// <summary>
        /// Adds the bonus, in multiples of the thrown damage, explodes the bomb and forgets it.
        /// </summary>
        public void Detonate(int bonus)
        {
            if (!bomb) return;
            bomb.GetComponent<ProjectileDamage>().damage += bonus * thrownDamage;
            bomb.GetComponent<ProjectileImpactExplosion>().Detonate();
            bomb = null;
            ticking = false;
        }
    }
}
