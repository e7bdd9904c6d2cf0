/*
 * Fades a light to zero whenever the camera is in a closed area or the global sun exceeds 0.1, and
 * otherwise back to the intensity captured at enable; OnDisable restores that intensity.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class CityLight : MonoBehaviour
    {
        public Light Light;
        float _baseIntensity;

        void OnEnable()
        {
            _baseIntensity = Light.intensity;
        }

        void OnDisable()
        {
            Light.intensity = _baseIntensity;
        }

        void Update()
        {
            var target = (LightingController.I.CurrentArea == LightingAreaTypes.ClosedDarkArea || LightingController.I.CurrentArea == LightingAreaTypes.ClosedLightArea || LightingController.I.CurrentGlobalSun>0.1f)
                ? 0
                : _baseIntensity;
            // Moves at most a third of a unit per real-time second, so a full fade from 1 to 0
            // takes three seconds regardless of time scale.
            Light.intensity = Mathf.MoveTowards(Light.intensity, target, Time.unscaledDeltaTime / 3);
        }
    }
}
