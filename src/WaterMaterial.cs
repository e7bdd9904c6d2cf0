/*
 * Each frame, hides the water renderer while the camera is under water. It also passes the fog
 * colour to the material as the horizon colour and the current view sun value as its intensity.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class WaterMaterial : MonoBehaviour
    {
        /// <summary>
        /// The shader property IDs are looked up once and shared by all instances.
        /// </summary>
        private static readonly int Intensity = Shader.PropertyToID("_IntensityMt");
        private static readonly int HorizonColor = Shader.PropertyToID("_horizonColor");
        public Renderer Renderer;
        
        private void Update()
        {
            if (CameraController.I == null) return;
            Renderer.enabled = !CameraController.I.UnderWater;
            // Renderer.material gives this renderer its own material instance, so these values do
            // not change the shared asset.
            Renderer.material.SetColor(HorizonColor, RenderSettings.fogColor);
            Renderer.material.SetFloat(Intensity, LightingController.I.CurrentViewSun);
        }
    }
}
