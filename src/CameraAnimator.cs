/*
 * Loads one of two camera animator controllers, chosen by the current character number, then plays
 * queued state names one per frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraAnimator : MonoBehaviour {
    private Animator _Animator;
    public List<string> Task = new List<string>();
    public string CurrentStateName = string.Empty;
    private readonly string StateBaseName = "visitcam";


    private float normTime
    {
        get { return _Animator.GetCurrentAnimatorStateInfo(0).normalizedTime; }
    }

	// Use this for initialization
	void Awake () {
        _Animator = GetComponent<Animator>();
        _Animator.runtimeAnimatorController = LoadAnimator();
	}

    private RuntimeAnimatorController LoadAnimator()
    {
        if (Singleton<MainSystem>.Ins.CharacterNoNow == 1)
        {
            return AB.AssetBundleManager.LoadAsset<RuntimeAnimatorController>("Animations/Animator/VisitationCameraAoi");
        }
        else
        {
            return AB.AssetBundleManager.LoadAsset<RuntimeAnimatorController>("Animations/Animator/VisitationCameraHaruto");
        }
    }
	
	// Update is called once per frame
	void Update () {

        if (_Animator == null) {
            return;
        }

        // Consumes at most one queued name per frame; a name equal to the current state is dropped
        // without replaying, and the played state is named "visitcam" plus the queued name.
        if (!Task.isEmpty())
        {
            var newName = Task.pop_front();

            if (CurrentStateName != newName)
            {
                CurrentStateName = newName;
                Debug.Log(StateBaseName + newName);

                // When the layer 0 state has not reached its end (normalized time below 1), the
                // change blends over 0.25 seconds; otherwise it switches at once.
                if (normTime < 1)
	            {
                    _Animator.CrossFade(StateBaseName + newName, 0.25f);
	            }
                else
	            {
                    _Animator.Play(StateBaseName + newName);
	            }            
            }
        }
	}

    public void AddTask(string name)
    {
        Task.push_back(name);
    }

    public void ClearTask()
    {
        Task.Clear();
    }
}
