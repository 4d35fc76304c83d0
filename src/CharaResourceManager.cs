using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using AB;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// イメージファイル画像を読み込むクラス
/// </summary>
public class CharaResourceManager : Singleton<CharaResourceManager> {

    private bool _IsLoading = false;
    private float _LoadRate = 0;

    private List<Sprite> _LoadedData = new List<Sprite>();
    private Dictionary<string, int> _DataIndex = new Dictionary<string, int>();
    private bool _IsEndLoad = false;

    /// <summary>
    /// データの読み込みを始める
    /// </summary>
    public static void StartLoad(UIDef.Chara chara) {
        Singleton<CharaResourceManager>.Ins.StartCoroutine(Singleton<CharaResourceManager>.Ins.LoadSprite(chara));
    }

    public static Sprite GetSprite(string name) {

        if (Singleton<CharaResourceManager>.Ins._DataIndex.ContainsKey(name)) {
            return Singleton<CharaResourceManager>.Ins._LoadedData[Singleton<CharaResourceManager>.Ins._DataIndex[name]];
        } else {
            return null;
        }
    }

    /// <summary>
    /// Imageのスプライトをセット
    /// </summary>
    /// <param name="image"></param>
    /// <param name="name"></param>
    public static void SetSprite(ref Image image, string name) {

        if (Singleton<CharaResourceManager>.Ins._DataIndex.ContainsKey(name)) {
            image.sprite = Singleton<CharaResourceManager>.Ins._LoadedData[Singleton<CharaResourceManager>.Ins._DataIndex[name]];
        }
    }

    public static bool IsLoading {
        get { return Singleton<CharaResourceManager>.Ins._IsLoading; }
    }

    public static float ProgressRate {
        get { return Singleton<CharaResourceManager>.Ins._LoadRate; }
    }

    public static bool IsEndLoad {
        get { return Singleton<CharaResourceManager>.Ins._IsEndLoad; }
    }

    /// <summary>
    /// 強制的にリソースを解放する。よくない挙動なので、使わないのが吉
    /// </summary>
    public static void ResetResource() {
        Singleton<CharaResourceManager>.Ins._IsEndLoad = false;
        Singleton<CharaResourceManager>.Ins._LoadedData.Clear();
        Singleton<CharaResourceManager>.Ins._DataIndex.Clear();
    }

    void Awake() {
        //重複したものが出来た場合は削除
        DestroyIfHaveInstance();
    }

    // Use this for initialization
    void Start() {
    }

    private void OnDestroy() {
        Resources.UnloadUnusedAssets();
    }

    private IEnumerator LoadSprite(UIDef.Chara chara) {

        _LoadRate = 0;
        _IsLoading = true;
        _IsEndLoad = false;
        _LoadedData.Clear();
        _DataIndex.Clear();

        Resources.UnloadUnusedAssets();

        List<string> texList = AssetMediator.GetResourceTexList(chara);
        int length = texList.Count;
        float lengthFloat = (float)length;
        float time = Time.realtimeSinceStartup;
        float oneframe = 1 / 30.0f;

        for (int i = 0; i < length; i++) {

            string name = texList[i];
            
            if (name.Contains("_BM_")) {
                continue;
            }

            if (name.Contains("bg")) {
                //背景
                name = "Textures/Images/BG/" + name;
            } else if (name.Contains("cutin")) {
                //カットイン
                name = "Textures/Images/CutIn/" + name;
            } else if (name.Contains("T_UIIcon")) {
                //UIのアイコン
                name = "Textures/Images/Icon/" + name;
            } else if (name.Contains("ses")) {
                //写真
                name = "Textures/Images/Photo/" + name;
            } else if (name.Contains("kqs")) {
                //静止画
                name = "Textures/Images/Still/" + name;
            } else if (name.Contains("tmp")) {
                //メッセージ
                name = "Textures/Images/Message/" + name;
            } else if (name.Contains("T_")) {
                //背景
                name = "Textures/UI/" + name;
            } else {
                Debug.Log(StringExtensions.Red("[Error]") + name + " sprite is not fount. [not contains name tag]");
            }

            //イメージを取得
            Sprite[] sprite = AssetBundleManager.LoadAllAsset<Sprite>(name);
            _LoadedData.AddRange(sprite);

            _LoadRate = (float)i / lengthFloat;

            if (Time.realtimeSinceStartup - time > oneframe) {
                time = Time.realtimeSinceStartup;
                yield return null;
            }
        }

        //データを作成
        CreateIndex();

        //終了処理
        yield return null;
        _IsLoading = false;
        _IsEndLoad = true;
        _LoadRate = 1;

        yield return null;
    }

    private void CreateIndex() {
        _DataIndex = new Dictionary<string, int>();

        for (int i = 0; i < _LoadedData.Count; i++) {
            if (_DataIndex.ContainsKey(_LoadedData[i].name)) {
                Debug.Log(_LoadedData[i].name);
                continue;
            }
            _DataIndex.Add(_LoadedData[i].name, i);
        }
    }
}
