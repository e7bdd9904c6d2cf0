/*
 * Spins RotationElement about LocalAxis at DefaultRotationSpeed degrees per second, scaled by
 * AnimationCurve sampled over a loop of CurveDuration seconds. The random starting point keeps
 * several copies out of step.
 */
using System;
using UnityEngine;

namespace Milelix.Rpg
{
    public class RotationByWind : MonoBehaviour
    {
        public Transform RotationElement;
        public Vector3 LocalAxis;
        public float CurveDuration = 60f;
        public float DefaultRotationSpeed = 10f;
        public AnimationCurve AnimationCurve;

        private float _curveTime;

        private void Start()
        {
            _curveTime = UnityEngine.Random.Range(0f, CurveDuration);
        }

        private void Update()
        {
            // Subtracting rather than resetting keeps any overshoot, so the loop stays continuous.
            if (_curveTime > CurveDuration)
            {
                _curveTime -= CurveDuration;
            }

            var curveValue = AnimationCurve.Evaluate(_curveTime / CurveDuration);
            // With a duration of 60, a time of 30 samples the curve at 0.5; a curve value of 0.5
            // then gives 5° per second.
            var rotationSpeed = DefaultRotationSpeed * curveValue;

            RotationElement.localRotation *= Quaternion.AngleAxis(rotationSpeed * Time.deltaTime, LocalAxis);

            _curveTime += Time.deltaTime;
        }
    }
}
