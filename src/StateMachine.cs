/*
 * A small state machine keyed by an enum. Each state gets begin, update and end actions through
 * Add; begin may take the state that was left and end the state that comes next. SetState ends the current state and begins the new
 * one at once, even when it is the same state, so re-entering a state runs its begin again; either
 * call can be skipped with the flags.
 * UpdateState runs the current state's update once. ReloadState ends and begins the current state
 * again. SetStateMachineName names the machine in its log lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StateMachine<T>
{
    public delegate void Method();

    class Actions
    {
        public Action<T> Begin;
        public Action Update;
        public Action<T> End;
    }

    Dictionary<T, Actions> _StateList = new Dictionary<T, Actions>();

    bool _IsSet;

    string _Name = string.Empty;

    bool _IsLog;

    /// <summary>
    /// 現在の状態
    /// </summary>
    public T CurrentState { get; private set; }

    /// <summary>
    /// begin, update and end may each be an Action, a Method or null.
    /// </summary>
    public void Add(T state, Delegate begin, Delegate update, Delegate end)
    {
        _StateList[state] = new Actions { Begin = pre => Invoke(begin), Update = () => Invoke(update), End = next => InvokeEnd(end, next) };
    }

    /// <summary>
    /// The begin action receives the state that was left.
    /// </summary>
    public void Add(T state, Action<T> begin, Delegate update, Delegate end)
    {
        _StateList[state] = new Actions { Begin = pre => { if (begin != null) begin(pre); }, Update = () => Invoke(update), End = next => InvokeEnd(end, next) };
    }

    /// <summary>
    /// A state with no actions.
    /// </summary>
    public void Add(T state)
    {
        Add(state, null, null, null);
    }

    /// <summary>
    /// An end action may take the state that comes next.
    /// </summary>
    static void InvokeEnd(Delegate method, T next)
    {
        var action = method as Action<T>;
        if (action != null) { action(next); return; }
        Invoke(method);
    }

    static void Invoke(Delegate method)
    {
        if (method == null) return;
        var action = method as Action;
        if (action != null) { action(); return; }
        ((Method)method)();
    }

    public void SetStateMachineName<TOwner>(TOwner owner, string name = "", bool isLog = false)
    {
        _Name = typeof(TOwner).Name + name;
        _IsLog = isLog;
    }

    /// <summary>
    /// 状態を変更する
    /// </summary>
    public void SetState(T state, bool isExecuteEndState = true, bool isExecuteStartState = true)
    {
        Actions next;
        if (!_StateList.TryGetValue(state, out next))
        {
            Debug.LogError("[StateMachine][" + _Name + "] " + state + " is not added");
            return;
        }

        var pre = CurrentState;
        if (_IsSet && isExecuteEndState)
        {
            _StateList[pre].End(state);
        }

        if (_IsLog)
        {
            Debug.Log("[StateMachine][" + _Name + "] " + (_IsSet ? pre.ToString() : "-") + " -> " + state);
        }

        _IsSet = true;
        CurrentState = state;
        if (isExecuteStartState)
        {
            next.Begin(pre);
        }
    }

    /// <summary>
    /// 現在の状態を更新する
    /// </summary>
    public void UpdateState()
    {
        if (!_IsSet)
        {
            return;
        }
        _StateList[CurrentState].Update();
    }

    /// <summary>
    /// 現在の状態をやり直す
    /// </summary>
    public void ReloadState()
    {
        if (!_IsSet)
        {
            return;
        }
        SetState(CurrentState);
    }
}
