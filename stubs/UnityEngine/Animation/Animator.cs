// Stand-in for the Unity engine (not Unity's code): the Animator without a controller graph. Play and
// CrossFade set a layer's current state by name or hash; the state's normalizedTime grows with scaled
// time times speed over a one-second length (it has ended at 1). A cross-fade keeps the layer in
// transition for its duration. Parameters (triggers, bools, ints, floats) are kept and can be read.
// Time is taken up lazily: each read or change first adds the time passed since the last one while
// the Animator was active and enabled.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public struct AnimatorStateInfo
    {
        internal int _FullPathHash, _ShortNameHash;
        internal float _NormalizedTime;

        /// <summary>True when the name is the state's short name or its full path ("Layer.State").</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == _FullPathHash || hash == _ShortNameHash;
        }

        public int fullPathHash { get { return _FullPathHash; } }
        public float normalizedTime { get { return _NormalizedTime; } }
    }

    public class Animator : Behaviour
    {
        /// <summary>A state has no clip here, so every state lasts one second.</summary>
        const float StateLength = 1f;

        class Layer
        {
            public string Name;
            public string StateName;
            public int FullPathHash, ShortNameHash;
            public float Time;
            public float Transition;
        }

        readonly Dictionary<int, Layer> _Layers = new Dictionary<int, Layer>();
        readonly Dictionary<int, float> _Parameters = new Dictionary<int, float>();
        RuntimeAnimatorController _Controller;
        float _Speed = 1f;
        float _Synced = float.NaN;

        AnimatorCullingMode _CullingMode;
        public AnimatorCullingMode cullingMode { get { return _CullingMode; } set { _CullingMode = value; } }

        public float speed
        {
            get { return _Speed; }
            set { Sync(); _Speed = value; }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _Controller; }
            set { _Controller = value; Rebind(); }
        }

        /// <summary>Unity's hash of a state or parameter name: the CRC-32 of its UTF-8 bytes.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        /// <summary>Adds the time passed since the last look while the Animator ran.</summary>
        void Sync()
        {
            float now = Time.time;
            if (!float.IsNaN(_Synced) && isActiveAndEnabled)
            {
                float dt = (now - _Synced) * _Speed;
                foreach (var l in _Layers.Values)
                {
                    l.Time += dt;
                    l.Transition = Math.Max(0f, l.Transition - Math.Abs(dt));
                }
            }
            _Synced = now;
        }

        Layer GetLayer(int index)
        {
            if (index < 0) index = 0;
            if (!_Layers.TryGetValue(index, out var l))
                _Layers[index] = l = new Layer { Name = index == 0 ? "Base Layer" : "Layer " + index };
            return l;
        }

        /// <summary>
        /// Makes the named state current. A name with a dot is a full path, whose first part names
        /// the layer from then on; a plain name is a state of the layer. A hash (no graph to look it
        /// up in) stands for both the full path and the short name. With no time given (negative
        /// infinity) a state that is already current goes on, as in Unity; otherwise it starts at
        /// that normalized time.
        /// </summary>
        void SetState(string name, int hash, int layer, float normalizedTime, float transition)
        {
            Sync();
            var l = GetLayer(layer);
            int full, shortHash;
            if (name == null) full = shortHash = hash;
            else if (name.Contains("."))
            {
                int dot = name.LastIndexOf('.');
                l.Name = name.Substring(0, name.IndexOf('.'));
                full = StringToHash(name);
                shortHash = StringToHash(name.Substring(dot + 1));
            }
            else
            {
                shortHash = StringToHash(name);
                full = StringToHash(l.Name + "." + name);
            }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (l.FullPathHash == full && l.ShortNameHash == shortHash) return;
                normalizedTime = 0f;
            }
            l.FullPathHash = full;
            l.ShortNameHash = shortHash;
            l.StateName = name == null ? null : name.Substring(name.LastIndexOf('.') + 1);
            l.Time = normalizedTime * StateLength;
            l.Transition = transition * StateLength;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { SetState(stateName, 0, layer, normalizedTime, 0f); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { SetState(null, stateNameHash, layer, normalizedTime, 0f); }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            SetState(stateName, 0, layer, normalizedTimeOffset, normalizedTransitionDuration);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            SetState(null, stateHashName, layer, normalizedTimeOffset, normalizedTransitionDuration);
        }

        /// <summary>No recording or playback mode exists here, so there is nothing to stop.</summary>
        public void Stop() { }

        /// <summary>Back to the default (unnamed) state on every layer, parameters cleared.</summary>
        public void Rebind()
        {
            _Layers.Clear();
            _Parameters.Clear();
            _Synced = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            var l = GetLayer(layerIndex);
            return new AnimatorStateInfo { _FullPathHash = l.FullPathHash, _ShortNameHash = l.ShortNameHash, _NormalizedTime = l.Time / StateLength };
        }

        /// <summary>The short name of the layer's current state when it was played by name (for the host's screen).</summary>
        internal string StateName(int layerIndex) { return GetLayer(layerIndex).StateName; }

        public bool IsInTransition(int layerIndex)
        {
            Sync();
            return GetLayer(layerIndex).Transition > 0f;
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { _Parameters[id] = 1f; }
        public void ResetTrigger(string name) { _Parameters[StringToHash(name)] = 0f; }
        public void SetBool(string name, bool value) { _Parameters[StringToHash(name)] = value ? 1f : 0f; }
        public bool GetBool(string name) { return Get(name) != 0f; }
        public void SetInteger(string name, int value) { _Parameters[StringToHash(name)] = value; }
        public int GetInteger(string name) { return (int)Get(name); }
        public void SetFloat(string name, float value) { _Parameters[StringToHash(name)] = value; }
        public float GetFloat(string name) { return Get(name); }

        float Get(string name) { return _Parameters.TryGetValue(StringToHash(name), out var v) ? v : 0f; }
    }

    /// <summary>Callbacks of a controller's state; no controller graph runs here, so none is called.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
