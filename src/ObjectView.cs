/*
 * Visual counterpart of a visible object state. Init snaps the transform to the state's pose and
 * raises OnInit for attached components, then Update eases position and rotation toward the state
 * each frame.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class ObjectView : MonoBehaviour
    {
        public BoneView[] Bones;
        VisibleObjectState _visibleObjectState;
        public VisibleObjectState VisibleObjectState => _visibleObjectState;

        public event System.Action OnInit;

        public void Init(VisibleObjectState visibleObjectState)
        {
            _visibleObjectState = visibleObjectState;
            transform.position = _visibleObjectState.Position;
            transform.rotation = _visibleObjectState.Rotation;

            OnInit?.Invoke();
        }

        void Update()
        {
            // Lerping by ten times delta time closes about a sixth of the gap per frame at 60 fps,
            // which gives smoothing rather than exact tracking.
            transform.position = Vector3.Lerp(transform.position, _visibleObjectState.Position, Time.deltaTime * 10);
            transform.rotation =
                Quaternion.Lerp(transform.rotation, _visibleObjectState.Rotation, Time.deltaTime * 10);
        }
    }
}
