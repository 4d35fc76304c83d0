// Stand-in for the Unity engine (not Unity's code): the legacy Animation component and its
// AnimationState. Nothing is posed; a playing state's time moves with scaled time times its speed
// and playback ends when time leaves the clip (past its length going forward, below zero going
// back) unless the clip loops. Time is taken up lazily, when the component is next asked.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal AnimationClip _Clip;
        internal bool _Playing;

        public float time { get; set; }
        public float speed { get; set; } = 1f;
    }

    public sealed class Animation : Behaviour
    {
        readonly List<AnimationState> _States = new List<AnimationState>();
        AnimationClip _Clip;
        float _Synced = float.NaN;

        /// <summary>The default clip; setting it also makes it one of the component's states.</summary>
        public AnimationClip clip
        {
            get { return _Clip; }
            set { _Clip = value; if (value != null) Find(value.name, value); }
        }

        /// <summary>
        /// The state of the clip with that name. On a placeholder object (content that is not
        /// written) a missing clip grows as a blank one-second clip of that name; elsewhere it is null.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                Sync();
                return Find(name, gameObject != null && gameObject._Placeholder ? new AnimationClip { name = name } : null);
            }
        }

        AnimationState Find(string name, AnimationClip make)
        {
            var s = _States.Find(x => x._Clip.name == name);
            if (s == null && make != null) _States.Add(s = new AnimationState { _Clip = make });
            return s;
        }

        public bool isPlaying { get { Sync(); return _States.Exists(s => s._Playing); } }

        /// <summary>Plays the default clip from its state's current time.</summary>
        public bool Play()
        {
            if (_Clip == null) return false;
            Sync();
            foreach (var s in _States) s._Playing = false;
            Find(_Clip.name, _Clip)._Playing = true;
            return true;
        }

        public void Stop()
        {
            Sync();
            foreach (var s in _States) { s._Playing = false; s.time = 0f; }
        }

        void Sync()
        {
            float now = Time.time;
            if (!float.IsNaN(_Synced) && isActiveAndEnabled)
                foreach (var s in _States)
                {
                    if (!s._Playing) continue;
                    s.time += (now - _Synced) * s.speed;
                    bool loops = s._Clip.wrapMode == WrapMode.Loop;
                    if (loops) s.time = Mathf.Repeat(s.time, s._Clip.length);
                    else if (s.time > s._Clip.length || s.time < 0f) { s._Playing = false; s.time = 0f; }
                }
            _Synced = now;
        }
    }
}
