/*
 * While a dialog is running, places the camera one forward and one right of the focused unit's
 * focus point, looking back at it with a 60° field of view, and repeats this on every dialog
 * change. It subscribes on enable and applies at once. It unsubscribes on disable so a disabled
 * component stops moving the camera.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class CameraDialogController : MonoBehaviour
    {
        private DialogController DialogController => Logic.WorldController.DialogController;

        public CameraController CameraController;

        private Transform _transform;

        public void OnEnable()
        {
            _transform = CameraController.Camera.transform;
            
            DialogController.OnChanges += OnChanges;
            OnChanges();
        }

        public void OnDisable()
        {
            DialogController.OnChanges -= OnChanges;
        }

        private void OnChanges()
        {
            if (DialogController.InProcess == false)
                return;

            var unit = DialogController.CurrentFocusUnit;

            if (unit == null)
                return;
            
            CameraController.Camera.fieldOfView = 60;
            _transform.position = unit.GetFocusPoint() + unit.ForwardAxis +  unit.RightAxis;
            _transform.LookAt(unit.GetFocusPoint(), Vector3.up);
        }
    }
}
