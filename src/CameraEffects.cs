/*
 * Each frame copies the ambient sky colour into the camera background and the fog colour, keeping
 * both matched to current lighting.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class CameraEffects : MonoBehaviour
    {
        public Camera Camera;

        private void Update()
        {
            Camera.backgroundColor = RenderSettings.ambientSkyColor;
            RenderSettings.fogColor = RenderSettings.ambientSkyColor;
        }
    }
}
