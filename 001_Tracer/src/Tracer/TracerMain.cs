/*
 * Main character state that, on each frame, puts Tracer.detonateSkillDef over the secondary skill
 * while the body's TickingBombController has a victim, and removes that override when it has none.
 * OnEnter, FixedUpdate and OnExit only call the base state.
 */
using UnityEngine;
using RoR2;
using R2API;
using EntityStates;

namespace Tracer
{
    class TracerMain : GenericCharacterMain
    {
        public override void OnEnter()
        {
            base.OnEnter();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        public override void Update()
        {
            base.Update();

            // Each check in turn skips the swap for this frame when the body, its object or the
            // controller is missing.
            if (characterBody)
            {
                if (characterBody.gameObject)
                {
                    TickingBombController tbController = characterBody.gameObject.GetComponent<TickingBombController>();

                    if (tbController)
                    {
                        if (tbController.victim)
                        {
                            // This runs every frame while a victim exists; Unset below passes the
                            // same source, skill def and priority so it removes exactly this
                            // override.
                            skillLocator.secondary.SetSkillOverride(1, Tracer.detonateSkillDef, GenericSkill.SkillOverridePriority.Contextual);
                        }
                        else
                        {
                            skillLocator.secondary.UnsetSkillOverride(1, Tracer.detonateSkillDef, GenericSkill.SkillOverridePriority.Contextual);
                        }
                    }
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
