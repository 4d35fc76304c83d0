// Stand-in for the Unity engine (not Unity's code): Component, Behaviour and MonoBehaviour, with
// coroutines and Invoke handed to the stand-in's runtime.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _GameObject;

        public GameObject gameObject { get { return _GameObject; } }
        public Transform transform { get { return _GameObject == null ? null : _GameObject._Transform; } }
        public override string name { get { return _GameObject == null ? base.name : _GameObject.name; } set { if (_GameObject == null) base.name = value; else _GameObject.name = value; } }
        public string tag { get { return _GameObject.tag; } set { _GameObject.tag = value; } }
        public bool CompareTag(string tag) { return _GameObject.CompareTag(tag); }

        public Component GetComponent(Type type) { return _GameObject.GetComponent(type); }
        public T GetComponent<T>() { return _GameObject.GetComponent<T>(); }
        public Component[] GetComponents(Type type) { return _GameObject.GetComponents(type); }
        public T[] GetComponents<T>() { return _GameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { _GameObject.GetComponents(results); }
        public Component GetComponentInChildren(Type t) { return _GameObject.GetComponentInChildren(t); }
        public T GetComponentInChildren<T>() { return _GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return _GameObject.GetComponentsInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { _GameObject.GetComponentsInChildren(includeInactive, result); }
        public Component GetComponentInParent(Type t) { return _GameObject.GetComponentInParent(t); }
        public T GetComponentInParent<T>() { return _GameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _GameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { _GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _GameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _GameObject.BroadcastMessage(methodName, parameter, options); }
    }

    public class Behaviour : Component
    {
        bool _Enabled = true;

        public bool enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled == value) return;
                _Enabled = value;
                Runtime.EnabledChanged(this);
            }
        }

        /// <summary>Sets the flag without life-cycle messages (a copy being made).</summary>
        internal void SetEnabledQuiet(bool value) { _Enabled = value; }

        public bool isActiveAndEnabled { get { return _Enabled && _GameObject != null && _GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Life cycle state kept by the runtime.</summary>
        internal bool _Awoken, _OnEnabled, _Started;

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Runtime.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            var routine = (IEnumerator)Runtime.Call(this, m, value == null ? null : new[] { value });
            var co = Runtime.StartCoroutine(this, routine);
            if (co != null) co._MethodName = methodName;
            return co;
        }

        public void StopCoroutine(Coroutine routine) { Runtime.StopCoroutine(this, routine, null, null); }
        public void StopCoroutine(IEnumerator routine) { Runtime.StopCoroutine(this, null, routine, null); }
        public void StopCoroutine(string methodName) { Runtime.StopCoroutine(this, null, null, methodName); }
        public void StopAllCoroutines() { Runtime.StopAllCoroutines(this); }

        public void Invoke(string methodName, float time) { Runtime.Invoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Runtime.Invoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Runtime.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Runtime.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Runtime.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Runtime.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
