/*
 * Loads every animation clip named in the AssetMediator resource list into a cache keyed by name,
 * using a coroutine that spreads the work over frames. Static IsEndLoad and LoadRate report its
 * progress. Load fills the same cache on demand at any time, and ClearResource empties it and
 * resets the finished flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AB;

public class AnimationLoader : Singleton<AnimationLoader> {
    
    private bool _isEndLoad = false;
    private float _loadRate = 0;
    private Dictionary<string, AnimationClip> _clipList = new Dictionary<string, AnimationClip>();

    public AnimationLoader() {
    }

    private void Awake() {
        //重複したものが出来た場合は削除
        if (this != AnimationLoader.Ins) {
            Destroy(this.gameObject);
            return;
        }
    }

    void Start () {
    }

    public static bool IsEndLoad {
        get { return Singleton<AnimationLoader>.Ins._isEndLoad; }
    }

    public static float LoadRate {
        get { return Singleton<AnimationLoader>.Ins._loadRate; }
    }

    public static void StartLoad() {
        Singleton<AnimationLoader>.Ins.StartCoroutine(Singleton<AnimationLoader>.Ins.LoadAllAnimations());
    }

    private IEnumerator LoadAllAnimations() {
        _isEndLoad = false;
        _loadRate = 0;

        AssetMediator.ResourceList resourceList = AssetMediator.GetResourceList();
        yield return 0;

        List<string> animList = resourceList.AnimList;

        int length = animList.Count;
        float lengthFloat = (float)length;
        float oneframe = 1f / 30;
        //一番最初の更新時間を格納しておく
        float oneframeAndPreTime = oneframe + Time.realtimeSinceStartup;

        for (int i = 0; i < length; i++) {
            Load(animList[i]);
            // Progress is set after clip i loads, so with 4 clips it reads 0, 0.25, 0.5 and 0.75,
            // and it reaches 1 only at the end. An empty list skips the loop and goes straight to
            // 1.
            _loadRate = (float)i / lengthFloat;

            //一定時間が立ったらフレームを待機（ゲームが止まったように見えるのを防ぐ）
            if (Time.realtimeSinceStartup > oneframeAndPreTime) {
                // The deadline restarts from the current time, so each frame gets about 1/30 s
                // (roughly 33 ms) of loading before the coroutine yields.
                oneframeAndPreTime = oneframe + Time.realtimeSinceStartup;
                yield return null;
            }
        }

        //終了処理
        yield return null;
        _loadRate = 1;
        _isEndLoad = true;
    }

    public static AnimationClip Load(string name) {
        return Singleton<AnimationLoader>.Ins.LoadAnimationClip(name);
    }

    /// <summary>
    /// 強制的にリソースを解放する。使わないのが好ましい
    /// </summary>
    public static void ClearResource() {
        Singleton<AnimationLoader>.Ins._clipList.Clear();
        Singleton<AnimationLoader>.Ins._isEndLoad = false;
    }

    private AnimationClip LoadAnimationClip(string name) {
        // Each name is fetched from the asset bundle under "Animations/" only once. Later calls,
        // including those from LoadAllAnimations, return the cached entry.
        if (!_clipList.ContainsKey(name)) {
            AnimationClip clip = AssetBundleManager.LoadAsset<AnimationClip>("Animations/" + name);
            _clipList.Add(name, clip);
        }
        return _clipList[name];
    }
}
