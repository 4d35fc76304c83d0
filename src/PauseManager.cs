/*
 * Freezes the game by disabling enabled scripts and setting animator speeds to zero across all
 * loaded behaviours, recording each change so Resume restores only what Pause changed; it also
 * pauses and resumes sound. The static isPaused flag turns repeated Pause or Resume calls into
 * no-ops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PauseManager : InitSingleton<PauseManager>, INonPause
{
	private static bool _isPaused;
	private List<MonoBehaviour> pausedScripts = new List<MonoBehaviour>();
	private List<KeyValuePair<Animator, float>> pausedAnimators = new List<KeyValuePair<Animator, float>>();

	public static bool isPaused
	{
		get { return _isPaused; }
		private set { _isPaused = value; }
	}

	public void Awake()
	{
		this.CheckInstance();
	}

	public override void OnTriggerInitialize()
	{
	}

	// Pause
	//
	public static void Pause() { PauseManager.Ins._Pause(); }

	private void _Pause()
	{
		if (isPaused) { return; }

		if (pausedScripts == null)
		{
			pausedScripts = new List<MonoBehaviour>();
		}

		if (pausedAnimators == null)
		{
			pausedAnimators = new List<KeyValuePair<Animator, float>>();
		}

		// 全てのオブジェクトに対してポーズをする
		var found = Resources.FindObjectsOfTypeAll<Behaviour>();
		// AudioListeners, hidden editor objects, INonPause implementers (this manager among them),
		// UI behaviours other than raycasters and anything on a NonPauseObject keep running;
		// raycasters are disabled with the rest.
		foreach (var f in found)
		{
			if (f is AudioListener) { continue; }

			// Unityエディタ内部で使用されているシーン管理用のオブジェクトに対してポーズしようとするとエディタが再起動する
			if ((f.hideFlags & HideFlags.HideInHierarchy) != 0) { continue; }
			if (f is INonPause) { continue; }
			if (f is UIBehaviour && !(f is BaseRaycaster)) { continue; }
			if (f.gameObject.GetComponent<NonPauseObject>() != null) { continue; }

			if (f is MonoBehaviour)
			{
				if (f.enabled)
				{
					f.enabled = false;
					this.pausedScripts.Add(f as MonoBehaviour);
				}
			}
			else if (f is Animator)
			{
				var anim = f as Animator;
				// Animators are recorded whether enabled or not, together with their current
				// speed, so Resume restores a speed of 1.5, for example, rather than 1.
				this.pausedAnimators.Add(new KeyValuePair<Animator, float>(anim, anim.speed));
				anim.speed = 0;
			}
		}

		// 音楽もポーズ
		SoundMan.Pause();
		isPaused = true;
	}

	public static void Resume() { PauseManager.Ins._Resume(); }

	private void _Resume()
	{
		if (!isPaused) { return; }

		foreach (var s in this.pausedScripts)
		{
			// Scripts destroyed while paused are skipped, and the lists are cleared so the next
			// Pause starts fresh.
			if (s != null)
			{
				s.enabled = true;
			}
		}
		this.pausedScripts.Clear();

		foreach (var a in this.pausedAnimators)
		{
			if (a.Key != null)
			{
				a.Key.speed = a.Value;
			}
		}
		this.pausedAnimators.Clear();

		// 音楽も再生
		SoundMan.Resume();
		isPaused = false;
	}
}
