/*
 * At startup the creator instantiates the MainSystem prefab as its own child, unless the active
 * scene's build index is 2. CreateMainSystem can be called again to rebuild the system, and it
 * removes any copy it created earlier.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainSystemCreater : Singleton<MainSystemCreater>
{
    [Header("メインシステムオブジェクト"),SerializeField]
    private GameObject _MainSystemObject = null;
    private GameObject _SystemObject = null; 
    public void Awake()
    {
        if(this != Singleton<MainSystemCreater>.Ins)
        {
            Destroy(this.gameObject);
            return;
        }
        
        if(SceneManager.GetActiveScene().buildIndex == 2){ return; }
        CreateMainSystem();
        return;
    }

    public void CreateMainSystem()
    {
        if(_SystemObject != null)
        {
            // DestroyImmediate removes the previous copy at once rather than at the end of the
            // frame, so two of them never coexist.
            DestroyImmediate(_SystemObject.gameObject);
            _SystemObject = null;
        }

        var mainSystem = _MainSystemObject;
        if(mainSystem==null)
        {
            Debug.LogError("MainSystemCreater.cs: MainSystemリソースがありません");
            return;
        }

        var MainSystemObj = GameObject.Instantiate(mainSystem);
        MainSystemObj.transform.SetParent(this.transform);
        _SystemObject = MainSystemObj;
    }
}
