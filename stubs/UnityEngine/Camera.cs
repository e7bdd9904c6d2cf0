// Plain stand-in for the Unity engine, written from what the game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float _fieldOfView = 60f;
        [SerializeField] private Color _backgroundColor;

        /// <summary>The first live, enabled camera tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                List<Camera> cameras = FindLive<Camera>();
                foreach (Camera camera in cameras)
                {
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView
        {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        public Color backgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        /// <summary>
        /// Pinhole projection onto Screen.width x Screen.height (origin bottom left); z is the depth along
        /// the camera's forward, negative behind the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformDirection(position - transform.position);
            float depth = local.z;
            float divisor = System.Math.Abs(depth) < 1e-6f ? 1e-6f : depth;
            float halfHeight = Screen.height * 0.5f;
            float focal = halfHeight / (float)System.Math.Tan(_fieldOfView * 0.5f * System.Math.PI / 180.0);
            float x = Screen.width * 0.5f + local.x * focal / divisor;
            float y = halfHeight + local.y * focal / divisor;
            return new Vector3(x, y, depth);
        }
    }
}
