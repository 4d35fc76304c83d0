/*
 * Base MonoBehaviour for UI scripts: it finds objects by slash-separated paths relative to the
 * current GameObject, gets or adds components on them, instantiates prefabs under a parent and
 * writes headed log messages. Path lookups all go through the static GetDeepChildObject, which
 * walks one segment at a time via GetChildObject, and every component helper builds on it.
 * Failures are reported through the private LogError helpers and returned as null, except in
 * GetSafeDeepChildComponent, which returns null without logging.
 */
using System;
using System.Linq;
using UnityEngine;
using AB;



/// <summary>
/// UI用のMonoBehaviour。GameObjectを探しやすくするユーティリティを持つ。
/// </summary>
public class UIMonoBehaviour : MonoBehaviour
{
    /// <summary>
    /// システム用のログの頭に付く文字列
    /// </summary>
    private static readonly string LogHeader = "[UI] ".Yellow();
    /// <summary>
    /// Prefixes every error message, while LogHeader alone prefixes LogUI messages.
    /// </summary>
    private static readonly string ErrorHeader = "[Er]".Red() + "[UI] ".Yellow();


    #region 子表記の取得

    /// <summary>
    /// object/object-object/..のようなパスで検索する。
    /// </summary>
    protected GameObject GetDeepChildObject ( string childNamePath )
    {
        // The path is resolved from this component's own GameObject.
        return GetDeepChildObject(gameObject, childNamePath);
    }

    /// <summary>
    /// object/object-object/..のようなパスで検索する。
    /// </summary>
    protected GameObject GetDeepChildObject ( string childNamePath, bool active )
    {
        var result = GetDeepChildObject(gameObject, childNamePath);

        // The found object is switched to the requested state whatever state it was in before.
        result.SetActive(active);

        return result;
    }

    /// <summary>
    /// object/object-object/..のようなパスで指定したオブジェクトを取得する。
    /// </summary>
    protected static GameObject GetDeepChildObject ( GameObject obj, string childNamePath )
    {
        // An empty path returns the start object unchanged and logs nothing.
        if ( childNamePath == string.Empty ) return obj;

        // Example: starting from R, "Panel/../Button" goes from R to Panel, back up to R, then to
        // R's child Button; an empty segment, as in "A//B" or a trailing slash, reaches
        // GetChildObject, which logs and makes the result null.
        var names = childNamePath.Split('/');

        foreach (var childName in names)
        {
            if (childName == ".." )
            {
                // At the top of the hierarchy the walk stops and returns the current object, so
                // the remaining segments are ignored.
                if ( obj.transform.parent == null )
                {
                    LogErrorNoParent();
                    return obj;
                }
                else
                {
                    obj = obj.transform.parent.gameObject;
                }
            }
            else
            {
                // Once a segment is not found obj becomes null, and a later plain name then logs a
                // missing object and keeps null.
                obj = GetChildObject(obj, childName);
            }
        }

        return obj;
    }

    #region Component Getters

    /// <summary>
    /// object/object-object/..のようなパスで指定したオブジェクトを取得する。
    /// </summary>
    protected T GetDeepChildComponent<T> ( string path ) where T : Component
    {
        var obj = GetDeepChildObject(path);

        // Both failures are logged, with this component passed as the log context so the message
        // links to it.
        if ( obj == null )
        {
            LogErrorNoObject(this);
            return null;
        }

        var component = obj.GetComponent<T>();

        if ( component == null )
        {
            LogErrorNoComponent();
            return null;
        }

        return component;
    }

    /// <summary>
    /// object/object-object/..のようなパスで指定したオブジェクトを取得する。
    /// </summary>
    protected T GetSafeDeepChildComponent<T> ( string path ) where T : Component
    {
        // Same lookup as GetDeepChildComponent, but silent: a missing object or component just
        // yields null.
        var obj = GetDeepChildObject(path);

        if (obj == null)
        {
            return null;
        }

        var component = obj.GetComponent<T>();

        if (component == null)
        {
            return null;
        }

        return component;
    }

    /// <summary>
    /// object/object-object/..のようなパスで指定したオブジェクトを取得する。
    /// </summary>
    protected T AddDeepChildComponent<T> ( string path ) where T : Component
    {
        var obj = GetDeepChildObject(path);


        if ( obj == null )
        {
            LogErrorNoObject(this);
            return null;
        }

        // Adds a new component on every call, even when one of type T is already there;
        // AddDeepChildComponentIfNothing reuses an existing one instead.
        var component = obj.AddComponent<T>();

        if ( component == null )
        {
            LogErrorNoComponent();
            return null;
        }

        return component;
    }


    /// <summary>
    /// カレントに取得を行う。
    /// </summary>
    protected T AddComponent<T>() where T : Component
    {
        // Adds to this GameObject itself, with the same null check and log as the path-based
        // version.
        var component = gameObject.AddComponent<T>();

        if(component == null)
        {
            LogErrorNoComponent();
            return null;
        }

        return component;
    }

    /// <summary>
    /// パス上のオブジェクトにコンポーネントがなければ追加する
    /// </summary>
    protected T AddDeepChildComponentIfNothing<T>(string path) where T : Component
    {
        var obj = GetDeepChildObject(path);


        if (obj == null)
        {
            LogErrorNoObject(this);
            return null;
        }

        var component = obj.GetComponent<T>();

        // An existing component is returned first, so repeated calls do not stack duplicates.
        if (component != null)
        {
            return component;
        }

        component = obj.AddComponent<T>();

        if (component == null)
        {
            LogErrorNoComponent();
            return null;
        }

        return component;
    }
    #endregion
    #endregion

    #region UnityObject系メソッド
    /// <summary>
    /// Prefab等がResourceにある時にオブジェクトを作成し、Componentを取得する
    /// </summary>
    protected T CreateFromResources<T> ( string path, Transform parent=null, bool worldPositionStays = false) where T : Component
    {
        // The prefab is loaded with AssetBundleManager.LoadAsset from the given path, then
        // instantiated as in CreateFromPrefab.
        var prefab = AssetBundleManager.LoadAsset<GameObject>(path);
        return CreateFromPrefab<T>(prefab, parent, worldPositionStays);
    }

    /// <summary>
    /// Prefab等がResourceにある時にオブジェクトを作成する
    /// </summary>
    protected GameObject CreateFromResources(string path, Transform parent=null, bool worldPositionStays = false)
    {
        var prefab = AssetBundleManager.LoadAsset<GameObject>(path);
        return CreateFromPrefab(prefab, parent, worldPositionStays);
    }

    /// <summary>
    /// Prefab等でオブジェクトを作成し、Componentを取得する
    /// </summary>
    protected T CreateFromPrefab <T> ( GameObject prefab, string path, bool worldPositionStays = false) where T : Component
    {
        // The parent is found by path from this object, so the path has to resolve to an existing
        // object.
        var parent = GetDeepChildObject(path).transform;

        return CreateFromPrefab<T>(prefab, parent, worldPositionStays);
    }

    /// <summary>
    /// Prefab等でオブジェクトを作成し、Componentを取得する
    /// </summary>
    protected T CreateFromPrefab <T> ( GameObject prefab, Transform parent=null, bool worldPositionStays = false) where T : Component
    {
        if ( prefab == null ) LogErrorNoObject (this);

        var gameObject = Instantiate(prefab);

        // Without a parent the instance stays at the scene root; with one, worldPositionStays
        // false keeps the prefab's local position, rotation and scale under the new parent.
        if (parent != null)
        {
            gameObject.transform.SetParent(parent, worldPositionStays);
        }

        var component = gameObject.GetComponent<T>();

        // A missing component is logged and null is returned, but the instantiated object stays in
        // the scene.
        if ( component == null ) LogErrorNoComponent();

        return component;
    }

    /// <summary>
    /// Prefab等でオブジェクトを作成し、Componentを取得する
    /// </summary>
    protected GameObject CreateFromPrefab(GameObject prefab, Transform parent=null, bool worldPositionStays = false)
    {
        if (prefab == null)
        {
            LogErrorNoObject(this);
        }

        var gameObject = Instantiate(prefab);

        if (parent != null)
        {
            gameObject.transform.SetParent(parent, worldPositionStays);
        }

        return gameObject;
    }

    /// <summary>
    /// 子供のUnityObjectの表示を切り替える。
    /// </summary>
    protected void SetActiveChildren(bool active)
    {
        // Only direct children are switched; grandchildren keep their own active flags, though
        // they are hidden while a parent is inactive.
        foreach (var child in transform)
        {
            (child as Transform).gameObject.SetActive(active);
        }
    }

    #endregion

    /// <summary>
    /// 使ってほしくない。
    /// Unity Componentは再帰処理で明示的に念仕込んでほしいので。
    /// </summary>
    private static GameObject GetChildObject(GameObject obj, string childName)
    {
        // A null object or an empty name returns null with a log, while a name with no matching
        // child returns null silently.
        if (obj == null)
        {
            LogErrorNoObject(obj);
            return null;
        }

        if (childName == string.Empty)
        {
            LogErrorNoString();
            return null;
        }

        // Looks up a single name below obj; GetDeepChildObject has already split the path, so
        // childName holds no slash.
        var trans = obj.transform.FindChild(childName);

        if (trans == null)
        {
            return null;
        }

        return trans.gameObject;
    }

    private GameObject GetChildObject(string childName)
    {
        return GetChildObject(gameObject, childName);
    }

    #region Log

        protected static void LogUI(string log, params object[] args )
        {
            // The message is built with the Formats extension from args and written after
            // LogHeader.
            Debug.Log(LogHeader + log.Formats(args) );
        }

        protected static void ErrorUI(string log, params object[] args)
        {
            // Uses Debug.Log, so these messages appear at normal log level, marked only by the
            // error header.
            Debug.Log(ErrorHeader + log.Formats(args));
        }

        protected string ToStringReflection<T>(T obj)
        {
            // Uses the runtime type of obj, not T: it reads each readable public property, drops
            // null values and formats the rest as "Name : value", so properties A = 1 and B = null
            // give just "A : 1".
            var args = obj.GetType().GetProperties()
                .Where(p => p.CanRead)
                .Where(p => p.GetValue(obj, null) != null)
                .Select(p => "{0} : {1}".Formats(p.Name, p.GetValue(obj, null)))
                .ToArray();

            // Entries are joined with a comma and a newline.
            return string.Join(",\n", args);
        }

    #region Error

        private static void LogErrorNoObject(UnityEngine.Object obj = null)
        {
            // obj is passed as the log context; callers that pass nothing get a message without
            // one.
            Debug.LogError(ErrorHeader + "オブジェクトがありません", obj);
        }

        private static void LogErrorNoParent(UnityEngine.Object obj = null)
        {
            Debug.LogError(ErrorHeader + "親がありません", obj);
        }

        private static void LogErrorNoComponent(UnityEngine.Object obj = null)
        {
            Debug.LogError(ErrorHeader + "コンポーネントがありません", obj);
        }

        private static void LogErrorNoString(UnityEngine.Object obj = null)
        {
            Debug.LogError(ErrorHeader + "名前がありません", obj);
        }
        #endregion
        #endregion
}
