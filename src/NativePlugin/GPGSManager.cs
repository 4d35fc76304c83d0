/*
 * Runs sign-in and sign-out requests for the platform's game service one at a time from a single
 * persistent Unity object. EntrySignIn and EntrySignOut queue a TASK with its callback and refuse
 * a task that is already queued or running. On each Update frame the manager either starts the
 * next queued task, advances the running Job's state machine, or clears a finished Job. The two
 * Jobs poll NativeGooglePlay for connecting and connected flags, call the caller's callback once
 * with the result, then pass through Finalize, which marks the Job finished. The queue and Jobs
 * are built in Start, so entries can only be made after this component's Start has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace NativePlugin
{
	public class GPGSManager : MonoBehaviour
	{
		/// <summary>
		/// Static so that a second GPGSManager created later, for example when a scene reloads,
		/// sees that setup has already happened.
		/// </summary>
		private static bool _IsSetup = false;
		private static GPGSManager _Instance = null;
		public virtual string TAG { get { return "[GPGS] "; } }
		public static GPGSManager Instance { get { return _Instance; } }
		public static bool IsReady { get { return Instance == null ? false : true; } }
		private Dictionary<TASK, Job> JobDataBase;

	/** @brief 実行タスクキュー */
		private Queue<TASK> _TaskQueue;

	/** @brief 現在実行中のタスク */
		private Job _CurrentTask = null;

		void Awake()
		{
			if (_IsSetup == true)
			{
				// Only the component is destroyed, not its GameObject. Its OnDestroy then finds
				// _Instance pointing elsewhere and leaves the live singleton alone.
				Destroy(this);
				return;
			}
	
			_IsSetup = true;
			_Instance = this;
			DontDestroyOnLoad(this);
		}

		protected virtual void OnDestroy()
		{
			// The guard stops a destroyed duplicate from clearing the static state that belongs to
			// the surviving instance.
			if (_Instance == this)
			{
				_IsSetup = false;
				_Instance = null;
			}
		}

		void Log( string message ) { Debug.Log(TAG + message); }
		void LogError( string message ) { Debug.LogError(TAG + message); }

		/// <summary>
		/// The dictionary captures _JobSignIn and _JobSignOut as they are at this moment, so it
		/// must be built after InitializeSignIn and InitializeSignOut. TASK.MAX has no entry here,
		/// so if it were dequeued the dictionary lookup would throw KeyNotFoundException.
		/// </summary>
		private void InitializeDataBase()             { if (JobDataBase != null) { return; } JobDataBase = new Dictionary<TASK, Job>() { { TASK.SIGN_IN, _JobSignIn }, { TASK.SIGN_OUT, _JobSignOut } }; }


		void Start()
		{
			_TaskQueue = new Queue<TASK>();

		// The Jobs are created before the table that refers to them.
		InitializeSignIn();
		InitializeSignOut();
			InitializeDataBase();
		}

		void Update()
		{
			UpdateJob();
		}

		private bool MightStartNextJob()
		{
			// Only one Job runs at a time. The next task waits until UpdateJob has cleared the
			// current one.
			if (_CurrentTask != null) { return false; }
			if (_TaskQueue.Count <= 0) { return false; }
			var task = _TaskQueue.Dequeue();
			_CurrentTask = JobDataBase[task];
			Debug.Log("Task = " + task + ", _CurrentTaskIsNull = " + (_CurrentTask == null));
			_CurrentTask.Init(task);
			return true;
		}
		/// <summary>
		/// Each frame does exactly one thing: start a Job, clear it, or advance it. If Finish is
		/// called on frame N, the Job is cleared on N+1 and the next queued task starts on N+2.
		/// </summary>
		private void UpdateJob()
		{
			if (_CurrentTask == null) { MightStartNextJob(); return; }

			if (_CurrentTask.IsFinished() == true) { _CurrentTask = null; return; }

			_CurrentTask.UpdateState();
		}

	/**
	* @brief タスクキューにタスク追加
	*
	* @param task 追加したいタスク
	*
	* @return タスクキューに積めたらtrue、
	*         push失敗だったりしたらfalse
	*/
		public bool Entry(TASK task)
		{
			// A duplicate request is rejected whether its task is waiting in the queue or is the
			// one currently running.
			if (CheckTaskContains(task) == true)
			{
				Log("Entry was skipped. " + task + " is already tasked or running.");
				return false;
			}

			_TaskQueue.Enqueue(task);

			return true;
		}

	/**
	* @brief サインイン
	*        サインインタスクをエントリー出来たらtrueを返す
	*        出来なかったら（タスク中だったら）
	*
	* @param onSignedIn サインイン終了時コールバック
	*
	* @return サインインタスクをエントリー出来たらtrueを返す
	*         出来なかったら
	*/
		private static Job _JobSignIn;
		private Action<bool> _OnSignedIn;
		public bool EntrySignIn( Action<bool> onSignedIn = null )
		{
			if (Entry(TASK.SIGN_IN) == false) { return false; }

			// There is one callback slot per task, and the duplicate check keeps at most one
			// request pending. A rejected call therefore leaves the earlier callback in place.
			_OnSignedIn = onSignedIn;
			return true;
		}

	/**
	* @brief サインアウト
	*        サインアウトタスクをエントリー出来たらtrueを返す
	*        出来なかったら（タスク中だったら）
	*
	* @param onSignedOut サインアウト終了時コールバック
	*
	* @return サインアウトタスクをエントリー出来たらtrueを返す
	*         出来なかったら
	*/
		private static Job _JobSignOut;
		private Action<bool> _OnSignedOut;
		public bool EntrySignOut( Action<bool> onSignedOut = null )
		{
			if (Entry(TASK.SIGN_OUT) == false) { return false; }

			_OnSignedOut = onSignedOut;
			return true;
		}

	/**
	* @brief サインイン状態を返す
	*
	* @return サインイン化だったらtrue
	*/
		public bool IsConnected()
		{
			return NativeGooglePlay.isConnected();
		}

	/**
	* @brief Googleアカウントにサインイン中か
	*
	* @return 接続中だったらtrue
	*/
		public bool IsConnecting()
		{
			return NativeGooglePlay.isConnecting();
		}

	/**
	* @brief 指定のタスク中か
	*
	* @param task 調べるタスク
	*
	* @return 実行中だったらtrue
	*/
		public bool CheckCurrentTaskIs(params TASK[] task)
		{
			// Returns true if any of the given tasks matches the running Job. An empty argument
			// list returns false.
			foreach (var t in task)
			{
				if (_CurrentTask != null && _CurrentTask.CheckTaskIs(t) == true) { return true; }
			}
			return false;
		}


	/**
	* @brief 指定のタスクが実行待ちにあるか
	*
	* @param task 調べるタスク
	*
	* @return 実行待ちだったらtrue
	*/
		public bool CheckTaskPreserved(params TASK[] task)
		{
			foreach (var t in task)
			{
				if (_TaskQueue.Contains(t) == true) { return true; }
			}
			return false;
		}

	/**
	* @brief 指定のタスクがタスクキューにあるか
	*
	* @param task 調べるタスク
	*
	* @return タスク中だったらtrue
	*/
		public bool CheckTaskContains(params TASK[] task)
		{
		return CheckCurrentTaskIs(task) || CheckTaskPreserved(task);
		}

/*/////////////////////////////////
//// サインイン
/////////////////////////////////*/
		private void InitializeSignIn()
		{
			_JobSignIn = new Job();

			_JobSignIn.EntryInit(() =>
				{
					// The entry action runs on every Init, so each new request restarts at Request
					// rather than at the state the previous run ended in.
					_JobSignIn.SetState((uint)StateSignIn.Request, true, true);
				});

			StateSignIn_InitializeRequest();
			StateSignIn_InitializeConnecting();
			StateSignIn_InitializeFinalize();
		}

		private enum StateSignIn : uint
		{
			Request,
			Connecting,
			Finalize
		}
		private void StateSignIn_InitializeRequest()
		{
			var state = (uint)StateSignIn.Request;
			Action<uint> init =
				(pre) =>
				{
				};
			Action update =
				() =>
				{
					// If a connection is already in progress, the Job waits in Connecting without
					// starting another. If already connected, it reports success at once.
					// Otherwise it starts a user-initiated sign-in.
					if (NativeGooglePlay.isConnecting() == true)
					{
						_JobSignIn.SetState((uint)StateSignIn.Connecting, true, true);
					}
					else if (NativeGooglePlay.isConnected() == true)
					{
						OnSignedIn(true);
				}
					else
					{
						NativeGooglePlay.SignIn();
						_JobSignIn.SetState((uint)StateSignIn.Connecting, true, true);
					}
				};
			Action<uint> last =
			(next) =>
			{
			};

			_JobSignIn.Add(state, init, update, last);
		}
		private void StateSignIn_InitializeConnecting()
		{
			var state = (uint)StateSignIn.Connecting;
			Action<uint> init =
				(pre) =>
				{
				};
			Action update =
				() =>
				{
					if (NativeGooglePlay.isConnecting() == true)
					{
						// Keeps polling on later frames until the native side stops connecting.
						return;
					}

					// Cancellation is checked before connection so that a sign-in the user
					// cancelled is reported as false. Any other state that is not connected is
					// also reported as false.
					if (NativeGooglePlay.isSignInCancelled() == true)
					{
						OnSignedIn(false);
					}
					else if (NativeGooglePlay.isConnected() == true)
					{
						OnSignedIn(true);
				}
					else
					{
						OnSignedIn(false);
					}
				};
			Action<uint> last =
				(next) =>
				{
				};

			_JobSignIn.Add(state, init, update, last);
		}
		private void StateSignIn_InitializeFinalize()
		{
			var state = (uint)StateSignIn.Finalize;
			Action<uint> init =
				(pre) =>
				{
				};
			Action update =
				() =>
				{
					// Marks the Job finished. UpdateJob then drops it on the next frame.
					_JobSignIn.Finish();
				};
			Action<uint> last =
				(next) =>
				{
				};

			_JobSignIn.Add(state, init, update, last);

		}

		private void OnSignedIn( bool result )
		{
			if (_OnSignedIn != null)
			{
				// The sign-in Job still counts as running here, so if the callback calls
				// EntrySignIn again, that call is rejected and returns false.
				_OnSignedIn(result);
				// Clearing the slot ensures the callback fires at most once per request.
				_OnSignedIn = null;
			}

			_JobSignIn.SetState((uint)StateSignIn.Finalize, true, true);
		}

/*/////////////////////////////////
//// サインアウト
/////////////////////////////////*/
		private void InitializeSignOut()
		{
			_JobSignOut = new Job();

			_JobSignOut.EntryInit(() =>
			{
				_JobSignOut.SetState((uint)StateSignOut.Request, true, true);
			});

			StateSignOut_InitializeRequest();
			StateSignOut_InitializeDisconnecting();
			StateSignOut_InitializeFinalize();
		}

		private enum StateSignOut : uint
		{
			Request,
			Disconnecting,
			Finalize
		}
		private void StateSignOut_InitializeRequest()
		{
			var state = (uint)StateSignOut.Request;
			Action<uint> init =
				(pre) =>
				{
				};
			Action update =
				() =>
				{
					if (NativeGooglePlay.isConnecting() == true)
					{
						// Sign-out is not attempted while a connection is in progress. The request
						// is reported as failed instead.
						OnSignedOut(false);
				}
					else if (NativeGooglePlay.isConnected() == false)
					{
						// Already disconnected counts as success without calling the native
						// sign-out.
						OnSignedOut(true);
				}
					else
					{
						NativeGooglePlay.SignOut();
						_JobSignOut.SetState((uint)StateSignOut.Disconnecting, true, true);
					}
				};
			Action<uint> last =
			(next) =>
			{
			};

			_JobSignOut.Add(state, init, update, last);
		}
		private void StateSignOut_InitializeDisconnecting()
		{
			var state = (uint)StateSignOut.Disconnecting;
			Action<uint> init =
				(pre) =>
				{
				};
			Action update =
				() =>
				{
					// This state has only a success branch. It polls every frame until the client
					// reports it is disconnected.
					if (NativeGooglePlay.isConnected() == false)
					{
						OnSignedOut(true);
					}
				};
			Action<uint> last =
				(next) =>
				{
				};

			_JobSignOut.Add(state, init, update, last);
		}
		private void StateSignOut_InitializeFinalize()
		{
			var state = (uint)StateSignOut.Finalize;
			Action<uint> init =
				(pre) =>
				{
				};
			Action update =
				() =>
				{
					_JobSignOut.Finish();
				};
			Action<uint> last =
				(next) =>
				{
				};

			_JobSignOut.Add(state, init, update, last);

		}

		private void OnSignedOut(bool result)
		{
			if (_OnSignedOut != null)
			{
				_OnSignedOut(result);
				_OnSignedOut = null;
			}

			_JobSignOut.SetState((uint)StateSignOut.Finalize, true, true);
		}

	/** @brief タスク */
		public enum TASK
		{
			SIGN_IN,
			SIGN_OUT,
			MAX
		}
		/// <summary>
		/// A StateMachine keyed by uint state values, with a task tag and an end flag added.
		/// UpdateJob reads the end flag to decide when to drop the Job.
		/// </summary>
		private class Job : StateMachine<uint>
		{
			private TASK _TaskType;
			private bool _IsTaskEnd;
			
			private Action _OnInit;
			public void EntryInit(Action onInit) { _OnInit = onInit; }
			public Job()
			{ }

			/// <summary>
			/// Each Init resets the tag and end flag before running the entry action, so one Job
			/// instance can be reused for every request of its task.
			/// </summary>
			public void Init(TASK task)
			{
				_TaskType = task;
				_IsTaskEnd = false;

				if (_OnInit != null) { _OnInit(); }
			}

		public bool CheckTaskIs(TASK task) { return _TaskType == task; }
		public void Finish() { _IsTaskEnd = true; }
		public bool IsFinished() { return _IsTaskEnd; }
		}	
	}
}
