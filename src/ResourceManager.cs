/*
 * Loads every interface sprite named in the resource list into one list, then looks sprites up by
 * name. LoadSprite runs as a coroutine, started once from Start when IsCallLoadAtStart is set or
 * on demand through StartLoad. It picks a folder for each listed name by substring, loads all
 * sprites there, and ends by building DataIndex from sprite name to list position. GetSprite and
 * SetSprite read that index and fall back to CharaResourceManager for names it lacks, while
 * IsEndLoad and LoadRate let callers poll progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// リソースマネージャー
/// </summary>
public class ResourceManager : Singleton<ResourceManager>
{
  /// <summary>
  /// Becomes true only after the index is built, so a lookup before then misses the index and goes
  /// to CharaResourceManager.
  /// </summary>
  bool _IsEndLoad;
  float _LoadRate;

  [SerializeField]
  bool IsCallLoadAtStart = true;

  List<Sprite> _LoadedData = new List<Sprite>();

  public Dictionary<string, int> DataIndex = new Dictionary<string, int>();

  public static Sprite GetSprite(string name)
  {
    // An empty name is logged and yields null; a name absent from DataIndex is passed to
    // CharaResourceManager.
    if(!name.HasValue())
    {
      Debug.LogError("not found sprite [" + name + "]");
      return null;
    }

    if(Ins.DataIndex.ContainsKey(name))
    {
      return Ins._LoadedData[Ins.DataIndex[name]];
    }

    return CharaResourceManager.GetSprite(name);
  }

  /// <summary>
  /// スプライト設定
  /// </summary>
  public static void SetSprite(ref Image image, string name)
  {
    if(!name.HasValue())
    {
      Debug.LogError("not found sprite [" + name + "]");
      return;
    }

    if(Ins.DataIndex.ContainsKey(name))
    {
      image.sprite = Ins._LoadedData[Ins.DataIndex[name]];
      return;
    }

    CharaResourceManager.SetSprite(ref image, name);
  }
  
  /// <summary>
  /// ロード完了フラグ
  /// </summary>
  public static bool IsEndLoad { get { return Ins._IsEndLoad; } }

  /// <summary>
  /// ロード率
  /// </summary>
  public static float LoadRate { get { return Ins._LoadRate; } }

  /// <summary>
  /// ロード開始
  /// </summary>
  public static void StartLoad()
  {
    Ins.StartCoroutine(Ins.LoadSprite());
  }

  void Awake( )
  {
    DestroyIfHaveInstance();
  }

  void Start( )
  {
    if(!IsCallLoadAtStart)
    {
      return;
    }

    IsCallLoadAtStart = false;

    StartCoroutine(LoadSprite());
  }

  /// <summary>
  /// スプライトのロード
  /// </summary>
  IEnumerator LoadSprite( )
  {
    // State is reset before loading, so calling StartLoad again reloads from scratch instead of
    // appending.
    _LoadRate = 0;
    _IsEndLoad = false;
    _LoadedData = new List<Sprite>();
    DataIndex = new Dictionary<string, int>();

    yield return null;
    AB.AssetMediator.ResourceList list = AB.AssetMediator.GetResourceList();

    List<string> texList = list.UITexList;

    int length = texList.Count;
    float lengthFloat = length;

    float time = Time.realtimeSinceStartup;
    // This is a budget of about 33 ms: once more real time than that has passed since the last
    // yield, the loop yields so a frame can be drawn.
    float oneframe = 1f / 30;

    for(int i = 0; i < length; i++)
    {
      string name = texList[i];

      if(name.Contains("_BM_"))
      {
        continue;
      }

      // The checks run in order and the first match wins, so a name like T_bg_01 goes to the BG
      // folder, not Textures/UI.
      if(name.Contains("bg"))
      {
        name = "Textures/Images/BG/" + name;
      }
      else if(name.Contains("cutin"))
      {
        name = "Textures/Images/CutIn/" + name;
      }
      else if(name.Contains("T_UIIcon"))
      {
        name = "Textures/Images/Icon/" + name;
      }
      else if(name.Contains("ses"))
      {
        name = "Textures/Images/Photo/" + name;
      }
      else if(name.Contains("kqs"))
      {
        name = "Textures/Images/Still/" + name;
      }
      else if(name.Contains("tmp"))
      {
        name = "Textures/Images/Message/" + name;
      }
      else if(name.Contains("T_"))
      {
        name = "Textures/UI/" + name;
      }
      else
      {
        Debug.Log(("[Error]".Red()) + name + " sprite is not fount. [not contains name tag]");
      }

      Sprite[] sprite = AB.AssetBundleManager.LoadAllAsset<Sprite>(name);

      // 配列の結合
      _LoadedData.AddRange(sprite);

      // The rate is computed before counting the current entry, so with 4 names it reads 0, .25,
      // .5 and .75, and becomes 1 only after indexing.
      _LoadRate = i / lengthFloat;
      if(Time.realtimeSinceStartup - time > oneframe)
      {
        time = Time.realtimeSinceStartup;
        yield return null;
      }
    }

    // インデックスの作成
    CreateIndex();

    yield return null;

    _IsEndLoad = true;
    _LoadRate = 1;
    yield return null;
  }

  void CreateIndex()
  {
    DataIndex = new Dictionary<string, int>();

    // The first sprite with a given name keeps the slot; later sprites with the same name are only
    // logged.
    for(int a = 0; a < _LoadedData.Count; a++)
    {
      if(DataIndex.ContainsKey(_LoadedData[a].name))
      {
        Debug.Log(_LoadedData[a].name);
        continue;
      }

      DataIndex.Add(_LoadedData[a].name, a);
    }
  }

  /// <summary>
  /// リソースの初期化
  /// </summary>
  public static void ClearResource()
  {
    Ins._LoadedData.Clear();
    Ins.DataIndex.Clear();
    Ins._IsEndLoad = false;
  }

  public void OnDestroy()
  {
    Resources.UnloadUnusedAssets();
  }
}
