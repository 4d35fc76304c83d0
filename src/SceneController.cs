/*
 * Links one scene's root object to the scene system, registering it with SceneMan while enabled.
 * SceneActive, SceneDelete and TimeChange drive it. When focus is lost it records which children
 * are active and hides them; when focus returns it shows that same set again, so children that
 * were already hidden stay hidden. Entering and leaving the scene are passed to children that
 * implement ISceneEventHandler and to the two C# events.
 */
#define DEFINE_RELEASE
using static MainSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SceneController: MonoBehaviour
{
  [Serializable]
  class ChildInfo
  {
    public ChildInfo(GameObject obj) 
    {
      this.gameObject = obj;
      this.isActive = obj.activeSelf;
    }

    public GameObject gameObject { get; private set; }

    public bool isActive { get; private set; }
  }

  public bool IsFocus { get; private set; }

  List<ChildInfo> ChildList = new List<ChildInfo>();

  public SceneMan.Scene Scene { get; private set; }

  const string CommonPath = "Prefabs/Common";

  void Awake()
  {
    // The scene identity is parsed from the object name, so renaming the object changes which
    // scene it stands for.
    this.Scene = gameObject.name.ToEnum<SceneMan.Scene>();

    // common prefabs ---------------------------------------

    GameObject obj = GameObject.FindGameObjectWithTag("Common");

    // すでに作成されている場合は終了
    if(obj != null)
    {
      return;
    }
    
    // Only the first controller to wake without a Common-tagged object loads the shared prefab,
    // and the new instance is named Common.
    UnityEngine.Object common = AB.AssetBundleManager.LoadAsset(CommonPath);

    GameObject m_Common = Instantiate(common) as GameObject;
    m_Common.name = "Common";
    // -------------------------------------------------------
  }

  void Start()
  {
    UpdateList();
  }

  void OnEnable()
  {
    SceneMan.AddController(this);
  }

  void OnDisable()
  {
    SceneMan.RemController(this);
  }
  
  public void SceneActive(bool active)
  {
    if(this.IsFocus == active)
    {
      return;
    }

    this.IsFocus = active;

    // The record is taken while the children are still visible, before they are hidden, so the
    // later restore knows which ones were active.
    if(!active)
    {
      UpdateList();
    }

    // The Monitoring scene leaves its children as they are, whether it gains or loses focus.
    if(this.Scene != SceneMan.Scene.Monitoring)
    {
      setActiveChildren(active);
    }

    if(active)
    {
      ExecuteEnter();
    }
    else
    {
      ExecuteExit();
    }
  }

  public void SceneDelete()
  {
    // Exit handlers run before the controller is unregistered and its object destroyed.
    SceneActive(false);

    SceneMan.RemController(this);

    Destroy(gameObject);
  }
  
  public void TimeChange(MainSystem.TimeZone zone)
  {
    ExecuteEventsEx.ExecuteChildrens<ITimeChangeHandler>(gameObject, null, (t, d) => t.TimeChange(zone));
  }

  void setActiveChildren(bool active)
  {
    foreach(var child in ChildList)
    {
      // 無効に設定できない場合
      if(ExecuteEvents.CanHandleEvent<ISceneDisableCansel>(child.gameObject))
      {
        continue;
      }

      if(child.gameObject == null)
      {
        continue;
      }

      // Children that were inactive when last recorded are left alone, both when showing and when
      // hiding.
      if(!child.isActive)
      {
        continue;
      }

      child.gameObject.SetActive(active);
    }
  }

  void UpdateList()
  {
    ChildList.Clear();
    foreach(Transform child in transform)
    {
      var param = new ChildInfo(child.gameObject);
      ChildList.Add(param);
    }
  }

  /// <summary>
  /// Because each event starts with an empty handler, invoking it never meets a null delegate.
  /// </summary>
  public event Action EvSceneEnter = () => { return; };
  public event Action EvSceneExit = () => { return; };

  void ExecuteEnter()
  {
    ExecuteEventsEx.ExecuteChildrens<ISceneEventHandler>(gameObject, null, (target, y) => target.SceneStart());

    EvSceneEnter();
  }

  void ExecuteExit()
  {
    ExecuteEventsEx.ExecuteChildrens<ISceneEventHandler>(gameObject, null, (target, y) => target.SceneEnd());

    EvSceneExit();
  }
}
