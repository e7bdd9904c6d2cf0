/*
 * Tints a renderer grey by the lighting controller's visible sun intensity, so 0.4 gives colour
 * (0.4, 0.4, 0.4); frames without a controller are skipped.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class RendererColorByViewSun : MonoBehaviour
    {
        public Renderer Renderer;

        void Update()
        {
            if (LightingController.I == null)
                return;
            var sunIntensity = LightingController.I.CurrentViewSun;
            Renderer.material.color = new Color(sunIntensity, sunIntensity, sunIntensity);
        }
    }
}
