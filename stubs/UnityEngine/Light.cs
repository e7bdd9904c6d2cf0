// Plain stand-in for the Unity engine, written from what the game calls.

namespace UnityEngine
{
    public class Light : Behaviour
    {
        [SerializeField] private float _intensity = 1f;
        [SerializeField] private float _range = 10f;

        public float intensity
        {
            get { return _intensity; }
            set { _intensity = value; }
        }

        public float range
        {
            get { return _range; }
            set { _range = value; }
        }
    }
}
