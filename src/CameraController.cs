/*
 * Third-person camera that orbits the unit it was given. Each frame it turns player turn input
 * into yaw and pitch and eases its offset, field of view and focus point toward targets chosen by
 * the unit's fighting state. It then places itself behind that point. It also toggles the
 * underwater post-process from a probe just below the camera or from the unit's surface type.
 * Until Init is called, or outside player-control mode, the camera is left where it is.
 */
using Logic = Milelix.Rpg.Logic;
using UnityEngine;

namespace Milelix.Rpg
{
    [RequireComponent(typeof(CameraController))]
    public class CameraController : MonoBehaviour
    {
        public static CameraController I => WorldViewer.I ? WorldViewer.I.CameraController : null;

        public bool UnderWater { get; set; }
        
        public Vector3 CurrentTargetPosition => _objectView != null
            ? _objectView.VisibleObjectState.GetFocusPoint()
            : transform.position;

        public Camera Camera;
        public CameraWaterPostProcess CameraWaterPostProcess;

        private ObjectView _objectView;
        private UnitState _unit;

        private float _currentFieldOfView = 60f;
        private float _lerpSpeed = 5f;

        /// <summary>
        /// x holds yaw and y holds pitch, both in degrees, accumulated from turn input.
        /// </summary>
        private Vector2 _lookRotation;
        
        private Vector3 _currentOffset;
        private Vector3 _currentFocusPoint;

        public void Init(ObjectView objectView)
        {
            _objectView = objectView;
            _unit = _objectView.VisibleObjectState as UnitState;
            transform.position = _objectView.VisibleObjectState.GetFocusPoint();
            _currentFocusPoint = transform.position;
        }

        private void Update()
        {
            RotationTick(Time.deltaTime);

            CheckWater();
        }

        private void CheckWater()
        {
            var inWater = WaterConfig.I.CheckPointInWater(transform.position - Vector3.up * 0.1f, 
                out _, out _);

            UnderWater = inWater || (_unit != null && _unit.PhysicSurfaceType == PhysicSurfaceTypes.UnderWater);

            CameraWaterPostProcess.enabled = UnderWater;
        }

        private void RotationTick(float deltaTime)
        {
            if (_objectView == null || _unit == null || WorldUIController.I.CurrentMode != WorldUIModes.PlayerController)
            {
                return;
            }

            var rotationDelta = Logic.UserInput.TakeTurnDelta();

            _lookRotation += rotationDelta;
            // Pitch stays within ±80° so the camera cannot flip over the top.
            _lookRotation.y = Mathf.Clamp(_lookRotation.y, -80f, 80f);

            var rotationTarget = Quaternion.Euler(_lookRotation.y, _lookRotation.x, 0f);
            _currentOffset = Vector3.Lerp(_currentOffset, GetTargetOffset(), Time.deltaTime);
            // Eases by deltaTime * 5 per frame, about 8% of the remaining gap at 60 frames per
            // second. Starting from 60, it drifts toward 50 or 70.
            _currentFieldOfView = Mathf.Lerp(_currentFieldOfView, GetTargetFieldOfView(), deltaTime * _lerpSpeed);
            Camera.fieldOfView = _currentFieldOfView;

            _currentFocusPoint = Vector3.Lerp(_currentFocusPoint, _unit.GetFocusPoint(), deltaTime * _lerpSpeed);
            // The offset is rotated by the view rotation, so a negative z places the camera behind
            // the focus point along the look direction.
            transform.position = _currentFocusPoint + (rotationTarget * _currentOffset);
            transform.rotation = rotationTarget;
        }

        /// <summary>
        /// The ranged stance sits close over the right shoulder, the idle stance sits centred and
        /// raised, and any other stance sits to the right at focus height.
        /// </summary>
        private Vector3 GetTargetOffset()
        {
            if (_unit.FightingState == UnitFightingStates.Range)
            {
                return new Vector3(0.3f, 0.3f, -0.5f);
            }

            if (_unit.FightingState == UnitFightingStates.Idle)
            {
                return new Vector3(0f, 0.3f, -1.5f);
            }

            return new Vector3(0.5f, 0f, -1.5f);
        }        
        
        
        private float GetTargetFieldOfView()
        {
            if (_unit.FightingState == UnitFightingStates.Range)
            {
                return 50f;
            }

            return 70f;
        }
    }
}
