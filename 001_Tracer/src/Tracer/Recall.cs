using EntityStates;
using RoR2;
using UnityEngine;

namespace Tracer
{
    /// <summary>
    /// Takes the body back along the positions RecallBehaviour recorded, newest to oldest, one a
    /// step, with the camera where there is one. At the end health returns to the recorded value
    /// where that is more, the primary is reloaded, and the recording starts again.
    /// </summary>
    public class Recall : BaseState
    {
        private RecallBehaviour recall;
        private int rewound;

        public override void OnEnter()
        {
            base.OnEnter();
            recall = GetComponent<RecallBehaviour>();
            recall.track = false;
            if (recall.camera) recall.camera.isCutscene = true;
            if (characterMotor) characterMotor.velocity = Vector3.zero;
            AkSoundEngine.PostEvent(Sounds.Recall, gameObject);
        }

        private T GetComponent<T>() => gameObject.GetComponent<T>();

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            int count = recall.positions.Count;
            if (rewound < count)
            {
                rewound++;
                transform.position = recall.positions[count - rewound];
                characterDirection.forward = recall.directions[recall.directions.Count - rewound];
                int cam = recall.camPositions.Count - rewound;
                if (recall.camera && cam >= 0)
                {
                    recall.camera.transform.position = recall.camPositions[cam];
                    recall.camera.transform.rotation = recall.rotations[cam];
                }
            }
            else if (isAuthority)
            {
                if (recall.lastRecordedHealth > healthComponent.health) healthComponent.health = recall.lastRecordedHealth;
                skillLocator.primary.stock = skillLocator.primary.maxStock;
                recall.Reset();
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Frozen;
        }
    }
}
