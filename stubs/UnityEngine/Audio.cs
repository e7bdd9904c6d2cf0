// Plain stand-in for the Unity engine, written from what the game calls.

namespace UnityEngine
{
    /// <summary>Makes no sound; it tracks what plays and for how long (in unscaled time).</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        [SerializeField] private float _volume = 1f;
        [SerializeField] private bool _loop;
        private bool _playing;
        private float _startTime;

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        /// <summary>True from Play until Stop; a clip that does not loop stops after its length.</summary>
        public bool isPlaying
        {
            get
            {
                if (!_playing || _clip == null)
                {
                    return false;
                }
                return _loop || Time.unscaledTime - _startTime < _clip.length;
            }
        }

        public void Play()
        {
            _playing = true;
            _startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    public sealed class AudioClip : Object
    {
        private float _length;

        private AudioClip()
        {
        }

        /// <summary>A silent clip of the given length in seconds.</summary>
        public static AudioClip Create(string name, float length)
        {
            return new AudioClip { name = name, _length = length };
        }

        public float length
        {
            get { return _length; }
        }
    }
}
