// Stand-in for the Unity engine (not Unity's code): the yield instructions that coroutines wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal int WaitFrame;
        internal float WaitUntil;
        internal bool Done;
        internal string _MethodName;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        float _Until = -1;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (_Until < 0) _Until = Time.realtimeSinceStartup + waitTime;
                return Time.realtimeSinceStartup < _Until;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _Predicate;
        public WaitUntil(Func<bool> predicate) { _Predicate = predicate; }
        public override bool keepWaiting { get { return !_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _Predicate;
        public WaitWhile(Func<bool> predicate) { _Predicate = predicate; }
        public override bool keepWaiting { get { return _Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _Done;
        internal float _Progress;
        internal Action _OnActivate;
        bool _Allow = true;

        public bool isDone { get { return _Done; } }
        public float progress { get { return _Done ? 1f : _Progress; } }
        public int priority { get; set; }

        /// <summary>While false, a scene load stops at 0.9 and waits.</summary>
        public bool allowSceneActivation { get { return _Allow; } set { _Allow = value; } }

        public event Action<AsyncOperation> completed;

        internal void Complete() { _Done = true; _Progress = 1f; completed?.Invoke(this); }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object _Asset;
        public Object asset { get { return _Asset; } }
    }
}
