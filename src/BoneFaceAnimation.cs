/*
 * Rotates one bone between the closed and opened local rotations by the talk curve value at the
 * current timer, so 0 gives the closed pose and 1 the opened one.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class BoneFaceAnimation: BaseFaceAnimation
    {
        public Transform Bone;
        public Quaternion ClosedLocalRotation;
        public Quaternion OpenedLocalRotation;

        protected override void InnerUpdate(float deltaTime)
        {
            base.InnerUpdate(deltaTime);
            var t = SimulationConfig.I.TalkAnimation.Evaluate(Timer);
            Bone.localRotation = Quaternion.Lerp(ClosedLocalRotation, OpenedLocalRotation, t);
        }
    }
}
