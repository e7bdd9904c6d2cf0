/*
 * On Start, picks one clip with GetRandom and plays it on AudioSource, or plays nothing if that
 * call returns null.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class PlayRandomAudioClip : MonoBehaviour
    {
        public AudioSource AudioSource;
        public AudioClip[] Clips;

        private void Start()
        {
            var clip = Clips.GetRandom();
            if (clip == null) return;
            AudioSource.clip = clip;
            AudioSource.Play();
        }
    }
}
