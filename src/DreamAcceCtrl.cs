/*
 * Equips one accessory at a time on the dream character. Each accessory is loaded from an asset
 * bundle the first time it is requested and attached under a joint holder chosen by its id. Every
 * instance stays in a list, named by its prefab name. Later requests then only switch visibility:
 * the matching instance is shown and all others are hidden. AcceID_to_PrefabName and GetJointPath
 * map an id to its prefab name and to its attachment path.
 */
using System.Collections.Generic;
using UnityEngine;
using AB;


public class DreamAcceCtrl: UIMonoBehaviour
{
    /// <summary>
    /// Templates for the AcceObjects holder at three depths of the joint chain; GetJointPath passes
    /// charNo to Formats with them.
    /// </summary>
    private const string JOINT002_PATH = "hm00{0}/null/_j000/_j001/_j002/AcceObjects";
    private const string JOINT003_PATH = "hm00{0}/null/_j000/_j001/_j002/_j003/AcceObjects";
    private const string JOINT004_PATH = "hm00{0}/null/_j000/_j001/_j002/_j003/_j004/AcceObjects";

    /// <summary>
    /// Every instance created so far. Entries are hidden, never removed, so each accessory is
    /// loaded at most once.
    /// </summary>
    private List<GameObject> _acceList = new List<GameObject>();

    void Awake()
    {
        _acceList.Clear();
    }

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    /// <summary>
    /// アクセの装着
    /// </summary>
    public void SetActiveAcce(string acceId)
    {
        // count tallies the non-matching objects. If it reaches the list size, no instance of this
        // accessory exists yet and one is created; this also holds for an empty list.
        int count = 0;
        foreach (GameObject obj in _acceList)
        {
            if (obj.name == AcceID_to_PrefabName(acceId))
            {
                obj.SetActive(true);
                continue;
            }
            else
            {
                obj.SetActive(false);
                count++;
            }
        }

        // For ac_100 the loop has already hidden every object whose name differs from its prefab
        // name, and no instance is ever created for it.
        if(acceId == "ac_100")
        {
            return;
        }

        if (count >= _acceList.Count)
        {
            CreateAcceObj(acceId);
        }
    }

    /// <summary>
    /// アクセオブジェクトの生成
    /// </summary>
    private void CreateAcceObj(string acceId)
    {
        Object obj = AssetBundleManager.LoadAsset("Prefabs/Dream/Acce/" + AcceID_to_PrefabName(acceId));
        // Instantiate adds a clone suffix to the copy's name, so the rename below is what lets
        // SetActiveAcce's name comparison find it later.
        GameObject obj2 = Object.Instantiate(obj) as GameObject;

        GameObject joint = this.GetDeepChildObject(GetJointPath(acceId));
        // With worldPositionStays false, the prefab keeps its local position, rotation and scale
        // relative to the joint holder.
        obj2.transform.SetParent(joint.transform, false);
        obj2.name = AcceID_to_PrefabName(acceId);
        obj2.SetActive(true);

        _acceList.Add(obj2);
    }

    /// <summary>
    /// 装着するジョイントパス
    /// </summary>
    private string GetJointPath(string acceId)
    {
        string path = string.Empty;
        // The character number is fixed at 1 whichever character is current.
        int charNo = 1;//仕様変更によりメインキャラが固定に

        // ac_005 and ac_006 hang on _j002, ac_007 on _j003 and the listed others on _j004. ac_012
        // uses a relative path, and any id not listed gets an empty path.
        switch (acceId)
        {
            case "ac_005":
            case "ac_006":
                path = JOINT002_PATH.Formats(charNo);
                break;
            case "ac_007":
                path = JOINT003_PATH.Formats(charNo);
                break;

            case "ac_000":
            case "ac_001":
            case "ac_002":
            case "ac_003":
            case "ac_004":
            case "ac_008":
            case "ac_009":
            case "ac_010":
            case "ac_011":
            case "ac_013":
            case "ac_014":
            case "ac_015":
            case "ac_016":
            case "ac_017":
                path = JOINT004_PATH.Formats(charNo);
                break;

            case "ac_012":
                path = "../r001";
                break;

            case "ac_100":
                path = "none";
                break;
        }

        return path;
    }

    /// <summary>
    /// AcceIDをプレファブ名に変換
    /// </summary>
    private string AcceID_to_PrefabName(string id)
    {
        // Ids not listed get an empty name, as ac_100 does; ac_012 is the only name without the _k
        // suffix.
        string name = string.Empty;

        switch (id)
        {
            case "ac_000":
                name = "ac000_k";
                break;
            case "ac_001":
                name = "ac001_k";
                break;
            case "ac_002":
                name = "ac002_k";
                break;
            case "ac_003":
                name = "ac003_k";
                break;
            case "ac_004":
                name = "ac004_k";
                break;
            case "ac_005":
                name = "ac005_k";
                break;
            case "ac_006":
                name = "ac006_k";
                break;
            case "ac_007":
                name = "ac007_k";
                break;
            case "ac_008":
                name = "ac008_k";
                break;
            case "ac_009":
                name = "ac009_k";
                break;
            case "ac_010":
                name = "ac010_k";
                break;
            case "ac_011":
                name = "ac011_k";
                break;
            case "ac_012":
                name = "ac012";
                break;
            case "ac_013":
                name = "ac013_k";
                break;
            case "ac_014":
                name = "ac014_k";
                break;
            case "ac_015":
                name = "ac015_k";
                break;
            case "ac_016":
                name = "ac016_k";
                break;
            case "ac_017":
                name = "ac017_k";
                break;

            case "ac_100":
                name = string.Empty;
                break;
        }

        return name;
    }
    
}
