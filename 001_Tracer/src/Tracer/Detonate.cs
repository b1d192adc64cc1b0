/*
 * Triggers the character's ticking bomb, then gives the secondary slot its normal skill back.
 * OnEnter detonates through the TickingBombController when it holds a bomb that has a
 * ProjectileImpactExplosion. It then removes the Contextual override that QuantumSpike placed,
 * using the slot and SkillDef that QuantumSpike stored in its static fields. FixedUpdate returns
 * to main after 0.1 s.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace Tracer
{
    public class Detonate : BaseState
    {
        private float duration = 0.1f;

        public override void OnEnter()
        {
            base.OnEnter();
            TickingBombController tickingBombController = base.gameObject.GetComponent<TickingBombController>();
            if (tickingBombController)
            {
                if (tickingBombController.bomb)
                {
                    // Count of SecondarySkillMagazine items; Detonate receives three per item, so
                    // 2 items pass 6 and none passes 0.
                    int itemCount = base.characterBody.inventory.GetItemCount(ItemCatalog.FindItemIndex("SecondarySkillMagazine"));
                    ProjectileImpactExplosion component = tickingBombController.bomb.GetComponent<ProjectileImpactExplosion>();
                    if (component)
                    {
                        tickingBombController.Detonate(itemCount * 3);
                    }
                }
            }
            // Unsets using the same SkillDef instance QuantumSpike stored when it applied the
            // override.
            if(QuantumSpike.secondarySkillSlot)
            {
                QuantumSpike.secondarySkillSlot.UnsetSkillOverride(base.gameObject, QuantumSpike.SkillDef, RoR2.GenericSkill.SkillOverridePriority.Contextual);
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
