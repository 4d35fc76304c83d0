/*
 * Indexes a character model's parts and joints by name. Init looks for each of two roots under two
 * possible names, takes each root's direct children except "null" as parts and every transform
 * under its "null" child as joints. It keeps the first object seen for each name. Name-to-index
 * dictionaries are built last, and getJoint and getParts return transforms through them. Init runs
 * in Awake; getJoint runs it again after Reset clears initflag, while getParts relies on indexes
 * that are already built.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;


public class ModelJointData : MonoBehaviour
{
    Dictionary<string, int> JointIndex = new Dictionary<string, int>();
    [DisableAttribute]
    public List<Transform> Joint;

    Dictionary<string, int> PartsIndex = new Dictionary<string, int>();
    [DisableAttribute]
    public List<Transform> Parts;

    /// <summary>
    /// Set at the start of Init, so getJoint does not retry a failed Init until Reset clears it.
    /// </summary>
    bool initflag=false;

    public bool isLocalFocus { get; private set; }//ローカル

    [Header("モデルのカリング処理一括")]
    public bool updateWhenOffscreen = true;

    [Header("シーン非アクティブでも表示するか")]
    public bool isDebugLightActive = false;

    SceneController _scene;
    private SceneController Scene
    {
        get
        {
            _scene = _scene ?? (_scene = GetComponentInParent<SceneController>());
            return _scene;
        }
    }

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Unity also calls a method named Reset in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        initflag = false;
    }

    public void Update()
    {


    }

    public void Init()
    {
        initflag = true;
        // Fresh lists and dictionaries on every run, so a rerun replaces earlier results.
        Joint = new List<Transform>();
        JointIndex = new Dictionary<string, int>();
        Parts = new List<Transform>();
        PartsIndex = new Dictionary<string, int>();

        Transform cate = null;
        for (int i = 1; i <= 2; ++i)
        {
            cate = GetComponent<Transform>().FindChild("hm10" + i);
            if (cate != null)
            {
                break;
            }
        }

        // A missing root or "null" child logs an error and returns before the dictionaries are
        // filled, so lookups then find nothing even if some lists were filled.
        if (cate == null)
        {
            Debug.LogError("ModelJointData Init Error");
            return;
        }

        Transform Start = null;
        for (int i = 1; i <= 2; ++i)
        {
            Start = GetComponent<Transform>().FindChild("hm00" + i);
            if (Start != null)
            {
                break;
            }
        }

        if (Start == null)
        {
            Debug.LogError("ModelJointData Init Error");
            return;
        }


        // This root is processed first, so when a name appears under both roots its transform is
        // the one kept.
        foreach (Transform child in cate)

        {
            if (child.name != "null")
                if (Parts.Exists(e => e.name == child.name) == false)
                    Parts.Add(child);
        }

        var items = cate.FindChild("null");
        if (items == null)
        {
            Debug.LogError("ModelJointData Init Error");
            return;
        }

        // GetComponentsInChildren includes the "null" transform itself and, without
        // includeInactive, only active descendants.
        foreach (var child in items.GetComponentsInChildren<Transform>())
        {
            if (Joint.Exists(e => e.name == child.name) == false)
                Joint.Add(child);
        }

        foreach (Transform child in Start)

        {
            if (child.name != "null")
                if (Parts.Exists(e => e.name == child.name) == false)
                    Parts.Add(child);
        }

        var StartItems = Start.FindChild("null");
        if (StartItems == null)
        {
            Debug.LogError("ModelJointData Init Error");
            return;
        }

        foreach (var child in StartItems.GetComponentsInChildren<Transform>())
        {
            if (Joint.Exists(e => e.name == child.name) == false)
                Joint.Add(child);
        }

        // Names are unique after the filtering above, so Dictionary.Add cannot throw on a
        // duplicate key here.
        for (int i = 0; i < Parts.Count; i++)
        {
            PartsIndex.Add(Parts[i].name, i);
        }
        for (int i = 0; i < Joint.Count; i++)
        {
            JointIndex.Add(Joint[i].name, i);
        }

    }

    public Transform getJoint(string name)
    {
        if (initflag == false) Init();

        // A null or empty name returns null without a lookup.
        if (name.HasValue() && JointIndex.ContainsKey(name))
        {
            return Joint[JointIndex[name]];
        }

        return null;
    }

    /// <summary>
    /// Does not call Init; an unknown name logs an error and returns null, and a null name throws
    /// ArgumentNullException from ContainsKey.
    /// </summary>
    public Transform getParts(string name)
    {
        if (PartsIndex.ContainsKey(name) == false)
        {
            Debug.LogError("ModelJointData　getParts Error : [" + name + "]");
            return null;
        }

        return Parts[PartsIndex[name]];
    }

}
