/*
 * Fades two overlay materials toward targets set by SetLight, SetDark or SetNone. The light tint
 * alpha moves at one unit per real second and the dark tint three times faster, so a full dark
 * fade takes a third of a second.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class LightingZoneTransitions : MonoBehaviour
    {
        public Material DarkMaterial;
        public Material LightMaterial;
        float _currentLight;
        float _targetLight;
        float _currentDark;
        float _targetDark;

        public void SetLight()
        {
            _targetLight = 1;
            _targetDark = 0;
        }

        public void SetDark()
        {
            _targetDark = 1;
            _targetLight = 0;
        }

        public void SetNone()
        {
            _targetLight = 0;
            _targetDark = 0;
        }

        void Update()
        {
            _currentLight = Mathf.MoveTowards(_currentLight, _targetLight, Time.unscaledDeltaTime);
            _currentDark = Mathf.MoveTowards(_currentDark, _targetDark, Time.unscaledDeltaTime * 3);
            // Only the alpha changes; the colour stays black for dark and white for light.
            DarkMaterial.SetColor("_TintColor", new Color(0, 0, 0, _currentDark));
            LightMaterial.SetColor("_TintColor", new Color(1, 1, 1, _currentLight));
        }
    }
}
