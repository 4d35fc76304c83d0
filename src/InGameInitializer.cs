/*
 * Collects IInitializer objects as they register. When Initialize is called, it runs their
 * OnTriggerInitialize one per frame in registration order, but only after SaveDataManager reports
 * its initialisation complete. Rate reports progress from 0 to 1. Entry and Exit are static and do
 * nothing while Ins is null.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameInitializer : Singleton<InGameInitializer> {

    //Initialize通知受け取りなどを持っておくやつ
    private float _Rate;
    public float Rate {
        get {
            // Reads are clamped to 0–1, and the clamped value is stored back.
            _Rate = Mathf.Clamp01(_Rate);
            return _Rate;
        }
        set {
            _Rate = value;
        }
    }

    List<IInitializer> _InitializeList = new List<IInitializer>();

    void Awake() {

        //重複したものが出来た場合は削除
        if (this != InGameInitializer.Ins) {
            Destroy(this.gameObject);
            return;
        }

    }

    private void CheckListNull() {
        Debug.Log("[InGameInitializer][0]");

        // The list is walked backwards so RemoveAt does not shift entries still waiting to be
        // checked.
        for (int i = _InitializeList.Count - 1; i >= 0; i--) {

            Debug.Log("[InGameInitializer][1]" + i);
            if (_InitializeList[i] == null) {
                Debug.Log("[InGameInitializer][2]" + i);
                _InitializeList.RemoveAt(i);
            }
        }

    }

    public void Initialize() {

        if (_InitializeList == null) {
            Debug.Log("[InGameInitializer][3]");
            _Rate = 1;
            return;
        }

        _Rate = 0;

        CheckListNull();
        Debug.Log("[InGameInitializer][4]");

        // Initialize returns as soon as the coroutine starts, so the EndInitialize log appears
        // before any initializer runs. Completion is visible only through Rate.
        StartCoroutine(InitializeLoadCoroutine());

        Debug.Log("[InGameInitializer][10]EndInitialize");
    }

    private IEnumerator InitializeLoadCoroutine() {

        Debug.Log("[InGameInitializer][5]");
        //イニシャライズ開始前に先にセーブ周りのイニシャライズを待機。ワガママ言ってゴメンネ。
        while (SaveDataManager.I.InitRate < 1) {
            yield return null;
        }

        Debug.Log("[InGameInitializer][6]");
        int listPos = 0;
        // The loop walks a copy of the list, so Entry or Exit may change the list while it runs.
        // Entries removed in the meantime are skipped.
        var initList = _InitializeList.ToList();
        foreach (var init in initList) {
            Debug.Log("[InGameInitializer][7]" + init.GetType().ToString());
            if (_InitializeList.Contains(init)) {
                init.OnTriggerInitialize();
            }
            listPos++;
            // With four initializers, Rate goes 0.25, 0.5, 0.75, 1, one step per frame. An empty
            // list sets it to 1 once the loop ends.
            _Rate = listPos / (float)initList.Count;
            Debug.Log("[InGameInitializer][8]" + _Rate);
            yield return null;
        }
        _Rate = 1;
        Debug.Log("[InGameInitializer][9]EndCorutine");
        yield break;
    }

    public void Add(IInitializer init) {
        _InitializeList.AddUnique(init);
    }

    private void Remove(IInitializer init) {
        if (!_InitializeList.Contains(init)) {
            return;
        }

        _InitializeList.Remove(init);
    }

    public static bool IsReady {
        get {
            if (InGameInitializer.Ins == null) {
                return false;
            }
            return true;
        }
    }

    public static void Entry(IInitializer init) {

        if (!IsReady) {
            return;
        }

        Ins.Add(init);
    }

    public static void Exit(IInitializer init) {

        if (!IsReady) {
            return;
        }

        Ins.Remove(init);
    }



}
