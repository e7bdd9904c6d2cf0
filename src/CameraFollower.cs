/*
 * Each frame moves this object to the world camera's position plus Offset, and does nothing while
 * the viewer or its camera is missing.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class CameraFollower : MonoBehaviour
    {
        public Vector3 Offset;

        private void Update()
        {
            if(WorldViewer.I == null || WorldViewer.I.CameraController == null)
                return;
            
            transform.position = WorldViewer.I.CameraController.transform.position + Offset;
        }
    }
}
