// Stand-in for the Unity engine (not Unity's code): UnityEvent and UnityAction, events with runtime
// listeners (the scenes' Inspector wiring is not written, so there are no persistent ones).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners sit in a list, so one added twice runs twice; Invoke walks a copy, so listeners
    /// added or removed during a call count from the next Invoke.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        public int GetPersistentEventCount() { return 0; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { _Calls.Add(call); }
        public void RemoveListener(UnityAction call) { _Calls.Remove(call); }
        public void RemoveAllListeners() { _Calls.Clear(); }
        public void Invoke() { foreach (var c in _Calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> _Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { _Calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _Calls.Remove(call); }
        public void RemoveAllListeners() { _Calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (var c in _Calls.ToArray()) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> _Calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) { _Calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { _Calls.Remove(call); }
        public void RemoveAllListeners() { _Calls.Clear(); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (var c in _Calls.ToArray()) c(arg0, arg1); }
    }
}
