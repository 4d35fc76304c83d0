// Stand-in for the Unity engine (not Unity's code): AudioSource and AudioListener. Nothing is heard;
// a source plays its clip's length: the play position moves with unscaled time (audio ignores
// timeScale) times the pitch, and playback ends with the clip unless it loops. One-shots run beside
// the main clip until their own length has passed. Time is taken up lazily: each read or change first
// adds the time passed since the last one while the source was active and enabled and not paused.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        AudioClip _Clip;
        AudioMixerGroup _Output;
        bool _Playing, _Paused, _Mute, _Loop;
        float _Position, _Delay, _Volume = 1f, _Pitch = 1f;
        float _Synced = float.NaN;
        readonly List<float> _OneShotsLeft = new List<float>();

        public float pitch { get { return _Pitch; } set { Sync(); _Pitch = value; } }
        public bool mute { get { return _Mute; } set { _Mute = value; } }
        public bool loop { get { return _Loop; } set { _Loop = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return _Output; } set { _Output = value; } }
        public float volume { get { return _Volume; } set { _Volume = Mathf.Clamp01(value); } }

        /// <summary>Setting another clip stops what is playing.</summary>
        public AudioClip clip
        {
            get { return _Clip; }
            set { if (value != _Clip) { Stop(); _Clip = value; } }
        }

        /// <summary>True while the clip or a one-shot plays (a delayed start counts); false when paused.</summary>
        public bool isPlaying { get { Sync(); return !_Paused && (_Playing || _OneShotsLeft.Count > 0); } }

        internal bool Paused { get { return _Paused; } }

        /// <summary>The play position in seconds; set while stopped, the next Play starts there.</summary>
        public float time
        {
            get { Sync(); return _Position; }
            set { Sync(); _Position = _Clip == null ? 0f : Mathf.Clamp(value, 0f, _Clip.length); }
        }

        public int timeSamples
        {
            get { return _Clip == null ? 0 : (int)(time * _Clip.frequency); }
            set { time = _Clip == null ? 0f : (float)value / _Clip.frequency; }
        }

        void Sync()
        {
            float now = Time.unscaledTime;
            if (!float.IsNaN(_Synced) && !_Paused && isActiveAndEnabled)
            {
                float dt = now - _Synced;
                if (_Playing)
                {
                    float wait = Math.Min(_Delay, dt);
                    _Delay -= wait;
                    _Position += (dt - wait) * Math.Abs(_Pitch);
                    if (_Position >= _Clip.length)
                    {
                        if (_Loop && _Clip.length > 0f) _Position %= _Clip.length;
                        else { _Playing = false; _Position = 0f; }
                    }
                }
                for (int i = _OneShotsLeft.Count - 1; i >= 0; i--)
                    if ((_OneShotsLeft[i] -= dt * Math.Abs(_Pitch)) <= 0f) _OneShotsLeft.RemoveAt(i);
            }
            _Synced = now;
        }

        /// <summary>Starts the clip: from the start when it was playing or paused, else from the position set.</summary>
        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            Sync();
            if (_Clip == null) return;
            if (_Playing || _Paused) _Position = 0f;
            _Delay = Math.Max(0f, delay);
            _Playing = true;
            _Paused = false;
        }

        public void Stop()
        {
            Sync();
            _Playing = _Paused = false;
            _Position = _Delay = 0f;
            _OneShotsLeft.Clear();
        }

        /// <summary>Holds the clip and the one-shots where they are until UnPause.</summary>
        public void Pause() { Sync(); _Paused = _Playing || _OneShotsLeft.Count > 0; }

        public void UnPause() { Sync(); _Paused = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Sync();
            if (clip != null) _OneShotsLeft.Add(clip.length);
        }
    }
}
