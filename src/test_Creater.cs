/*
 * Test component whose button handlers instantiate a dialog prefab in different ways, optionally
 * attach test_AddScript, and record every instance in CreateDialogs. OnButtonDeleteDialog destroys
 * all recorded instances. Only OnButtonCreateResource loads its source through AssetBundleManager
 * with PrefabPath; the other three instantiate the Prefab field.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class test_Creater : MonoBehaviour
{
    [Header("生成先のキャンバス")]
    public Canvas target;

    [Header("プレハブのパス")]
    public string PrefabPath;

    [Header("プレハブの参照")]
    public GameObject Prefab;

    /// <summary>
    /// Every successful instance is appended here, and the delete handler empties the list from the
    /// front.
    /// </summary>
    public List<GameObject> CreateDialogs = new List<GameObject>();

    public void OnButtonCreateNormal()
    {
        Debug.Log("単純生成");
        GameObject obj = Instantiate(Prefab);

        if (obj == null)
        {
            Debug.Log("生成に失敗(単純生成):Null扱い");
            return;
        }

        CreateDialogs.Add(obj);
    }

    public void OnButtonCreateResource()
    {
        Debug.Log("リソース生成");
        var work = AB.AssetBundleManager.LoadAsset(PrefabPath) as GameObject;
        GameObject obj = Instantiate(work);

        if (obj == null)
        {
            Debug.Log("生成に失敗(リソース生成):Null扱い");
            return;
        }

        CreateDialogs.Add(obj);
    }

    public void OnButtonCreateNormal_AddScript()
    {
        Debug.Log("単純生成＋スクリプト");
        GameObject obj = Instantiate(Prefab);

        if (obj == null)
        {
            Debug.Log("生成に失敗(単純生成＋スクリプト):Null扱い");
            return;
        }

        // The instance is still recorded when AddComponent yields null; only a log line marks that
        // case.
        var Script = obj.AddComponent<test_AddScript>();

        if (Script == null)
        {
            Debug.Log("スクリプトアタッチに失敗(単純生成＋スクリプト):Null扱い");
        }

        CreateDialogs.Add(obj);
    }

    public void OnButtonCreateResource_AddScript()
    {
        Debug.Log("リソース生成＋スクリプト");
        GameObject obj = Instantiate(Prefab);

        if (obj == null)
        {
            Debug.Log("生成に失敗(リソース生成＋スクリプト):Null扱い");
            return;
        }

        var Script = obj.AddComponent<test_AddScript>();

        if (Script == null)
        {
            Debug.Log("スクリプトアタッチに失敗(リソース生成＋スクリプト):Null扱い");
        }
        // Fires OpenTrigger on the first Animator found on the instance or its children, after
        // test_AddScript is attached.
        obj.GetComponentInChildren<Animator>().SetTrigger("OpenTrigger");
        CreateDialogs.Add(obj);
    }

    public void OnButtonDeleteDialog()
    {
        Debug.Log("生成したものを削除");
        if (CreateDialogs != null)
        {
            // Each popped entry is destroyed unless it already compares equal to null, as Unity
            // objects destroyed elsewhere do; the loop leaves the list empty.
            while (Deque.isEmpty<GameObject>(CreateDialogs) == false)
            {
                var obj = Deque.pop_front<GameObject>(CreateDialogs);

                if (obj != null)
                {
                    Destroy(obj);
                }
            }
        }
    }
}
