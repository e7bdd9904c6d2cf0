using UnityEngine;

namespace Milelix.Rpg
{
    /// <summary>
    /// The camera's under-water effect, switched on by CameraController while the camera is under water.
    /// </summary>
    public class CameraWaterPostProcess : MonoBehaviour
    {
    }
}
