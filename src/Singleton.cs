/*
 * Gives each subclass T one shared instance. Ins finds an object of type T on first use and caches
 * it. HasInstance and EnableInstance only look at that cache. DestroyIfHaveInstance removes an
 * extra component once an instance is cached.
 */
using UnityEngine;



public class Singleton<T> : UIMonoBehaviour where T : Singleton<T>
{
  protected static T _Instance;


  public static bool EnableInstance
  {
    // Also needs the cached object's GameObject to be active itself.
    get
    {
      if (Singleton<T>._Instance == null)
      {
        return false;
      }
      if (!Singleton<T>._Instance.gameObject.activeSelf)
      {
        return false;
      }
      return true;
    }
  }

  /// <summary>
  /// Reads only the cache, so it stays false until Ins has found an object.
  /// </summary>
  public static bool HasInstance
  {
    get
    {
      if (Singleton<T>._Instance == null)
      {
        return false;
      }
      return true;
    }
  }

  public static T Ins
  {
    get
    {
      if (Singleton<T>._Instance == null)
      {
        Singleton<T>._Instance = (T)FindObjectOfType(typeof(T));
      }
      return Singleton<T>._Instance;
    }
  }

  protected bool CheckInstance()
  {
    if (Singleton<T>.Ins != null)
    {
      return true;
    }
    return false;
  }


  /// <summary>
  /// Destroys only this component, not its GameObject.
  /// </summary>
  protected void DestroyIfHaveInstance()
  {
      if (Singleton<T>._Instance == null || Singleton<T>._Instance == this)
      {
          CheckInstance();
          return;
      }

      Debug.LogWarning(("[Sigleton]".Red()) + "Sigleton が 複製存在していたので" + "削除".Red() + "しました。");
      Destroy(this);
  }
}
