/*
 * Drives the first blend shape of every child skinned mesh from the shared talk curve, evaluated
 * at the base timer and multiplied by 100, so a curve value of 0.5 gives weight 50.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class BlendShapeFaceAnimation : BaseFaceAnimation
    {
        SkinnedMeshRenderer[] _skinnedMeshRenderers;

        void OnEnable()
        {
            // Includes inactive children, and the array is refreshed each time the component is
            // enabled.
            _skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>(true);
        }

        protected override void InnerUpdate(float deltaTime)
        {
            base.InnerUpdate(deltaTime);
            var t = SimulationConfig.I.TalkAnimation.Evaluate(Timer);
            
            Debug.Log($"{Timer} l:{t}");
            foreach (var skinnedMeshRenderer in _skinnedMeshRenderers)
            {
                skinnedMeshRenderer.SetBlendShapeWeight(0, t*100);
            }
        }
    }
}
