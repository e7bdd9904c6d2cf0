/*
 * Picks background music from a mode that callers request, and cross-fades between tracks. Battle
 * mode is sticky: leaving it first records a stop time, and other modes are then ignored until a
 * delay passes. A battle longer than a threshold ends in a one-shot victory track, which blocks
 * all requests until it finishes. Zone mode chooses clips by which zone bounds contain a position,
 * with optional night clips. Every clip change goes through InitSwitch, which fades a lazily added
 * AudioSource to silence on the shared CoroutineStarter before playing.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class SoundtrackController : MonoBehaviour
    {
        private AudioSource _audioSource;
        private Coroutine _coroutine;
        private SoundtrackMode _currentSoundtrackMode;
        private SoundtrackConfig _currentZoneConfig;
        private bool _currentNightMode;

        /// <summary>
        /// A stop time at or below the start time means the battle is still running; a later stop
        /// time marks a pending end.
        /// </summary>
        private float _battleStartTime;
        private float _battleStopTime;
        private const float BattleDelay = 6;
        private const float BattleEpicLength = 20;

        private void TryInit()
        {
            if (_audioSource != null)
                return;
            _audioSource = gameObject.AddComponent<AudioSource>();
            _audioSource.volume = 1;
            _audioSource.loop = true;
        }

        public void SetMode(SoundtrackMode mode, Vector3 position = default, bool nightMode = false)
        {
            // While victory plays, every request is dropped; the fade coroutine resets the mode to
            // None when the track ends.
            if (_currentSoundtrackMode == SoundtrackMode.Victory)
                return;

            if (_currentSoundtrackMode == SoundtrackMode.Battle)
            {
                if (mode != SoundtrackMode.Battle)
                {
                    // This is the first non-battle request after combat: the stop time is recorded
                    // and the battle music keeps playing. Example: a start at 100 s and a request
                    // at 125 s give 25 s, which is over 20 s, so victory plays.
                    if (_battleStopTime <= _battleStartTime)
                    {
                        _battleStopTime = Time.time;
                        if (_battleStopTime - _battleStartTime > BattleEpicLength)
                            InitVictory();
                        return;
                    }

                    // Later requests are dropped until 6 s after the stop, so a stop at 125 s
                    // keeps battle music until 131 s.
                    if (_battleStopTime + BattleDelay > Time.time)
                        return;
                }
                else
                {
                    // A new battle request during the delay cancels the pending end, and the
                    // original start time is kept.
                    _battleStopTime = _battleStartTime;
                }
            }

            if (mode == SoundtrackMode.Zone)
            {
                ApplyZone(position, nightMode);
            }
            else
            {
                // Clearing the zone config means a later return to Zone never matches the old
                // config, so ApplyZone always picks and switches a clip.
                _currentZoneConfig = null;
            }

            // Zone arrives here after ApplyZone has handled its own clip, and the switch has no
            // Zone case, so only the mode value is stored.
            if (_currentSoundtrackMode == mode)
                return;

            Debug.Log(mode);

            switch (mode)
            {
                case SoundtrackMode.Menu:
                    InitSwitch(SoundtrackRoster.I.MenuClips.GetRandom());
                    break;

                case SoundtrackMode.Warning:
                    InitSwitch(SoundtrackRoster.I.WarningClips.GetRandom());
                    break;

                case SoundtrackMode.Battle:
                    _battleStartTime = Time.time;
                    InitSwitch(SoundtrackRoster.I.BattleClips.GetRandom());
                    break;
            }

            _currentSoundtrackMode = mode;
        }

        private void InitVictory()
        {
            _battleStopTime = _battleStartTime;
            _currentSoundtrackMode = SoundtrackMode.Victory;
            InitSwitch(SoundtrackRoster.I.VictoryClips.GetRandom());
        }

        private void ApplyZone(Vector3 position, bool nightMode)
        {
            // If several zones contain the position, the last one in the array wins, because the
            // break leaves only the inner loop.
            var config = SoundtrackRoster.I.DefaultZone;
            foreach (var zone in SoundtrackRoster.I.Zones)
            {
                foreach (var bound in zone.Bounds)
                {
                    if (bound.Contains(position))
                    {
                        config = zone.SoundtrackConfig;
                        break;
                    }
                }
            }

            // For the same zone, the track keeps playing unless night clips are allowed and the
            // day/night flag has changed.
            if (_currentZoneConfig == config)
            {
                if (!config.AllowNightlyMode || _currentNightMode == nightMode)
                    return;
            }

            _currentNightMode = nightMode;
            _currentZoneConfig = config;
            var clip = config.AllowNightlyMode & nightMode ? config.NightlyClips.GetRandom() : config.Clips.GetRandom();
            InitSwitch(clip);
        }

        /// <summary>
        /// Stops any fade still running; when the clip is already the current one, it plays on at
        /// full volume.
        /// </summary>
        private void InitSwitch(AudioClip clip)
        {
            TryInit();

            // An interrupted fade leaves the volume partway down. The same-clip branch restores
            // full volume, while a new fade starts from that partial level.
            if (_coroutine != null)
                CoroutineStarter.I.Break(_coroutine);

            if (_audioSource.clip == clip)
            {
                _audioSource.volume = 1;
                return;
            }

            _coroutine = CoroutineStarter.I.Execute(SoundtrackSwitching(clip));
        }

        private IEnumerator SoundtrackSwitching(AudioClip clip)
        {
            // The fade moves 1 volume unit per second, so a full track goes silent in about one
            // second. It uses scaled deltaTime, so a time scale of zero stalls it.
            while (_audioSource.volume > 0)
            {
                yield return null;
                _audioSource.volume = Mathf.MoveTowards(_audioSource.volume, 0, Time.deltaTime * 1f);
            }

            _audioSource.clip = clip;
            _audioSource.volume = 1;
            _audioSource.Play();

            // Victory plays once with looping off. Afterwards looping is restored and the mode
            // becomes None, so the next request of any other mode switches normally.
            if (_currentSoundtrackMode == SoundtrackMode.Victory)
            {
                Debug.Log("Begin Victory");
                _audioSource.loop = false;
                while (_audioSource.isPlaying)
                    yield return null;
                _audioSource.Stop();
                _audioSource.loop = true;
                _currentSoundtrackMode = SoundtrackMode.None;
                Debug.Log("Finish Victory");
            }
        }
    }
}
