/*
 * Watches touches for a hold in which every observation point is covered by its own finger for a
 * set time, and flips an on/off flag when the hold completes. A state machine runs Wait, then
 * Inputting, then Activation or Inactivation, then back to Wait. Each ActivatorSwitch latches when
 * a touch lands within a radius of its point. Update must be called every frame to advance the
 * machine, and each flag change is reported to the registered listeners.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InputDetection
{
    /// <summary>
    /// 一定時間長押しを行わないと起動しないトグルクラス
    /// </summary>
    public class HoldObserver
    {
        /// <summary>
        /// Activation and Inactivation each last one update: entering them sets IsActive, and their
        /// update returns to Wait.
        /// </summary>
        private enum InputState
        {
            Wait,
            Inputting,
            Activation,
            Inactivation,
        }

        /// <summary>
        /// One observation point. It latches true on the first touch within range and stays latched
        /// until Reset, so every touch check starts by resetting all switches.
        /// </summary>
        private class ActivatorSwitch
        {
            // 判定を緩くする際は閾値（threshold）を調べたいサイズに合わせて調整する
            private const float _RADIUS_THRESHOLD = 200f;
            private Vector2 _ObservationPoint;
            private bool _IsActivate = false;

            // Constructor
            //---------------------------------------------------
            public ActivatorSwitch(Vector2 observationPoint)
            {
                _ObservationPoint = observationPoint;
                Reset();
            }
            //---------------------------------------------------

            // Properties
            //---------------------------------------------------
            public bool IsActivate
            {
                get { return _IsActivate; }
            }
            //---------------------------------------------------

            // Public Methods
            //---------------------------------------------------
            public void Reset()
            {
                _IsActivate = false;
            }

            /// <summary>
            /// Returns false once latched, so a switch is never claimed twice. The radius scales
            /// with screen width: 200 at 640 pixels wide, 400 at 1280. Points are in touch
            /// coordinates, whose origin is the bottom left.
            /// </summary>
            public bool IsValidPoint(Vector2 point)
            {
                if( _IsActivate ) return false;

                Vector2 distance = _ObservationPoint - point;
                _IsActivate = distance.magnitude <= CustomGUI.ConvertResolutionBasedSize(_RADIUS_THRESHOLD);

                return _IsActivate;
            }

            public void DrawGizmos()
            {
            }
            //---------------------------------------------------
        }

        //---------------------------------------------------------------------------------
        // 長押し秒数（確実に調整のいる数値
        private const float _REQUIRED_PRESS_TIME = 3;
        /// <summary>
        /// Copied into the GameTimer built in InitializeActivatorInputting, so later changes to
        /// this field do not reach the timer.
        /// </summary>
        private float _RequiredPressTime = _REQUIRED_PRESS_TIME;
        private StateMachine<InputState> _Activator = new StateMachine<InputState>();

        // 実際発動する際にコールバックしてほしい各イベント
        private List<int> _CurrentInputs = new List<int>();
        /// <summary>
        /// Default points at the top left and top right corners, read from Screen when the object
        /// is built. The constructor always replaces them with the points it is given.
        /// </summary>
        private ActivatorSwitch[] _ActivatorSwitches = 
            new ActivatorSwitch[] {
                new ActivatorSwitch(new Vector2(0, Screen.height)),
                new ActivatorSwitch(new Vector2(Screen.width, Screen.height))
        };
        /// <summary>
        /// Starts true, so the first completed hold switches the flag to inactive.
        /// </summary>
        private bool _IsActive = true;
        private List<Action> _OnToggled = new List<Action>();
        private List<Action> _OnActivate = new List<Action>();
        private List<Action> _OnInactivate = new List<Action>();
        //---------------------------------------------------------------------------------

        #region NoInspect
        public HoldObserver(Vector2[] observationPoints, float requiredPressTime = _REQUIRED_PRESS_TIME)
        {
            _RequiredPressTime = requiredPressTime;
            SetObservationPoints(observationPoints);
            InitializeActivator();
        }

        /// <summary>
        /// Properties
        /// </summary>
        public bool IsActive
        {
            get { return _IsActive; }
            // Listeners fire only on a real change; assigning the current value does nothing.
            private set
            {
                if (_IsActive == value) return;
                _IsActive = value;
                CallToggledEvents(value);
            }
        }
        #endregion

        private void InitializeActivator()
        {
            InitializeActivatorWait();
            InitializeActivatorInputting();
            InitializeActivatorActivation();
            InitializeActivatorInactivation();
            _Activator.SetState(InputState.Wait, true, true);
        }

        private void InitializeActivatorWait()
        {
            Action EnterAction = () =>
            {
                _CurrentInputs = (_CurrentInputs == null ? new List<int>() : _CurrentInputs);
                _CurrentInputs.Clear();
            };
            Action UpdateAction = () =>
            {
                // Timing starts only when every switch is covered in the same frame.
                if (CheckSwitchesActivate())
                { _Activator.SetState(InputState.Inputting, true, true); }
            };
            Action LeaveAction = () =>
            {
                // nothing to do
            };

            _Activator.Add(InputState.Wait, EnterAction, UpdateAction, LeaveAction);
        }
        private void InitializeActivatorInputting()
        {
            // One timer serves every visit to Inputting and is reset on each entry, so an
            // interrupted hold counts again from zero.
            GameTimer timer = new GameTimer(_RequiredPressTime, false);

            Action EnterAction = () =>
            {
                // 時間をリセット
                timer.ResetTime();
            };
            // Each update rechecks all switches before advancing the timer, so lifting a finger or
            // sliding it out of range drops back to Wait. Once timer.Update returns true, the
            // machine goes to Inactivation if the flag is active, or to Activation if it is not.
            Action UpdateAction = () =>
            {
                // 指定した場所に指がなくなった or 指定した指が画面から離れた時はやり直し
                // 時間をカウントしないように
                if( !CheckSwitchesActivate() )
                {
                    _Activator.SetState(InputState.Wait, true, true);
                    return;
                }

                // 指定した時間長押しが続いたか
                if (timer.Update(1f))
                { _Activator.SetState(IsActive ? InputState.Inactivation : InputState.Activation, true, true); }
            };
            Action LeaveAction = () =>
            {
                // nothing to do
            };

            _Activator.Add(InputState.Inputting, EnterAction, UpdateAction, LeaveAction);
        }
        private void InitializeActivatorActivation()
        {
            Action EnterAction = () =>
            {
                IsActive = true;
            };
            Action UpdateAction = () =>
            {
                // Leaves after one update. Wait checks the touches again on its next update, so a
                // hold kept in place can start a new count.
                _Activator.SetState(InputState.Wait, true, true);
            };
            Action LeaveAction = () =>
            {
                // nothing to do
            };

            _Activator.Add(InputState.Activation, EnterAction, UpdateAction, LeaveAction);
        }
        private void InitializeActivatorInactivation()
        {
            Action EnterAction = () =>
            {
                IsActive = false;
            };
            Action UpdateAction = () =>
            {
                _Activator.SetState(InputState.Wait, true, true);
            };
            Action LeaveAction = () =>
            {
                // nothing to do
            };

            _Activator.Add(InputState.Inactivation, EnterAction, UpdateAction, LeaveAction);
        }

        private void SetObservationPoints(Vector2[] observationPoints)
        {
            if( observationPoints == null )
            {
                throw new NullReferenceException("HoldObserver SetObservationPoints : ObservationPoints is null!!");
            }

            List<ActivatorSwitch> switches = new List<ActivatorSwitch>();
            foreach( var point in observationPoints )
            {
                ActivatorSwitch activatorSwitch = new ActivatorSwitch(point);
                switches.Add(activatorSwitch);
            }

            _ActivatorSwitches = switches.ToArray();
        }
        private void ResetSwitches()
        {
            foreach( var s in _ActivatorSwitches )
            {
                s.Reset();
            }
        }
        private bool CheckSwitchesAllActivated()
        {
            // Compares latched switches with all switches; with zero switches this is 0 == 0,
            // which is always true.
            return (_ActivatorSwitches.Where(x=>x.IsActivate).Count() == _ActivatorSwitches.Count());
        }
        private bool CheckSwitchesActivate()
        {
            // Switches are cleared first so the result reflects only this frame's touches.
            ResetSwitches();
            var touches = Input.touches;
            foreach( var t in touches )
            {
                // Each touch can latch at most one switch, so covering two points needs two
                // fingers.
                IsValidFinger(t);
            }

            return CheckSwitchesAllActivated();
        }
        private bool IsValidFinger(Touch t)
        {
            // Ended and Canceled touches never count.
            if (t.phase != TouchPhase.Began && t.phase != TouchPhase.Stationary && t.phase != TouchPhase.Moved)
            {
                return false;
            }

            // Only unlatched switches are tried, and the first one in array order that is within
            // range takes the touch.
            var holdSwitches = _ActivatorSwitches.Where(x => !x.IsActivate);
            foreach( var s in holdSwitches )
            {
                if( s.IsValidPoint(t.position) )
                {
                    return true;
                }
            }

            return false;
        }

        private void CallToggledEvents(bool toggle)
        {
            // Hold-detected listeners run first, then the activate or inactivate list for the new
            // value; null entries are skipped.
            foreach( var onToggled in _OnToggled )
            {
                if (onToggled != null)
                { onToggled(); }
            }

            var events = toggle ? _OnActivate : _OnInactivate;
            foreach (var e in events)
            {
                if (e != null)
                { e(); }
            }
        }

        // Public Methods
        //---------------------------------------------------
        public void Update()
        {
            _Activator.UpdateState();
        }
        /// <summary>
        /// Skips the hold and sets the target state directly; the flag flips when that state is
        /// entered.
        /// </summary>
        public void ForceToggle()
        {
            _Activator.SetState(IsActive ? InputState.Inactivation : InputState.Activation, true, true);
        }

        public void AddListenerOnHoldDetected(Action callback)
        {
            // Null and duplicate callbacks are ignored, so a listener runs once per change however
            // often it is added.
            if (callback == null || _OnToggled.Contains(callback))
            { return; }

            _OnToggled.Add(callback);
        }
        public void AddListenerOnActivate(Action callback)
        {
            if (callback == null || _OnActivate.Contains(callback))
            { return; }

            _OnActivate.Add(callback);
        }
        public void AddListenerOnInactivate(Action callback)
        {
            if (callback == null || _OnInactivate.Contains(callback))
            { return; }

            _OnInactivate.Add(callback);
        }

        public void RemoveListenerOnHoldDetected(Action callback)
        {
            if (callback == null || !_OnToggled.Contains(callback))
            { return; }

            _OnToggled.Remove(callback);
        }
        public void RemoveListenerOnActivate(Action callback)
        {
            if (callback == null || !_OnActivate.Contains(callback))
            { return; }

            _OnActivate.Remove(callback);
        }
        public void RemoveListenerOnInactivate(Action callback)
        {
            if (callback == null || !_OnInactivate.Contains(callback))
            { return; }

            _OnInactivate.Remove(callback);
        }

        public void RemoveAllListeners()
        {
            _OnToggled.Clear();
            _OnActivate.Clear();
            _OnInactivate.Clear();
        }
        //---------------------------------------------------
    }
}
