/*
 * Colours a renderer by sampling the gradient at the visible sun intensity each frame, skipping
 * frames without a lighting controller.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class SkyColor : MonoBehaviour
    {
        public Gradient Gradient;
        public Renderer Renderer;

        void Update()
        {
            if (LightingController.I == null)
                return;
            var t = LightingController.I.CurrentViewSun;
            Renderer.material.color = Gradient.Evaluate(t);
        }
    }
}
